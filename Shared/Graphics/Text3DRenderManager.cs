/*
 * Draws strings at 3D world positions by projecting each position through a camera into screen
 * space and drawing the text there with a SpriteBatch. Text3DDescriptor bundles one string's text,
 * world position, font, color and camera. Calls to RenderText must come between Begin and End,
 * which open and close the sprite batch and set RenderManagerReady while it is open.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.Graphics
{
    public struct Text3DDescriptor
    {
        public string text;
        public Vector3 position;
        public SpriteFont font;
        public Color color;
        public BaseCamera camera;

        public Text3DDescriptor(
            string text,
            Vector3 pos,
            SpriteFont font,
            Color color,
            BaseCamera camera)
        {
            this.text = text;
            this.position = pos;
            this.font = font;
            this.color = color;
            this.camera = camera;
        }
    }

    public class Text3DRenderManager
    {
        private GraphicsDevice graphics = null;
        /// <summary>
        /// Created at the viewport size read at construction, with no depth buffer and preserved
        /// contents.
        /// </summary>
        private RenderTarget2D renderTarget = null;
        private SpriteBatch spriteBatch = null;
        private bool renderManagerReady = false;

        public GraphicsDevice Graphics
        {
            get { return graphics; }
        }

        private int RenderTargetWidth = 0;
        private int RenderTargetHeight = 0;

        public bool RenderManagerReady
        {
            get { return renderManagerReady; }
        }

        public Text3DRenderManager(GraphicsDevice graphics)
        {
            this.graphics = graphics;
            RenderTargetWidth  = graphics.Viewport.Width;
            RenderTargetHeight = graphics.Viewport.Height;

            spriteBatch = new SpriteBatch(graphics);

            renderTarget = new RenderTarget2D(graphics,
                RenderTargetWidth, RenderTargetHeight,
                false, SurfaceFormat.Color, DepthFormat.None, 
                1, RenderTargetUsage.PreserveContents);
        }

        public void Begin()
        {
            renderManagerReady = true;
            spriteBatch.Begin();
        }

        public void End()
        {
            spriteBatch.End();
            renderManagerReady = false;
        }

        public void RenderText(Text3DDescriptor desc)
        {
            // The identity world means desc.position is taken as already in world space; X and Y
            // of the result are pixel coordinates within the viewport.
            Vector3 screenPos = graphics.Viewport.Project(desc.position,
                desc.camera.ProjMatrix, desc.camera.ViewMatrix, Matrix.Identity);

            float fTextSize = 1.0f;

            // Scale 1 and a zero origin put the top-left corner of the string at the projected
            // point, and the projected depth is passed as the layer depth.
            spriteBatch.DrawString(desc.font, desc.text,
                new Vector2(screenPos.X, screenPos.Y),
                desc.color, 0,
                Vector2.Zero, fTextSize,
                SpriteEffects.None, screenPos.Z);
        }
    }
}
