using System;
using Microsoft.Xna.Framework;
using Shared.Graphics;

namespace Shared.Utils
{
    /// <summary>
    /// Debug panel widgets drawn through the DrawHelper, in fractions of the screen.
    /// </summary>
    public static class DebugHudGUIHelper
    {
        public static void DrawHorizontalBarWithText(DrawHelper drawer, Vector2 pos, Vector2 size,
            float percentage, Color backgroundColor, Color barColor, string text, bool showText)
        {
            DrawHorizontalBarWithText(drawer, pos, size, percentage, backgroundColor, barColor, text, showText, Color.White);
        }

        /// <summary>
        /// A bar of the given size whose left percentage (0..1) is filled, with the text written
        /// over it from its bottom left corner.
        /// </summary>
        public static void DrawHorizontalBarWithText(DrawHelper drawer, Vector2 pos, Vector2 size,
            float percentage, Color backgroundColor, Color barColor, string text, bool showText, Color textColor)
        {
            FillRectangle(drawer, pos, size, backgroundColor);
            FillRectangle(drawer, pos, new Vector2(size.X * percentage, size.Y), barColor);

            if (showText)
            {
                drawer.DrawText2D(new PosText2DDesc(new Vector2(pos.X, pos.Y + size.Y), text, textColor));
            }
        }

        private static void FillRectangle(DrawHelper drawer, Vector2 pos, Vector2 size, Color color)
        {
            Vector2 topRight = new Vector2(pos.X + size.X, pos.Y);
            Vector2 bottomLeft = new Vector2(pos.X, pos.Y + size.Y);
            drawer.FillTriangle2D(new Triangle2DDesc(pos, topRight, pos + size, color));
            drawer.FillTriangle2D(new Triangle2DDesc(pos, pos + size, bottomLeft, color));
        }
    }
}
