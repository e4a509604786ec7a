using System;

namespace Shared.Utils
{
    /// <summary>
    /// Runs the update tasks that the game hands out to worker slots. Here each task runs at once
    /// on the calling thread, so the caller's wait for its finished flags returns straight away.
    /// </summary>
    public static class ParallelUtils
    {
        public delegate void ThreadFunc();

        /// <param name="func">The task</param>
        /// <param name="slotIndex">The worker slot it was meant for (0..2)</param>
        public static void AddTask(ThreadFunc func, int slotIndex)
        {
            func();
        }
    }
}
