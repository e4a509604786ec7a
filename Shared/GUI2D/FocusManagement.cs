/*
 * Turns keyboard key releases and gamepad direction input into four focus-move callbacks: up,
 * down, left and right. The owner turns on each axis with its pair of delegates, then calls
 * RegisterCallbacks to hook the InputManager events; both steps are needed before anything fires.
 * A keyboard release fires its callback once. A held gamepad direction fires at once and then
 * repeats about every TimePressingDirToChangeFocus seconds, timed separately per axis. Input can
 * be limited to one InputType.
 */
using Shared.Input;
using Microsoft.Xna.Framework.Input;

namespace Shared.GUI2D
{
    public class FocusManagement
    {
        /// <summary>
        /// Repeat interval in seconds for a held gamepad direction. The timer wraps to 0 at this
        /// value, and the next frame fires again.
        /// </summary>
        public const float TimePressingDirToChangeFocus = 0.5f;

        private InputManager inputManager;
        private bool useUpDown;
        private bool useLeftRight;

        /// <summary>
        /// Seconds the current direction on each axis has been held; 0 means the next frame with a
        /// direction fires a callback.
        /// </summary>
        private float timerPressingUpDownDir;
        private float timerPressingLeftRightDir;


        // restrict usage of controls only to a specific controller
        private bool restrictInputType;
        /// <summary>
        /// Compared with Keyboard for key events and with the event's playerIndex for gamepad
        /// events.
        /// </summary>
        private InputType inputType;


        /// <summary>
        /// Subscribed and unsubscribed through UseUpAndDownControls and UseLeftAndRightControls;
        /// each fires with no arguments.
        /// </summary>
        protected event FocusManagementDelegate FocusUpControlEvent;
        protected event FocusManagementDelegate FocusDownControlEvent;
        protected event FocusManagementDelegate FocusLeftControlEvent;
        protected event FocusManagementDelegate FocusRightControlEvent;        

        // constructor
        public FocusManagement(InputManager inputManager)
        {            
            this.inputManager = inputManager;            
        }
  
        // would be better in the constructor, but focus management doesn't know the number of players
        // until loadResources and then register is enabled. this implementation isn't very good actually.
        public void RegisterCallbacks(bool register)
        {
            // Calls must alternate: registering twice adds each handler twice, so each input would
            // move focus twice.
            if (register)
            {
                inputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleasedEvent);
                inputManager.GamePadUpdateEvent += new OnGamePadEvent(OnGamePadUpdateEvent);
            }
            else
            {
                inputManager.KeyReleasedEvent -= OnKeyReleasedEvent;
                inputManager.GamePadUpdateEvent -= OnGamePadUpdateEvent;
            }
        }

        public void UseUpAndDownControls(bool use, FocusManagementDelegate upDelegate,
                                         FocusManagementDelegate downDelegate)
        {
            // Resetting the timer makes the first held frame after a change fire at once. Passing
            // the same delegate twice with use true subscribes it twice.
            useUpDown = use;
            timerPressingUpDownDir = 0;
            if (use)
            {
                FocusUpControlEvent += upDelegate;
                FocusDownControlEvent += downDelegate;
            }
            else
            {
                FocusUpControlEvent -= upDelegate;
                FocusDownControlEvent -= downDelegate;
            }
        }

        public void UseLeftAndRightControls(bool use,
                                            FocusManagementDelegate leftDelegate,
                                             FocusManagementDelegate rightDelegate)
        {
            useLeftRight = use;
            timerPressingLeftRightDir = 0;
            if (use)
            {
                FocusLeftControlEvent += leftDelegate;
                FocusRightControlEvent += rightDelegate;
            }
            else
            {
                // Turning an axis off removes only the delegates passed here; others added earlier
                // stay subscribed, but the flag keeps them silent.
                FocusLeftControlEvent -= leftDelegate;
                FocusRightControlEvent -= rightDelegate;
            }
        }

        public void RestrictInputType(bool restrict, InputType inputType)
        {
            // When restrict is false, the stored inputType is kept but ignored.
            this.restrictInputType = restrict;
            this.inputType = inputType;
        }

        /// <summary>
        /// Key releases never repeat; holding a key moves focus once, when it is let go.
        /// </summary>
        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            if (restrictInputType && this.inputType != InputType.Keyboard)
            {
                return;
            }

            {
                // The four checks are independent, and each one fires only when its axis is on and
                // has subscribers.
                if (args.key == Keys.Left && useLeftRight && FocusLeftControlEvent != null)
                    FocusLeftControlEvent();

                if (args.key == Keys.Right && useLeftRight && FocusRightControlEvent != null)
                    FocusRightControlEvent();

                if (args.key == Keys.Up && useUpDown && FocusUpControlEvent != null)
                    FocusUpControlEvent();

                if (args.key == Keys.Down && useUpDown && FocusDownControlEvent != null)
                    FocusDownControlEvent();
            }
        }

        public void OnGamePadUpdateEvent(object sender, GamePadEventArgs args)
        {
            // args.playerIndex is an InputType (Gamepad1..4), so it is compared directly with the
            // restricted inputType.
            if (restrictInputType && this.inputType != args.playerIndex)
            {
                return;
            }
          
            if (useLeftRight)
            {
                // Stick values beyond plus or minus 0.5 count as a direction; left is tested
                // before right, so left wins if both are reported.
                if (args.leftThumbStick.X < -0.5f || args.DPadLeft)
                {
                    // Firing only when the timer is 0 gives one callback on the first frame and
                    // one after each wrap; e.g. at 1/60 s frames, the second callback comes about
                    // 31 frames later.
                    if (timerPressingLeftRightDir == 0 && FocusLeftControlEvent != null)
                        FocusLeftControlEvent();

                    timerPressingLeftRightDir += args.timeElapsed;
                    if (timerPressingLeftRightDir >= TimePressingDirToChangeFocus)
                    {
                        timerPressingLeftRightDir = 0;
                    }
                }
                else if (args.leftThumbStick.X > 0.5f || args.DPadRight)
                {
                    if (timerPressingLeftRightDir == 0 && FocusRightControlEvent != null)
                        FocusRightControlEvent();

                    timerPressingLeftRightDir += args.timeElapsed;
                    if (timerPressingLeftRightDir >= TimePressingDirToChangeFocus)
                    {
                        timerPressingLeftRightDir = 0;
                    }
                }
                else
                {
                    // Returning to neutral resets the timer, so the next push fires at once.
                    timerPressingLeftRightDir = 0;
                }                
            }

            if (useUpDown)
            {
                // A positive stick Y means up here, the opposite of screen Y.
                if (args.leftThumbStick.Y > 0.5f || args.DPadUp)
                {
                    if (timerPressingUpDownDir == 0 && FocusUpControlEvent != null)
                        FocusUpControlEvent();

                    timerPressingUpDownDir += args.timeElapsed;
                    if (timerPressingUpDownDir >= TimePressingDirToChangeFocus)
                    {
                        timerPressingUpDownDir = 0;
                    }
                                        
                }
                else if (args.leftThumbStick.Y < -0.5f || args.DPadDown)
                {
                    if (timerPressingUpDownDir == 0 && FocusDownControlEvent != null)
                        FocusDownControlEvent();

                    timerPressingUpDownDir += args.timeElapsed;
                    if (timerPressingUpDownDir >= TimePressingDirToChangeFocus)
                    {
                        timerPressingUpDownDir = 0;
                    }
                }
                else
                {
                    // Neutral on this axis resets only the up/down timer; left/right timing runs
                    // on its own.
                    timerPressingUpDownDir = 0;
                }
            }
        }
    }
}
