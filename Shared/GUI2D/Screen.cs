/*
 * A GUI screen owns an ordered list of controls drawn inside a window rectangle, and passes each
 * lifecycle step to every control: loading, activating, deactivating, enabling, updating and
 * rendering. A timed state machine fades the controls in and out: Activate starts Activating,
 * which becomes Normal; Deactivate starts Deactivating, which becomes Inactive and raises
 * FinishedDeactivating. Each step sets the controls' hiding proportion over ActivationTime
 * seconds. Mouse events reach controls only while the screen is active and the pointer is inside
 * the window. The gamepad handlers hooked during activation do nothing here and are meant to be
 * overridden.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Input;

namespace Shared.GUI2D
{
    public class Screen
    {
        /// <summary>
        /// States run in a cycle: Activating leads to Normal, and Deactivating leads to Inactive;
        /// only Activate and Deactivate start a fade.
        /// </summary>
        public enum ScreenState
        {
            Activating, Normal, Deactivating, Inactive
        };


        // game resources
        private ContentManager contentManager;
        /// <summary>
        /// These shared objects are handed in by the constructor; controls reach them through the
        /// public properties to load content and draw.
        /// </summary>
        private GraphicsDevice graphicsDevice;
        private SpriteBatch spriteBatch;
        private InputManager inputManager;

        private Texture2D backgroundImage;
        /// <summary>
        /// A white mask draws the background in its own colours.
        /// </summary>
        private Color backgroundImageColorMask = Color.White;

        // where the screen is drawn
        private Rectangle windowRect;

        // screen name
        private string name;

        // screen controls
        private List<IControl> controls = new List<IControl>();
        private IControl focusedControl;

        // screen state
        private bool active;
        /// <summary>
        /// A new screen is Inactive, so Update changes no hiding proportions until Activate is
        /// called.
        /// </summary>
        private ScreenState state = ScreenState.Inactive;
        /// <summary>
        /// Reset to -1 by each Activate; subclasses set it through the protected setter.
        /// </summary>
        private int exitValue = -1;
        /// <summary>
        /// Length in seconds of both the fade-in and the fade-out. At 0, which is the default, the
        /// first Update ends the fade, because the timer is always at least 0.
        /// </summary>
        private float activationTime;
        private float stateTimer;        

        // for detecting passing between buttons
        protected float timePressingGamePadButton;
        /// <summary>
        /// Repeat delay for held gamepad buttons, for subclasses that time repeats with
        /// TimePressingGamePadButton.
        /// </summary>
        protected const float timePressingGamePadButtonToRepeat = 0.5f;
        protected float TimePressingUpOrDownButtonToRepeat 
        { 
            get 
            {
                return timePressingGamePadButtonToRepeat; 
            } 
        }

        // signals when has been deactivated and can be erased
        public event ScreenDelegate FinishedDeactivating;

        // -------------------------------------------------------------
        // properties
        // --------------------------------------------------------------
        public ContentManager ContentManager { get { return contentManager; } }
        public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }
        public InputManager InputManager { get { return inputManager; } }

        public Texture2D BackgroundImage
        {
            get
            {
                return backgroundImage;
            }
            set
            {
                backgroundImage = value;
            }
        }
        public Color BackgroundImageColorMask
        {
            get
            {
                return backgroundImageColorMask;
            }
            protected set
            {
                backgroundImageColorMask = value;
            }
        }

        /// <summary>
        /// Controls map their normalized positions onto this rectangle, and mouse events are
        /// filtered against it.
        /// </summary>
        public Rectangle WindowRect
        {
            get
            {
                return windowRect;
            }
            protected set
            {
                windowRect = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            protected set
            {
                name = value;
            }
        }

        /// <summary>
        /// The setter calls LoseFocus on the old control before GainFocus on the new one; assigning
        /// the control already focused calls both on it, and null just clears focus.
        /// </summary>
        protected IControl FocusedControl
        {
            get
            {
                return focusedControl;
            }
            set
            {
                if (focusedControl != null)
                {
                    focusedControl.LoseFocus();
                }

                focusedControl = value;

                if (focusedControl != null)
                {
                    focusedControl.GainFocus();
                }
            }
        }

        /// <summary>
        /// Active turns false as soon as Deactivate runs, while State is still Deactivating and the
        /// controls are still visible.
        /// </summary>
        public bool Active
        {
            get
            {
                return active;
            }
        }

        public ScreenState State
        {
            get
            {
                return state;
            }
            // Setting State directly does not reset the state timer or the hiding proportions.
            set
            {
                state = value;
            }
        }

        public int ExitValue
        {
            get
            {
                return exitValue;
            }
            protected set
            {
                exitValue = value;
            }
        }

        public float ActivationTime
        {
            get
            {
                return activationTime;
            }
            set
            {
                activationTime = value;
            }
        }

        // get a list of all the controls
        protected List<IControl> Controls
        {
            // Returns the live list, so changes made through it skip the null and duplicate checks
            // and the Screen assignment done by AddControl.
            get
            {
                return controls;
            }
        }

        protected float TimePressingGamePadButton
        {
            get
            {
                return timePressingGamePadButton;
            }
            set
            {
                timePressingGamePadButton = value;
            }
        }

        // -----------------------------------------------------
        // class interface
        // -----------------------------------------------------

        // constructor
        public Screen(ContentManager content, GraphicsDevice graphics,
                       SpriteBatch spriteBatch, InputManager inputManager,
                       Microsoft.Xna.Framework.Rectangle rect, string name)
        {
            contentManager = content;
            graphicsDevice = graphics;
            this.spriteBatch = spriteBatch;
            this.inputManager = inputManager;
            windowRect = rect;
            this.name = name;
        }

        // recover textures from the XNA framework.
        // probably you had to reload your textures only if you had lost the graphics device (deprecated in Windows Phone)
        // but it appears that textures are reloaded each time the states are deactivated and activated.
        public virtual void LoadResources()
        {
            // Loads controls in list order.
            foreach (IControl control in controls)
            {
                control.LoadResources();
            }
        }

        // activate all controls
        // invoked by the screen when the screen is activated
        public virtual void Activate(InputType inputType)
        {
            // Controls are activated before the input callbacks are hooked, so they are ready when
            // the first event arrives. Activate and Deactivate must alternate, or the handlers are
            // subscribed twice.
            foreach (IControl control in controls)
            {
                control.Activate(inputType);
            }

            RegisterCallbacks();

            active = true;
            state = ScreenState.Activating;
            stateTimer = 0;
            exitValue = -1;
        }

        // deactivate all controls, so the controls won't call anymore callbacks (hopefully)
        // invoked by the screen when the screen is deactivated
        public virtual void Deactivate()
        {
            // Clearing active first stops mouse forwarding at once, while Update goes on fading
            // the controls out.
            active = false;
            state = ScreenState.Deactivating;
            stateTimer = 0;
            UnregisterCallbacks();            

            foreach (IControl control in controls)
            {
                control.Deactivate();
            }
        }

        public virtual void Enable(bool enable)
        {
            // Sets every control's Enabled flag to the same value.
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Enabled = enable;
            }
        }

        // render the screen
        public virtual void Render(float elapsedInSecs)
        {
            // The background uses its own Begin/End pair and is finished before the controls'
            // batch opens, so it sits under them and the batches never nest.
            RenderBackground(elapsedInSecs);            

            // Controls draw with screen.SpriteBatch and expect it to be open already; they do not
            // call Begin themselves.
            spriteBatch.Begin();
            // render all the controls

            foreach (IControl control in controls)
            {
                control.Render(elapsedInSecs);
            }

            spriteBatch.End();
        }

        // update the screen
        public virtual void Update(float elapsedInSecs)
        {
            // The state is updated first, so controls see this frame's hiding proportion when they
            // update.
            UpdateState(elapsedInSecs);

            // update all the controls
            foreach (IControl control in controls)
            {
                control.Update(elapsedInSecs);
            }
        }

        // is position in screen? useful to avoid processing input events outside the screen
        public bool PosInScreen(Point pt)
        {
            // The right and bottom edges are outside; e.g. with X 0 and width 800, x = 799 is
            // inside and x = 800 is not.
            return (pt.X >= windowRect.X &&
                     pt.Y >= windowRect.Y &&
                     pt.X - windowRect.X < windowRect.Width &&
                     pt.Y - windowRect.Y < windowRect.Height);
        }

        public bool PosInScreen(int x, int y)
        {
            return (x >= windowRect.X &&
                     y >= windowRect.Y &&
                     x - windowRect.X < windowRect.Width &&
                     y - windowRect.Y < windowRect.Height);
        }

        // -------------------------------
        // class implementation
        // -------------------------------

        // render the background image
        protected virtual void RenderBackground(float elapsedInSecs)
        {
            spriteBatch.Begin();
            if (backgroundImage != null)
            {
                // The image is stretched to fill the whole window rectangle.
                spriteBatch.Draw(backgroundImage, windowRect, backgroundImageColorMask);
            }
            spriteBatch.End();
        }

        // it's impossible to find a way for having an input event sent to a screen
        // when it's not the active screen. So I must intercept the input event here 
        // and invoke the screen methods. These are disabled if they are not currently
        // the active screen. That's the only way I have found for having two screens
        // processing the same input event
        protected virtual void RegisterCallbacks()
        {
            // Only gamepad events are hooked here; the public mouse handlers must be wired up
            // elsewhere.
            inputManager.GamePadUpdateEvent += new OnGamePadEvent(OnGamePadUpdateEvent);
            inputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadBButtonReleasedEvent);
        }

        protected virtual void UnregisterCallbacks()
        {
            // Removes the same handlers, which ends gamepad delivery to this screen.
            inputManager.GamePadUpdateEvent -= OnGamePadUpdateEvent;
            inputManager.BGamePadButtonReleasedEvent -= OnGamePadBButtonReleasedEvent;
        }

        // update the state of the screen
        protected virtual void UpdateState(float elapsedInSecs)
        {
            switch (state)
            {
                case ScreenState.Activating:
                    {
                        stateTimer += elapsedInSecs;
                        // t runs from 1 down to 0; e.g. with ActivationTime 0.5, after 0.25 s t is
                        // 0.5 and the controls get 0.25.
                        float t = 1 - stateTimer / activationTime;
                        if (stateTimer >= activationTime)
                        {
                            stateTimer = 0;
                            state = ScreenState.Normal;
                            // Forcing t to 0 leaves the controls fully shown even when the last
                            // step overshoots.
                            t = 0;
                        }

                        SetHidingProportionToControls(t);

                        break;
                    }

                case ScreenState.Deactivating:
                    {
                        stateTimer += elapsedInSecs;
                        // t runs from 0 up to 1, the fade-in reversed.
                        float t = stateTimer / activationTime;
                        if (stateTimer >= activationTime)
                        {
                            stateTimer = 0;
                            state = ScreenState.Inactive;
                            t = 1;

                            // The event fires before the final proportion of 1 is applied, so
                            // handlers still see the last partial value on the controls.
                            if (FinishedDeactivating != null)
                            {
                                FinishedDeactivating(this);
                            }
                        }

                        SetHidingProportionToControls(t);

                        break;
                    }

                case ScreenState.Normal:
                    // In Normal the timer keeps counting, but nothing here reads it until the next
                    // state change resets it.
                    stateTimer += elapsedInSecs;
                    break;

                case ScreenState.Inactive:
                    break;
            }
        }

        protected virtual void SetHidingProportionToControls(float t)
        {
            // smooth t
            float tSquared = t * t;
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].HidingProportion = tSquared;
            }
        }

        // add a new control to the screen
        protected void AddControl(IControl control)
        {
            // A null control or one already in the list is ignored, so a control appears at most
            // once.
            if (control == null || controls.IndexOf(control) >= 0)
                return;

            // associate screen (otherwise control doesn't know where to draw)
            control.Screen = this;

            // add to control list
            controls.Add(control);
        }

        /// <summary>
        /// pos must be between 0 and the control count, or List.Insert throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected void InsertControl(IControl control, int pos)
        {
            if (control == null || controls.IndexOf(control) >= 0)
                return;

            // associate screen (otherwise control doesn't know where to draw)
            control.Screen = this;

            // add to control list
            controls.Insert(pos, control);
        }

        protected void RemoveControl(IControl control)
        {
            // The default clears the control's Screen reference.
            RemoveControl(control, false);
        }

        protected void RemoveControl(IControl control, bool keepScreenReferenced)
        {
            if (control == null || controls.IndexOf(control) < 0)
                return;

            controls.Remove(control);

            // Passing true keeps the control's Screen reference, for a control that is taken out
            // of the list but still used with this screen.
            if (keepScreenReferenced == false)
            {
                control.Screen = null;
            }
        }

        protected int GetControlCount()
        {
            return controls.Count;
        }

        protected IControl GetControl(int n)
        {
            // An index out of range returns null instead of throwing.
            if (n < 0 || n >= controls.Count)
            {
                return null;
            }

            return controls[n];
        }

        protected bool IsControl(IControl control)
        {
            return (controls.IndexOf(control) >= 0);
        }

        protected int GetControlIndex(IControl control)
        {
            // Returns -1 when the control is not in the list.
            return controls.IndexOf(control);
        }

      
        public virtual void OnMouseUpdateEvent(object sender, MouseEventArgs args)
        {
            // Events are only forwarded while the screen is active and the pointer is inside
            // the window; a fading-out or inactive screen ignores them.
            if (!active || !PosInScreen(args.X, args.Y))
                return;

            // call mouse event for each control
            foreach (IControl control in controls)
            {
                // Every control gets every event that passes the filter, and each control decides
                // by its own hit test.
                control.OnMouseUpdateEvent(sender, args);
            }
        }

        public virtual void OnLeftMouseButtonPressedEvent(object sender, MouseEventArgs args)
        {
            if (!active || !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
            {
                // Press and release handlers use the same filter, so a release outside the window
                // never reaches the controls.
                control.OnLeftMouseButtonPressedEvent(sender, args);
            }
        }

        public virtual void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            if (!active || !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
            {
                control.OnLeftMouseButtonReleasedEvent(sender, args);
            }
        }

        public virtual void OnRightMouseButtonPressedEvent(object sender, MouseEventArgs args)
        {
            if (!active || !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
            {
                control.OnRightMouseButtonPressedEvent(sender, args);
            }
        }

        public virtual void OnRightMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            if (!active || !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
            {
                control.OnRightMouseButtonReleasedEvent(sender, args);
            }
        }

        public virtual void OnMiddleMouseButtonPressedEvent(object sender, MouseEventArgs args)
        {
            if (!active || !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
            {
                control.OnMiddleMouseButtonPressedEvent(sender, args);
            }
        }

        public virtual void OnMiddleMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            if (!active || !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
            {
                control.OnMiddleMouseButtonReleasedEvent(sender, args);
            }
        }

        /// <summary>
        /// Hooked by RegisterCallbacks, so a subclass override gets gamepad updates only while the
        /// screen is activated.
        /// </summary>
        public virtual void OnGamePadUpdateEvent(object sender, GamePadEventArgs args)
        { }

        /// <summary>
        /// Empty here, like the update handler; subclasses override it to react to the B button.
        /// </summary>
        public virtual void OnGamePadBButtonReleasedEvent(object sender, GamePadEventArgs args)
        { }
    }
}
