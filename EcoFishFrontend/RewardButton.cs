/*
 * Draws a GUI button normally while unlocked, and while Locked is set it replaces the whole base
 * rendering with a separately loaded locked texture. The locked texture's name is stored at
 * construction and loaded in LoadResources after the base resources. RenderLockedImage then draws
 * it using the same position, hiding offset, scale, enabled tint and rotation fields the base
 * button holds.
 */
namespace EcoFishFrontend
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Shared.GUI2D;
    using Shared.Utils;

    /// <summary>
    /// GUI button that shows a separate texture while it is locked.
    /// </summary>
    public class RewardButton : Button
    {
        /// <summary>
        /// False after every public constructor; callers set it to choose which texture Render
        /// draws.
        /// </summary>
        public bool Locked
        {
            get;
            set;
        }

        string lockedImageName;
        /// <summary>
        /// Loaded only in LoadResources, which must therefore run before Render is called while
        /// Locked is true.
        /// </summary>
        Texture2D lockedImage;

        public RewardButton(Screen screen, string imageName, string lockedImageName, Vector2 pos) : this(screen, imageName, lockedImageName, pos, GUILocation.TopLeft)
        {
            
        }

        public RewardButton(Screen screen, string imageName, string lockedImageName, Vector2 pos, GUILocation location) : base(screen, imageName, pos, location)
        {
            Locked = false;

            this.lockedImageName = lockedImageName;
        }

        public RewardButton(Screen screen, string[] imageNames, string lockedImageName, Vector2 pos) : this(screen, imageNames, lockedImageName, pos, GUILocation.TopLeft)
        {

        }

        public RewardButton(Screen screen, string[] imageNames, string lockedImageName, Vector2 pos, GUILocation location) : base(screen, imageNames, pos, location)
        {
            Locked = false;

            this.lockedImageName = lockedImageName;
        }

        protected RewardButton(Screen screen) : base(screen)
        {

        }

        public override void LoadResources()
        {
            base.LoadResources();
            
            lockedImage = screen.ContentManager.Load<Texture2D>(lockedImageName);
        }

        public override void Render(float elapsedInSecs)
        {
            // When locked, base rendering is skipped entirely and only the locked texture is
            // drawn.
            if (!Locked)
            {
                base.Render(elapsedInSecs);
            }
            else
            {
                RenderLockedImage();
            }
        }

        protected void RenderLockedImage()
        {
            if (!visible)
            {
                return;
            }

            Texture2D image = lockedImage;
            Vector2 imagePos = pos;

            // Position is a fraction of the window, shifted by the hiding offset times
            // hidingProportion; a proportion of 0 leaves the button where it is.
            imagePos += hidingProportion * hidingOffset;

            int x = 0;
            int y = 0;

            // TopLeft puts the image corner on the point; Center subtracts half the scaled size.
            // Example: window 1280x720 at the origin, point (0.5, 0.5), scale 1 and image 200x100
            // give x = 640 - 100 = 540 and y = 360 - 50 = 310. Any other location leaves x and y
            // at 0.
            switch (location)
            {
                case GUILocation.TopLeft:
                    x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * imagePos.X);
                    y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * imagePos.Y);
                    break;
                case GUILocation.Center:
                    float currentScale = this.scale;
                    x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * imagePos.X) - (int)(0.5f * currentScale * image.Width);
                    y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * imagePos.Y) - (int)(0.5f * currentScale * image.Height);
                    break;
            }

            // Disabled buttons are tinted gray instead of white.
            Color infoColor = enabled ? Color.White : Color.Gray;

            int w = (int)Math.Round(image.Width * scale);
            int h = (int)Math.Round(image.Height * scale);
            
            Rectangle finalRect = new Rectangle(x, y, w, h);

            if (visualRotation == 0.0f)
            {
                screen.SpriteBatch.Draw(image, finalRect, infoColor);
            }
            else
            {
                // Rotation uses origin (0, 0), so the image turns around the rectangle's top-left
                // corner, not its centre.
                screen.SpriteBatch.Draw(image, finalRect, null, infoColor, visualRotation, new Vector2(0.0f, 0.0f), SpriteEffects.None, 0.0f);
            }
        }
    }
}
