/*
 * Keeps one shared all-white texture, made at 16 by 16 pixels unless a size is given. PlainTexture
 * returns null until CreatePlainTexture has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.Graphics
{
    public class PlainColorTexture
    {
        #region Static

        private static Texture2D plainTexture;

        public static Texture2D PlainTexture
        {
            get { return plainTexture; }
        }

        public static void CreatePlainTexture(GraphicsDevice graphics)
        {
            CreatePlainTexture(graphics, 16, 16);
        }

        public static void CreatePlainTexture(GraphicsDevice graphics, int width, int height)
        {
            // Each call replaces the stored texture, so references taken earlier keep the old one.
            plainTexture = new Texture2D(graphics, width, height);
            
            Color[] pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.White;
            }

            plainTexture.SetData<Color>(pixels);
        }

        #endregion
    }
}
