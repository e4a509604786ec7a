/*
 * Draws a shadowed text button over a stretched background image and tests clicks against that
 * image's area rather than the text. Render works out the text's top-left corner from the
 * normalized position and GUILocation, centres the background on the middle of the text, then
 * draws the background, the shadow and the text, in that order. PointInButton redoes the same
 * sizing with the same 1.3 factor, so the clickable rectangle is the drawn background.
 * LoadResources must run before Render, because Render draws the loaded texture.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.GUI2D
{
    /// <summary>
    /// A ShadowTextButton drawn over a background image scaled by 1.3 relative to the text scale,
    /// with the click area matching the image.
    /// </summary>
    public class BackgroundShadowTextButton : ShadowTextButton
    {
        /// <summary>
        /// Content asset name, kept until LoadResources loads it through the screen's
        /// ContentManager.
        /// </summary>
        private string backgroundImageFilename;
        private Texture2D backgroundImage;
        /// <summary>
        /// Background size as fractions of the window width and height, before scaling; e.g. (0.2,
        /// 0.1) at scale 1, scale factor 1 in an 800x480 window gives 0.26*800 = 208 by 0.13*480 =
        /// 62 pixels.
        /// </summary>
        private Vector2 backgroundSize;

        public BackgroundShadowTextButton(Screen screen, string fontName, string text,
                                    float[] sizeScale, Color[] colors, 
                                    Vector2 pos, string backgroundImgFilename,
                                    Vector2 backgroundSize, GUILocation location)
            : base(screen, fontName, text, sizeScale, colors, pos, location)
        {
            backgroundImageFilename = backgroundImgFilename;
            this.backgroundSize = backgroundSize;
        }

        public override void LoadResources()
        {
            backgroundImage = screen.ContentManager.Load<Texture2D>(backgroundImageFilename);
            base.LoadResources();
        }

        public override void Render(float elapsedInSecs)
        {
            // The state colour is indexed by the integer value of buttonState; a disabled button
            // is always grey, whatever its state.
            Color col = (enabled ? colors[(int)buttonState] : Color.Gray);   
            
            Vector2 measurement = font.MeasureString(text);
            Vector2 actualPos = this.pos;

            // apply duck
            actualPos += hidingProportion * hidingOffset;            

            // Text and background both use scale times the scale factor, so they grow and shrink
            // together.
            float scaleFactor = GetScaleFactor();
            float paintingScale = scale * scaleFactor;

            // find actual position
            int x = 0, y = 0;
            // For any other GUILocation, x and y stay 0 and everything is drawn from the window
            // origin.
            switch (location)
            {
                case GUILocation.TopLeft:
                    x = screen.WindowRect.X + (int)(Math.Round(screen.WindowRect.Width * actualPos.X));
                    y = screen.WindowRect.Y + (int)(Math.Round(screen.WindowRect.Height * actualPos.Y));

                    break;

                case GUILocation.Center:
                    // Subtracting half the scaled text size puts the middle of the text on pos,
                    // not its corner.
                    x = screen.WindowRect.X + (int)(Math.Round(screen.WindowRect.Width * actualPos.X)) - (int)(0.5f * paintingScale * measurement.X);
                    y = screen.WindowRect.Y + (int)(Math.Round(screen.WindowRect.Height * actualPos.Y)) - (int)(0.5f * paintingScale * measurement.Y);

                    break;
            }

            float paintingScaleBack = scale * scaleFactor * 1.3f;
            // Both locations centre the background here. For TopLeft this is pos plus half the
            // text size; for Center it is pos again.
            Vector2 textCenter = new Vector2(x + 0.5f * paintingScale * measurement.X,
                                             y + 0.5f * paintingScale * measurement.Y);
            Vector2 backgroundBounds = new Vector2(paintingScaleBack*backgroundSize.X*screen.WindowRect.Width,
                                                  paintingScaleBack*backgroundSize.Y*screen.WindowRect.Height);
            // Moving back by half the bounds centres the background; e.g. a text centre of (400,
            // 240) with 208x62 bounds gives a corner at (296, 209).
            Vector2 backBoundLeft = textCenter - 0.5f * backgroundBounds;
            Rectangle backRect = new Rectangle((int)(backBoundLeft.X), (int)(backBoundLeft.Y),
                                               (int)(backgroundBounds.X), (int)(backgroundBounds.Y));
            
            // The background is drawn first so the shadow and the text are painted over it.
            screen.SpriteBatch.Draw(backgroundImage, backRect, Color.White);

            // draw text
            Vector2 paintingPos = new Vector2(x, y);
            // The shadow is drawn first, offset by shadowDisplacement on both axes, so the
            // coloured text covers all but its lower-right edge.
            screen.SpriteBatch.DrawString(font, text, paintingPos + new Vector2(shadowDisplacement, shadowDisplacement), shadowColor, 0, Vector2.Zero, paintingScale, SpriteEffects.None, 0);
            screen.SpriteBatch.DrawString(font, text, paintingPos, col, 0, Vector2.Zero, paintingScale, SpriteEffects.None, 0);
        }

        public override bool PointInButton(int x, int y)
        {
            // Same size as the background rectangle in Render, but worked out without the hiding
            // offset, so it tests the position the button rests at.
            Vector2 hitSize = scale * backgroundSize;

            float scaleFactor = GetScaleFactor();
            hitSize *= scaleFactor * 1.3f;

            int hitWidth = (int)(hitSize.X * screen.WindowRect.Width);
            int hitHeight = (int)(hitSize.Y * screen.WindowRect.Height);

            switch (location)
            {
                case GUILocation.TopLeft:

                    // The background is centered on the middle of the text, as in Render.
                    Vector2 textSize = scale * scaleFactor * font.MeasureString(text);
                    // Adding half the text size and subtracting half the hit size gives the
                    // background's top-left corner, as in Render.
                    int bx = screen.WindowRect.X + (int)(Math.Round(screen.WindowRect.Width * pos.X)) + (int)(0.5f * textSize.X) - hitWidth / 2;
                    int by = screen.WindowRect.Y + (int)(Math.Round(screen.WindowRect.Height * pos.Y)) + (int)(0.5f * textSize.Y) - hitHeight / 2;

                    return (x >= bx &&
                            y >= by &&
                            x - bx < hitWidth &&
                            y - by < hitHeight);
               
               case GUILocation.Center:

                    // In Center mode, pos itself is the middle of both the text and the
                    // background.
                    int bxCenter = screen.WindowRect.X + (int)(Math.Round(screen.WindowRect.Width * pos.X));
                    int byCenter = screen.WindowRect.Y + (int)(Math.Round(screen.WindowRect.Height * pos.Y));

                    // The halves use integer division, so an odd width loses one pixel on the
                    // right edge.
                    return (x >= bxCenter - hitWidth / 2 &&
                            y >= byCenter - hitHeight / 2 &&
                            x < bxCenter + hitWidth / 2 &&
                            y < byCenter + hitHeight / 2);
            }

            // Any location other than TopLeft and Center is never hit.
            return false;
        }
    }
}
