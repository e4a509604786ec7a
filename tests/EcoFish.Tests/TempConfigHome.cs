using System;
using System.IO;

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

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
        }
    }
}
