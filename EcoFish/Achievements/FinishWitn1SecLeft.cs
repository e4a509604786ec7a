/*
 * Unlocks an achievement when a Time Trial game is won with under one and a half seconds left. The
 * win is seen through the in-game UI rather than the manager's events. OnGameStarted attaches
 * OnWinGame to the current game's InGameUI only while the achievement is still open.
 * OnGameFinished detaches it and drops the reference.
 */
using System;
using Graphics;
using Logic;
using EcoFishSetupInfo;
using EcoFishGame;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class FinishWitn1SecLeft : EcoFishAchievement
    {
        /// <summary>
        /// The UI whose win event this object is attached to; null outside a game or when no
        /// handler was attached.
        /// </summary>
        InGameUI inGameUI;


        public override AchievementType Type { get { return AchievementType.FinishWitn1SecLeft; } }

        public override string Name { get { return "Finish with 1 sec Left"; } }

        public override string DescriptionLine1 { get { return "Finish a game in Time Trial"; } }

        public override string DescriptionLine2 { get { return "with only one second left"; } }


        /// <summary>
        /// Get Id of achievement to pass to third party API.
        /// </summary>
        public override string AchievementId { get { return "com.lordetia.ecofish.finishwith1secleft"; } }


        public FinishWitn1SecLeft(AchievementsManager manager) : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_1_SEC_LEFT"];
        }

        public void OnGameStarted()
        {
            if (IsAchieved || manager.Game == null)
            {
                inGameUI = null;
                return;
            }

            inGameUI = manager.Game.InGameUI;
            inGameUI.WinGameEvent += new InGameUIDelegate(OnWinGame);
        }

        public void OnGameFinished()
        {
            if (inGameUI != null)
            {
                // A newly built delegate removes the earlier one because delegates with the same
                // method and target compare equal.
                inGameUI.WinGameEvent -= new InGameUIDelegate(OnWinGame);
            }

            inGameUI = null;
        }



        public void OnWinGame(Object sender)
        {
            if (IsAchieved || manager.Game == null)
                return;

            if (manager.Game.GameType == GameType.TimeTrial)
            {
                // Example: 1.2 seconds left unlocks it, while exactly 1.5 does not.
                if (manager.Game.TimeLeft < 1.5f)
                {
                    Achieved();
                }
            }
        }
    }
}
