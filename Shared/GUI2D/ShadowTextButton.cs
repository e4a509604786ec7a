using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.GUI2D
{
    /// <summary>
    /// A TextButton with a shadow: subclasses draw the text twice, first a shadow copy in
    /// shadowColor shifted right and down by shadowDisplacement, then the text on top.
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
    }
}
