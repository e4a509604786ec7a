/*
 * Keeps a player's saved progression: per-level records, survival chapter records, rewards,
 * economy and character configuration, all created empty by the constructor. Stars earned decide
 * unlocks: a chapter is a run of NumLevelsPerChapter consecutive levels in LevelManager's
 * normal-game or coins-game list, and unlocking one sets that mode's Unlocked flag on each level
 * record in it. UnlockLevelsAccordingToStars applies the thresholds for the three star-based
 * modes, and ResetProgress clears scores and flags back to the first normal chapter. UnlockChapter
 * and IsChapterUnlocked expect a record for every level they touch, as UserInfo.CheckLevelInfo
 * arranges.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Shared.GUI2D;
using Shared.Localization;
using Shared.Utils;

namespace EcoFishSetupInfo
{
  public class UserProgressionInfo
  {
    #region Achievements stuff

    // number of stars to unlock new chapter in adventure mode
    public const int StarsToUnlockChapter = 25;
    /// <summary>
    /// Thresholds on the total of stars over all modes, opening the first Coins and Time Trial
    /// chapters.
    /// </summary>
    public const int StarsToUnlockCoins = 50;
    public const int StarsToUnlockTimeTrial = 100;
    public const int StarsToUnlockSurvival = 150;

    #endregion

    public List<LevelUserRecords> LevelRecords { get; set; }
    public List<SurvivalChapterInfo> SurvivalChapterRecords { get; set; }

    public RewardsInfo RewardsInfo { get; set; }

    public UserEconomy EconomyInfo { get; set; }

    public UserCharacterConfig CharacterConfig { get; set; }

    public UserProgressionInfo() {
      LevelRecords = new List<LevelUserRecords>();
      SurvivalChapterRecords = new List<SurvivalChapterInfo>();
      RewardsInfo = new RewardsInfo();

      EconomyInfo = new UserEconomy();
      CharacterConfig = new UserCharacterConfig();
    }

    /// <summary>
    /// Only level scores, stars and unlock flags are cleared; survival records, rewards and economy
    /// stay as they are, and the first normal chapter is unlocked again at the end.
    /// </summary>
    public void ResetProgress() {
      for ( int i = 0 ; i < LevelRecords.Count ; ++i ) {
        LevelRecords[i].BestScoreNormal = 0;
        LevelRecords[i].BestScoreTimeTrial = 0;
        LevelRecords[i].BestScoreCoinsGame = 0;
        LevelRecords[i].StarsNormal = 0;
        LevelRecords[i].StarsTimeTrial = 0;
        LevelRecords[i].StarsCoinsGame = 0;
        
        for ( int j = 0 ; j < LevelRecords[i].Unlocked.Length ; ++j ) {
          LevelRecords[i].Unlocked[j] = false;
        }
      }

      UnlockChapter(GameType.NormalGame, 0);
    }

    /// <summary>
    /// Sums normal, time-trial and coins stars over all records; a level with 2, 3 and 1 stars
    /// counts 6.
    /// </summary>
    public int TotalStars() {
      int totalStars = 0;

      foreach ( LevelUserRecords rec in LevelRecords ) {
        totalStars += rec.StarsNormal;
        totalStars += rec.StarsTimeTrial;
        totalStars += rec.StarsCoinsGame;
      }

      return totalStars;
    }

    /// <summary>
    /// Survival or any other mode leaves the total at 0.
    /// </summary>
    public int TotalStarsGameMode(GameType gameMode) {
      int totalStars = 0;

      foreach ( LevelUserRecords rec in LevelRecords ) {
        switch ( gameMode ) {
          case GameType.NormalGame: totalStars += rec.StarsNormal; break;
          case GameType.TimeTrial: totalStars += rec.StarsTimeTrial; break;
          case GameType.CoinsGame: totalStars += rec.StarsCoinsGame; break;
        }
      }

      return totalStars;
    }

    public void UnlockLevelsAccordingToStars(bool notifyNewUnlocks) {
      // Each mode unlocks from its own counts, so this order affects only the order of
      // notifications.
      UnlockNormalChapters(notifyNewUnlocks);
      UnlockTimeTrialChapters(notifyNewUnlocks);
      UnlockCoinsChapters(notifyNewUnlocks);
    }

    public void UnlockChapter(GameType gameMode, int chapterIndex) {
      // With 5 levels per chapter, chapter 2 covers indices 10 to 14; the loop also stops at the
      // list end, so a short last chapter unlocks what exists. NormalGame and TimeTrial share the
      // normal-game list.
      int levelIndex = chapterIndex * LevelManager.NumLevelsPerChapter;

      switch ( gameMode ) {
        case GameType.NormalGame:
        case GameType.TimeTrial: {
            ReadOnlyCollection<LevelDesc> levels = LevelManager.Instance.NormalGameLevels;
            for ( int i = levelIndex ; i < levels.Count && i < ( levelIndex + LevelManager.NumLevelsPerChapter ) ; ++i ) {
              string name = levels[i].Name;
              LevelUserRecords record = GetLevelInfo(name);
              record.Unlocked[(int)gameMode] = true;
            }
          }
          break;
        case GameType.CoinsGame: {
            ReadOnlyCollection<LevelDesc> levels = LevelManager.Instance.CoinsGameLevels;
            for ( int i = levelIndex ; i < levels.Count && i < ( levelIndex + LevelManager.NumLevelsPerChapter ) ; ++i ) {
              string name = levels[i].Name;
              LevelUserRecords record = GetLevelInfo(name);
              record.Unlocked[(int)gameMode] = true;
            }
          }
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Returns the first record whose name matches, or null.
    /// </summary>
    public LevelUserRecords GetLevelInfo(string name) {
      foreach ( LevelUserRecords rec in LevelRecords ) {
        if ( rec.LevelName == name ) {
          return rec;
        }
      }
      return null;
    }

    public bool IsChapterUnlocked(GameType gameMode, int chapterIndex) {
      // Decides by the chapter's first level alone; an index past the list end throws, and
      // Survival and other modes always report locked.
      int levelIndex = chapterIndex * LevelManager.NumLevelsPerChapter;
      bool unlocked;
      switch ( gameMode ) {
        case GameType.NormalGame:
        case GameType.TimeTrial: {
            LevelDesc desc = LevelManager.Instance.NormalGameLevels[levelIndex];
            string name = desc != null ? desc.Name : "";
            LevelUserRecords ur = GetLevelInfo(name);
            unlocked = ur.Unlocked[(int)gameMode];
          }
          break;
        case GameType.CoinsGame: {
            LevelDesc desc = LevelManager.Instance.CoinsGameLevels[levelIndex];
            string name = desc != null ? desc.Name : "";
            LevelUserRecords ur = GetLevelInfo(name);
            unlocked = ur.Unlocked[(int)gameMode];
          }
          break;
        case GameType.Survival:
        default:
          unlocked = false;
          break;
      }

      return unlocked;
    }

    /// <summary>
    /// Adds only positive best scores: normal and time-trial over normal-game levels, coins over
    /// coins-game levels. A level without a record is logged and skipped.
    /// </summary>
    public int AccumulatedTopScores() {
      LevelManager levelManager = LevelManager.Instance;

      int totalScore = 0;

      for ( int i = 0 ; i < levelManager.NormalGameLevels.Count ; ++i ) {
        LevelUserRecords ur = GetLevelInfo(levelManager.NormalGameLevels[i].Name);

        if ( ur != null ) {
          if ( ur.BestScoreNormal > 0 ) {
            totalScore += ur.BestScoreNormal;
          }

          if ( ur.BestScoreTimeTrial > 0 ) {
            totalScore += ur.BestScoreTimeTrial;
          }
        } else {
          Log.WriteErrorLine("have we got a level missing?!: " + levelManager.NormalGameLevels[i].Name);
        }
      }

      for ( int i = 0 ; i < levelManager.CoinsGameLevels.Count ; ++i ) {
        LevelUserRecords ur = GetLevelInfo(levelManager.CoinsGameLevels[i].Name);

        if ( ur != null ) {
          if ( ur.BestScoreCoinsGame > 0 ) {
            totalScore += ur.BestScoreCoinsGame;
          }
        } else {
          Log.WriteErrorLine("have we got a level missing?!: " + levelManager.CoinsGameLevels[i].Name);
        }
      }

      return totalScore;
    }


    /// <summary>
    /// Chapter 0 is always unlocked; chapter i needs i * 25 normal stars, so 60 stars opens
    /// chapters 1 and 2 but not 3.
    /// </summary>
    private void UnlockNormalChapters(bool notifyNewUnlocks) {
      // unlock chapters according to the stars of the user
      int totalStars = TotalStarsGameMode(GameType.NormalGame);
      UnlockChapter(GameType.NormalGame, 0);
      int numChapters = (int)System.Math.Ceiling(LevelManager.Instance.NormalGameLevels.Count / (float)LevelManager.NumLevelsPerChapter);
      for ( int i = 1 ; i < numChapters ; ++i ) {
        if ( totalStars >= i * StarsToUnlockChapter ) {
          // Checked before UnlockChapter so only chapters that were still locked raise a
          // notification.
          if ( notifyNewUnlocks && !IsChapterUnlocked(GameType.NormalGame, i) ) {
            // create an unlocked chapter notification
            NotificationsLayer.Instance.CreateNotification("Icons/Notifications/ChapterUnlocked", LocalizationManager.Instance["ID_ADVENTURE_CHAPTER_UNLOCKED"]);
          }
          UnlockChapter(GameType.NormalGame, i);
        }
      }
    }

    /// <summary>
    /// The first time-trial chapter needs 100 stars over all modes; each later chapter i needs i *
    /// 25 time-trial stars alone, with the chapter count taken from normal-game levels.
    /// </summary>
    private void UnlockTimeTrialChapters(bool notifyNewUnlocks) {
      // unlock chapters according to the stars of the user
      int trialStars = TotalStarsGameMode(GameType.TimeTrial);

      int totalStars = TotalStars();
      if ( totalStars >= StarsToUnlockTimeTrial ) {
        if ( notifyNewUnlocks && !IsChapterUnlocked(GameType.TimeTrial, 0) ) {
          // create an unlocked chapter notification
          NotificationsLayer.Instance.CreateNotification("Icons/Notifications/ChapterUnlocked", LocalizationManager.Instance["ID_TIME_TRIAL_GAME_MODE_UNLOCKED"]);
        }
        UnlockChapter(GameType.TimeTrial, 0);
      }

      int numChapters = (int)System.Math.Ceiling(LevelManager.Instance.NormalGameLevels.Count / (float)LevelManager.NumLevelsPerChapter);
      for ( int i = 1 ; i < numChapters ; ++i ) {
        if ( trialStars >= i * StarsToUnlockChapter ) {
          if ( notifyNewUnlocks && !IsChapterUnlocked(GameType.TimeTrial, i) ) {
            // create an unlocked chapter notification
            NotificationsLayer.Instance.CreateNotification("Icons/Notifications/ChapterUnlocked", LocalizationManager.Instance["ID_TIME_TRIAL_CHAPTER_UNLOCKED"]);
          }
          UnlockChapter(GameType.TimeTrial, i);
        }
      }
    }

    /// <summary>
    /// Same pattern as time trial, with 50 overall stars for the first chapter and the chapter
    /// count taken from coins-game levels.
    /// </summary>
    private void UnlockCoinsChapters(bool notifyNewUnlocks) {
      // unlock chapters according to the stars of the user
      int coinsStars = TotalStarsGameMode(GameType.CoinsGame);

      int totalStars = TotalStars();
      if ( totalStars >= StarsToUnlockCoins ) {
        if ( notifyNewUnlocks && !IsChapterUnlocked(GameType.CoinsGame, 0) ) {
          // create an unlocked chapter notification
          NotificationsLayer.Instance.CreateNotification("Icons/Notifications/ChapterUnlocked", LocalizationManager.Instance["ID_TREASURE_MODE_UNLOCKED"]);
        }
        UnlockChapter(GameType.CoinsGame, 0);
      }

      int numChapters = (int)System.Math.Ceiling(LevelManager.Instance.CoinsGameLevels.Count / (float)LevelManager.NumLevelsPerChapter);
      for ( int i = 1 ; i < numChapters ; ++i ) {
        if ( coinsStars >= i * StarsToUnlockChapter ) {
          if ( notifyNewUnlocks && !IsChapterUnlocked(GameType.CoinsGame, i) ) {
            // create an unlocked chapter notification
            NotificationsLayer.Instance.CreateNotification("Icons/Notifications/ChapterUnlocked", LocalizationManager.Instance["ID_TREASURE_CHAPTER_UNLOCKED"]);
          }
          UnlockChapter(GameType.CoinsGame, i);
        }
      }
    }
  }
}
