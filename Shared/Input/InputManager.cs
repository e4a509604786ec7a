/*
 * Turns per-frame snapshots of the keyboard, the mouse and four pads into edge events by keeping
 * each device's state from the last update and comparing it with the new one. The public Update
 * polls the pads into a reused array and reads the keyboard and mouse through replaceable
 * delegates, then passes everything to the internal Update, which tests can call with states they
 * build themselves. Because "previous" is whatever the last call stored, Update should run once
 * per frame; a change that starts and ends between two calls raises nothing.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

[assembly: InternalsVisibleTo("EcoFish.Tests")]

namespace Shared.Input
{
    /// <summary>
    /// Polls the keyboard, the mouse and the four game pads once a frame and turns the changes
    /// since the last frame into events. Keyboard and mouse events are InputType.Keyboard; pad
    /// events carry the pad's InputType (Gamepad1..4).
    /// </summary>
    public class InputManager
    {
        #region Events

        /// <summary>
        /// Raised once for each key that was down at the previous update and is up at this one;
        /// there is no pressed counterpart.
        /// </summary>
        public event OnKeyEvent KeyReleasedEvent;

        /// <summary>
        /// Raised every frame with the mouse position.
        /// </summary>
        public event OnMouseEvent MouseUpdateEvent;
        /// <summary>
        /// The pressed event fires on the update where the left button goes down and the released
        /// event on the one where it comes up, only while MouseEnabled is true.
        /// </summary>
        public event OnMouseEvent LeftMouseButtonPressedEvent;
        public event OnMouseEvent LeftMouseButtonReleasedEvent;

        /// <summary>
        /// Raised every frame for each connected pad, with its stick and D-pad.
        /// </summary>
        public event OnGamePadEvent GamePadUpdateEvent;
        /// <summary>
        /// Pressed and released pad events fire on transitions only and share the args of that
        /// pad's GamePadUpdateEvent; B, Back and Start have released events only.
        /// </summary>
        public event OnGamePadEvent AGamePadButtonPressedEvent;
        public event OnGamePadEvent AGamePadButtonReleasedEvent;
        public event OnGamePadEvent BGamePadButtonReleasedEvent;
        public event OnGamePadEvent BackGamePadButtonReleasedEvent;
        public event OnGamePadEvent StartGamePadButtonReleasedEvent;
        public event OnGamePadEvent XGamePadButtonPressedEvent;
        public event OnGamePadEvent XGamePadButtonReleasedEvent;
        public event OnGamePadEvent YGamePadButtonPressedEvent;
        public event OnGamePadEvent YGamePadButtonReleasedEvent;

        #endregion

        #region Attributes

        public const int NumGamePads = 4;

        private Rectangle viewport;

        private KeyboardState keyboardState;
        private MouseState mouseState;
        /// <summary>
        /// Holds the previous update's state for every pad, including pads that are not connected.
        /// </summary>
        private GamePadState[] gamePadStates = new GamePadState[NumGamePads];
        // Filled by Update(float) each frame; gamePadStates keeps the previous frame's states
        private GamePadState[] polledGamePadStates = new GamePadState[NumGamePads];

        /// <summary>
        /// Where Update(float) reads the keyboard and the mouse: the real devices, unless the
        /// tests (InternalsVisibleTo EcoFish.Tests) stand in their own.
        /// </summary>
        internal Func<KeyboardState> PollKeyboard = Keyboard.GetState;
        internal Func<MouseState> PollMouse = Mouse.GetState;

        #endregion

        #region Properties

        /// <summary>
        /// While false, no mouse events are raised.
        /// </summary>
        public bool MouseEnabled { get; set; }

        public KeyboardState KeyboardState
        {
            get { return keyboardState; }
        }

        public MouseState MouseState
        {
            get { return mouseState; }
        }

        /// <summary>
        /// The mouse position, kept inside the viewport.
        /// </summary>
        public Point MousePos
        {
            get { return ClampToViewport(mouseState.X, mouseState.Y); }
        }

        public bool LeftMouseButtonPressed
        {
            get { return mouseState.LeftButton == ButtonState.Pressed; }
        }

        #endregion

        /// <summary>
        /// MouseEnabled starts false, so no mouse events are raised until it is set.
        /// </summary>
        public InputManager(Rectangle viewport)
        {
            this.viewport = viewport;
        }

        #region Update

        public void Update(float elapsedTime)
        {
            for (int i = 0; i < NumGamePads; i++)
            {
                // The cast relies on PlayerIndex and InputType both numbering the pads 0 to 3.
                polledGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
            Update(elapsedTime, PollKeyboard(), PollMouse(), polledGamePadStates);
        }

        /// <summary>
        /// Compares the given states with those of the last update and raises the events.
        /// </summary>
        internal void Update(float elapsedTime, KeyboardState keyboard, MouseState mouse, GamePadState[] pads)
        {
            // The fields are replaced before any event is raised, so a handler that reads
            // KeyboardState or MouseState sees this update's state.
            KeyboardState prevKeyboard = keyboardState;
            MouseState prevMouse = mouseState;
            keyboardState = keyboard;
            mouseState = mouse;

            foreach (Keys key in prevKeyboard.GetPressedKeys())
            {
                if (keyboard.IsKeyUp(key) && KeyReleasedEvent != null)
                {
                    KeyReleasedEvent(this, new KeyEventArgs(key));
                }
            }

            // mouseState is stored even while the mouse is disabled, so re-enabling it compares
            // against the latest state rather than a stale one.
            if (MouseEnabled)
            {
                UpdateMouse(prevMouse, mouse);
            }

            for (int i = 0; i < NumGamePads; i++)
            {
                GamePadState prevPad = gamePadStates[i];
                // pads needs at least NumGamePads entries, or this indexing throws.
                gamePadStates[i] = pads[i];
                if (pads[i].IsConnected)
                {
                    // This cast to InputType gives Gamepad1 to Gamepad4 for i from 0 to 3.
                    UpdateGamePad((InputType)i, prevPad, pads[i], elapsedTime);
                }
            }
        }

        private void UpdateMouse(MouseState prev, MouseState curr)
        {
            Point pos = ClampToViewport(curr.X, curr.Y);
            bool leftDown = curr.LeftButton == ButtonState.Pressed;
            bool leftWasDown = prev.LeftButton == ButtonState.Pressed;
            // A single args object, holding the clamped position, goes to all three mouse events
            // of this update.
            MouseEventArgs args = new MouseEventArgs(pos.X, pos.Y, leftDown);

            if (MouseUpdateEvent != null)
                MouseUpdateEvent(this, args);

            if (leftDown && !leftWasDown && LeftMouseButtonPressedEvent != null)
                LeftMouseButtonPressedEvent(this, args);

            if (!leftDown && leftWasDown && LeftMouseButtonReleasedEvent != null)
                LeftMouseButtonReleasedEvent(this, args);
        }

        private void UpdateGamePad(InputType inputType, GamePadState prev, GamePadState curr, float elapsedTime)
        {
            GamePadEventArgs args = new GamePadEventArgs(inputType, curr, elapsedTime);

            if (GamePadUpdateEvent != null)
                GamePadUpdateEvent(this, args);

            RaiseButtonEvents(prev.Buttons.A, curr.Buttons.A, AGamePadButtonPressedEvent, AGamePadButtonReleasedEvent, args);
            // Passing null as the pressed event makes RaiseButtonEvents report only releases for
            // this button.
            RaiseButtonEvents(prev.Buttons.B, curr.Buttons.B, null, BGamePadButtonReleasedEvent, args);
            RaiseButtonEvents(prev.Buttons.Back, curr.Buttons.Back, null, BackGamePadButtonReleasedEvent, args);
            RaiseButtonEvents(prev.Buttons.Start, curr.Buttons.Start, null, StartGamePadButtonReleasedEvent, args);
            RaiseButtonEvents(prev.Buttons.X, curr.Buttons.X, XGamePadButtonPressedEvent, XGamePadButtonReleasedEvent, args);
            RaiseButtonEvents(prev.Buttons.Y, curr.Buttons.Y, YGamePadButtonPressedEvent, YGamePadButtonReleasedEvent, args);
        }

        private void RaiseButtonEvents(ButtonState prev, ButtonState curr, OnGamePadEvent pressedEvent,
            OnGamePadEvent releasedEvent, GamePadEventArgs args)
        {
            // Only a change between the two states raises anything, so a button held across
            // updates raises neither event.
            if (prev == ButtonState.Released && curr == ButtonState.Pressed && pressedEvent != null)
                pressedEvent(this, args);

            if (prev == ButtonState.Pressed && curr == ButtonState.Released && releasedEvent != null)
                releasedEvent(this, args);
        }

        /// <summary>
        /// Right and Bottom are exclusive, so the last pixel is one less; with a viewport at 0,0 of
        /// 800 by 600, the point (900, -5) becomes (799, 0).
        /// </summary>
        private Point ClampToViewport(int x, int y)
        {
            return new Point(MathHelper.Clamp(x, viewport.Left, viewport.Right - 1),
                             MathHelper.Clamp(y, viewport.Top, viewport.Bottom - 1));
        }

        #endregion
    }
}
