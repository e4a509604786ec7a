/*
 * Unlocks an achievement when the player wins while at least four enemies are still alive.
 * GameStarted keeps the game's InGameUI and subscribes to its win event, GameFinished detaches it,
 * and the count is taken inside the win handler, at the moment the win is raised rather than after
 * the game ends.
 */
using System;
using Shared.Localization;
using EcoFishGame;
using Logic;

namespace EcoFish.Achievements
{
    public class FinishWith4Enemies : EcoFishAchievement
    {
        #region Members

        /// <summary>
        /// Held only between GameStarted and GameFinished so the win handler can be removed from
        /// the same UI it was added to.
        /// </summary>
        InGameUI inGameUI;

        #endregion

        #region Properties

        public override AchievementType Type { get { return AchievementType.FinishWith4Enemies; } }
        public override string Name { get { return "Finish with 4 Enemies"; } }
        public override string DescriptionLine1 { get { return "Finish a game in any game mode"; } }
        public override string DescriptionLine2 { get { return "with 4 enemies left on the screen"; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.finishwith4enemies"; } }

        #endregion

        #region Constructor & Destructor

        public FinishWith4Enemies(AchievementsManager manager)
            : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_FINISH_WITH_4_ENEMIES"];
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
            inGameUI.WinGameEvent += new InGameUIDelegate(OnWinGame);
        }

        public void OnGameFinished()
        {
            if (inGameUI != null)
            {
                inGameUI.WinGameEvent -= new InGameUIDelegate(OnWinGame);
            }

            inGameUI = null;
        }

        public void OnWinGame(object sender)
        {
            if (manager.Game == null)
            {
                return;
            }

            int numEnemies = 0;
            EnemiesManager enemiesManager = manager.Game.EnemiesManager;
            // Walks every slot in the EnemiesManager and counts only enemies that
            // BaseEnemy.IsActiveEnemy accepts and that are not dead; for example, six slots with
            // two dead and one inactive leave three, which is not enough.
            for (int i = 0; i < enemiesManager.NumEnemies; i++)
            {
                BaseEnemy enemy = enemiesManager.GetEnemy(i);
                bool active = BaseEnemy.IsActiveEnemy(enemy);
                if (active && !enemy.Dead)
                {
                    numEnemies++;
                }
            }

            if(numEnemies >= 4)
            {
                Achieved();
            }
        }

        #endregion
    }
}
