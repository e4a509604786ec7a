/*
 * A clickable image control with three pictures, for the idle, focused and pressed states.
 * Activate resets the state and subscribes to the screen's InputManager events: mouse or keyboard
 * depending on MouseEnabled, plus the gamepad A button. Those handlers move buttonState between
 * Idle, Focused and Pressed, and on release they call ButtonPressed, which plays the sound and
 * raises ButtonPressedEvent. Render picks the texture for the current state and draws it at the
 * window-fraction position scaled by GetScaleFactor, and PointInButton repeats that geometry for
 * hit testing. LoadResources must run before Render or PointInButton, since both read the loaded
 * textures.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Shared.Input;

namespace Shared.GUI2D
{
    ///////////////////////////////////////////////////////////////////////////////////
    // Button
    ///////////////////////////////////////////////////////////////////////////////////
    public class Button : BasicControl
    {
        protected string[] imageNames = new string[3]; // 0: idle , 1: focused, 2: pressed
        protected Texture2D[] images = new Texture2D[3];
        protected GUIButtonState buttonState;
        protected GUILocation location;
        protected Vector2 pos;
        protected float scale = 1.0f;
        /// <summary>
        /// Extra input types accepted by ValidInputType. Activate clears this list, so entries only
        /// take effect if they are set after activation.
        /// </summary>
        protected List<InputType> validInputTypes = new List<InputType>();
        /// <summary>
        /// Guards RegisterCallbacks and UnregisterCallbacks so handlers are added once and removed
        /// only if they were added.
        /// </summary>
        protected bool registered = false;
        protected float visualRotation = 0.0f;
        public const bool GenerateRandomVisualRotation = false;
        protected SoundEffect pressedSound;
        protected Color mask = Color.White;

        public Texture2D[] Images
        {
            get { return images; }
        }

        public virtual GUIButtonState ButtonState
        {
            get { return buttonState; }
            protected set { buttonState = value; }
        }

        public GUILocation Location
        {
            get { return location; }
            set { this.location = value; }
        }

        public Vector2 Pos
        {
            get { return pos; }
            set { this.pos = value; }
        }

        public float VisualRotation
        {
            set { this.visualRotation = value; }
            get { return this.visualRotation; }
        }

        public List<InputType> ValidInputTypes
        {
            set { this.validInputTypes = value; }
            get { return this.validInputTypes; }
        }

        public float Scale
        {
            get { return this.scale; }
            set { this.scale = value; }
        }

        public SoundEffect PressedSound
        {
            get { return this.pressedSound; }
            set { this.pressedSound = value; }
        }

        public Color Mask
        {
            get { return this.mask; }
            set { this.mask = value; }
        }

        // Event
        public event OnButtonPressed ButtonPressedEvent;

        public Button(Screen screen, string imageName, Vector2 pos)
            : this(screen, imageName, pos, GUILocation.TopLeft)
        {
        }

        public Button(Screen screen, string imageName, Vector2 pos, GUILocation location)
            : base(screen)
        {
            // The one name is used for all three states, so the button looks the same whatever its
            // state.
            this.imageNames[0] = this.imageNames[1] = this.imageNames[2] = imageName;
            this.pos = pos;
            this.location = location;
            // Copies the shared sound reference at construction. GUISounds.LoadDefaultGUISounds
            // must therefore have run earlier for the button to get a sound; otherwise the field
            // stays null and pressing is silent until PressedSound is set.
            this.pressedSound = GUISounds.ButtonPressSound;
        }

        public Button(Screen screen, string[] imageNames, Vector2 pos)
            : this(screen, imageNames, pos, GUILocation.TopLeft)
        {
        }

        public Button(Screen screen, string[] imageNames, Vector2 pos, GUILocation location)
            : base(screen)
        {
            // The array is kept as given, not copied, and LoadResources reads indexes 0 to 2, so
            // it needs at least three names.
            this.imageNames = imageNames;
            this.pos = pos;
            this.location = location;
            this.pressedSound = GUISounds.ButtonPressSound;
        }

        protected Button(Screen screen)
            : base(screen)
        {
            this.pressedSound = GUISounds.ButtonPressSound;
        }

        public override void LoadResources()
        {
            images[0] = screen.ContentManager.Load<Texture2D>(imageNames[0]);
            images[1] = screen.ContentManager.Load<Texture2D>(imageNames[1]);
            images[2] = screen.ContentManager.Load<Texture2D>(imageNames[2]);
        }

        public override void Activate(InputType inputType)
        {
            this.active = true;
            this.inputType = inputType;
            // Starting at Idle drops any focused or pressed look left from a previous activation.
            this.buttonState = GUIButtonState.Idle;
            this.validInputTypes.Clear();
            this.RegisterCallbacks();
        }

        public override void Deactivate()
        {
            this.UnregisterCallbacks();
            this.active = false;
        }

        public override void Render(float elapsedInSecs)
        {
            if (!this.visible)
                return;

            // Choose the correct image
            Texture2D img = null;
            switch (buttonState)
            {
                case GUIButtonState.Idle:
                    img = images[0];
                    break;
                case GUIButtonState.Focused:
                    img = images[1];
                    break;
                case GUIButtonState.Pressed:
                    img = images[2];
                    break;
            }

            // Choose the correct position
            Vector2 actualPos = this.pos;
            actualPos += hidingProportion * hidingOffset;

            int _x = 0, _y = 0;
            switch (location)
            {
                case GUILocation.TopLeft:
                    _x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * actualPos.X);
                    _y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * actualPos.Y);
                    break;
                case GUILocation.Center:
                    // Centring subtracts half the drawn size (image size times scale times the
                    // window factor), so the image's centre lands on the position. Example: a
                    // 200-pixel-wide image at scale 1 in a 1920x1080 window draws 300 pixels wide,
                    // and pos.X 0.5 gives 960 - 150 = 810.
                    float finalScale = scale * this.GetScaleFactor();
                    _x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * actualPos.X) - (int)(0.5f * finalScale * img.Width);
                    _y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * actualPos.Y) - (int)(0.5f * finalScale * img.Height);
                    break;
            }

            // The size is rounded after applying scale, then truncated after applying the window
            // factor.
            int width = (int)Math.Round(img.Width * scale);
            int height = (int)Math.Round(img.Height * scale);
            Rectangle rect = new Rectangle(_x, _y, width, height);
            float scaleFactor = GetScaleFactor();
            rect.Width = (int)(rect.Width * scaleFactor);
            rect.Height = (int)(rect.Height * scaleFactor);

            // With no rotation the simpler Draw overload is used. Otherwise visualRotation, in
            // radians, turns the image around its top-left corner, because the origin passed is
            // zero.
            if (visualRotation == 0.0f)
            {
                screen.SpriteBatch.Draw(img, rect, mask);
            }
            else
            {
                screen.SpriteBatch.Draw(img, rect, null, mask, visualRotation, new Vector2(0.0f, 0.0f), SpriteEffects.None, 0);
            }
        }

        public override void Update(float elapsedInSecs)
        {
            // A disabled button is forced back to Idle every frame, and the handlers ignore input
            // while it is disabled, so it never shows as focused or pressed.
            if (!enabled)
                ButtonState = GUIButtonState.Idle;
        }

        public override void GainFocus()
        {
            this.focused = true;
            this.ButtonState = GUIButtonState.Focused;
        }

        public override void LoseFocus()
        {
            this.focused = false;
            this.ButtonState = GUIButtonState.Idle;
        }

        public override void RegisterCallbacks()
        {
            if (registered)
                return;

            // The keyboard Enter handler is hooked only when the mouse is disabled, while the
            // gamepad A button is hooked in both cases. UnregisterCallbacks reads MouseEnabled
            // again to choose its branch, so the flag is expected to be unchanged between
            // registering and unregistering.
            if (screen.InputManager.MouseEnabled)
            {
                screen.InputManager.MouseUpdateEvent += this.OnMouseUpdateEvent;
                screen.InputManager.LeftMouseButtonReleasedEvent += this.OnLeftMouseButtonReleasedEvent;
            }
            else
            {
                screen.InputManager.KeyReleasedEvent += this.OnKeyReleased;
            }
            screen.InputManager.AGamePadButtonPressedEvent += this.OnAButtonGamePadPressedEvent;
            screen.InputManager.AGamePadButtonReleasedEvent += this.OnAButtonGamePadReleasedEvent;
            registered = true;
        }

        public override void UnregisterCallbacks()
        {
            if (!registered)
                return;

            if (screen.InputManager.MouseEnabled)
            {
                screen.InputManager.MouseUpdateEvent -= this.OnMouseUpdateEvent;
                screen.InputManager.LeftMouseButtonReleasedEvent -= this.OnLeftMouseButtonReleasedEvent;
            }
            else
            {
                screen.InputManager.KeyReleasedEvent -= this.OnKeyReleased;
            }
            screen.InputManager.AGamePadButtonPressedEvent -= this.OnAButtonGamePadPressedEvent;
            screen.InputManager.AGamePadButtonReleasedEvent -= this.OnAButtonGamePadReleasedEvent;
            registered = false;
        }

        public override void OnMouseUpdateEvent(Object sender, MouseEventArgs args)
        {
            // Mouse input is checked against InputType.Keyboard, the PC type. Focus follows the
            // pointer: entering the button gains it, and leaving loses it, which also resets the
            // state to Idle.
            if (!enabled || !this.ValidInputType(InputType.Keyboard))
                return;

            bool pointInButton = this.PointInButton(args.X, args.Y);
            if (!focused && pointInButton != false)
                this.GainFocus();
            else if (focused && pointInButton == false)
                this.LoseFocus();

            // Holding the left button inside shows the pressed image; the press itself fires on
            // release, in OnLeftMouseButtonReleasedEvent.
            if (pointInButton && args.leftButton)
                ButtonState = GUIButtonState.Pressed;
        }

        public override void OnLeftMouseButtonReleasedEvent(Object sender, MouseEventArgs args)
        {
            if (!enabled || !this.ValidInputType(InputType.Keyboard))
                return;

            // The press counts only if the pointer is still over the button at release, so
            // dragging out cancels it.
            if (this.PointInButton(args.X, args.Y) == true)
                this.ButtonPressed();
        }

        public virtual void OnAButtonGamePadPressedEvent(Object sender, GamePadEventArgs args)
        {
            if (!enabled || !this.ValidInputType(args.playerIndex))
                return;

            // Only a focused button reacts. Pressing A shows the pressed image, and releasing it
            // triggers the press.
            if (focused)
                ButtonState = GUIButtonState.Pressed;
        }

        public virtual void OnAButtonGamePadReleasedEvent(Object sender, GamePadEventArgs args)
        {
            if (!enabled || !this.ValidInputType(args.playerIndex))
                return;

            if (focused)
                this.ButtonPressed();
        }

        public virtual void OnKeyReleased(Object sender, KeyEventArgs args)
        {
            if (!enabled || !this.ValidInputType(InputType.Keyboard))
                return;

            // Enter acts only on the focused button, and only on key release.
            if (focused && args.key == Microsoft.Xna.Framework.Input.Keys.Enter)
                this.ButtonPressed();
        }

        protected virtual void ButtonPressed()
        {
            // Play the button's sound first
            GUISounds.Play(pressedSound);

            // The sound plays before subscribers run. The event is raised with null arguments, and
            // only when something has subscribed.
            if (ButtonPressedEvent != null)
                this.ButtonPressedEvent(this, null);
        }

        public void ForcePressButton()
        {
            if (!this.enabled)
                return;

            // Applies the same enabled and focused checks as real input, so an unfocused button is
            // not pressed.
            if (this.focused)
                this.ButtonPressed();
        }

        public bool PointInButton(Point pt)
        {
            return PointInButton(pt.X, pt.Y);
        }

        public virtual bool PointInButton(int x, int y)
        {
            // The hit box uses the idle image's size times scale times the window factor, rounded
            // once. It is placed at the stored pos without the hiding offset.
            float baseScale = scale;
            baseScale *= this.GetScaleFactor();
            int _width = (int)Math.Round(images[0].Width * baseScale);
            int _height = (int)Math.Round(images[0].Height * baseScale);

            switch (location)
            {
                case GUILocation.TopLeft:
                    int _x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                    int _y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
                    return (x >= _x && y >= _y && x - _x < _width && y - _y < _height);
                case GUILocation.Center:
                    int _cx = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                    int _cy = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
                    // Integer halving drops a pixel on odd sizes: width 301 gives half 150, so the
                    // hit span is 300 pixels centred on the position.
                    int _halfWidth = _width / 2;
                    int _halfHeight = _height / 2;
                    return (x >= _cx - _halfWidth && y >= _cy - _halfHeight && x < _cx + _halfWidth && y < _cy + _halfHeight);
            }
            // Locations other than TopLeft and Center never report a hit.
            return false;
        }

        protected bool ValidInputType(InputType inputType)
        {
            bool ret = true;
            // With the list empty, only the type given to Activate is accepted (InputType.Keyboard
            // stands for the PC keyboard and mouse). With a non-empty list, any listed type is
            // accepted whatever Activate was given.
            if (validInputTypes.Count > 0)
            {
                ret = false;
                foreach (InputType inType in validInputTypes)
                {
                    // A query matches if any entry equals it; duplicate entries change nothing.
                    ret = ret || inType == inputType;
                }
            }
            else
            {
                ret = (this.inputType == inputType);
            }
            return ret;
        }
    }
}
