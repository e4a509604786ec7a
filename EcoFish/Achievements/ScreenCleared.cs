/*
 * Grants the achievement when a game ends with the player winning in the normal game type. When
 * the manager's GameFinished event fires, it reads the result stored in the setup info's
 * GameFinishedInfo. A loss, or a win in another game type, leaves the achievement open for a later
 * game.
 */
using System;

using EcoFishSetupInfo;
using Shared.Localization;
using EcoFishGame;

namespace EcoFish.Achievements
{
    public class ScreenCleared : EcoFishAchievement
    {
        public override AchievementType Type
        {
            get { return AchievementType.ScreenCleared; }
        }

        public override string Name
        {
            get { return "Adventure Screen Cleared"; }
        }

        public override string DescriptionLine1
        {
            get { return "Finish a level for the first time"; }
        }

        public override string DescriptionLine2
        {
            get { return "in Adventure Mode"; }
        }

        public override string AchievementId
        {
            get { return "com.lordetia.ecofish.screenclearednormal"; }
        }

        public ScreenCleared(AchievementsManager manager) : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_SCREEN_CLEARED"];
        }

        public void OnGameFinished()
        {
            // Once the achievement is earned, later finished games skip the check entirely.
            if (IsAchieved || manager.Game == null)
                return;
            
            GameFinishedInfo gameFinishedInfo = manager.Game.SetupInfo.GameFinishedInfo;
            // Both conditions must hold. A coins-game win or a normal-game loss does not count.
            if (gameFinishedInfo.FinishReason == GameFinishReason.PlayerWins && gameFinishedInfo.GameType == GameType.NormalGame)
                Achieved();
        }
    }
}
