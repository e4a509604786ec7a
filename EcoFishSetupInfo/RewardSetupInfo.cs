/*
 * One reward's unlock rule. RewardsSetupInfo reads MinStars, LevelIndex or ChapterIndex depending
 * on UnlockCriteria, and reads GameMode only for level or chapter criteria.
 */
using System.Xml.Serialization;

namespace EcoFishSetupInfo
{
    public class RewardSetupInfo
    {
        public RewardEnum Reward { get; set; }

        public RewardObtainingType UnlockCriteria { get; set; }

        public int MinStars { get; set; }

        public GameType GameMode { get; set; }

        public int LevelIndex { get; set; }

        public int ChapterIndex { get; set; }

        public RewardSetupInfo()
        {
            Reward = RewardEnum.StoryPage1;
            UnlockCriteria = RewardObtainingType.TotalStars;
            GameMode = GameType.NormalGame;
            // Defaults set high targets: 1000 stars, and level and chapter 100.
            MinStars = 1000;
            LevelIndex = 100;
            ChapterIndex = 100;
        }
    }
}
