/*
 * Unlocks an achievement when the player wins a normal game on a level whose finishing condition
 * is to kill a particular enemy. The level kind is recorded at GameStarted, and the check on
 * GameFinished combines that flag with the finish info stored in the game's setup.
 */
using System;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class KillEnemyLevelComplete : EcoFishAchievement
    {
        #region Members

        bool isKillEnemyLevel;

        #endregion

        #region Properties

        public override AchievementType Type { get { return AchievementType.KillEnemyLevelComplete; } }
        public override string Name { get { return "Adventure Screen Cleared"; } }
        public override string DescriptionLine1 { get { return "Finish a level for the first time"; } }
        public override string DescriptionLine2 { get { return "in Adventure Mode"; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.killenemylevelcomplete"; } }

        #endregion

        #region Constructors & Destructors

        public KillEnemyLevelComplete(AchievementsManager manager)
            : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_KILL_CONCRETE_ENEMY_LEVEL"];
        }

        #endregion

        #region Events

        public void OnGameStarted()
        {
            // A null Level counts as not qualifying, so the flag is false for games set up without
            // a level.
            isKillEnemyLevel = manager.Game.SetupInfo.Level != null && manager.Game.SetupInfo.Level.FinishingCondition == LevelFinishCondition.KillParticularEnemy; 
        }

        public void OnGameFinished()
        {
            if (IsAchieved || manager.Game == null || !isKillEnemyLevel)
            {
                return;
            }

            GameFinishedInfo gameFinishedInfo = manager.Game.SetupInfo.GameFinishedInfo;
            // Both the win and the normal game type are required; such a level won in time trial
            // or coins mode does not count.
            if (gameFinishedInfo.FinishReason == GameFinishReason.PlayerWins && gameFinishedInfo.GameType == GameType.NormalGame)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}
