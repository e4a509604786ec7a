namespace EcoFish
{
#if WINDOWS || LINUX
    /// <summary>
    /// The main class.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            /// Load Graphics settings
            Graphics.GraphicsSettings.LoadGraphicsSettings();

            using (EcoFish game = new EcoFish())
            {
                game.Run();
            }
        }
    }
#endif
}
