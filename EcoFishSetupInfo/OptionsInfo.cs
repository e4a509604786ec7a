/*
 * Holds the player's audio, tips and difficulty settings. The two volume properties clamp to 0-100
 * and at once pass the level on to the music selector and GUI sounds, while tips and difficulty
 * are plain stored values.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Shared.ResourceManagement;
using Shared.Input;
using Shared.GUI2D;
using Shared.Utils;
using Shared.Particles;
using Shared.Localization;

namespace EcoFishSetupInfo
{
    #region OptionsInfo

    public class OptionsInfo
    {
        #region Properties

        public float MusicVolume
        {
            get
            {
                return musicVolume;
            }
            set
            {
                // Clamps before storing, then passes a 0-1 fraction on: 150 is stored as 100 and
                // sets Volume 1.0, 40 sets 0.4.
                musicVolume = MathHelper.Clamp(value, 0, 100);
                MusicSelector.Instance.Volume = musicVolume / 100.0f;
            }
        }

        //---------------------------------

        public float FXVolume
        {
            get
            {
                return fxVolume;
            }
            set
            {
                fxVolume = MathHelper.Clamp(value, 0, 100);
                GUISounds.Volume = fxVolume / 100.0f;
            }
        }

        //---------------------------------

        public TipsShowingOptions TipsShowing
        {
            get
            {
                return tipsShowing;
            }
            set
            {
                tipsShowing = value;
            }
        }

        //---------------------------------

        public GameDifficulty Difficulty
        {
            get
            {
                return difficulty;
            }
            set
            {
                difficulty = value;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Initial values go straight into the fields, bypassing the setters, so creating an
        /// instance does not change the MusicSelector or GUISounds volume.
        /// </summary>
        private float musicVolume = 50.0f;
        private float fxVolume = 100.0f;
        private TipsShowingOptions tipsShowing = TipsShowingOptions.WhileRelevant;
        private GameDifficulty difficulty = GameDifficulty.Medium;

        #endregion
    }

    #endregion
}
