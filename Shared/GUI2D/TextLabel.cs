/*
 * A non-interactive control that draws a string with a SpriteFont at a window-fraction position,
 * aligned by its top-left, centre or top-right. LoadResources loads the font named at construction
 * and must run before Render. Activation only sets the active flag and input type, because no
 * input callbacks are registered, and focus only toggles the flag. Text is drawn at the font's own
 * size, without the window factor that buttons use.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Input;
using Shared.Utils;

namespace Shared.GUI2D
{
    public class TextLabel : BasicControl
    {
        protected String text;
        protected String fontName;
        protected SpriteFont spriteFont;
        protected GUILocation location;
        protected Color color;
        protected Vector2 pos;

        public override bool IterateOverItWithTheGamePad
        {
            // Always false, whatever the enabled state, unlike the base class.
            get { return false; }
        }

        public String Text
        {
            get { return text; }
            set { this.text = value; }
        }

        public SpriteFont SpriteFont
        {
            get { return spriteFont; }
        }

        public GUILocation Location
        {
            get { return location; }
            set { location = value; }
        }

        public Vector2 Pos
        {
            get { return this.pos; }
            set { this.pos = value; }
        }

        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; }
        }

        public TextLabel(Screen screen, String fontName, String text, Color col, Vector2 pos)
            : base(screen)
        {
            this.text = text;
            this.fontName = fontName;
            this.pos = pos;
            this.color = col;
        }

        /// <summary>
        /// The shorter constructor leaves location at the enum's default value.
        /// </summary>
        public TextLabel(Screen screen, String fontName, String text, Color col, Vector2 pos, GUILocation location)
            : base(screen)
        {
            this.text = text;
            this.fontName = fontName;
            this.pos = pos;
            this.color = col;
            this.location = location;
        }

        public override void LoadResources()
        {
            spriteFont = screen.ContentManager.Load<SpriteFont>(fontName);
        }

        public override void Activate(InputType inputType)
        {
            // RegisterCallbacks is empty for labels, but the call keeps the usual Activate order.
            this.active = true;
            this.inputType = inputType;
            this.RegisterCallbacks();
        }

        public override void Deactivate()
        {
            this.UnregisterCallbacks();
            this.active = false;
        }

        public override void Render(float elapsedInSecs)
        {
            if (!enabled || !visible)
                return;

            Vector2 actualPos = this.pos;
            actualPos += hidingProportion * hidingOffset;

            int _x = 0, _y = 0;
            Vector2 size;
            string actual_text = text;
            try
            {
                // MeasureString throws for characters the font lacks. The fallback keeps
                // characters with codes up to 126 and measures again, and the filtered text is
                // what gets drawn.
                size = spriteFont.MeasureString(actual_text);
            }
            catch
            {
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

            switch (location)
            {
                case GUILocation.TopLeft:
                    _x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * actualPos.X);
                    _y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * actualPos.Y);
                    break;
                case GUILocation.Center:
                    // Centring subtracts half the measured, unscaled size. Example: text 200
                    // pixels wide at pos.X 0.5, in a 1280-wide window starting at X 0, begins at
                    // 640 - 100 = 540.
                    _x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * actualPos.X) - (int)(0.5f * size.X);
                    _y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * actualPos.Y) - (int)(0.5f * size.Y);
                    break;
                case GUILocation.TopRight:
                    // Right alignment subtracts the full width, so pos marks the text's right
                    // edge.
                    _x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * actualPos.X) - (int)(size.X);
                    _y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * actualPos.Y);
                    break;
            }
            // Uses the plain DrawString overload, so the text keeps the font's native size and has
            // no rotation.
            screen.SpriteBatch.DrawString(spriteFont, actual_text, new Vector2(_x, _y), color);
        }

        public override void Update(float elapsedInSecs) { }

        public override void GainFocus()
        {
            // Only the flag changes; a label has no focused look.
            this.focused = true;
        }

        public override void LoseFocus()
        {
            this.focused = false;
        }

        public override void RegisterCallbacks() { }
        public override void UnregisterCallbacks() { }
    }
}
