/*
 * Builds new 16 by 16 all-white textures on demand from one pixel array that the static
 * constructor fills once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.Graphics
{
    public class BlankTexture
    {
        #region Constants

        public const int TextureWidth  = 16;
        public const int TextureHeight = 16;

        #endregion

        private static Color[] pixels;

        #region Constructors

        static BlankTexture()
        {
            pixels = new Color[TextureWidth * TextureHeight];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.White;
            }
        }

        /// <summary>
        /// Private, so the class is used only through its static method.
        /// </summary>
        private BlankTexture()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call allocates a new texture that the caller owns; the shared pixel array is only
        /// read.
        /// </summary>
        public static Texture2D CreateBlankTexture(GraphicsDevice graphics)
        {
            Texture2D result = new Texture2D(graphics,
                BlankTexture.TextureWidth, BlankTexture.TextureHeight);
            result.SetData<Color>(pixels);
            return result;
        }

        #endregion
    }
}
