/*
 * Draws one texture at a position given as fractions of the window rectangle and handles no input.
 * Its size is either the texture's pixel size times the base scale factor or an explicit size in
 * window fractions, and either one is then multiplied by Scale. Location decides whether the
 * top-left corner, the top-right corner or the centre lands on the position, and the hiding offset
 * and proportion shift that position the same way as in ComboBox.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Shared.Graphics;
using Shared.Input;
using Shared.Utils;

namespace Shared.GUI2D
{
    /// <summary>
    /// Image placed in an absolute position. Any X or Y value in 
    /// [0,1] marks the limits of the whole window. For instance,
    /// (0.5f, 1f) is in the bottom middle of the screen.
    /// IMPORTANT: the position of a Label defines the position
    /// of the center of it.
    /// </summary>
    public class Label : BasicControl
    {
        /// <summary>
        /// Content path; when it is blank, LoadResources loads nothing and texture stays as
        /// assigned through Texture.
        /// </summary>
        protected string imageName;
        protected Texture2D texture;
        protected Vector2 pos;
        protected GUILocation location;
        protected Color tint = Color.White; // by default

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Vector2 Pos
        {
            get { return pos; }
            set { pos = value; }
        }

        public GUILocation Location
        {
            get { return location; }
            set { location = value; }
        }

        public Color Tint
        {
            get { return tint; }
            set { tint = value; }
        }

        /// <summary>
        /// Labels take no input, so this reports false.
        /// </summary>
        public override bool IterateOverItWithTheGamePad
        {
            get { return false; }
        }

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        // optional size, by default we display at the natural image resolution
        Vector2 size = new Vector2(0,0);
        /// <summary>
        /// Extra multiplier applied after the size is chosen, in either sizing mode.
        /// </summary>
        float scale = 1f;

        public Label(Screen screen, string imageName, Vector2 pos)
            : base(screen)
        {
            this.imageName = imageName;
            this.pos = pos;
        }

        public Label(Screen screen, string imageName, Vector2 pos, GUILocation location)
            : base(screen)
        {
            this.imageName = imageName;
            this.pos = pos;
            this.location = location;
        }

        public Label(Screen screen, string imageName, Vector2 pos, Vector2 size, GUILocation location)
            : base(screen)
        {
            this.imageName = imageName;
            this.pos = pos;
            this.size = size;
            this.location = location;
        }

        public override void LoadResources()
        {
            // Loading is skipped for a null, empty or whitespace-only name.
            if (!StringUtils.IsNullOrWhiteSpace(imageName))
            {
                texture = screen.ContentManager.Load<Texture2D>(imageName);
            }

        }

        public override void Activate(InputType inputType)
        {
            active = true;

            this.inputType = inputType;

            RegisterCallbacks();
        }

        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible)
            {
                return;
            }

            Vector2 hiding_pos = pos;
            hiding_pos += hidingProportion * hidingOffset;

            int x, y, width, height;

            // automatic image size?
            if (size.X <= 0 || size.Y <= 0)
            {
                // Natural size times the base scale factor, truncated to whole pixels.
                width = texture.Width;
                height = texture.Height;

                var scaleFactor = GetScaleFactor();

                width = (int)(scaleFactor * width);
                height = (int)(scaleFactor * height);
            }
            else // manual image size
            {
                // Fractions of the window, e.g. 0.1 of a 1280-pixel-wide window is 128 px.
                width = (int) (size.X*screen.WindowRect.Width);
                height = (int) (size.Y*screen.WindowRect.Height);
            }

            // Scale applies on top of either size, so 0.5 halves a 200x100 result to 100x50.
            width = (int) (width*scale);
            height = (int) (height*scale);

            // With the window at (0,0) and 1280x720, pos (0.5,0.5) and a 200x100 size, Center
            // gives (540,310), TopLeft (640,360) and TopRight (440,360); any other location draws
            // at (-1,-1).
            switch (location)
            {
                case GUILocation.TopLeft:
                    x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * hiding_pos.X);
                    y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * hiding_pos.Y);
                    break;

                case GUILocation.Center:
                    x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * hiding_pos.X) - width / 2;
                    y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * hiding_pos.Y) - height / 2;
                    break;

                case GUILocation.TopRight:
                    x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * hiding_pos.X) - width;
                    y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * hiding_pos.Y);
                    break;

                default: // not implemented
                    x = y = -1;
                    break;
            }

            var rect = new Rectangle(x, y, width, height);

            // draw it
            screen.SpriteBatch.Draw(texture, rect, tint);
        }

        public override void Update(float elapsedInSecs)
        {
        }

        public override void GainFocus()
        {
            focused = true;
        }

        public override void LoseFocus()
        {
            focused = false;
        }

        public override void RegisterCallbacks()
        {
        }

        public override void UnregisterCallbacks()
        {
        }
    }
}
