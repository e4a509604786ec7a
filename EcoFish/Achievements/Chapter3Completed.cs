/*
 * Unlocks the chapter three achievement once the user's records hold a positive normal best score
 * for every level in the third block of NormalGameLevels. The check runs on each GameFinished
 * raised by the manager and is skipped once achieved or when no game is set.
 */
using System;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class Chapter3Completed : EcoFishAchievement
    {
        #region Properties

        public override AchievementType Type { get { return AchievementType.Chapter3Completed; } }
        public override string Name { get { return "Chapter 3 Finished"; } }
        public override string DescriptionLine1 { get { return "Finish the third chapter in"; } }
        public override string DescriptionLine2 { get { return "Adventure mode"; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.chapter3complete"; } }

        #endregion

        #region Constructor & Destructor

        public Chapter3Completed(AchievementsManager manager)
            : base(manager)
        {
            this.manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_CHAPTER3_COMPLETE"];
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

            // Pick all the levels in the third chapter
            bool thirdChapterCompleted = true;
            LevelManager lm = LevelManager.Instance;
            // Chapter three spans indices 2 * NumLevelsPerChapter up to 3 * NumLevelsPerChapter -
            // 1; with 10 levels per chapter that is 20 through 29. The loop stops at the first
            // level lacking a positive normal best score, and a best score of 0 counts as not
            // finished.
            for (int i = 2 * LevelManager.NumLevelsPerChapter; i < 3 * LevelManager.NumLevelsPerChapter && thirdChapterCompleted != false; i++)
            {
                LevelUserRecords lur = userInfo.GetLevelInfo(lm.NormalGameLevels[i].Name);
                thirdChapterCompleted = lur.BestScoreNormal > 0;
            }

            if (thirdChapterCompleted)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}
