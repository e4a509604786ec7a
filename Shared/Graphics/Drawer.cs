/*
 * Draws a profiler HUD and defines plain value structs that describe 3D and 2D lines, positioned
 * text, triangles and oriented boxes to draw. ProfilerRenderer reads the singleton Profiler's
 * items and draws the whole-tick bar first. It then stacks one bar per item below it, with text
 * built from the metric chosen in its parameters. Each bar's fill is time over a 60 Hz frame
 * budget, capped at full.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Shared.Utils;

namespace Shared.Graphics
{
    public class ProfilerRendererParams
    {
        public ProfilerMetrics Metrics { get; set; }
        public float XOffset { get; set; }
        public float YOffset { get; set; }
        public int MaxDepthLevel { get; set; }
        public bool ShowProfilerByDepth { get; set; }
    }

    public class ProfilerRenderer
    {
        /// <summary>
        /// 1000 ms / 60 ticks, the frame time at 60 Hz. Bar fill is measured against this value.
        /// </summary>
        public const float idealTickTime = 16.666666f; // Milliseconds

        public ProfilerRendererParams Parameters
        {
            get { return parameters; }
        }

        private ProfilerRendererParams parameters = new ProfilerRendererParams();
        private Profiler profiler;

        public ProfilerRenderer()
        {
            profiler = Profiler.Instance;
            parameters.MaxDepthLevel = 10;
            parameters.ShowProfilerByDepth = true;
        }

        /// <summary>
        /// Draws the main tick bar, then each profiler item as a labelled bar directly under the
        /// previous one. Items deeper than MaxDepthLevel are left out.
        /// </summary>
        public void Render(DrawHelper drawer)
        {
            System.Collections.ObjectModel.ReadOnlyCollection<ProfilerItem> items = profiler.Items;

            // The first bar starts just inside the top-left of the draw area, shifted by XOffset
            // and YOffset. Every bar is 1.2 wide and 0.04 tall.
            Vector2 pos = new Vector2(0.005f + parameters.XOffset, 0.015f + parameters.YOffset);
            Vector2 barSize = new Vector2(1.2f, 0.04f);
            RenderMainTickBar(drawer, pos, barSize);

            // Move down the bar posY
            pos.Y += barSize.Y + 0.006f;

            if( parameters.ShowProfilerByDepth )
            {
                // The sort happens after the item collection is fetched but before it is
                // enumerated.
                profiler.SortItemsByDepth();
            }
            foreach (ProfilerItem item in items)
            {
                // Items with DepthLevel above the limit are skipped entirely. With the default of
                // 10, depth 11 and deeper are skipped.
                if( parameters.MaxDepthLevel < item.DepthLevel )
                {
                    continue;
                }
                float time = 0.0f;
                int memory = 0;
                float timeByCall = 0.0f;
                switch (parameters.Metrics)
                {
                    case ProfilerMetrics.LastTickTime:
                        time = (float)item.LastTickTime;
                        memory = item.LastMemoryAllocated;
                        timeByCall = (float)item.LastTickTimeSingleCall;
                        break;
                    case ProfilerMetrics.AverageTime:
                        time = (float)item.AverageTime;
                        memory = item.AverageMemoryAllocated;
                        timeByCall = (float)item.AverageTimePerCall;
                        break;
                    // The min and max metrics carry no per-call figure, so timeByCall stays 0 and
                    // shows as 0.00 in the label.
                    case ProfilerMetrics.MinTime:
                        time = (float)item.MinTime;
                        memory = item.MinMemoryAllocated;
                        break;
                    case ProfilerMetrics.MaxTime:
                        time = (float)item.MaxTime;
                        memory = item.MaxMemoryAllocated;
                        break;
                }
                // Indents the label by two spaces per depth level, so depth 3 gives 6 spaces. A
                // negative depth is clamped to no indent.
                int nExtraSpaces = Math.Max(0, item.DepthLevel * 2);
                string blanks = "";
                for (int i = 0; i < nExtraSpaces; ++i )
                {
                    blanks+= ' ';
                }

                // Example: depth 1, time 4.5, called 3 times, 1.5 per call, name Update, memory
                // 1024 gives "  4.50 (3: 1.50): Update (1024)".
                string name = string.Format("{0}{1:0.00} ({2}: {3:0.00}): {4} ({5})", blanks, time, item.TimesCalledLastTick, timeByCall, item.Name, memory);
                // Fill fraction of the bar. Example: 8.33 ms gives 0.5, and anything from 16.67 ms
                // up fills the whole bar.
                float percentage = Math.Min(1.0f, time / idealTickTime);
                DebugHudGUIHelper.DrawHorizontalBarWithText(drawer, pos, barSize,
                    percentage, Color.Gray, Color.Red, name, true, item.Color);

                // Move down the bar posY
                pos.Y += barSize.Y;
            }
        }

        /// <summary>
        /// The memory figure follows the selected metric. The time shown and the bar fill always
        /// use the profiler's last tick time, whatever the metric.
        /// </summary>
        private void RenderMainTickBar(DrawHelper drawer, Vector2 pos, Vector2 barSize)
        {
            long memory = 0;
            switch (parameters.Metrics)
            {
                case ProfilerMetrics.LastTickTime:
                    memory = profiler.LastMemoryAllocation;
                    break;
                case ProfilerMetrics.AverageTime:
                    memory = profiler.AvgMemoryAllocationInTicks;
                    break;
                case ProfilerMetrics.MinTime:
                    memory = profiler.MinMemoryAllocationInTicks;
                    break;
                case ProfilerMetrics.MaxTime:
                    memory = profiler.MaxMemoryAllocationInTicks;
                    break;
            }

            string name = string.Format("Tick Time: {0:0.00} ({1})", profiler.LastTickTime, memory);
            float percentage = Math.Min((float)profiler.LastTickTime / idealTickTime, 1.0f);
            DebugHudGUIHelper.DrawHorizontalBarWithText(drawer, pos, barSize,
                percentage, Color.Gray, Color.Red, name, true);
        }
    }

    /// <summary>
    /// Struct that contains the description of a line to draw in 3D
    /// </summary>
    public struct Line3DDesc
    {
        public Vector3 iniPos;
        public Vector3 endPos;
        public Color color;

        public Line3DDesc( Vector3 iniPos, Vector3 endPos, Color color )
        {
            this.iniPos = iniPos;
            this.endPos = endPos;
            this.color = color;
        }
    }

    /// <summary>
    /// Struct that contains the description of a line to draw in 2D
    /// </summary>
    public struct Line2DDesc
    {
        public Vector2 iniPos;
        public Vector2 endPos;
        public Color color;

        public Line2DDesc(Vector2 iniPos, Vector2 endPos, Color color)
        {
            this.iniPos = iniPos;
            this.endPos = endPos;
            this.color = color;
        }
    }

    public struct PosText2DDesc
    {
        /// <summary>
        /// Note that the bottom left corner of the text is drawn at given position. If you want the text at the center, substract half the size of the text
        /// </summary>
        public Vector2 pos;
        public string str;
        public Color color;

        public PosText2DDesc(Vector2 pos, string str, Color color)
        {
            this.pos = pos;
            this.str = str;
            this.color = color;
        }

        public PosText2DDesc(Vector2 pos, string str)
        {
            this.pos = pos;
            this.str = str;
            this.color = Color.White;
        }
    }

    /// <summary>
    /// Struct that contains the description of a triangle to draw in 3D
    /// </summary>
    public struct TriangleDesc
    {
        public Vector3 p0;
        public Vector3 p1;
        public Vector3 p2;
        public Color color;

        public TriangleDesc( Vector3 p0, Vector3 p1, Vector3 p2, Color color)
        {
            this.p0 = p0; this.p1 = p1; this.p2 = p2;
            this.color = color;
        }
    }

    /// <summary>
    /// Struct that contains the description of a triangle to draw in 2D
    /// </summary>
    public struct Triangle2DDesc
    {
        public Vector2 p0;
        public Vector2 p1;
        public Vector2 p2;
        public Color color;

        public Triangle2DDesc(Vector2 p0, Vector2 p1, Vector2 p2, Color color)
        {
            this.p0 = p0; this.p1 = p1; this.p2 = p2;
            this.color = color;
        }
    }

    /// <summary>
    /// Struct that contains the description of an oriented bounding box to draw
    /// </summary>
    public struct OBBoxDesc
    {
        public Vector3 dimensions;
        public Matrix transform;
        public Color color;

        /// <summary>
        /// The orientation matrix's own translation is discarded and replaced by center. Only its
        /// rotation and scale part is kept.
        /// </summary>
        public OBBoxDesc(Vector3 center, Matrix orientation, Vector3 dimensions, Color col)
        {
            this.transform = orientation;
            this.transform.Translation = center;
            this.dimensions = dimensions;
            this.color = col;
        }

        public OBBoxDesc(Matrix transform, Vector3 dimensions, Color col)
        {
            this.transform = transform;
            this.dimensions = dimensions;
            this.color = col;
        }

        /// <summary>
        /// Builds a pure rotation from the quaternion, then places it at center.
        /// </summary>
        public OBBoxDesc(Vector3 center, Quaternion orientation, Vector3 dimensions, Color col)
        {
            this.transform = Matrix.CreateFromQuaternion(orientation);
            this.transform.Translation = center;
            this.dimensions = dimensions;
            this.color = col;
        }
    }
}
