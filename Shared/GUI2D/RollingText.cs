/*
 * Scrolls a list of text lines upward inside a box whose position and size are fractions of the
 * screen window, fading lines in near the bottom and out near the top and drawing each with an
 * optional pixel-offset shadow. LoadResources must run before Activate, because Activate measures
 * the line height from the loaded font and resets the scroll. Update then advances rollingPosition
 * at rollUpSpeed per second and wraps it to zero. Render lays the lines out from rollingPosition,
 * one lineHeight apart, and DrawLineAtPos culls, places, fades and draws each of them.
 */
#region
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Shared.Input;
#endregion

namespace Shared.GUI2D {
    public class RollingText : BasicControl {
        public float FontScale {
            get { return fontScale; }
            set { fontScale = value; }
        }

        public GUILocation Location {
            get { return location; }
            set { location = value; }
        }

        public List<string> Text {
            get { return text; } 
        }

        public float FadePercentage {
            get { return fadePerc; }
            set { fadePerc = value; }
        }

        public float RollUpSpeed {
            get { return rollUpSpeed; }
            set { rollUpSpeed = value; }
        }

        public Color TextColor {
            get { return color; }
            set { color = value; }
        }

        public Color ShadowColor {
            get { return shadowCol; }
            set { shadowCol = value; }
        }

        public int ShadowDisplacement {
            get { return shadowDisplacement; }
            set { shadowDisplacement = value; }
        }

        public bool CenterText {
            get { return centerText; }
            set { centerText = value; }
        }

        private const float LineHeightMobileFactor = 0.75f;
        private float fontScale = 1;
        private string fontName;
        private SpriteFont font;
        private Vector2 pos;
        private Vector2 size;
        private GUILocation location;
        private List<string> text = new List<string>();
        /// <summary>
        /// How far, as a fraction of window height, the first line's top edge has risen above the
        /// bottom of the box; later lines trail it by multiples of lineHeight.
        /// </summary>
        private float rollingPosition;
        private float lineHeight;
        /// <summary>
        /// Set only in Activate, so lines added by AddLine afterwards count toward the wrap point
        /// only after the next Activate.
        /// </summary>
        private float totalTextHeight;
		private float fadePerc = 0.1f;
        private float rollUpSpeed = 0.2f;
        private Color color = Color.White;
        private Color shadowCol = Color.Black;
        private int shadowDisplacement = 1;
        private bool centerText = true;

        public RollingText(Screen screen, Vector2 pos, Vector2 size, string fontName, GUILocation location)
            : base(screen) {
            this.pos = pos;
            this.size = size;
            this.fontName = fontName;
            this.location = location;
        }

        public RollingText(Screen screen, Vector2 pos, Vector2 size, string fontName, GUILocation location, float fontScale, Color textCol, Color shadowCol, int shadowDisp)
            : base(screen) {
            this.pos = pos;
            this.size = size;
            this.fontName = fontName;
            this.location = location;
            this.fontScale = fontScale;
            this.color = textCol;
            this.shadowCol = shadowCol;
            this.shadowDisplacement = shadowDisp;
        }

        public override void LoadResources() {
            font = screen.ContentManager.Load<SpriteFont>(fontName);
        }

        public override void Activate(InputType inputType) {
            active = true;
            CalcTotalTextHeight();
            rollingPosition = 0;
        }

        public override void Deactivate() {
            active = false;
        }

        public override void Render(float elapsedInSecs) {
            Vector2 topLeft, bottomRight;
            GetControlRect(pos, size, location, out topLeft, out bottomRight);

            float rollPos = rollingPosition;
            for (int i = 0; i < text.Count; i++) {
                DrawLineAtPos(text[i], rollPos, topLeft);
                rollPos -= lineHeight;
            }
        }

        public override void Update(float elapsedInSecs) {
            rollingPosition += elapsedInSecs * rollUpSpeed;
            // Wraps once the last line has just cleared the top: with 10 lines, lineHeight 0.05
            // and size.Y 0.5 the wrap comes at 1.0, when the last line is at 0.55, exactly size.Y
            // + lineHeight, the cull limit in DrawLineAtPos.
            if (rollingPosition >= totalTextHeight + size.Y) {
                rollingPosition = 0;
            }
        }

        public override void GainFocus() {
            // This control does not get focus
        }

        public override void LoseFocus() {
            focused = false;
        }

        public override void RegisterCallbacks() {
        }

        public override void UnregisterCallbacks() {
        }

        public void AddLine(string line) { 
            text.Add(line);
        }

        private void CalcTotalTextHeight() { 
            // Turns the glyph's pixel height into a window fraction, e.g. 20 px at fontScale 1 in
            // an 800 px window gives 0.025 before GetScaleFactor is applied; DrawLineAtPos and
            // GetXPositionForLine apply the same scale so spacing matches the drawn size.
            lineHeight = font.MeasureString("S").Y; // Assumes first char is as height as letters
            lineHeight *= fontScale;
            lineHeight /= screen.WindowRect.Height;
            lineHeight *= GetScaleFactor();

            totalTextHeight = text.Count * lineHeight;
        }

        private void DrawLineAtPos(string line, float rollingPos, Vector2 topLeft) {
            // Do not draw lines outside our view (only when center could clash with start/end text chars, nobody cares...)
            if (rollingPos < 0 || rollingPos - lineHeight > size.Y) return;

            float x = GetXPositionForLine(line, topLeft);

            float alpha = GetLineAlpha(rollingPos);

            // The line's top edge is rollingPos above the box bottom; the result is converted to
            // pixels only at this point.
            Vector2 lineTopLeft = new Vector2(x, topLeft.Y + size.Y - rollingPos);
            Vector2 pixelPos = new Vector2(lineTopLeft.X * screen.WindowRect.Width, lineTopLeft.Y * screen.WindowRect.Height);

            // Line font scale with respect to window, and scaled up if mobile
            float scale = fontScale;
            scale *= GetScaleFactor();

            // Draw the shadow
            if (shadowDisplacement != 0) {
                // The offset is in pixels, not window fractions, and the shadow is drawn first so
                // the text covers it.
                Vector2 shadowPixelPos = pixelPos + new Vector2(shadowDisplacement, shadowDisplacement);
                // Multiplying a Color by alpha scales all four channels, so the shadow fades
                // together with the text.
                Color col = shadowCol * alpha;
                screen.SpriteBatch.DrawString(font, line, shadowPixelPos, col, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);
            }

            // Draw the text
            Color textCol = color * alpha;
            screen.SpriteBatch.DrawString(font, line, pixelPos, textCol, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);    
        }

        private float GetXPositionForLine(string line, Vector2 topLeft) {
            // X Position
            float x = topLeft.X;
            if (centerText) {
                float lineWidth = font.MeasureString(line).X;
                lineWidth /= screen.WindowRect.Width;
                float scale = fontScale;
                scale *= GetScaleFactor();
                lineWidth *= scale;
                // Centers within the box in window fractions, e.g. box left 0.2, box width 0.6 and
                // a scaled line width 0.2 give x = 0.2 + 0.3 - 0.1 = 0.4.
                x = topLeft.X + 0.5f * size.X - 0.5f * lineWidth;
            }
            return x;
        }
        
        private float GetLineAlpha(float lineRollingPos) {
            // Alpha goes from 0 to 1 at the bottom of the line
            // Alpha goes from 1 to 0 at the top of the line
            // Between the line alpha is 1
            float alpha;
            // The fade band is fadePerc of the box height; with size.Y 0.5 and fadePerc 0.1 the
            // band is 0.05, so a line at 0.025 gets alpha 0.5, and one at 0.475 gets 1 - (0.475 -
            // 0.45) / 0.05 = 0.5.
            float fadeInEnd = size.Y * fadePerc;
            if (lineRollingPos < fadeInEnd) {
                alpha = lineRollingPos / fadeInEnd;
            }
            else if (lineRollingPos > size.Y - fadeInEnd) {
                alpha = 1 - (lineRollingPos - (size.Y - fadeInEnd)) / fadeInEnd;
            }
            else {
                alpha = 1;
            }
            return alpha;
        }
    }
}
