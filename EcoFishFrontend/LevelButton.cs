/*
 * Draws a level-select button: a background texture fitted into a scaled square, with the level
 * number and a one-pixel shadow over it, plus a three-star rating or a lock. Update picks a target
 * size from the button state and moves currSize toward it. Render and PointInButton both multiply
 * their rectangle by currSize, so the clickable area grows and shrinks with the image.
 * LoadResources must run before Render, which uses the font and textures it loads. When ShowRating
 * is false, the not-finished texture replaces the state texture and no stars are drawn.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Shared.GUI2D;
using Shared.Input;
using Logic;
using Shared.Graphics;
using EcoFishSetupInfo;

namespace EcoFishFrontend
{
    public class LevelButton : Button
    {
        #region consts

        /// <summary>
        /// Base side in pixels before GetScaleFactor and currSize apply; the texture's longer side
        /// is fitted to this square and the other keeps the aspect ratio.
        /// </summary>
        public const int DefaultWidth = 128;
        public const int DefaultHeight = 128;
        public const float TimeToReachSize = 0.2f;

        public const float RatingRelativePosX = 0.0f;
        /// <summary>
        /// Fractions of the drawn button size: 0 leaves no side padding, and -0.15 lifts the stars
        /// above the button's top by 15% of its height.
        /// </summary>
        public const float RatingRelativePosY = -0.15f;

        private const string textureFilename = "Frontend/Labels/MapLabelBg";

        #endregion

        #region variables

        /// <summary>
        /// Size multipliers indexed 0 idle, 1 pressed, 2 focused; it needs at least three entries,
        /// and sizes[0] is the starting size.
        /// </summary>
        private float[] sizes;
        private float timeChangingSize;
        private int displayNumber;
        private float currSize=1.0f;
        private float currTargetSize=1.0f;

        private bool showRating;
        private int numStars;
        string fontName;
        SpriteFont font;

        Texture2D lockedTexture;
        Texture2D notFinishedTexture;

        Texture2D starFull, starEmpty;
        #endregion

        #region properties

        public Color NumberColor { get { return Color.White; } }
        public Color ShadowNumberColor { get { return new Color(170,195,197); } }
        public bool ShowRating { get { return showRating; } set { showRating = value; } }
        public int NumStars { get { return numStars; } set { numStars = value; } }
        public int Number { get { return displayNumber; } set { displayNumber = value; } }

        #endregion

        #region public methods

        /// <summary>
        /// All three state images are the same label background, so only the size change shows the
        /// state.
        /// </summary>
        public LevelButton(Screen screen, Vector2 pos, GUILocation location,
            float[] sizes, string ratingFontName)
            : base(screen, new string[3] { textureFilename,
                                           textureFilename,
                                           textureFilename }, pos, location)
        {
            this.sizes = sizes;
            this.currSize = sizes[0];

            fontName = ratingFontName;
        }

        /// <summary>
        /// Same as the other constructor, but leaves location to the base constructor.
        /// </summary>
        public LevelButton(Screen screen, Vector2 pos,
            float[] sizes, string ratingFontName)
            : base(screen, new string[3] { textureFilename,
                                           textureFilename,
                                           textureFilename }, pos)
        {
            this.sizes = sizes;
            this.currSize = sizes[0];

            fontName = ratingFontName;
        }

        public override void LoadResources()
        {
            base.LoadResources();
            font = screen.ContentManager.Load<SpriteFont>(fontName);
            lockedTexture = screen.ContentManager.Load<Texture2D>("Frontend/Labels/locked");
            notFinishedTexture = screen.ContentManager.Load<Texture2D>("Frontend/Labels/fondoIcono2_blocked");
            starFull = screen.ContentManager.Load<Texture2D>("Frontend/Labels/StarFull");
            starEmpty = screen.ContentManager.Load<Texture2D>("Frontend/Labels/StarEmpty");
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            //Get current state change, if any.
            float wantedValue = currTargetSize;
            // Any other state keeps wantedValue at the current target, so no new transition
            // starts.
            switch (buttonState)
            {
                case GUIButtonState.Idle: wantedValue = sizes[0]; break;
                case GUIButtonState.Pressed: wantedValue = sizes[1]; break;
                case GUIButtonState.Focused: wantedValue = sizes[2]; break;
            }

            // The timer restarts only when the target changes, so a state held over several frames
            // continues one transition.
            if (wantedValue != currTargetSize)
            {
                currTargetSize = wantedValue;
                timeChangingSize = 0.0f;
            }

            if (currTargetSize != currSize)
            {
                if (timeChangingSize >= TimeToReachSize)
                    currSize = currTargetSize;
                else
                {
                    // The step is the gap times the time left. With timeChangingSize at 0 it is
                    // 0.2 of the gap per call, whatever deltaTime is: from 1.0 toward 1.2 the size
                    // goes 1.04, 1.072, approaching the target.
                    float x = TimeToReachSize - timeChangingSize;
                    float y = currTargetSize - currSize;
                    float inc = x * y;//derivada del tamaño.
                    currSize += inc;
                }
            }
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible)
                return;

            Texture2D t = null;

            switch (buttonState)
            {
                case GUIButtonState.Idle:
                    t = images[0];
                    break;
                case GUIButtonState.Pressed:
                    t = images[1];
                    break;
                case GUIButtonState.Focused:
                    t = images[2];
                    break;
            }
            // Unfinished levels show notFinishedTexture whatever the button state.
            if(!showRating)
                t=notFinishedTexture;


            //Draw texture of current state
            float factor = GetScaleFactor();

            int width = (int)Math.Round(factor * DefaultWidth);
            int height = (int)Math.Round(factor * DefaultHeight);

            int sizeX = width;
            int sizeY = height;

            // Integer aspect fit: a 256x128 texture at factor 1 gives 128 wide and 128*128/256 =
            // 64 high.
            if (t.Width >= t.Height)
                sizeY = height * t.Height / t.Width;
            else
                sizeX = width * t.Width / t.Height;

            sizeX = (int)(sizeX*currSize);
            sizeY = (int)(sizeY*currSize);

            Vector2 posFinal = pos;
            // pos is a proportion of the window, so the hiding shift is in the same units.
            posFinal += hidingProportion * hidingOffset;

            int tx = 0, ty = 0;

            // Any other location leaves tx and ty at 0, the screen's origin.
            switch (location)
            {
                case GUILocation.TopLeft:
                    tx = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * posFinal.X);
                    ty = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * posFinal.Y);
                    break;
                case GUILocation.Center:
                    tx = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * posFinal.X) - (int)(0.5f * sizeX);
                    ty = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * posFinal.Y) - (int)(0.5f * sizeY);
                    break;
            }
            Color colorTint;
            if (!enabled)
                colorTint = Color.Gray;
            else
                colorTint = Color.White;

            Rectangle destRect = new Rectangle(tx, ty, sizeX, sizeY);
            screen.SpriteBatch.Draw(t, destRect, colorTint);

            //display number
            float ratioWindow= screen.WindowRect.Width / 1024.0f;
            // Text scale is relative to a 1024-pixel-wide window: at that width and currSize 1 it
            // is 1.125.
            float scale = 1.125f * currSize*ratioWindow;

            string s=displayNumber.ToString();
            Vector2 stringSize = scale * font.MeasureString(s);

            // Without a rating the number sits at 60% of the free height; with stars it drops to
            // 85%.
            float heightRatio = showRating ? 0.85f : 0.6f;

            Vector2 posNumber = new Vector2(tx + 0.5f * (sizeX - stringSize.X)-1, ty + heightRatio * (sizeY - stringSize.Y)-1);

            // The shadow is offset +1,+1 and the number -1,-1; the shadow is drawn first so the
            // number lies on top.
            Vector2 posShadow = new Vector2(tx + 0.5f * (sizeX - stringSize.X) + 1, ty + heightRatio * (sizeY - stringSize.Y) + 1);
            screen.SpriteBatch.DrawString(font, s, posShadow, 
                ShadowNumberColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            screen.SpriteBatch.DrawString(font, s, posNumber, NumberColor, 
                0, Vector2.Zero, scale, SpriteEffects.None, 0);

            if (showRating)
                RenderRating(tx, ty, sizeX, sizeY);

            if (!enabled)
            {
                // The lock is a square on the shorter side, centred in the button: a 128x64 rect
                // becomes X+32, width 64.
                if (destRect.Width > destRect.Height)
                {
                    destRect.X += (destRect.Width - destRect.Height) / 2;
                    destRect.Width = destRect.Height;
                }
                else
                {
                    destRect.Y += (destRect.Height - destRect.Width) / 2;
                    destRect.Height = destRect.Width;
                }
                screen.SpriteBatch.Draw(lockedTexture, destRect, Color.White);
            }
        }

        /// <summary>
        /// Unlike Render, this truncates instead of rounding and uses pos without the hiding
        /// offset.
        /// </summary>
        public override bool PointInButton(int x, int y)
        {
            float factor = GetScaleFactor();
            int width = (int)(DefaultWidth * factor);
            int height = (int)(DefaultHeight * factor);

            // Unlike Render, this path measures images[0] rather than the texture actually drawn.
            if (images[0].Width >= images[0].Height)
                height = height * images[0].Height / images[0].Width;
            else
                width = width * images[0].Width / images[0].Height;

            width = (int)(width * currSize);
            height = (int)(height * currSize);

            switch (location)
            {
                case GUILocation.TopLeft:
                    int leftX = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                    int leftY = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

                    return (x >= leftX && y >= leftY && (x - leftX) < width && (y - leftY) < height);
                case GUILocation.Center:
                    int centerX = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                    int centerY = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

                    int w = width / 2;
                    int h = height / 2;

                    return (x >= centerX - w && y >= centerY - h && x < centerX + w && y < centerY + h);
            }

            // Locations other than TopLeft and Center never report a hit.
            return false;
        }

        private void RenderRating(int x, int y, int width, int height)
        {
            // Index 0 is the left star, 1 the middle and 2 the right, as drawn below.
            bool[] stars=GameConstants.ConvertRatingToStars(numStars);

            int padding=(int)(RatingRelativePosX * width);
            int xRelative = x + padding;
            int yRelative = y + (int)(RatingRelativePosY * height);
            // At width 128 with no padding: tileSize 43, fullSize 53, bigSize 87, shift 17.
            int tileSize =(int)Math.Round((width-2*padding) / 3.0f);

            int fullSize = (int)(1.25f * tileSize);
            int bigSize = (int)(1.65f * fullSize);
            int shift = (bigSize - fullSize) / 2;

            // Side stars are rotated by 30 degrees (pi/6) about their top-left corner, so these
            // offsets place them back beside the middle one: for fullSize 53, Cy 72, shiftX 19,
            // shiftY 26.
            int Cy = (int)((float)(Math.Cos(0.5235987901687622) + Math.Cos(1.0471975803375244)) * fullSize);
            int shiftX = Cy - fullSize;

            int shiftY = (int)((float)Math.Sin(0.5235987901687622) * fullSize);

            Texture2D texture = stars[0] ? starFull : starEmpty;
            screen.SpriteBatch.Draw(texture, new Rectangle(xRelative - shiftX, yRelative + shiftY, fullSize, fullSize), null, Color.White, -0.5235988f, Vector2.Zero, SpriteEffects.None, 0f);

            texture = stars[2] ? starFull : starEmpty;
            screen.SpriteBatch.Draw(texture, new Rectangle(xRelative + shiftY + 2 * tileSize, yRelative, fullSize, fullSize), null, Color.White, 0.5235988f, Vector2.Zero, SpriteEffects.None, 0f);

            texture = stars[1] ? starFull : starEmpty;
            // The middle star is drawn last, over the side stars; it is 1.65 times larger, centred
            // on the middle tile and raised by twice the shift.
            screen.SpriteBatch.Draw(texture, new Rectangle(xRelative + tileSize - shift, yRelative - 2 * shift, bigSize, bigSize), Color.White);
        }

        private Color GetColorForRating(GameRating rating)
        {
            // Ratings A, B and C get their own colours; any other value falls back to red.
            Color ret = Color.Red;

            switch (rating)
            {
                case GameRating.A: ret = Color.LightGreen; break;
                case GameRating.B: ret = Color.Lavender; break;
                case GameRating.C: ret = Color.Violet; break;
                default:
                    ret = Color.Red; break;
            }

            return ret;
        }

        #endregion
    }
}
