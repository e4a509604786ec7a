using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.GUI2D
{
    /// <summary>
    /// Base of the text buttons. sizeScale and colors hold one entry per GUIButtonState (idle,
    /// focused, pressed): Update sets Scale from the state's entry. Drawing and the click area
    /// are left to the subclasses.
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
    }
}
