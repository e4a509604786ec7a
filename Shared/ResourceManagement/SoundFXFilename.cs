using System;

namespace Shared.ResourceManagement
{
    /// <summary>
    /// The asset name of a sound effect (e.g. "Sounds/applause"), as the descriptors store it.
    /// It converts to and from a string.
    /// </summary>
    public class SoundFXFilename
    {
        /// <summary>
        /// While true, a name set that the SoundFXManager has not loaded is logged as a warning.
        /// </summary>
        public static bool CheckWithSoundFXManager = true;

        private string filename;

        public string Filename
        {
            get { return filename; }
            set
            {
                filename = value;
                if (CheckWithSoundFXManager && !string.IsNullOrEmpty(value) &&
                    SoundFXManager.Instance != null && !SoundFXManager.Instance.SoundAvailable(value))
                {
                    Shared.Utils.Log.WriteWarning("Sound not loaded by the SoundFXManager: " + value);
                }
            }
        }

        public SoundFXFilename()
        {
            filename = "";
        }

        public SoundFXFilename(string filename)
        {
            Filename = filename;
        }

        public static implicit operator string(SoundFXFilename s)
        {
            return s == null ? null : s.Filename;
        }

        public static implicit operator SoundFXFilename(string s)
        {
            return new SoundFXFilename(s);
        }

        public override string ToString()
        {
            return filename;
        }
    }
}
