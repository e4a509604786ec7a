/*
 * Grants the chapter-one achievement after a game ends if every level in the first chapter of the
 * normal (adventure) level list has a recorded score. The manager's GameFinished event triggers
 * the check, and EcoFishStateMachine notifies the manager when it leaves the game state.
 */
using System;

using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    /// <summary>
    /// An achievement that gets unlocked if the player finishes the first chapter in Adventure mode.
    /// </summary>
    public class Chapter1Completed : EcoFishAchievement
    {
        public override AchievementType Type
        {
            get { return AchievementType.Chapter1Completed; }
        }

        public override string Name
        {
            get { return "Chapter 1 Finished"; }
        }

        public override string DescriptionLine1
        {
            get { return "Finish the first chapter in"; }
        }

        public override string DescriptionLine2
        {
            get { return "Adventure mode"; }
        }

        public override string AchievementId
        {
            get { return "com.lordetia.ecofish.chapter1complete"; }
        }

        public Chapter1Completed(AchievementsManager manager)
            : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_CHAPTER1_COMPLETE"];
        }

        public void OnGameFinished()
        {
            // Once the achievement is earned, or when there is no game to read records from, there
            // is nothing to check.
            if (IsAchieved || manager.Game == null)
                return;
            
            UserInfo userInfo = manager.Game.UserInfo;

            bool allLevelsCompleted = true;

            LevelManager levelMgr = LevelManager.Instance;
            // Only the first NumLevelsPerChapter entries of NormalGameLevels count as chapter one,
            // so the list must hold at least that many. The loop stops at the first level without
            // a score.
            for (int i = 0; i < LevelManager.NumLevelsPerChapter && allLevelsCompleted != false; ++i)
            {
                LevelUserRecords record = userInfo.GetLevelInfo(levelMgr.NormalGameLevels[i].Name);
                // A best normal score above zero counts as finished. For example, scores of 150, 0
                // and 90 end the loop at the second level with false.
                allLevelsCompleted = record.BestScoreNormal > 0;
            }

            if (allLevelsCompleted)
                Achieved();
        }
    }
}
