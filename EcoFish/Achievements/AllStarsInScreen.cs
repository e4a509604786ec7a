/*
 * Unlocks an achievement when a level is won with three stars. The constructor subscribes
 * OnGameFinished to the manager's GameFinished event. The handler reads the finish info from the
 * manager's current game, which the manager still holds while that event fires.
 */
using System;
using Graphics;
using Logic;
using EcoFishSetupInfo;
using EcoFishGame;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class AllStarsInScreen : EcoFishAchievement
    {
        public override AchievementType Type { get { return AchievementType.AllStarsInScreen; } }

        public override string Name { get { return "All Stars in Level"; } }

        public override string DescriptionLine1 { get { return "Finish a level with all 3 stars"; } }

        public override string DescriptionLine2 { get { return ""; } }


        /// <summary>
        /// Get Id of achievement to pass to third party API.
        /// </summary>
        public override string AchievementId { get { return "com.dalvaro.ecofish.allstarsinscreen"; } }


        public AllStarsInScreen(AchievementsManager manager) : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_LEVEL_COMPLETE_ALL_STARS"];
        }



        public void OnGameFinished()
        {
            if (IsAchieved || manager.Game == null)
                return;

            GameFinishedInfo gameFinishedInfo = manager.Game.SetupInfo.GameFinishedInfo;
            // Both conditions must hold: three stars with any other finish reason does not count,
            // and neither does a win with fewer stars.
            if (gameFinishedInfo.FinishReason == GameFinishReason.PlayerWins && gameFinishedInfo.NumStars == 3)
            {
                Achieved();
            }
        }
    }
}
