using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Shared.Utils;

namespace EcoFish.Tests
{
    /// <summary>
    /// A fresh temporary XDG_CONFIG_HOME while it lives: the game's saves go to
    /// ApplicationData/EcoFish, and ApplicationData follows XDG_CONFIG_HOME once the folder exists.
    /// Dispose puts the old value back and deletes the folder.
    /// </summary>
    public sealed class TempConfigHome : IDisposable
    {
        private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "EcoFishTests" + Guid.NewGuid().ToString("N"));

        public TempConfigHome()
        {
            Directory.CreateDirectory(Path);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path);
        }

        /// <summary>
        /// Waits (up to 200 x 25 ms) for the achievements list saved on a background worker to
        /// satisfy done; false if it never does.
        /// </summary>
        public bool WaitForSavedAchievements(Func<List<AchievementType>, bool> done)
        {
            string file = System.IO.Path.Combine(Path, AchievementsManager.AchievementsFilename);
            for (int i = 0; i < 200; ++i)
            {
                List<AchievementType> saved = GenericIO<List<AchievementType>>.Load(file);
                if (saved != null && done(saved))
                    return true;
                Thread.Sleep(25);
            }
            return false;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
        }
    }
}
