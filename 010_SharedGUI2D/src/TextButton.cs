using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.GUI2D
{
    /// <summary>
    /// A button drawn as text only. sizeScale and colors hold one entry per GUIButtonState (idle,
    /// focused, pressed): Update sets Scale from the state's entry, and Render draws the text in
    /// the state's color (gray when disabled), scaled by Scale times the window scale factor.
    /// </summary>
    public class TextButton : Button
    {
        protected string fontName;
        protected SpriteFont font;
        protected string text;
        protected float[] sizeScale;
        protected Color[] colors;

        /// <summary>
        /// With the animation on, the focused button's scale pulses by animationAmplitude (a
        /// fraction of its scale) once every animationPeriod seconds.
        /// </summary>
        protected bool animationScale = false;
        protected float animationAmplitude;
        protected float animationPeriod;
        protected float animationTimer;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public SpriteFont Font
        {
            get { return font; }
        }

        public TextButton(Screen screen, string fontName, string text, float[] sizeScale, Color[] colors,
                          Vector2 pos, GUILocation location)
            : base(screen)
        {
            this.fontName = fontName;
            this.text = text;
            this.sizeScale = sizeScale;
            this.colors = colors;
            this.pos = pos;
            this.location = location;
            this.scale = sizeScale[(int)GUIButtonState.Idle];
        }

        public void SetAnimationScale(bool enable, float amplitude, float period)
        {
            animationScale = enable;
            animationAmplitude = amplitude;
            animationPeriod = period;
            animationTimer = 0.0f;
        }

        /// <summary>
        /// Only the font is loaded: a text button has no images.
        /// </summary>
        public override void LoadResources()
        {
            font = screen.ContentManager.Load<SpriteFont>(fontName);
        }

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);

            scale = sizeScale[(int)buttonState];
            if (animationScale && focused)
            {
                animationTimer += elapsedInSecs;
                scale *= 1.0f + animationAmplitude * (float)Math.Sin(MathHelper.TwoPi * animationTimer / animationPeriod);
            }
            else
            {
                animationTimer = 0.0f;
            }
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible)
                return;

            Color col = (enabled ? colors[(int)buttonState] : Color.Gray);
            float paintingScale = scale * GetScaleFactor();
            screen.SpriteBatch.DrawString(font, text, GetTextPos(paintingScale), col, 0, Vector2.Zero, paintingScale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// The text's rectangle around the unhidden pos is the click area.
        /// </summary>
        public override bool PointInButton(int x, int y)
        {
            Vector2 measurement = scale * GetScaleFactor() * font.MeasureString(text);
            Vector2 topLeft = GetTopLeft(pos, measurement);
            return (x >= topLeft.X && y >= topLeft.Y &&
                    x < topLeft.X + measurement.X && y < topLeft.Y + measurement.Y);
        }

        /// <summary>
        /// Top left pixel of the text drawn at paintingScale, hiding offset included.
        /// </summary>
        protected Vector2 GetTextPos(float paintingScale)
        {
            Vector2 measurement = paintingScale * font.MeasureString(text);
            return GetTopLeft(pos + hidingProportion * hidingOffset, measurement);
        }

        private Vector2 GetTopLeft(Vector2 actualPos, Vector2 measurement)
        {
            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * actualPos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * actualPos.Y);
            switch (location)
            {
                case GUILocation.Center:
                    x -= (int)(0.5f * measurement.X);
                    y -= (int)(0.5f * measurement.Y);
                    break;
                case GUILocation.TopRight:
                    x -= (int)measurement.X;
                    break;
            }
            return new Vector2(x, y);
        }
    }
}
