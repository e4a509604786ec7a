/*
 * Times named sections of code and folds the sums into per-frame statistics. StartProfiling finds
 * or creates the item for a name and pushes it on a per-thread stack, which gives its nesting
 * depth. EndProfiling pops that stack down to the named item, adding the elapsed clock ticks and
 * the bytes allocated on the current thread to each popped item's running sums. TickFinished then
 * turns those sums into each item's last, average, min and max figures, clears them, and measures
 * the whole tick's time and process-wide allocation. One lock on the items list guards the list,
 * the name lookup and the items across threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace Shared.Utils
{
    /// <summary>
    /// The figure that the profiler panel shows for each item.
    /// </summary>
    public enum ProfilerMetrics
    {
        LastTickTime,
        AverageTime,
        MinTime,
        MaxTime
    }

    /// <summary>
    /// The timings of one named section. Times are in milliseconds, memory in bytes allocated.
    /// </summary>
    public class ProfilerItem
    {
        /// <summary>
        /// Key of the item in the name lookup; there is one item per distinct name.
        /// </summary>
        public string Name { get; internal set; }
        /// <summary>
        /// Overwritten by every StartProfiling call for this name.
        /// </summary>
        public Color Color { get; internal set; }
        /// <summary>
        /// How many sections were open when this one started (0 for a top-level one).
        /// </summary>
        public int DepthLevel { get; internal set; }

        /// <summary>
        /// Counts the closes of the section during the last tick, including closes done by an
        /// enclosing EndProfiling that popped it.
        /// </summary>
        public int TimesCalledLastTick { get; internal set; }
        public double LastTickTime { get; internal set; }
        public double LastTickTimeSingleCall { get; internal set; }
        /// <summary>
        /// Averaged over every TickFinished since the item was created, so a tick without calls
        /// counts as 0 ms.
        /// </summary>
        public double AverageTime { get; internal set; }
        public double AverageTimePerCall { get; internal set; }
        /// <summary>
        /// Starts at double.MaxValue so the first tick's time replaces it; a tick without calls
        /// sets it to 0.
        /// </summary>
        public double MinTime { get; internal set; }
        public double MaxTime { get; internal set; }

        /// <summary>
        /// Bytes allocated on the profiling thread between start and end, summed over the tick and
        /// capped at int.MaxValue.
        /// </summary>
        public int LastMemoryAllocated { get; internal set; }
        public int AverageMemoryAllocated { get; internal set; }
        public int MinMemoryAllocated { get; internal set; }
        public int MaxMemoryAllocated { get; internal set; }

        #region Running tick

        /// <summary>
        /// Index in the items list at creation; it breaks ties in SortItemsByDepth.
        /// </summary>
        internal int order;
        /// <summary>
        /// calls, ticks and memory are the sums of the running tick; TickFinished copies them out
        /// and zeroes them.
        /// </summary>
        internal int calls;
        internal long ticks;
        internal long memory;
        /// <summary>
        /// Clock ticks and thread allocation at the latest StartProfiling, subtracted when the
        /// section is closed.
        /// </summary>
        internal long startTicks;
        internal long startMemory;
        /// <summary>
        /// Sums over all finished ticks that feed the averages.
        /// </summary>
        internal int ticksSeen;
        internal double totalTime;
        internal double totalCalls;
        internal long totalMemory;

        #endregion
    }

    /// <summary>
    /// Times named sections of code between StartProfiling and EndProfiling, summed over a tick
    /// (one frame) and closed by TickFinished. Sections nest; they may be opened on any thread.
    /// </summary>
    public class Profiler
    {
        #region Singleton

        /// <summary>
        /// The one instance, made by the static initializer; the constructor is private.
        /// </summary>
        private static Profiler instance = new Profiler();

        public static Profiler Instance
        {
            get { return instance; }
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Items in order of first use until SortItemsByDepth reorders them.
        /// </summary>
        private List<ProfilerItem> items = new List<ProfilerItem>();
        private ReadOnlyCollection<ProfilerItem> readOnlyItems;
        private Dictionary<string, ProfilerItem> itemsByName = new Dictionary<string, ProfilerItem>();
        /// <summary>
        /// Every tick value is read from this one clock, so differences between them are
        /// comparable.
        /// </summary>
        private Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Per thread, so nesting is tracked separately on each thread; an initializer would run on
        /// one thread only, so StartProfiling creates the stack lazily.
        /// </summary>
        [ThreadStatic]
        private static Stack<ProfilerItem> openItems;

        /// <summary>
        /// Clock ticks at the previous TickFinished, 0 at first, so the first LastTickTime runs
        /// from the profiler's creation.
        /// </summary>
        private long lastTickStart;
        private long lastTickMemory;
        private int ticksSeen;
        private long totalMemory;

        #endregion

        #region Properties

        /// <summary>
        /// A read-only view of the items list itself, so it shows the order SortItemsByDepth gives.
        /// </summary>
        public ReadOnlyCollection<ProfilerItem> Items
        {
            get { return readOnlyItems; }
        }

        /// <summary>
        /// Milliseconds between the last two TickFinished calls.
        /// </summary>
        public double LastTickTime { get; private set; }

        /// <summary>
        /// Process-wide bytes between TickFinished calls, unlike the items' per-thread memory.
        /// </summary>
        public long LastMemoryAllocation { get; private set; }
        public long AvgMemoryAllocationInTicks { get; private set; }
        public long MinMemoryAllocationInTicks { get; private set; }
        public long MaxMemoryAllocationInTicks { get; private set; }

        #endregion

        private Profiler()
        {
            // Wraps the same list, so added items and sorts show through without rebuilding the
            // view.
            readOnlyItems = new ReadOnlyCollection<ProfilerItem>(items);
            // Baseline so the first tick counts only allocations made after the profiler exists.
            lastTickMemory = GC.GetTotalAllocatedBytes();
        }

        #region Methods

        public void StartProfiling(string name)
        {
            StartProfiling(name, Color.White);
        }

        public void StartProfiling(string name, Color color)
        {
            // Null on a thread that has never started a section.
            if (openItems == null)
            {
                openItems = new Stack<ProfilerItem>();
            }

            lock (items)
            {
                ProfilerItem item;
                if (!itemsByName.TryGetValue(name, out item))
                {
                    item = new ProfilerItem();
                    item.Name = name;
                    item.order = items.Count;
                    item.MinTime = double.MaxValue;
                    item.MinMemoryAllocated = int.MaxValue;
                    items.Add(item);
                    itemsByName.Add(name, item);
                }
                item.Color = color;
                // Number of sections still open on this thread: starting "Update" and then
                // "Physics" gives Physics depth 1.
                item.DepthLevel = openItems.Count;
                item.startTicks = clock.ElapsedTicks;
                item.startMemory = GC.GetAllocatedBytesForCurrentThread();
                openItems.Push(item);
            }
        }

        /// <summary>
        /// Closes the section of that name, and any sections opened inside it and left open.
        /// </summary>
        public void EndProfiling(string name)
        {
            if (openItems == null)
            {
                return;
            }

            lock (items)
            {
                ProfilerItem item;
                // An unknown name, or one not open on this thread, is ignored, so an unmatched
                // EndProfiling does nothing.
                if (!itemsByName.TryGetValue(name, out item) || !openItems.Contains(item))
                {
                    return;
                }

                // Read once so every popped section ends at the same moment.
                long now = clock.ElapsedTicks;
                long memory = GC.GetAllocatedBytesForCurrentThread();
                ProfilerItem closed;
                // Pops inner sections left open too: with A and then B open, EndProfiling("A")
                // closes B and A, each getting one call and the time up to now.
                do
                {
                    closed = openItems.Pop();
                    closed.calls++;
                    closed.ticks += now - closed.startTicks;
                    closed.memory += memory - closed.startMemory;
                }
                while (closed != item);
            }
        }

        /// <summary>
        /// Ends the tick: the sums of the tick become each item's last figures and feed its
        /// average, min and max.
        /// </summary>
        public void TickFinished()
        {
            lock (items)
            {
                long now = clock.ElapsedTicks;
                LastTickTime = TicksToMs(now - lastTickStart);
                lastTickStart = now;

                long memory = GC.GetTotalAllocatedBytes();
                LastMemoryAllocation = memory - lastTickMemory;
                lastTickMemory = memory;

                ticksSeen++;
                totalMemory += LastMemoryAllocation;
                AvgMemoryAllocationInTicks = totalMemory / ticksSeen;
                // The min starts at 0, so the first tick seeds it instead of going through
                // Math.Min.
                MinMemoryAllocationInTicks = ticksSeen == 1 ? LastMemoryAllocation : Math.Min(MinMemoryAllocationInTicks, LastMemoryAllocation);
                MaxMemoryAllocationInTicks = Math.Max(MaxMemoryAllocationInTicks, LastMemoryAllocation);

                // Items not used this tick still take part with 0 ms and 0 bytes, which lowers
                // their averages and min.
                foreach (ProfilerItem item in items)
                {
                    double time = TicksToMs(item.ticks);
                    int itemMemory = (int)Math.Min(item.memory, int.MaxValue);

                    item.TimesCalledLastTick = item.calls;
                    item.LastTickTime = time;
                    // 0 for an item not called in the tick, which avoids a division by zero.
                    item.LastTickTimeSingleCall = item.calls > 0 ? time / item.calls : 0;
                    item.LastMemoryAllocated = itemMemory;

                    item.ticksSeen++;
                    item.totalTime += time;
                    item.totalCalls += item.calls;
                    item.totalMemory += itemMemory;
                    item.AverageTime = item.totalTime / item.ticksSeen;
                    item.AverageTimePerCall = item.totalCalls > 0 ? item.totalTime / item.totalCalls : 0;
                    item.AverageMemoryAllocated = (int)(item.totalMemory / item.ticksSeen);
                    item.MinTime = Math.Min(item.MinTime, time);
                    item.MaxTime = Math.Max(item.MaxTime, time);
                    item.MinMemoryAllocated = Math.Min(item.MinMemoryAllocated, itemMemory);
                    item.MaxMemoryAllocated = Math.Max(item.MaxMemoryAllocated, itemMemory);

                    // An item still open keeps its startTicks, so its time is counted in the tick
                    // in which it ends.
                    item.calls = 0;
                    item.ticks = 0;
                    item.memory = 0;
                }
            }
        }

        /// <summary>
        /// Sorts the items list in place by depth, keeping the order of first use within a depth.
        /// </summary>
        public void SortItemsByDepth()
        {
            lock (items)
            {
                // Depth first, then order; orders are unique, so the result is fully determined
                // even though List.Sort is unstable. DepthLevel is the one from the latest start.
                items.Sort((a, b) => a.DepthLevel != b.DepthLevel ? a.DepthLevel.CompareTo(b.DepthLevel) : a.order.CompareTo(b.order));
            }
        }

        /// <summary>
        /// Writes every item's figures of the last tick to the log.
        /// </summary>
        public void LogProfilerToTTY()
        {
            lock (items)
            {
                Log.WriteLine(string.Format("Profiler: tick {0:0.00} ms, {1} bytes allocated", LastTickTime, LastMemoryAllocation));
                foreach (ProfilerItem item in items)
                {
                    Log.WriteLine(string.Format("{0}{1}: {2:0.00} ms in {3} calls (avg {4:0.00}, min {5:0.00}, max {6:0.00}), {7} bytes",
                        new string(' ', 2 * item.DepthLevel), item.Name, item.LastTickTime, item.TimesCalledLastTick,
                        item.AverageTime, item.MinTime, item.MaxTime, item.LastMemoryAllocated));
                }
            }
        }

        private static double TicksToMs(long ticks)
        {
            // Stopwatch.Frequency is ticks per second: at 10,000,000, 25,000 ticks give 2.5 ms.
            return ticks * 1000.0 / Stopwatch.Frequency;
        }

        #endregion
    }
}
