/*
 * Grants the achievement when the player wins while at least one enemy of type EnemyType.Worm is
 * still alive. It subscribes to the in-game UI's win event when a game starts and unsubscribes
 * when the game finishes. As a result, the inGameUI field holds a UI only while an unearned game
 * is running.
 */
using System;

using EcoFishGame;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    /// <summary>
    /// Finish with crab. An achievement that gets given when the
    /// player wins a game while having one crab still alive.
    /// </summary>
    public class FinishWithCrab : EcoFishAchievement
    {
        /// <summary>
        /// The UI whose WinGameEvent currently has OnWinGame attached; null when no subscription is
        /// held.
        /// </summary>
        InGameUI inGameUI;

        public override AchievementType Type
        {
            get { return AchievementType.FinishWithCrab; }
        }

        public override string Name
        {
            get { return "Finish with a Crab"; }
        }

        public override string DescriptionLine1
        {
            get { return "Finish a game in any game mode"; }
        }

        public override string DescriptionLine2
        {
            get { return "with one crab still remaining"; }
        }

        public override string AchievementId
        {
            get { return "com.lordetia.ecofish.finishwithcrab"; }
        }

        public FinishWithCrab(AchievementsManager manager)
            : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_FINISH_WITH_CRAB"];
        }

        public void OnGameStarted()
        {
            if (IsAchieved || manager.Game == null)
            {
                // Clearing the field here stops OnGameFinished from unsubscribing from a UI that
                // this call never subscribed to.
                inGameUI = null;
                return;
            }

            inGameUI = manager.Game.InGameUI;
            inGameUI.WinGameEvent += new InGameUIDelegate(OnWinGame);
        }

        public void OnGameFinished()
        {
            // A new delegate with the same target and method compares equal, so -= removes the
            // handler added in OnGameStarted.
            if (inGameUI != null)
                inGameUI.WinGameEvent -= new InGameUIDelegate(OnWinGame);
            inGameUI = null;
        }

        public void OnWinGame(object sender)
        {
            if (manager.Game == null)
                return;

            int numCrabs = 0;

            Logic.EnemiesManager enemyMgr = manager.Game.EnemiesManager;
            // Walks every enemy index from 0 to NumEnemies - 1 and counts the enemies of the
            // checked type that are not marked Dead. For example, two such enemies with one dead
            // give a count of 1, which is enough.
            for (int i = 0; i < enemyMgr.NumEnemies; ++i)
            {
                Logic.BaseEnemy enemy = enemyMgr.GetEnemy(i);

                bool isCrab = enemy.Type == EnemyType.Worm;
                if (isCrab && !enemy.Dead)
                    ++numCrabs;
            }

            if (numCrabs >= 1)
                Achieved();
        }
    }
}
