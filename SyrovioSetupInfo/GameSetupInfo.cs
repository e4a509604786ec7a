using Microsoft.Xna.Framework.Graphics;
using Shared.Graphics;
using Shared.Input;
using Microsoft.Xna.Framework.Content;

namespace SyrovioSetupInfo
{
    /// <summary>
    /// Holds the devices, managers and choices a game session needs; the level itself is looked up
    /// by name on each access.
    /// </summary>
    public class GameSetupInfo
    {
        /// <summary>
        /// Upper bound enforced by the NumPlayers setter.
        /// </summary>
        public const int MaxPlayers = 2;


        /// <summary>
        /// Graphics device
        /// </summary>
        public GraphicsDevice Graphics { get; set; }

        /// <summary>
        /// Content to use by the system
        /// </summary>
        public ContentManager Content { get; set; }

        /// <summary>
        /// Stuff to manage the user
        /// </summary>
        public UserInfo User { get; set; }

        /// <summary>
        /// Helps draw primitives and lots of things
        /// </summary>
        public DrawHelper Drawer { get; set; }

        /// <summary>
        /// The input manager
        /// </summary>
        public InputManager InputManager { get; set; }

        /// <summary>
        /// The width for render targets
        /// </summary>
        public int RenderTargetWidth { get; set; }

        /// <summary>
        /// The height for render targets
        /// </summary>
        public int RenderTargetHeight { get; set; }

        /// <summary>
        /// The setup info for player 1 (ALWAYS valid)
        /// </summary>
        public PlayerSetupInfo PlayerSetupInfo { get; set; }

        /// <summary>
        /// Starts at one player; PlayerSetupInfo, built in the constructor, holds player 1's setup.
        /// </summary>
        private int numPlayers = 1;
        public int NumPlayers
        {
            get
            {
                return this.numPlayers;
            }
            set
            {
                // Values outside 0 to MaxPlayers are ignored and the previous count stays, so
                // setting 3 leaves it at whatever it was; 0 is accepted.
                if (value >= 0 && value <= GameSetupInfo.MaxPlayers)
                    this.numPlayers = value;
            }
        }
       
        /// <summary>
        /// The game type
        /// </summary>
        public GameType GameType { get; set; }

        /// <summary>
        /// Whether it's a tutorial level or not
        /// </summary>
        public bool IsTutorial { get; set; }

        /// <summary>
        /// The set of levels that this game belongs to
        /// </summary>
        public int LevelSet { get; set; }

        /// <summary>
        /// The level name for this game
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// The actual level descriptor, looked up by the LevelName parameter above. 
        /// The setter has no effect
        /// </summary>
        public virtual LevelDesc Level
        {
            get
            {
                // Looked up again on every read, so renaming LevelName changes the result, and an
                // unknown name gives whatever GetLevel returns.
                return LevelManager.Instance.GetLevel(LevelName);
            }
            // Left empty so assignments are discarded; change LevelName to choose a different
            // level.
            set
            {
                
            }
        }

        /// <summary>
        /// Data for the game finished sequence
        /// </summary>
        public GameFinishedInfo GameFinishedInfo { get; private set; }


        /// <summary>
        /// Creates player 1's setup and the finished-game data so both are non-null from the start;
        /// GameFinishedInfo has no public setter.
        /// </summary>
        public GameSetupInfo()
        {
            PlayerSetupInfo = new PlayerSetupInfo();
            GameFinishedInfo = new GameFinishedInfo();
            LevelSet = 0;
            IsTutorial = false;
        }
    }
}
