/*
 * Unlocks an achievement the first time the player wins any game whose type is time trial, as
 * reported by the finish info in the game's setup when GameFinished is raised. It keeps no
 * per-game state, so it only subscribes to GameFinished.
 */
using System;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class ScreenClearedTimeTrial : EcoFishAchievement
    {
        #region Properties

        public override AchievementType Type { get { return AchievementType.ScreenClearedTimeTrial; } }
        public override string Name { get { return "Time Trial Screen Cleared"; } }
        public override string DescriptionLine1 { get { return "Finish a level for the first time"; } }
        public override string DescriptionLine2 { get { return "in Time Trial"; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.screenclearedtimetrial"; } }

        #endregion

        #region Constructor & Destructor

        public ScreenClearedTimeTrial(AchievementsManager manager)
            : base(manager)
        {
            this.manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_SCREEN_CLEARED_TIME_TRIAL"];
        }

        #endregion

        #region Events

        public void OnGameFinished()
        {
            if (IsAchieved || manager.Game == null)
            {
                return;
            }

            GameFinishedInfo gameFinishedInfo = manager.Game.SetupInfo.GameFinishedInfo;
            // A loss, or a win in any other game type, leaves the achievement open for a later
            // game.
            if (gameFinishedInfo.FinishReason == GameFinishReason.PlayerWins && gameFinishedInfo.GameType == GameType.TimeTrial)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}
