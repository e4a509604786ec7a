using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Shared.Graphics;
using Shared.Input;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Information for next game
    /// </summary>
    public class GameSetupInfo
    {
        /// <summary>
        /// Max players in the game
        /// </summary>
        public const int MaxPlayers = 2;

        /// <summary>
        /// Graphics card
        /// </summary>
        public GraphicsDevice Graphics { get; set; }

        /// <summary>
        /// Content manager
        /// </summary>
        public ContentManager Content { get; set; }

        /// <summary>
        /// User info
        /// </summary>
        public UserInfo User { get; set; }

        /// <summary>
        /// Draw helper
        /// </summary>
        public DrawHelper Drawer { get; set; }

        /// <summary>
        /// Input manager
        /// </summary>
        public InputManager InputManager { get; set; }

        /// <summary>
        /// target width
        /// </summary>
        public int RenderTargetWidth { get; set; }
        /// <summary>
        /// target height
        /// </summary>
        public int RenderTargetHeight { get; set; }

        /// <summary>
        /// Info for the player inside the game
        /// </summary>
        public PlayerSetupInfo PlayerSetupInfo { get; set; }

        /// <summary>
        /// Defaults to one player.
        /// </summary>
        private int numPlayers = 1;
        /// <summary>
        /// Number of players
        /// </summary>
        public int NumPlayers 
        {
            get
            {
                return numPlayers;
            }

            set
            {
                // Values outside 0..MaxPlayers are ignored silently and the previous count is
                // kept. Zero is accepted.
                if (value >= 0 && value <= MaxPlayers)
                {
                    numPlayers = value;
                }
            }
        }

        /// <summary>
        /// Game type for this game
        /// </summary>
        public GameType GameType { get; set; }

        /// <summary>
        /// Whether this is a tutorial game or not. Actually it is due to the driect reference
        /// between IsTutorial and GameType = GameType.Tutorial. Prefering to make the change
        /// where Logic and access is put in one place only.
        /// </summary>
        public bool IsTutorial { get; set; }

        /// <summary>
        /// Level set to be played
        /// </summary>
        public int LevelSet { get; set; }

        /// <summary>
        /// Survival mode info for the next game (if any)
        /// </summary>
        public SurvivalSetupInfo SurvivalInfo { get; set; }
        
        /// <summary>
        /// selected level name
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// Gets the selected level desc
        /// </summary>
        public virtual LevelDesc Level
        {
            get
            {
                // The level is looked up by LevelName on each get, so changing LevelName changes
                // the level. The setter discards its value, so assigning a LevelDesc has no
                // effect.
                return LevelManager.Instance.GetFullLevel(LevelName);
            }

            set
            {
                //Nothing really
            }
        }

        /// <summary>
        /// game finished info
        /// </summary>
        public GameFinishedInfo GameFinishedInfo { get; private set; }

        /// <summary>
        /// Multiplier for the player speed, to take into account buffs, etc. Is a speed up factor
        /// IE > 1.0f faster, IE > 0.0f slower
        /// </summary>
        public float PlayerSpeedUp { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public GameSetupInfo()
        {
            PlayerSetupInfo = new PlayerSetupInfo();

            GameFinishedInfo = new GameFinishedInfo();

            LevelSet = 0;
            IsTutorial = false;
            // Null means this is not a survival game.
            SurvivalInfo = null;

            // 1.0 means no speed change.
            PlayerSpeedUp = 1.0f;
        }

        /// <summary>
        /// Resets the "buffs", used at the start of a game
        /// </summary>
        public void ResetBuffs()
        {
            // Only PlayerSpeedUp is reset. Any new buff field must also be reset here.
            PlayerSpeedUp = 1.0f;
        }
    }
}
