/*
 * Unlocks an achievement the first time the local player kills an enemy. On GameStarted it looks
 * up player 0 and listens to its kill event, and on GameFinished it stops listening and forgets
 * the player, so the handler is attached for one game at a time.
 */
using System;
using Logic;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class EnemyKilled : EcoFishAchievement
    {
        #region Members

        Player player;

        #endregion

        #region Properties

        public override AchievementType Type { get { return AchievementType.EnemyKilled; } }
        public override string Name { get { return "Enemy Killed"; } }
        public override string DescriptionLine1 { get { return "Kill your first enemy"; } }
        public override string DescriptionLine2 { get { return ""; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.enemykilled"; } }

        #endregion

        #region Constructor & Destructors

        public EnemyKilled(AchievementsManager manager)
            : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_ENEMY_KILLED"];
        }

        #endregion

        #region Events

        public void OnGameStarted()
        {
            if (IsAchieved || manager.Game == null)
            {
                // Clearing player here keeps OnGameFinished from unsubscribing from a player of an
                // earlier game.
                player = null;
                return;
            }

            player = manager.Game.PlayerManager.GetPlayer(0);
            player.PlayerKillsEnemyEvent += new PlayerDelegate(OnPlayerKillsEnemy);
        }

        public void OnGameFinished()
        {
            if (player != null)
            {
                // A new delegate over the same instance and method compares equal to the one added
                // in OnGameStarted, so this removal detaches that handler.
                player.PlayerKillsEnemyEvent -= new PlayerDelegate(OnPlayerKillsEnemy);
            }

            player = null;
        }

        public void OnPlayerKillsEnemy(object sender)
        {
            if (IsAchieved)
            {
                return;
            }

            // As easy as killing the first enemy
            Achieved();
        }
        
        #endregion
    }
}
