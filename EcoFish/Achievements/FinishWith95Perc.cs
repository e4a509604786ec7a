/*
 * Unlocks an achievement when the player wins with at least 95 percent of the canvas covered.
 * GameStarted subscribes to the InGameUI win event, GameFinished removes the handler, and the
 * coverage ratio is read from the game's canvas at the moment the win is raised.
 */
using System;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class FinishWith95Perc : EcoFishAchievement
    {
        #region Members

        EcoFishGame.InGameUI inGameUI;

        #endregion

        #region Properties

        public override AchievementType Type { get { return AchievementType.FinishWith95Perc; } }
        public override string Name { get { return "Finish with 95% Covered"; } }
        public override string DescriptionLine1 { get { return "..."; } }
        public override string DescriptionLine2 { get { return "..."; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.finishwith95perc"; } }

        #endregion

        #region Constructor & Destructor

        public FinishWith95Perc(AchievementsManager manager)
            : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_FINISH_WITH_95_PERC"];
        }

        #endregion

        #region Events

        public void OnGameStarted()
        {
            if (IsAchieved || manager.Game == null)
            {
                inGameUI = null;
                return;
            }

            inGameUI = manager.Game.InGameUI;
            // The handler is attached only when the achievement is still open and a game exists,
            // so an already achieved one does no work on wins.
            inGameUI.WinGameEvent += new EcoFishGame.InGameUIDelegate(OnWinGame);
        }

        public void OnGameFinished()
        {
            if (inGameUI != null)
            {
                inGameUI.WinGameEvent -= new EcoFishGame.InGameUIDelegate(OnWinGame);
            }

            inGameUI = null;
        }

        public void OnWinGame(object sender)
        {
            if (manager.Game == null)
            {
                return;
            }

            int covered = manager.Game.Canvas.CoveredArea;
            int total = manager.Game.Canvas.TotalArea;
            // Both areas are cast to float before dividing, since integer division would truncate
            // any partial coverage to 0. For example, 950 of 1000 gives 0.95 and passes, while 949
            // gives 0.949 and does not.
            float percenatge = (float)covered / (float)total;
            if (percenatge >= 0.95f)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}
