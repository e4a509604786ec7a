/*
 * Holds the player's option settings, with defaults set by field initializers: music volume 50,
 * effects volume 100, tips shown while relevant and medium difficulty. Only the MusicVolume setter
 * acts beyond storing, by forwarding the new value to the music selector.
 */
namespace SyrovioSetupInfo
{
    public class OptionsInfo
    {
        /// <summary>
        /// The volume for the music player
        /// </summary>
        private float musicVolume = 50;
        public float MusicVolume
        {
            get
            {
                return this.musicVolume;
            }
            set
            {
                this.musicVolume = value;
                // Volume is kept on a 0 to 100 scale and divided by 100 for the selector, so 50
                // becomes 0.5. There is no clamping. The field initializer does not run this
                // setter.
                MusicSelector.Instance.Volume = this.musicVolume / 100.0f;
            }
        }

        /// <summary>
        /// The volume for the fx
        /// </summary>
        private float fxVolume = 100;
        public float FXVolume
        {
            get
            {
                return this.fxVolume;
            }
            set
            {
                this.fxVolume = value;
            }
        }
        
        /// <summary>
        /// What tips do you want to see
        /// </summary>
        private TipsShowingOptions tipsShowing = TipsShowingOptions.WhileRelevant;
        public TipsShowingOptions TipsShowing
        {
            get
            {
                return this.tipsShowing;
            }
            set
            {
                this.tipsShowing = value;
            }
        }
        
        /// <summary>
        /// The game difficulty
        /// </summary>
        private GameDifficulty difficulty = GameDifficulty.Medium;
        public GameDifficulty Difficulty
        {
            get
            {
                return this.difficulty;
            }
            set
            {
                this.difficulty = value;
            }
        }


        /// <summary>
        /// Defaults come from the field initializers, which run before this empty body.
        /// </summary>
        public OptionsInfo()
        {
            
        }
    }
}
