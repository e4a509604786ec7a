/*
 * A singleton holding one unlock rule per reward, in an array indexed by the reward's enum value.
 * FillMissingRewards runs after construction and after every load, so the array always has exactly
 * NumRewards entries and each slot holds the rule for its own reward. MustUnlockReward checks a
 * user against a rule: it ignores rewards the user already has, then compares star totals or
 * checks level and chapter progress. The level-based criteria read level lists from the
 * LevelManager singleton, which must already be loaded.
 */
using System;
using System.Linq;
using Shared.Utils;

namespace EcoFishSetupInfo
{
    public class RewardsSetupInfo
    {
        private static RewardsSetupInfo instance;

        public static RewardsSetupInfo Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Slot i holds the rule whose Reward equals i.
        /// </summary>
        public RewardSetupInfo[] Rewards { get; set; }

        public const string DefaultFilename = "Content/RewardsInfo.xml";

        public RewardsSetupInfo()
        {
            FillMissingRewards();
        }

        public void FillMissingRewards()
        {
            // A null array, e.g. from a null load result, becomes an empty array of the right
            // size, which the last loop fills.
            int numRewards = (int)RewardEnum.NumRewards;
            if (Rewards == null)
            {
                Rewards = new RewardSetupInfo[numRewards];
            }

            if (Rewards.Length != numRewards)
            {
                // When the length is wrong, each old entry moves to the slot of its own Reward;
                // entries outside the range are dropped, and for duplicates the later one wins.
                RewardSetupInfo[] oldRewards = Rewards;
                Rewards = new RewardSetupInfo[numRewards];
                for (int i = 0; i < oldRewards.Length; i++)
                {
                    int reward = (int)oldRewards[i].Reward;
                    if (reward >= 0 && reward < Rewards.Length)
                    {
                        Rewards[reward] = oldRewards[i];
                    }
                }
            }

            // set the additional rewards
            for (int i = 0; i < Rewards.Length; i++)
            {
                // A slot that is empty or holds another reward's rule gets a fresh default rule.
                // For example, with the right length but the rules for rewards 0 and 1 swapped,
                // both slots are reset to defaults rather than swapped back.
                if (Rewards[i] == null || (int)Rewards[i].Reward != i)
                {
                    Rewards[i] = new RewardSetupInfo();
                    Rewards[i].Reward = (RewardEnum)i;
                }
            }

        }

        /// <summary>
        /// Returns null for values outside the array.
        /// </summary>
        public RewardSetupInfo GetRewardInfo(RewardEnum reward)
        {
            int index = (int)reward;
            if ((index < 0) || (index >= Rewards.Length))
            {
                return null;
            }

            return Rewards[index];
        }

        /// <summary>
        /// Returns true only for a reward the user has not unlocked yet but now qualifies for, so
        /// repeated calls do not report earlier unlocks again.
        /// </summary>
        public bool MustUnlockReward(RewardEnum reward, UserInfo user)
        {
            int index = (int)reward;
            if ((index < 0) || (index >= Rewards.Length))
            {
                return false;
            }
            if (user.RewardsInfo.RewardUnlocked(reward))
            {
                return false;
            }

            RewardSetupInfo rewardInfo = Rewards[index];
            return CheckUnlockCriteria(rewardInfo, user);
        }

        private bool CheckUnlockCriteria(RewardSetupInfo reward, UserInfo user)
        {
            bool ret = false;
            // Criteria with no case here return false.
            switch (reward.UnlockCriteria)
            {
                case RewardObtainingType.TotalStars:
                    ret = user.ProgressionInfo.TotalStars() >= reward.MinStars;
                    break;
                case RewardObtainingType.StarsAdventure:
                    // Adventure, time-trial and treasure star counts come from NormalGame,
                    // TimeTrial and CoinsGame respectively.
                    ret = user.ProgressionInfo.TotalStarsGameMode(GameType.NormalGame) >= reward.MinStars;
                    break;
                case RewardObtainingType.StarsTimeTrial:
                    ret = user.ProgressionInfo.TotalStarsGameMode(GameType.TimeTrial) >= reward.MinStars;
                    break;
                case RewardObtainingType.StarsTreasure:
                    ret = user.ProgressionInfo.TotalStarsGameMode(GameType.CoinsGame) >= reward.MinStars;
                    break;
                case RewardObtainingType.FinishLevel:
                    ret = CheckLevelFinished(user, reward.GameMode, reward.LevelIndex);
                    break;
                case RewardObtainingType.FinishAllLevelsOfChapter:
                    ret = CheckAllLevelsFinished(user, reward.GameMode, reward.ChapterIndex);
                    break;
                case RewardObtainingType.UnlockChapter:
                    ret = CheckChapterUnlocked(user, reward.GameMode, reward.ChapterIndex);
                    break;
                default:
                    break;
            }
            return ret;
        }
        
        /// <summary>
        /// LevelIndex is a position in the coins list for CoinsGame and in the normal list for
        /// NormalGame and TimeTrial. A level counts as finished when the user's best score for that
        /// mode is above 0; an unknown index or missing records gives false.
        /// </summary>
        private bool CheckLevelFinished(UserInfo user, GameType gameMode, int levelIndex)
        {
            bool ret = false;
            LevelManager manager = LevelManager.Instance;
            LevelDesc level = null;
            if (gameMode == GameType.CoinsGame)
            {
                level = manager.GetCoinsLevel(levelIndex);
                
            }
            else
            {
                level = manager.GetNormalGameLevel(levelIndex);
            }

            if (level != null)
            {
                LevelUserRecords records = user.ProgressionInfo.GetLevelInfo(level.Name);
                if (records != null)
                {
                    switch (gameMode)
                    {
                        case GameType.NormalGame:
                            ret = records.BestScoreNormal > 0;
                            break;
                        case GameType.TimeTrial:
                            ret = records.BestScoreTimeTrial > 0;
                            break;
                        case GameType.CoinsGame:
                            ret = records.BestScoreCoinsGame > 0;
                            break;
                        default:
                            break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// A chapter covers 15 consecutive entries of the mode's level list: chapter 2 spans
        /// indexes 30 to 44, cut to 30 to 39 if the list has only 40 levels. A chapter starting
        /// past the end, or an unsupported mode, gives false.
        /// </summary>
        private bool CheckAllLevelsFinished(UserInfo user, GameType gameMode, int chapterIndex)
        {
            if (chapterIndex < 0)
            {
                return false;
            }

            LevelManager manager = LevelManager.Instance;
            bool allFinished = false;
            if (gameMode == GameType.CoinsGame)
            {
                int startIndex = chapterIndex * LevelManager.NumLevelsPerChapter;
                int endIndex = Math.Min(startIndex + LevelManager.NumLevelsPerChapter, manager.CoinsGameLevels.Count);
                if (startIndex < endIndex)
                {
                    allFinished = true;
                    // The loop stops at the first level without a positive best score.
                    for (int i = startIndex; allFinished && i < endIndex; i++)
                    {
                        string levelName = manager.CoinsGameLevels[i].Name;
                        allFinished = (user.ProgressionInfo.GetLevelInfo(levelName) != null) && user.ProgressionInfo.GetLevelInfo(levelName).BestScoreCoinsGame > 0;
                    }
                }
            }
            else if (gameMode == GameType.NormalGame || gameMode == GameType.TimeTrial)
            {
                int startIndex = chapterIndex * LevelManager.NumLevelsPerChapter;
                int endIndex = Math.Min(startIndex + LevelManager.NumLevelsPerChapter, manager.NormalGameLevels.Count);
                if (startIndex < endIndex)
                {
                    allFinished = true;
                    for (int i = startIndex; allFinished && i < endIndex; i++)
                    {
                        string levelName = manager.NormalGameLevels[i].Name;
                        if (gameMode == GameType.NormalGame)
                        {
                            allFinished = (user.ProgressionInfo.GetLevelInfo(levelName) != null) && (user.ProgressionInfo.GetLevelInfo(levelName).BestScoreNormal > 0);
                        }
                        else
                        {
                            allFinished = (user.ProgressionInfo.GetLevelInfo(levelName) != null) && (user.ProgressionInfo.GetLevelInfo(levelName).BestScoreTimeTrial > 0);
                        }
                    }
                }
            }

            return allFinished;
        }

        private bool CheckChapterUnlocked(UserInfo user, GameType gameMode, int chapterIndex)
        {
            if (chapterIndex < 0)
            {
                return false;
            }

            // Whether a chapter is unlocked comes from the user's progression data.
            return user.ProgressionInfo.IsChapterUnlocked(gameMode, chapterIndex);
        }



        /// <summary>
        /// The constructor already fills default rules, so Instance is usable before Load.
        /// </summary>
        public static void Create()
        {
            if (instance == null)
            {
                instance = new RewardsSetupInfo();
            }
        }

        public static void Destroy()
        {
            instance = null;
        }

        public void Load()
        {
            Load(DefaultFilename);
        }

        public void Load(string filename)
        {
            // A null load result is replaced with defaults by FillMissingRewards.
            Rewards = GenericIO<RewardSetupInfo[]>.Load(filename);
            FillMissingRewards();
        }

        public void Save()
        {
            // Always writes to DefaultFilename, even when Load was given another path; the save
            // result is not returned.
            GenericIO<RewardSetupInfo[]>.Save(Rewards, DefaultFilename);
        }

    }
}
