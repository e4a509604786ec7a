/*
 * Represents one player's profile: display options plus a UserProgressionInfo holding level
 * records, survival chapters, rewards, economy and character settings, several exposed through
 * pass-through properties so they follow ProgressionInfo when it is replaced. LoadUserData reads
 * both parts from two files in a per-user application-data folder, keeping defaults when a load
 * yields null, then CheckLevelInfo reconciles the records with the levels LevelManager knows;
 * SaveUserData writes them back. Lookups by level name return -1, false or a throwaway chapter
 * record on a miss, and the reward methods set flags in RewardsInfo and post notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

using Shared.Input;
using Shared.Utils;
using Shared.GUI2D;
using Shared.Localization;



namespace EcoFishSetupInfo
{
public class UserInfo
{
  public string Name {get; set; }

  public InputType InputType { get; private set; }

  public const string OptionsFilename = "options.xml";

  public const string LevelsInfoFilename = "LevelsInfo.xml";

  /// <summary>
  /// Where player records stars, options, etc are saved
  /// </summary>
  public string SaveFolder { get; private set; }

  public OptionsInfo Options { get; private set; }

  public UserProgressionInfo ProgressionInfo { get; private set; }

  /// <summary>
  /// Returns ProgressionInfo's own list, so adding or removing through this property changes the
  /// stored progression directly.
  /// </summary>
  public List<LevelUserRecords> LevelRecords {
    get { return ProgressionInfo.LevelRecords; }
  }
  public bool HasPlayedTutorial { get; set; }

  /// <summary>
  /// Used by GetCreditsFromScore, which rounds the product up.
  /// </summary>
  public const float ScoreToCreditsFactor = 0.01f; // 1 credit for 100 points

  public RewardsInfo RewardsInfo {
    get { return ProgressionInfo.RewardsInfo; }
  }

  public UserEconomy EconomyInfo {
    get { return ProgressionInfo.EconomyInfo; }
  }

  public UserCharacterConfig CharacterConfig {
    get { return ProgressionInfo.CharacterConfig; }
  }

  public UserInfo(InputType inputType)
  {
    InputType = inputType;

    Options = new OptionsInfo();

    ProgressionInfo = new UserProgressionInfo();
    HasPlayedTutorial = false;

    Name = "Placeholder!";

    // The Create option makes the application-data folder exist, but the EcoFish subfolder
    // appended next is only created by SaveOptions and SaveLevelRecords.
    SaveFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.Create);
    SaveFolder = System.IO.Path.Combine(SaveFolder, "EcoFish");
  }

  /// <summary>
  /// Raised by ResetProgress only after the reset has been saved; nothing fires when no handler is
  /// attached.
  /// </summary>
  public event UserDelegate ResetAchievementsEvent;


  public LevelUserRecords GetLevelInfo(string name) {
    return ProgressionInfo.GetLevelInfo(name);
  }

  public SurvivalChapterInfo GetSurvivalChapterInfo(string levelName) {
    // The chapter is the level's position among normal-game levels divided by NumLevelsPerChapter;
    // with 5 per chapter, index 7 falls in chapter 1.
    int index = LevelManager.Instance.GetNormalGameLevelIndex(levelName);

    // An unknown level gives -1 and lands here; the new SurvivalChapterInfo is not in
    // SurvivalChapterRecords, so changes made to it are not kept.
    if ( index < 0 || index >= LevelManager.Instance.NormalGameLevels.Count ) {
      // error, but return something to avoid errors on calling function
      return new SurvivalChapterInfo();
    }

    int chapter = index / LevelManager.NumLevelsPerChapter;

    return GetSurvivalChapterInfo(chapter);
  }

  public SurvivalChapterInfo GetSurvivalChapterInfo(int chapterIndex) {
    // Same fallback for a chapter index outside the stored records, which CheckLevelInfo sizes to
    // the chapter count.
    if ( chapterIndex < 0 || chapterIndex >= ProgressionInfo.SurvivalChapterRecords.Count ) {
      return new SurvivalChapterInfo();
    }

    return  ProgressionInfo.SurvivalChapterRecords[chapterIndex];
  }

  public bool IsLevelUnlocked(string name, GameType gameType) {
    // The numeric GameType value picks the Unlocked slot, the same cast
    // UserProgressionInfo.UnlockChapter uses.
    int gameMode = (int)gameType;

    LevelUserRecords userRecord = GetLevelInfo(name);

    // A level with no record reads as locked instead of throwing.
    return ( userRecord != null && userRecord.Unlocked[gameMode] );
  }

  public bool IsChapterUnlocked(GameType gameMode, int chapterIndex) {
    return ProgressionInfo.IsChapterUnlocked(gameMode, chapterIndex);
  }

  /// <summary>
  /// Linear search in list order; the result indexes LevelRecords, not LevelManager's level lists.
  /// </summary>
  public int GetLevelIndex(string name) {
    for (int i = 0; i < LevelRecords.Count; ++i) {
      if (LevelRecords[i].LevelName == name) {
        return i;
      }
    }
    // we should never get here if levels are created correctly
    return -1;
  }


  public void UnlockLevelsAccordingToStars(bool notifyUnlocks) {
    ProgressionInfo.UnlockLevelsAccordingToStars(notifyUnlocks);
  }


  /// <summary>
  /// Never and Always decide outright; otherwise tips show only while that mode's best score is
  /// zero or below, never for Survival, and not for a level without a record.
  /// </summary>
  public bool ShowTipsOnLevel(string name, GameType gameType) {
    TipsShowingOptions tipsShowingOption = Options.TipsShowing;

    if ( tipsShowingOption == TipsShowingOptions.Never ) {
      return false;
    }

    if ( tipsShowingOption == TipsShowingOptions.Always ) {
      return true;
    }

    // else only show if no scores

    LevelUserRecords userRecord = GetLevelInfo(name);

    if ( userRecord == null ) {
      return false;
    }

    bool showTips = false;

    switch ( gameType ) {
      case GameType.NormalGame: showTips = ( userRecord.BestScoreNormal <= 0 ); break;
      case GameType.TimeTrial: showTips = ( userRecord.BestScoreTimeTrial <= 0 ); break;
      case GameType.CoinsGame: showTips = ( userRecord.BestScoreCoinsGame <= 0 ); break;
      case GameType.Survival: showTips = false; break;
      default: break;
    }

    return showTips;
  }

  /// <summary>
  /// Survival has no per-level score, so it reports the top score of the chapter containing the
  /// level; a missing record or an unhandled type gives -1.
  /// </summary>
  public int GetHighestScore(string levelName, GameType gameType) {
    LevelUserRecords userRecordWon = GetLevelInfo(levelName);

    if ( userRecordWon != null ) {
      int score;
      switch ( gameType ) {
        case GameType.NormalGame: score = userRecordWon.BestScoreNormal; break;
        case GameType.TimeTrial: score = userRecordWon.BestScoreTimeTrial; break;
        case GameType.CoinsGame: score = userRecordWon.BestScoreCoinsGame; break;
        case GameType.Survival: {
            SurvivalChapterInfo chapterInfo = GetSurvivalChapterInfo(levelName);
            score = chapterInfo.TopScore;
          }
          break;
        default: score = -1; break;
      }
      return score;
    }

    return -1;
  }

  public int GetAccumulatedHighScores() {
    return ProgressionInfo.AccumulatedTopScores();
  }


  /// <summary>
  /// Brings loaded records in line with LevelManager: drops records for unknown levels, adds blank
  /// ones for positioned levels, reapplies star-based unlocks, sizes survival chapter records to
  /// the chapter count, and makes sure RewardsInfo exists and is checked. Runs at the end of
  /// LoadUserData.
  /// </summary>
  private void CheckLevelInfo() {
    LevelManager levelManager = LevelManager.Instance;

    // remove unused data first
    int levelIndex = 0; 
    // The index advances only when nothing is removed, since RemoveAt shifts the next record into
    // the current slot.
    while ( levelIndex < LevelRecords.Count ) {
      LevelDesc desc = levelManager.GetLevel(LevelRecords[levelIndex].LevelName);
      if ( desc == null ) {
        LevelRecords.RemoveAt(levelIndex);
        continue;
      }
      levelIndex += 1;
    }

    foreach ( LevelDesc desc in levelManager.Levels ) {
      // Levels with a negative LevelPosition get no record.
      if ( desc.LevelPosition < 0 ) {
        continue;
      }

      bool levelExist = LevelRecords.Exists(level => level.LevelName == desc.Name);

      if ( !levelExist ) {
        LevelUserRecords levelInfo = new LevelUserRecords();
        levelInfo.LevelName = desc.Name;
        LevelRecords.Add(levelInfo);
      } else {
        LevelUserRecords level = CollectionUtils.Find(LevelRecords, lvl => lvl.LevelName == desc.Name);
        // A missing or wrong-length array is replaced by four false slots, so that level's earlier
        // unlocks are dropped and come back only through the star pass below.
        if ( level.Unlocked == null || level.Unlocked.Length != 4 ) {
          // If files change format.. we need to add as many firsts
          level.Unlocked = new bool[4];
        }
      }


    }

    // Notifications are off because this runs during loading.
    ProgressionInfo.UnlockLevelsAccordingToStars(false);

    // Check Survival Records
    int numLevels = levelManager.NormalGameLevels.Count;
    // The chapter count rounds up: 23 levels at 5 per chapter gives 4 full chapters plus 1
    // partial, so 5.
    int numChapters = numLevels / LevelManager.NumLevelsPerChapter;
    if ( (numLevels % LevelManager.NumLevelsPerChapter) != 0 ) {
      ++numChapters;
    }

    // first add empty data (if missing)
    while ( ProgressionInfo.SurvivalChapterRecords.Count < numChapters ) {
      // Missing chapters are appended and extra ones trimmed from the end, so existing chapters
      // keep their positions.
      ProgressionInfo.SurvivalChapterRecords.Add(new SurvivalChapterInfo());
    }

    // then remove unused data
    while ( ProgressionInfo.SurvivalChapterRecords.Count > numChapters ) {
      ProgressionInfo.SurvivalChapterRecords.RemoveAt(ProgressionInfo.SurvivalChapterRecords.Count - 1);
    }


    // Always unlock first chapter
    SurvivalChapterInfo firstChapterInfo = ProgressionInfo.SurvivalChapterRecords[0];
    // Reading index 0 needs at least one normal-game level; with none the list is empty here and
    // the indexer throws.
    firstChapterInfo.Unlocked = true;
    
    // RewardsInfo may be null after loading, so a default is created before CheckInfoValid.
    if ( ProgressionInfo.RewardsInfo == null ) {
      ProgressionInfo.RewardsInfo = new RewardsInfo();
    }

    ProgressionInfo.RewardsInfo.CheckInfoValid();
    
  }

  /// <summary>
  /// Owned items are checked against the shop first, then the character configuration against that
  /// corrected inventory.
  /// </summary>
  public void CheckInventory(ShoppingItemsInfo shoppingInfo) {
    EconomyInfo.CheckOwnedItems(shoppingInfo);

    CharacterConfig.CheckValidConfig(EconomyInfo);
  }

  /// <summary>
  /// A null options load keeps the current Options; a null progression load starts a fresh one.
  /// </summary>
  public void LoadUserData() {
    // load all files and read information

    string optionsFile = System.IO.Path.Combine(SaveFolder, OptionsFilename);

    OptionsInfo options = GenericIO<OptionsInfo>.Load(optionsFile);

    if ( options != null ) {
      Options = options;
    }

    string levelsFile = System.IO.Path.Combine(SaveFolder, LevelsInfoFilename);

    UserProgressionInfo progressionInfo = GenericIO<UserProgressionInfo>.Load(levelsFile);

    if ( progressionInfo != null ) {
      ProgressionInfo = progressionInfo;
    } else {
      ProgressionInfo = new UserProgressionInfo();
    }

    // Read from the first stored record before CheckLevelInfo removes or adds records; an empty
    // list gives false.
    HasPlayedTutorial = (LevelRecords.Count > 0)
      && ( (LevelRecords[0].BestScoreNormal > 0) || (LevelRecords[0].BestScoreTimeTrial > 0) );

    CheckLevelInfo();
  }

  public void SaveUserData() {
    // Each save creates SaveFolder if needed, so either can also be called alone.
    SaveOptions();
    SaveLevelRecords();
  }

  public void SaveOptions() {
    string optionsFile = System.IO.Path.Combine(SaveFolder, OptionsFilename);

    if ( !System.IO.Directory.Exists(SaveFolder) ) {
      System.IO.Directory.CreateDirectory(SaveFolder);
    }

    GenericIO<OptionsInfo>.Save(Options, optionsFile);
  }

  public void SaveLevelRecords() {
    string levelsFile = System.IO.Path.Combine(SaveFolder, LevelsInfoFilename);

    if ( !System.IO.Directory.Exists(SaveFolder) ) {
      System.IO.Directory.CreateDirectory(SaveFolder);
    }

    GenericIO<UserProgressionInfo>.Save(ProgressionInfo, levelsFile);
  }

  /// <summary>
  /// Clears progression, then rewards, then saves before raising ResetAchievementsEvent, so
  /// handlers see the reset already on disk.
  /// </summary>
  public void ResetProgress() {
    ProgressionInfo.ResetProgress();

    RewardsInfo.ResetProgress();

    SaveUserData();
    
    if ( ResetAchievementsEvent != null ) {
      ResetAchievementsEvent();
    }

  }

  public void UnlockStoryChapterReward(int chapterIndex) {
    // Inclusive loop: chapter index 2 marks story pages 0, 1 and 2. The notification is posted on
    // every call, even if the pages were already unlocked.
    for ( int i = 0 ; i <= chapterIndex ; ++i ) {
      RewardsInfo.StoryPagesUnlocked[i] = true;
    }

    NotificationsLayer.Instance.CreateNotification("Icons/Notifications/StoryUnlocked", LocalizationManager.Instance["ID_NEW_STORY_PAGE_UNLOCKED"]);
  }

  public void CheckUnlockAllRewards() {
    // Walks every reward value from 0 up to NumRewards, exclusive, and lets RewardsSetupInfo
    // decide which ones this user has earned.
    for ( int i = 0 ; i < (int)RewardEnum.NumRewards ; ++i ) {
      RewardEnum reward = (RewardEnum)i;
      if ( RewardsSetupInfo.Instance.MustUnlockReward(reward, this) ) {
        UnlockReward(reward);
      }
    }
  }

  public void UnlockReward(RewardEnum reward) {
    // Rewards without a case here are ignored.
    switch ( reward ) {
      case RewardEnum.StoryPage1: UnlockStoryChapterReward((int)StoryChapterEnum.Chapter1); break;
      case RewardEnum.StoryPage2: UnlockStoryChapterReward((int)StoryChapterEnum.Chapter2); break;
      case RewardEnum.StoryPage3: UnlockStoryChapterReward((int)StoryChapterEnum.Chapter3); break;
      case RewardEnum.StoryPage4: UnlockStoryChapterReward((int)StoryChapterEnum.Chapter4); break;
      case RewardEnum.StoryPage5: UnlockStoryChapterReward((int)StoryChapterEnum.Chapter5); break;

      case RewardEnum.Postcard1: UnlockReward(RewardType.Postcard, (int)PostcardsEnum.Postcard1); break;
      case RewardEnum.Postcard2: UnlockReward(RewardType.Postcard, (int)PostcardsEnum.Postcard2); break;
      case RewardEnum.Postcard3: UnlockReward(RewardType.Postcard, (int)PostcardsEnum.Postcard3); break;

      case RewardEnum.EnemyInfo1: UnlockReward(RewardType.EnemyInfo, (int)EnemyInfoPagesEnum.EnemyInfo1); break;
      case RewardEnum.EnemyInfo2: UnlockReward(RewardType.EnemyInfo, (int)EnemyInfoPagesEnum.EnemyInfo2); break;
      case RewardEnum.EnemyInfo3: UnlockReward(RewardType.EnemyInfo, (int)EnemyInfoPagesEnum.EnemyInfo3); break;
      case RewardEnum.EnemyInfo4: UnlockReward(RewardType.EnemyInfo, (int)EnemyInfoPagesEnum.EnemyInfo4); break;
      case RewardEnum.EnemyInfo5: UnlockReward(RewardType.EnemyInfo, (int)EnemyInfoPagesEnum.EnemyInfo5); break;
      case RewardEnum.EnemyInfo6: UnlockReward(RewardType.EnemyInfo, (int)EnemyInfoPagesEnum.EnemyInfo6); break;
      case RewardEnum.EnemyInfo7: UnlockReward(RewardType.EnemyInfo, (int)EnemyInfoPagesEnum.EnemyInfo7); break;
      case RewardEnum.EnemyInfo8: UnlockReward(RewardType.EnemyInfo, (int)EnemyInfoPagesEnum.EnemyInfo8); break;
    }
  }

  public void UnlockReward(RewardType reward, int rewardIndex) {
    switch ( reward ) {
      case RewardType.EnemyInfo: UnlockEnemyInfoPage(rewardIndex); break;
      case RewardType.Postcard: UnlockPostcard(rewardIndex); break;
    }
  }

  /// <summary>
  /// Out-of-range indices are ignored; the notification appears only when the page changes from
  /// locked to unlocked.
  /// </summary>
  private void UnlockEnemyInfoPage(int index) {
    if ( index < 0 || index >= RewardsInfo.NumEnemiesInfo ) {
      return;
    }

    if ( !RewardsInfo.EnemiesInfoUnlocked[index] ) {
      RewardsInfo.EnemiesInfoUnlocked[index] = true;
      NotificationsLayer.Instance.CreateNotification("Icons/Notifications/EnemyInfoUnlocked", LocalizationManager.Instance["ID_NEW_ENEMY_INFO_PAGE_UNLOCKED"]);
    }
  }

  /// <summary>
  /// Same rule as UnlockEnemyInfoPage, checked against the postcard count and flags.
  /// </summary>
  private void UnlockPostcard(int index) {
    if ( index < 0 || index >= RewardsInfo.NumPostcards ) {
      return;
    }

    if ( !RewardsInfo.PostcardsUnlocked[index] ) {
      RewardsInfo.PostcardsUnlocked[index] = true;
      NotificationsLayer.Instance.CreateNotification("Icons/Notifications/PostcardsUnlocked", LocalizationManager.Instance["ID_NEW_POSTCARD_UNLOCKED"]);
    }
  }

  /// <summary>
  /// Rounds up, so any positive score earns at least one credit: 1234 points gives 12.34 and then
  /// 13 credits, 1 point gives 1, and 0 gives 0.
  /// </summary>
  public static int GetCreditsFromScore(int score) {
    float fCredits = ( ScoreToCreditsFactor * score ); // ScoreToCreditsFactor is a constant
    int credits = (int)Math.Ceiling(fCredits);

    return credits;
  }

  /// <summary>
  /// No range check, so a negative value subtracts credits; the total after adding is logged.
  /// </summary>
  public void AddCredits(int credits) {
    EconomyInfo.Credits += credits;
    Log.WriteLine("User Now has " + EconomyInfo.Credits + " credits (after " + credits + " credits where added)");
  }

}
}
