using System;

namespace Shared.ResourceManagement
{
    /// <summary>
    /// The asset name of a texture (e.g. "Characters/Player/Body"), as the descriptors store it.
    /// It converts to and from a string.
    /// </summary>
    public class TextureFilename
    {
        /// <summary>
        /// While true, a name set that the TexturesManager has not loaded is logged as a warning.
        /// </summary>
        public static bool CheckWithTextureManager = true;

        private string filename;

        public string Filename
        {
            get { return filename; }
            set
            {
                filename = value;
                if (CheckWithTextureManager && !string.IsNullOrEmpty(value) &&
                    TexturesManager.Instance != null && !TexturesManager.Instance.TextureAvailable(value))
                {
                    Shared.Utils.Log.WriteWarning("Texture not loaded by the TexturesManager: " + value);
                }
            }
        }

        public TextureFilename()
        {
            filename = "";
        }

        public TextureFilename(string filename)
        {
            Filename = filename;
        }

        public static implicit operator string(TextureFilename t)
        {
            return t == null ? null : t.Filename;
        }

        public static implicit operator TextureFilename(string s)
        {
            return new TextureFilename(s);
        }

        public override string ToString()
        {
            return filename;
        }
    }
}
