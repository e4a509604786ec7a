/*
 * Unlocks the all-stars time trial achievement when a game finishes and the saved records show a
 * positive time trial best score and exactly three time trial stars on every normal game level. It
 * subscribes to the manager's GameFinished event in its constructor and then only reads the user's
 * per-level records.
 */
using System;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class AllStarsGameTimeTrial : EcoFishAchievement
    {
        #region Properties

        public override AchievementType Type { get { return AchievementType.AllStarsGameTimeTrial; } }
        public override string Name { get { return "All Stars Time Trial"; } }
        public override string DescriptionLine1 { get { return "Finish the time trial mode with"; } }
        public override string DescriptionLine2 { get { return "all the stars in all the levels"; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.allstarsgametimetrial"; } }

        #endregion

        #region Constructors & Destructors

        public AllStarsGameTimeTrial(AchievementsManager manager)
            : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_ALL_STARS_TIME_TRIAL"];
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

            bool allGold = true;
            LevelManager lm = LevelManager.Instance;
            // The loop condition stops at the first level that fails, so allGold ends false; if
            // NormalGameLevels is empty the loop never runs and allGold stays true, which unlocks
            // the achievement.
            for (int i = 0; i < lm.NormalGameLevels.Count && allGold != false; ++i)
            {
                LevelUserRecords lur = userInfo.GetLevelInfo(lm.NormalGameLevels[i].Name);
                allGold = lur.BestScoreTimeTrial > 0 && lur.StarsTimeTrial == 3;
            }

            if (allGold)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}
