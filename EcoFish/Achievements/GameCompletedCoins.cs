/*
 * Unlocks an achievement once every level in LevelManager's CoinsGameLevels has a positive coins
 * game best score in the user's records. The check runs on each GameFinished, whichever mode was
 * just played, and is skipped once achieved or when no game is set.
 */
using System;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class GameCompletedCoins : EcoFishAchievement
    {
        #region Properties

        public override AchievementType Type { get { return AchievementType.GameCompletedCoins; } }
        public override string Name { get { return "Game Completed Time Trial"; } }
        public override string DescriptionLine1 { get { return "Finish all the levels in all the"; } }
        public override string DescriptionLine2 { get { return "chapters in Time Trial"; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.gamecompletecoins"; } }

        #endregion

        #region Constructor & Destructor

        public GameCompletedCoins(AchievementsManager manager)
            : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_COINS_FINISHED"];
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

            bool gameCompleteCoins = true;
            LevelManager lm = LevelManager.Instance;
            // Stops at the first coins level without a positive best score; an empty
            // CoinsGameLevels list leaves the flag true.
            for (int i = 0; i < lm.CoinsGameLevels.Count && gameCompleteCoins != false; i++)
            {
                LevelUserRecords lur = userInfo.GetLevelInfo(lm.CoinsGameLevels[i].Name);
                // A best score of 0 counts as the level not being finished.
                gameCompleteCoins = lur.BestScoreCoinsGame > 0;
            }

            if (gameCompleteCoins)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}
