/*
 * Provides the shared base for 2D GUI controls: the enabled, visible, active and focused flags,
 * the owning screen, the input type, a hiding offset, and empty virtual hooks for lifecycle,
 * rendering, focus, callbacks and mouse events that subclasses override. Positions are fractions
 * of the screen's WindowRect. The protected helpers turn those fractions into pixel rectangles and
 * give a size factor relative to the 1280x720 reference. A subclass loads its resources and is
 * activated with an input type, which registers its callbacks. It then gets Update and Render each
 * frame and is deactivated to unregister.
 */
using System;
using Microsoft.Xna.Framework;
using Shared.Input;

namespace Shared.GUI2D
{
    ///////////////////////////////////////////////////////////////////////////
    // BasicControl
    ///////////////////////////////////////////////////////////////////////////
    public class BasicControl : IControl
    {
        protected bool enabled = true;
        protected bool visible = true;
        protected bool active = false;
        protected bool focused = false;
        protected Screen screen;
        protected InputType inputType;
        /// <summary>
        /// Subclasses' Render methods add hidingProportion * hidingOffset to the position, so a
        /// proportion of 1 applies the full offset and 0 applies none.
        /// </summary>
        protected Vector2 hidingOffset = new Vector2(0.0f, 0.0f);
        protected float hidingProportion = 1.0f;

        public const int ReferenceScreenWidth = 1280;
        public const int ReferenceScreenHeight = 720;
        /// <summary>
        /// Equals ReferenceScreenWidth / ReferenceScreenHeight, and GetScaleFactor relies on that
        /// equality.
        /// </summary>
        public const float ReferenceAspectRatio = 16.0f / 9.0f;

        /// <summary>Determines whether the control is enabled or not</summary>
        public virtual bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        /// <summary>Determines whether the control is visible or not</summary>
        public virtual bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; }
        }

        public virtual bool Active
        {
            get { return this.active; }
        }

        public virtual bool Focus
        {
            get { return this.focused; }
        }

        public virtual bool IterateOverItWithTheGamePad
        {
            // By default a control takes part in gamepad iteration exactly when it is enabled.
            get { return this.enabled; }
        }

        public virtual bool IsAbsorbingGamePadInputs
        {
            get { return false; }
        }

        public virtual Screen Screen
        {
            get { return screen; }
            set { screen = value; }
        }

        public virtual InputType InputType
        {
            get { return this.inputType; }
            set { this.inputType = value; }
        }

        public virtual Vector2 HidingOffset
        {
            get { return hidingOffset; }
            set { hidingOffset = value; }
        }

        public virtual float HidingProportion
        {
            get { return hidingProportion; }
            // Clamped so the offset is never overshot or reversed: 1.5 becomes 1 and -0.2 becomes
            // 0.
            set { hidingProportion = MathHelper.Clamp(value, 0.0f, 1.0f); }
        }

        public BasicControl(Screen screen)
        {
            this.screen = screen;
        }

        public virtual void LoadResources() { }
        public virtual void Activate(InputType inputType) { }
        public virtual void Deactivate() { }
        public virtual void Render(float elapsedInSecs) { }
        public virtual void Update(float elapsedInSecs) { }
        public virtual void GainFocus() { }
        public virtual void LoseFocus() { }
        public virtual void RegisterCallbacks() { }
        public virtual void UnregisterCallbacks() { }

        /// <summary>
        /// Treats pos as the top-left corner, the top-right corner or the centre of a box of the
        /// given size, all in window fractions. Both corners come back through the out parameters,
        /// along with the pixel rectangle. Any location not listed is treated as TopLeft.
        /// </summary>
        protected Rectangle GetControlRect(Vector2 pos, Vector2 size, GUILocation location, out Vector2 topLeft, out Vector2 botRight)
        {
            switch (location)
            {
                case GUILocation.TopLeft:
                    topLeft = pos;
                    botRight = pos + size;
                    break;
                case GUILocation.TopRight:
                    topLeft = new Vector2(pos.X - size.X, pos.Y);
                    botRight = new Vector2(pos.X, pos.Y + size.Y);
                    break;
                case GUILocation.Center:
                    topLeft = pos - 0.5f * size;
                    botRight = pos + 0.5f * size;
                    break;
                default:
                    topLeft = pos;
                    botRight = pos + size;
                    break;
            }
            return GetRectangle(topLeft, botRight);
        }

        protected Rectangle GetRectangle(Vector2 topLeft, Vector2 botRight)
        {
            int irectx, irecty, irectwidth, irectheight;
            // Example with WindowRect (0, 0, 1280, 720), topLeft (0.5, 0.5) and botRight (0.75,
            // 0.75): x 640, y 360, width 320, height 180. Each product is truncated toward zero,
            // not rounded.
            irectx = screen.WindowRect.X + (int)(topLeft.X * screen.WindowRect.Width);
            irecty = screen.WindowRect.Y + (int)(topLeft.Y * screen.WindowRect.Height);
            irectwidth = (int)((botRight.X - topLeft.X) * screen.WindowRect.Width);
            irectheight = (int)((botRight.Y - topLeft.Y) * screen.WindowRect.Height);
            return new Rectangle(irectx, irecty, irectwidth, irectheight);
        }

        protected float GetScaleFactor()
        {
            float scaleFactor = (float)screen.WindowRect.Width / (float)BasicControl.ReferenceScreenWidth;
            // Dividing by the window's aspect ratio reduces the result to WindowRect.Height / 720,
            // so sizes follow the window height. A 1920x1080 window gives 1.5 * 1 = 1.5. A
            // 1280x1024 window gives 1.0 * (1.778 / 1.25), about 1.42, which is 1024 / 720.
            scaleFactor *= (BasicControl.ReferenceAspectRatio / ((float)screen.WindowRect.Width / (float)screen.WindowRect.Height));
            return scaleFactor;
        }

        // Event
        public virtual void OnMouseUpdateEvent(Object sender, MouseEventArgs args) { }
        public virtual void OnLeftMouseButtonPressedEvent(Object sender, MouseEventArgs args) { }
        public virtual void OnLeftMouseButtonReleasedEvent(Object sender, MouseEventArgs args) { }
        public virtual void OnRightMouseButtonPressedEvent(Object sender, MouseEventArgs args) { }
        public virtual void OnRightMouseButtonReleasedEvent(Object sender, MouseEventArgs args) { }
        public virtual void OnMiddleMouseButtonPressedEvent(Object sender, MouseEventArgs args) { }
        public virtual void OnMiddleMouseButtonReleasedEvent(Object sender, MouseEventArgs args) { }
    }
}
