/*
 * Unlocks the chapter two achievement once the user's records hold a positive normal best score
 * for every level in the second block of NormalGameLevels. The check runs on each GameFinished
 * raised by the manager and is skipped once achieved or when no game is set.
 */
using System;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class Chapter2Completed : EcoFishAchievement
    {
        #region Properties

        public override AchievementType Type { get { return AchievementType.Chapter2Completed; } }
        public override string Name { get { return "Chapter 2 Finished"; } }
        public override string DescriptionLine1 { get { return "Finish the second chapter in"; } }
        public override string DescriptionLine2 { get { return "Adventure mode"; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.chapter2complete"; } }

        #endregion

        #region Constructor & Destructor

        public Chapter2Completed(AchievementsManager manager)
            : base(manager)
        {
            this.manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_CHAPTER2_COMPLETE"];
        }

        #endregion

        #region Events

        public void OnGameFinished()
        {
            if (IsAchieved || manager.Game == null)
            {
                return;
            }

            UserInfo userInfo = manager.Game.UserInfo;

            // Pick all the levels in the second chapter
            bool secondChapterCompleted = true;
            LevelManager lm = LevelManager.Instance;
            // Chapter two spans indices NumLevelsPerChapter up to 2 * NumLevelsPerChapter - 1;
            // with 10 levels per chapter that is 10 through 19. The loop stops at the first level
            // lacking a positive normal best score, and a best score of 0 counts as not finished.
            for (int i = LevelManager.NumLevelsPerChapter; i < 2 * LevelManager.NumLevelsPerChapter && secondChapterCompleted != false; i++)
            {
                LevelUserRecords lur = userInfo.GetLevelInfo(lm.NormalGameLevels[i].Name);
                secondChapterCompleted = lur.BestScoreNormal > 0;
            }

            if (secondChapterCompleted)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}
