using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Shared.Localization;
using Shared.Utils;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// Achievements (job 35): an award earned in play is written to Achievements.xml and comes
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

        private static string AchievementsPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                    AchievementsManager.AchievementsFilename);
            }
        }

        /// <summary>
        /// Waits for the background save to write the list holding the given type.
        /// </summary>
        private static bool WaitForSavedAchievement(AchievementType type)
        {
            for (int i = 0; i < 200; ++i)
            {
                List<AchievementType> saved = GenericIO<List<AchievementType>>.Load(AchievementsPath);
                if (saved != null && saved.Contains(type))
                    return true;
                Thread.Sleep(25);
            }
            return false;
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
            Assert.True(WaitForSavedAchievement(AchievementType.TutorialFinished));

            // Next start: the new manager reads the file in its constructor.
            AchievementsManager.Destroy();
            AchievementsManager.Create();
            manager = AchievementsManager.AchievementsMgrInstance;
            Assert.True(manager[AchievementType.TutorialFinished].IsAchieved);
            Assert.False(manager[AchievementType.ScreenCleared].IsAchieved);
        }
    }
}
