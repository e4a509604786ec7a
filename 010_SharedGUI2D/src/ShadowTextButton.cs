using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.GUI2D
{
    /// <summary>
    /// A TextButton whose text is drawn twice: first a shadow copy shifted right and down, then
    /// the text on top.
    /// </summary>
    public class ShadowTextButton : TextButton
    {
        protected Color shadowColor = Color.Black;
        /// <summary>
        /// Displacement is in pixels and does not follow the window scale.
        /// </summary>
        protected int shadowDisplacement = 2;

        public ShadowTextButton(Screen screen, string fontName, string text, float[] sizeScale, Color[] colors,
                                Vector2 pos, GUILocation location)
            : base(screen, fontName, text, sizeScale, colors, pos, location)
        {
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible)
                return;

            float paintingScale = scale * GetScaleFactor();
            Vector2 shadowPos = GetTextPos(paintingScale) + new Vector2(shadowDisplacement, shadowDisplacement);
            screen.SpriteBatch.DrawString(font, text, shadowPos, shadowColor, 0, Vector2.Zero, paintingScale, SpriteEffects.None, 0);
            base.Render(elapsedInSecs);
        }
    }
}
