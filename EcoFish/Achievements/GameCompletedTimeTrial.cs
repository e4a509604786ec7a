/*
 * Grants the time-trial completion achievement after a game ends if every level in the normal
 * level list has a best time-trial score above zero. Time trial walks the same level list as
 * adventure mode and reads a different score field from each level's record. The scan stops at the
 * first level without a score, and an empty list grants the achievement.
 */
using System;

using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class GameCompletedTimeTrial : EcoFishAchievement
    {
        public override AchievementType Type
        {
            get { return AchievementType.GameCompletedTimeTrial; }
        }

        public override string Name
        {
            get { return "Game Completed Time Trial"; }
        }

        public override string DescriptionLine1
        {
            get { return "Finish all the levels in all the"; }
        }

        public override string DescriptionLine2
        {
            get { return "chapters in Time Trial"; }
        }

        public override string AchievementId
        {
            get { return "com.lordetia.ecofish.gamecompletetimetrial"; }
        }

        public GameCompletedTimeTrial(AchievementsManager manager)
            : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_TIME_TRIAL_FINISHED"];
        }

        public void OnGameFinished()
        {
            // Skips the scan once the achievement is earned, or when no game is available to read
            // user records from.
            if (IsAchieved || manager.Game == null)
                return;
            
            UserInfo userInfo = manager.Game.UserInfo;
            bool allLevelsCompleted = true;

            LevelManager levelMgr = LevelManager.Instance;
            for (int i = 0; i < levelMgr.NormalGameLevels.Count && allLevelsCompleted != false; ++i)
            {
                LevelUserRecords record = userInfo.GetLevelInfo(levelMgr.NormalGameLevels[i].Name);
                // For example, time-trial scores of 300, 0 and 50 end the loop at the second level
                // with false.
                allLevelsCompleted = record.BestScoreTimeTrial > 0;
            }

            if (allLevelsCompleted)
                Achieved();
        }
    }
}
