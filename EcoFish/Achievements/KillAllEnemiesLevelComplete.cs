/*
 * Unlocks an achievement when the player wins a normal game on a level whose finishing condition
 * is to kill all enemies. The level kind is recorded at GameStarted, and the check on GameFinished
 * combines that flag with the finish info stored in the game's setup.
 */
using System;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class KillAllEnemiesLevelComplete : EcoFishAchievement
    {
        #region Members

        bool isKillAllEnemiesLevel;

        #endregion

        #region Properties

        public override AchievementType Type { get { return AchievementType.KillAllEnemysLevelComplete; } }
        public override string Name { get { return "Adventure Screen Cleared"; } }
        public override string DescriptionLine1 { get { return "Finish a level for the first time"; } }
        public override string DescriptionLine2 { get { return "in Adventure Mode"; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.killallenemieslevelcomplete"; } }

        #endregion

        #region Constructors & Destructors

        public KillAllEnemiesLevelComplete(AchievementsManager manager)
            : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_KILL_ALL_ENEMIES_LEVEL"];
        }

        #endregion

        #region Events

        public void OnGameStarted()
        {
            // A null Level counts as not qualifying, so the flag is false for games set up without
            // a level.
            isKillAllEnemiesLevel = manager.Game.SetupInfo.Level != null && manager.Game.SetupInfo.Level.FinishingCondition == LevelFinishCondition.KillAllEnemies;
        }

        public void OnGameFinished()
        {
            if (IsAchieved || manager.Game == null || !isKillAllEnemiesLevel)
            {
                return;
            }

            GameFinishedInfo gameFinishedInfo = manager.Game.SetupInfo.GameFinishedInfo;
            // Both the win and the normal game type are required; a kill-all level won in time
            // trial or coins mode does not count.
            if (gameFinishedInfo.FinishReason == GameFinishReason.PlayerWins && gameFinishedInfo.GameType == GameType.NormalGame)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}
