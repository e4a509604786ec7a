using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Shared.Input
{
    public delegate void OnKeyEvent(object sender, KeyEventArgs args);
    public delegate void OnMouseEvent(object sender, MouseEventArgs args);
    public delegate void OnGamePadEvent(object sender, GamePadEventArgs args);

    /// <summary>
    /// A key of the keyboard (InputType.Keyboard).
    /// </summary>
    public class KeyEventArgs : EventArgs
    {
        public Keys key;

        public KeyEventArgs(Keys key)
        {
            this.key = key;
        }
    }

    /// <summary>
    /// The mouse (InputType.Keyboard), at X, Y in pixels of the viewport.
    /// </summary>
    public class MouseEventArgs : EventArgs
    {
        public int X;
        public int Y;
        /// <summary>
        /// Whether the left button is down.
        /// </summary>
        public bool leftButton;

        public MouseEventArgs(int x, int y, bool leftButton)
        {
            this.X = x;
            this.Y = y;
            this.leftButton = leftButton;
        }
    }

    /// <summary>
    /// One game pad. playerIndex and inputType both tell which pad it is (Gamepad1..4).
    /// </summary>
    public class GamePadEventArgs : EventArgs
    {
        public InputType playerIndex;
        public InputType inputType;
        public Vector2 leftThumbStick;
        public bool DPadUp;
        public bool DPadDown;
        public bool DPadLeft;
        public bool DPadRight;
        /// <summary>
        /// Seconds since the last input update.
        /// </summary>
        public float timeElapsed;

        public GamePadEventArgs(InputType playerIndex, GamePadState state, float timeElapsed)
        {
            this.playerIndex = playerIndex;
            this.inputType = playerIndex;
            this.leftThumbStick = state.ThumbSticks.Left;
            this.DPadUp = state.DPad.Up == ButtonState.Pressed;
            this.DPadDown = state.DPad.Down == ButtonState.Pressed;
            this.DPadLeft = state.DPad.Left == ButtonState.Pressed;
            this.DPadRight = state.DPad.Right == ButtonState.Pressed;
            this.timeElapsed = timeElapsed;
        }
    }

    /// <summary>
    /// A gesture (a tap) at X, Y in pixels.
    /// </summary>
    public class GestureEventArgs : EventArgs
    {
        public int X;
        public int Y;
    }
}
