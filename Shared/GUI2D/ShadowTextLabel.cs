/*
 * A text label that draws its text twice: first in the shadow colour, shifted down and right by
 * shadowDisplacement pixels, then in the main colour on top. Unlike TextLabel, it also scales the
 * text by its own scale and by the window factor from GetScaleFactor. It measures the scaled size,
 * so centre and right alignment match what is drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Input;
using Shared.Utils;

namespace Shared.GUI2D
{
    public class ShadowTextLabel : TextLabel
    {
        protected Color shadowColor = Color.Black;
        protected int shadowDisplacement = 2;
        /// <summary>
        /// Multiplied by the window factor; 1 draws the text at the font's size times that factor.
        /// </summary>
        protected float scale = 1.0f;

        public float Scale
        {
            get { return this.scale; }
            set { this.scale = value; }
        }

        public ShadowTextLabel(Screen screen, String fontName, String text, Color col, Color shadowCol, int shadowDisplacement, Vector2 pos)
            : base(screen, fontName, text, col, pos)
        {
            this.shadowColor = shadowCol;
            this.shadowDisplacement = shadowDisplacement;
        }

        public ShadowTextLabel(Screen screen, String fontName, String text, Color col, Color shadowCol, int shadowDisplacement, Vector2 pos, GUILocation location)
            : base(screen, fontName, text, col, pos, location)
        {
            this.shadowColor = shadowCol;
            this.shadowDisplacement = shadowDisplacement;
        }

        public override void Render(float elapsedInSecs)
        {
            // Skips drawing when the label is disabled as well as when it is hidden.
            if (!enabled || !visible)
                return;

            Vector2 actualPos = this.pos;
            actualPos += hidingProportion * hidingOffset;

            int _x = 0, _y = 0;
            Vector2 size;
            string actual_text = text;
            try
            {
                size = spriteFont.MeasureString(actual_text);
            }
            catch
            {
                // Measuring throws when a character is outside the font's set. The fallback keeps
                // only characters with codes up to 126 and measures again, and the filtered text
                // is what gets drawn.
                Log.WriteWarning("One of the caracters in \"" + text + "\" doesn't belong to the valid character set for this font");
                actual_text = "";
                for (int i = 0; i < text.Length; i++)
                {
                    int charNr = (int)text[i];
                    if (charNr <= 126)
                        actual_text += text[i];
                }
                size = spriteFont.MeasureString(actual_text);
            }
            size *= scale;
            float scaleFactor = this.GetScaleFactor();
            // Example: a string measuring 100x20 at scale 2 in a 1920x1080 window becomes 300x60,
            // so centring subtracts 150 and 30.
            size *= scaleFactor;

            switch (location)
            {
                case GUILocation.TopLeft:
                    _x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * actualPos.X);
                    _y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * actualPos.Y);
                    break;
                case GUILocation.Center:
                    _x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * actualPos.X) - (int)(0.5f * size.X);
                    _y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * actualPos.Y) - (int)(0.5f * size.Y);
                    break;
                case GUILocation.TopRight:
                    _x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * actualPos.X) - (int)(size.X);
                    _y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * actualPos.Y);
                    break;
            }

            Vector2 posVector = new Vector2(_x, _y);
            // The displacement is in pixels and is not scaled with the window, so the shadow sits
            // 2 pixels off by default at any resolution.
            Vector2 posVectorShadow = posVector + new Vector2((float)shadowDisplacement, (float)shadowDisplacement);
            screen.SpriteBatch.DrawString(spriteFont, actual_text, posVectorShadow, shadowColor, 0.0f, Vector2.Zero, scale*scaleFactor, SpriteEffects.None, 0.0f);
            screen.SpriteBatch.DrawString(spriteFont, actual_text, posVector, color, 0.0f, Vector2.Zero, scale*scaleFactor, SpriteEffects.None, 0.0f);
        }
    }
}
