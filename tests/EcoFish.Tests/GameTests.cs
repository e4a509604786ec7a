using System;
using Shared.Localization;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// Achievements: an award earned in play is written to Achievements.xml and comes
    /// back when the game starts again.
    /// </summary>
    public class GameTests : IDisposable
    {
        private readonly TempConfigHome configHome = new TempConfigHome();

        public GameTests()
        {
            LocalizationManager.Create();
            AchievementsManager.Destroy();
        }

        public void Dispose()
        {
            AchievementsManager.Destroy();
            configHome.Dispose();
        }

        [Fact]
        public void EarnedAchievementIsSavedAndLoadedBackOnTheNextStart()
        {
            // First start: no file yet, nothing earned, and the manager is ready for popups.
            AchievementsManager.Create();
            AchievementsManager manager = AchievementsManager.AchievementsMgrInstance;
            Assert.True(manager.AchievementsReady);
            Assert.False(manager[AchievementType.TutorialFinished].IsAchieved);

            // Earning an award marks it and raises AchievementAchieved, which reaches the manager.
            manager[AchievementType.TutorialFinished].IsAchieved = true;
            manager.OnAchievementAchieved(manager[AchievementType.TutorialFinished]);
            Assert.True(configHome.WaitForSavedAchievements(saved => saved.Contains(AchievementType.TutorialFinished)));

            // Next start: the new manager reads the file in its constructor.
            AchievementsManager.Destroy();
            AchievementsManager.Create();
            manager = AchievementsManager.AchievementsMgrInstance;
            Assert.True(manager[AchievementType.TutorialFinished].IsAchieved);
            Assert.False(manager[AchievementType.ScreenCleared].IsAchieved);
        }
    }
}
