/*
 * Unlocks an achievement when the player wins a level whose finishing condition is to kill a
 * particular enemy while killing exactly one enemy in total. GameStarted resets the kill count,
 * records whether the level is of that kind and subscribes to player 0's kill event; each kill
 * adds one; GameFinished detaches the handler and then judges the count and the finish reason.
 */
using System;
using Logic;
using Shared.Localization;
using EcoFishSetupInfo;

namespace EcoFish.Achievements
{
    public class FinishKillingJustTheEnemy : EcoFishAchievement
    {
        #region Members

        Player player;
        /// <summary>
        /// Counts kills by player 0 since the last GameStarted that got past the early return.
        /// </summary>
        int numEnemiesKilled;
        bool isKillEnemyLevel;

        #endregion

        #region Properties

        public override AchievementType Type { get { return AchievementType.FinishKillingJustTheEnemy; } }
        public override string Name { get { return "Enemy Killed"; } }
        public override string DescriptionLine1 { get { return "Finish a level killing just the target enemy"; } }
        public override string DescriptionLine2 { get { return ""; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.finishkillingjusttheenemy"; } }

        #endregion

        #region Constructor & Destructors

        public FinishKillingJustTheEnemy(AchievementsManager manager)
            : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_KILL_JUST_THE_ENEMY"];
        }

        #endregion

        #region Events

        public void OnGameStarted()
        {
            if (IsAchieved || manager.Game == null)
            {
                player = null;
                return;
            }

            // Reset each game, since the field outlives a single game.
            numEnemiesKilled = 0;
            isKillEnemyLevel = manager.Game.SetupInfo.Level.FinishingCondition == LevelFinishCondition.KillParticularEnemy;

            player = manager.Game.PlayerManager.GetPlayer(0);
            player.PlayerKillsEnemyEvent += new PlayerDelegate(OnPlayerKillsEnemy);
        }

        public void OnGameFinished()
        {
            if (player != null)
            {
                player.PlayerKillsEnemyEvent -= new PlayerDelegate(OnPlayerKillsEnemy);
            }

            player = null;

            // Example: on a kill-particular-enemy level, killing only the target gives a count of
            // 1 and qualifies on a win, while killing one other enemy as well gives 2 and fails.
            if (isKillEnemyLevel && numEnemiesKilled == 1) // Kill just one enemy, that is, the concrete one
            {
                GameFinishedInfo gameFinishedInfo = manager.Game.SetupInfo.GameFinishedInfo;
                if (gameFinishedInfo.FinishReason == GameFinishReason.PlayerWins)
                {
                    Achieved();
                }
            }
        }

        public void OnPlayerKillsEnemy(object sender)
        {
            ++numEnemiesKilled;
        }
        
        #endregion
    }
}
