/*
 * Holds the GUI's shared sound effects and volume as static state. LoadDefaultGUISounds fills the
 * four slots from content, and Play uses the current volume with no pitch or pan change.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Shared.Utils;

namespace Shared.GUI2D
{
    public class GUISounds
    {
        protected static SoundEffect defaultSound;
        protected static SoundEffect buttonPressSound;
        protected static SoundEffect listBoxSelectionSound;
        protected static SoundEffect sliderSound;
        protected static float volume = 1.0f;

        public static SoundEffect DefaultSound { get { return GUISounds.defaultSound; } }
        public static SoundEffect ButtonPressSound { get { return GUISounds.buttonPressSound; } }
        public static SoundEffect ListBoxSelectionChangeSound { get { return GUISounds.listBoxSelectionSound; } }
        public static SoundEffect SliderValueChangeSound { get { return GUISounds.sliderSound; } }
        public static float Volume { set { GUISounds.volume = value; } get { return GUISounds.volume; } }

        public static void LoadDefaultGUISounds(ContentManager content)
        {
            // All four slots load the same asset, each through LoadSound, so a failed load leaves
            // that slot null after logging.
            defaultSound = LoadSound(content, "Sounds/ClickSound");
            buttonPressSound = LoadSound(content, "Sounds/ClickSound");
            listBoxSelectionSound = LoadSound(content, "Sounds/ClickSound");
            sliderSound = LoadSound(content, "Sounds/ClickSound");
        }

        public static void Play(SoundEffect sound)
        {
            // A null sound, whether from a failed load or one never loaded, makes this a no-op,
            // and so does a volume of exactly 0.
            if (sound == null || volume == 0)
                return;
            sound.Play(volume, 0.0f, 0.0f);
        }

        private static SoundEffect LoadSound(ContentManager content, string filename)
        {
            SoundEffect snd = null;
            try
            {
                snd = content.Load<SoundEffect>(filename);
            }
            catch (Exception e)
            {
                // Any exception is logged with the file name and full details, then swallowed so
                // the remaining loads continue.
                snd = null;
                Log.WriteErrorLine("Error loading sound: " + filename);
                Log.WriteErrorLine(e.ToString());
            }
            return snd;
        }
    }
}
