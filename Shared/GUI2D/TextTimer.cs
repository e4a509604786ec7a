/*
 * Shows a countdown as mm:ss text on a label and raises TimerReachedZeroEvent once when the time
 * runs out. Update lowers the remaining time and redraws the text only while the label is active
 * and not paused; the base label update then runs every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.GUI2D
{
    public class TextTimer : TextLabel
    {
        private float initialTime;
        private float timeRemaining;
        private bool paused;

        public float InitialTime
        {
            get { return initialTime; }
            set { initialTime = value; }
        }

        public float TimeRemaining
        {
            get { return timeRemaining; }
            set
            {
                // Negative values are ignored and leave the old time in place.
                if (value >= 0)
                {
                    timeRemaining = value;
                }
            }
        }

        public bool Paused
        {
            get { return paused; }
            set { paused = value; }
        }

        public event OnTimerReachedZero TimerReachedZeroEvent;

        // constructor
        public TextTimer(Screen screen, string fontName, float totalTime, Color col, Vector2 pos)
            : base(screen, fontName, "00:00", col, pos)
        {
            initialTime = totalTime;
            timeRemaining = totalTime;
            // Replaces the "00:00" placeholder with the starting time at once.
            UpdateTimerText();
        }


        // update the timer state
        public override void Update(float elapsedInSecs)
        {
            // decrement time
            if (active && !paused)
            {                
                // Clamped to 0. The event fires only on the frame where time reaches zero, and
                // after that it does not fire again because a timer at 0 is no longer decremented.
                if (timeRemaining > 0)
                {
                    // The check above stops the countdown at 0, so the event cannot fire again
                    // until the time is raised.
                    timeRemaining -= elapsedInSecs;
                    if (timeRemaining <= 0)
                    {
                        timeRemaining = 0;
                        if (TimerReachedZeroEvent != null)
                            TimerReachedZeroEvent(this, null);
                    }
                }

                // The text is refreshed only here and in the constructor; setting TimeRemaining
                // while paused or inactive does not change the display until the countdown runs
                // again.
                UpdateTimerText();
            }

            base.Update(elapsedInSecs);
        }

        // reinitialize the timer
        public void Reset()
        {
            // Reset does not change Paused or the text, and restores the time above 0, so the zero
            // event can fire again.
            timeRemaining = initialTime;
        }

        // class implementation
        private void UpdateTimerText()
        {
            // Fractions are dropped, so 59.9 s shows as 00:59; e.g. 754 s gives digits 1, 2, 3 and
            // 4, shown as 12:34.
            int seconds = (int)timeRemaining;
            int secondsUnit = seconds % 10;
            int secondsTen = (seconds % 60) / 10;
            int minutesUnit = (seconds / 60) % 10;
            // From 100 minutes up, minutesTen has more than one digit, so the text grows longer,
            // e.g. 100:00.
            int minutesTen = (seconds / 60) / 10;
            Text = minutesTen + "" + minutesUnit + ":" + secondsTen + "" + secondsUnit;
        }
    }
}
