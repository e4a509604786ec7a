/*
 * Turns left mouse button presses into tap events by polling the mouse once per Update call. A
 * press records its start position. While the button is held, each call updates the current
 * position and adds dt to the elapsed time. On release, IsTapGesture checks that the press lasted
 * between 0.01 and 0.5 s and moved at most 50 pixels, then TapEvent fires with the midpoint of
 * start and end. Access goes through the singleton, which is null until Create runs.
 */
using Shared.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace EcoFishSetupInfo
{
    public class CustomGestureManager
    {
        private static CustomGestureManager instance;

        public const float MinTimeElapsedToConsiderGesture = 0.01f;
        /// <summary>
        /// Stored squared (2500) so it can be compared with LengthSquared without a square root.
        /// </summary>
        public const float MaxDistanceSqForTapGesture = 50 * 50;
        public const float MaxTimeForTapGesture = 0.5f;



        public static CustomGestureManager Instance
        {
            get { return instance; }
        }

        public event GestureDelegate TapEvent;

        /// <summary>
        /// Carries the state of the current press between Update calls; leftMouseButtonPressed
        /// decides which branch the next call takes.
        /// </summary>
        MouseHistoricInfo currentPos = new MouseHistoricInfo();

        public CustomGestureManager()
        {
        }

        /// <summary>
        /// Must be called once per frame with the frame time; a press and release that both fall
        /// inside one polling interval are never seen.
        /// </summary>
        public void Update(float dt)
        {
            MouseState mouseState = Mouse.GetState();
            if (currentPos.leftMouseButtonPressed && mouseState.LeftButton == ButtonState.Pressed)
            {
                currentPos.currPos = new Vector2(mouseState.X, mouseState.Y);

                // The press frame sets the time to 0 and only later held frames add dt, so a
                // release seen on the very next call leaves totalTime at 0 and is rejected as
                // shorter than the minimum.
                currentPos.totalTime += dt;
            }
            else if (currentPos.leftMouseButtonPressed && mouseState.LeftButton != ButtonState.Pressed)
            {
                // Cleared before the event is raised, so the release is handled once even if a
                // handler throws.
                currentPos.leftMouseButtonPressed = false;

                // button released
                GestureEventArgs args;
                if (IsTapGesture(currentPos, out args))
                {
                    if (TapEvent != null)
                    {
                        // Raised only when a handler is subscribed; with none, the tap is dropped.
                        TapEvent(this, args);
                    }
                }
            }
            else if ((!currentPos.leftMouseButtonPressed) && mouseState.LeftButton == ButtonState.Pressed)
            {
                // new gesture
                currentPos.initialPos = new Vector2(mouseState.X, mouseState.Y);
                currentPos.currPos = currentPos.initialPos;
                currentPos.totalTime = 0f;
                currentPos.leftMouseButtonPressed = true;
            }


        }

        private bool IsTapGesture(MouseHistoricInfo info, out GestureEventArgs args)
        {
            args = new GestureEventArgs();
            if ((info.totalTime < MinTimeElapsedToConsiderGesture) || (info.totalTime > MaxTimeForTapGesture))
            {
                return false;
            }

            Vector2 delta = info.currPos - info.initialPos;
            float distSq = delta.LengthSquared();
            if (distSq > MaxDistanceSqForTapGesture)
            {
                return false;
            }

            // Reports the midpoint, e.g. a press at (100, 200) released at (110, 220) taps at
            // (105, 210); the cast truncates fractions.
            args.X = (int)(0.5f * (info.initialPos.X + info.currPos.X));
            args.Y = (int)(0.5f * (info.initialPos.Y + info.currPos.Y));
            return true;
        }

        /// <summary>
        /// Calling it again keeps the existing instance.
        /// </summary>
        public static void Create()
        {
            if (instance == null)
            {
                instance = new CustomGestureManager();
            }
        }

        public static void Destroy()
        {
            instance = null;
        }

    }
}
