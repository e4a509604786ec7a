using System;
using System.Diagnostics;

namespace Shared.Utils
{
    /// <summary>
    /// Counts the frames drawn since the last reset. AvgFrameRate is frames per second of real
    /// time; MissedFrames is how many frames the target step would have drawn in that time but
    /// weren't.
    /// </summary>
    public class FrameCounter
    {
        #region Singleton

        private static FrameCounter instance;

        public static FrameCounter Instance
        {
            get { return instance; }
        }

        public static FrameCounter Create()
        {
            instance = new FrameCounter();
            return instance;
        }

        #endregion

        private Stopwatch clock = new Stopwatch();
        private float targetElapsed;
        private int frames;

        public float AvgFrameRate { get; private set; }
        public int MissedFrames { get; private set; }

        private FrameCounter()
        {
        }

        /// <summary>
        /// Starts counting again, for the given target time of a frame in seconds.
        /// </summary>
        public void Reset(float targetElapsed)
        {
            this.targetElapsed = targetElapsed;
            Reset();
        }

        public void Reset()
        {
            clock.Reset();
            frames = 0;
            AvgFrameRate = 0;
            MissedFrames = 0;
        }

        /// <summary>
        /// The clock starts with the first update after a reset, so loading time isn't counted.
        /// </summary>
        public void UpdateCall()
        {
            if (!clock.IsRunning)
            {
                clock.Start();
            }
        }

        public void RenderCall()
        {
            frames++;
            double seconds = clock.Elapsed.TotalSeconds;
            if (seconds > 0)
            {
                AvgFrameRate = (float)(frames / seconds);
            }
            if (targetElapsed > 0)
            {
                MissedFrames = Math.Max(0, (int)(seconds / targetElapsed) - frames);
            }
        }
    }
}
