/*
 * Grants the adventure-completion achievement after a game ends if every level in the normal level
 * list has a best normal score above zero. The manager's GameFinished event triggers the scan,
 * which stops at the first level without a score. An empty level list leaves the flag true and
 * grants the achievement.
 */
using System;

using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class GameCompletedNormal : EcoFishAchievement
    {
        public override AchievementType Type
        {
            get { return AchievementType.GameCompletedNormal; }
        }

        public override string Name
        {
            get { return "Game Completed Adventure Mode"; }
        }

        public override string DescriptionLine1
        {
            get { return "Finish all the levels in all the"; }
        }

        public override string DescriptionLine2
        {
            get { return "chapters in Adventure Mode"; }
        }

        public override string AchievementId
        {
            get { return "com.lordetia.ecofish.gamecompletenormal"; }
        }

        public GameCompletedNormal(AchievementsManager manager)
            : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_ADVENTURE_MODE_FINISHED"];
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
                // For example, best scores of 200, 80 and 0 end the loop at the third level with
                // false, so nothing is granted.
                allLevelsCompleted = record.BestScoreNormal > 0;
            }

            if (allLevelsCompleted)
                Achieved();
        }
    }
}
