using System;
using System.IO;
using Shared.Utils;

namespace Graphics
{
    /// <summary>
    /// Graphics detail levels, from cheapest to best looking. The order matters: descriptors
    /// compare their level of detail against (int)GraphicsDetailLevel.
    /// </summary>
    public enum GraphicsDetail
    {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// Screen and detail settings. They are read once at start-up, before the game window is
    /// built, and saved from the options screen into the folder of the game's other saves.
    /// </summary>
    public static class GraphicsSettings
    {
        public const string SettingsFilename = "GraphicsSettings.xml";

        public const int DefaultScreenResolutionX = 1280;
        public const int DefaultScreenResolutionY = 720;

        public static int ScreenResolutionX { get; set; }
        public static int ScreenResolutionY { get; set; }
        public static bool Fullscreen { get; set; }
        public static GraphicsDetail GraphicsDetailLevel { get; set; }

        /// <summary>
        /// Prefix of the character texture names. The character art is one set for every detail
        /// level, so it is empty.
        /// </summary>
        public static string GraphicsDetailCharacterPrefix
        {
            get { return ""; }
        }

        /// <summary>
        /// The file beside the user's other saves (ApplicationData/EcoFish).
        /// </summary>
        private static string SettingsFile
        {
            get
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
                folder = Path.Combine(folder, "EcoFish");
                return Path.Combine(folder, SettingsFilename);
            }
        }

        static GraphicsSettings()
        {
            SetDefaults();
        }

        private static void SetDefaults()
        {
            ScreenResolutionX = DefaultScreenResolutionX;
            ScreenResolutionY = DefaultScreenResolutionY;
            Fullscreen = false;
            GraphicsDetailLevel = GraphicsDetail.High;
        }

        /// <summary>
        /// A missing or unreadable file gives the defaults: 1280x720, windowed, high detail.
        /// </summary>
        public static void LoadGraphicsSettings()
        {
            SaveInfo info = GenericIO<SaveInfo>.Load(SettingsFile);
            if (info == null)
            {
                SetDefaults();
                return;
            }

            ScreenResolutionX = info.ScreenResolutionX;
            ScreenResolutionY = info.ScreenResolutionY;
            Fullscreen = info.Fullscreen;
            GraphicsDetailLevel = info.GraphicsDetailLevel;
        }

        public static void SaveGraphicsSettings()
        {
            SaveInfo info = new SaveInfo();
            info.ScreenResolutionX = ScreenResolutionX;
            info.ScreenResolutionY = ScreenResolutionY;
            info.Fullscreen = Fullscreen;
            info.GraphicsDetailLevel = GraphicsDetailLevel;
            // Save creates the folder of the file when it is missing.
            GenericIO<SaveInfo>.Save(info, SettingsFile);
        }

        public class SaveInfo
        {
            public int ScreenResolutionX;
            public int ScreenResolutionY;
            public bool Fullscreen;
            public GraphicsDetail GraphicsDetailLevel;
        }
    }
}
