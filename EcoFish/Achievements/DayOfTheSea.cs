/*
 * Unlocks an achievement when a game starts on the eighth of June by the machine's local clock.
 * The check hooks the manager's GameStarted event, so only starting a game, not merely running the
 * program, can unlock it.
 */
using System;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class DayOfTheSea : EcoFishAchievement
    {
        #region Properties

        public override AchievementType Type { get { return AchievementType.DayOfTheSeaAchievemnt; } }
        public override string Name { get { return "World Oceans Day"; } }
        public override string DescriptionLine1 { get { return "Play the game the World Oceans Day, that is"; } }
        public override string DescriptionLine2 { get { return "on June the 8th"; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.dayofthesea"; } }

        #endregion

        #region Constructors & Destructors

        public DayOfTheSea(AchievementsManager manager)
            : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_WORLD_OCEANS_DAY"];
        }

        #endregion

        #region Events

        public void OnGameStarted()
        {
            if (IsAchieved || manager.Game == null)
            {
                return;
            }

            // Check the date
            DateTime dateNow = DateTime.Now;
            // DateTime.Now is local time, so the day depends on the device's time zone; both
            // fields must match, so 8 May (day 8, month 5) and 6 August (day 6, month 8) do not
            // count.
            if (dateNow.Day == 8 && dateNow.Month == 6)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}
