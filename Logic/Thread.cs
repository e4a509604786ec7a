/*
 * An integer line segment on a canvas, meant to be parallel to the X or Y axis, that is also a
 * node in a doubly linked chain through Prev and Next. Positions along it use a parameter t
 * running from start (0) to end (1): points are projected to t, clamped when snapping, and mapped
 * back by linear interpolation. Distance helpers order the endpoints along the thread's axis and
 * then measure to an endpoint or straight across. Rendering combines this thread's inside normal
 * with its neighbours' normals to give the renderer corner directions. Intersect handles both
 * perpendicular crossings and collinear overlaps.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Graphics;
using Shared.Graphics;
using EcoFishSetupInfo;

using Shared.Utils;

namespace Logic
{
    /// <summary>
    /// A thread is an element of the Web, it is a single line, straight, either vertical or horizontal (always parallel to X or Y axis).
    /// </summary>
    public class Thread
    {
        public const float ThreadZ = 0.0f;

        private Canvas canvas;
        /// <summary>
        /// Integer canvas coordinates; their order sets the direction, the inside normal and which
        /// end t = 0 refers to.
        /// </summary>
        private Point start;
        private Point end;
        /// <summary>
        /// Neighbours in the chain, null at an open end; Render treats a missing neighbour as
        /// having this thread's own normal.
        /// </summary>
        private Thread next;
        private Thread prev;

        public Canvas Canvas { get { return canvas; } }
        public Point StartPoint { get { return start; } set { start = value; } }
        public Point EndPoint { get { return end; } set { end = value; } }
        public Thread Next { get { return next; } set { next = value; } }
        public Thread Prev { get { return prev; } set { prev = value; } }

        /// <summary>
        /// Unnormalised end minus start, e.g. start (2,5) and end (2,1) give (0,-4).
        /// </summary>
        public Point Direction { get { Point ret = new Point(end.X - start.X, end.Y - start.Y); return ret; } }
        /// <summary>
        /// Takes the sign of each component of Direction, so (0,-4) becomes (0,-1); a zero-length
        /// thread gives (0,0).
        /// </summary>
        public Point DirNorm { get { int dirX = end.X - start.X; if (dirX > 0)dirX = 1; else if (dirX < 0)dirX = -1; int dirY = end.Y - start.Y; if (dirY > 0)dirY = 1; else if (dirY < 0)dirY = -1; return new Point(dirX, dirY); } }
        /// <summary>
        /// Rotates DirNorm by 90 degrees, (x,y) to (-y,x): a direction of (1,0) gives (0,1), and
        /// (0,-1) gives (1,0).
        /// </summary>
        public Point InsideDirNorm { get { Point pt = DirNorm; return new Point(-pt.Y, pt.X); } }
        /// <summary>
        /// A zero-length thread counts as both horizontal and vertical. Because callers test
        /// IsHorizontal first, it takes the horizontal branches.
        /// </summary>
        public bool IsHorizontal { get { return Direction.Y == 0; } }
        public bool IsVertical { get { return Direction.X == 0; } }
        /// <summary>
        /// Uses the X extent when the thread moves in X and the Y extent otherwise, e.g. (2,5) to
        /// (2,1) gives 4.
        /// </summary>
        public int Length { get { if (DirNorm.X != 0)return Math.Abs(Direction.X); return Math.Abs(Direction.Y); } }
        public Segment2D Segment 
        { 
            get 
            { 
                Vector2 startPt = new Vector2((float)start.X, (float)start.Y); 
                Vector2 endPt = new Vector2((float)end.X, (float)end.Y); 
                return new Segment2D(startPt, endPt); 
            } 
        }

        /// <summary>
        /// The endpoints are stored in the given order, which fixes the direction. The links start
        /// unset and are filled by LinkThreads or the properties.
        /// </summary>
        public Thread(Canvas canvas, Point a, Point b)
        {
            this.canvas = canvas;
            start = a;
            end = b;
        }
        
        /// <summary>
        /// Builds a corner direction for each end by adding this thread's inside normal to the
        /// adjoining neighbour's normal; v is passed by reference, so any change the renderer makes
        /// reaches the caller.
        /// </summary>
        public void Render(ThreadRenderer renderer, Color color, ref float v)
        {
            Vector3 prevDir = new Vector3((float)InsideDirNorm.X, (float)InsideDirNorm.Y, 0);
            Vector3 nextDir = new Vector3((float)InsideDirNorm.X, (float)InsideDirNorm.Y, 0);
            if (prev != null)
            {
                prevDir = prevDir + new Vector3((float)prev.InsideDirNorm.X, (float)prev.InsideDirNorm.Y, 0);
            }
            if (next != null)
            {
                nextDir = nextDir + new Vector3((float)next.InsideDirNorm.X, (float)next.InsideDirNorm.Y, 0);
            }
            // Each non-zero component is reduced to ±1. For example, normals (0,1) and (1,0) sum
            // to (1,1) and stay (1,1), while (0,1) plus (0,1) gives (0,2), which becomes (0,1).
            if (prevDir.X != 0) prevDir.X = prevDir.X / Math.Abs(prevDir.X);
            if (prevDir.Y != 0) prevDir.Y = prevDir.Y / Math.Abs(prevDir.Y);
            if (nextDir.X != 0) nextDir.X = nextDir.X / Math.Abs(nextDir.X);
            if (nextDir.Y != 0) nextDir.Y = nextDir.Y / Math.Abs(nextDir.Y);

            Vector3 startPt = new Vector3((float)start.X, (float)start.Y, 0);
            Vector3 endPt = new Vector3((float)end.X, (float)end.Y, 0);

            renderer.RenderThread(startPt, endPt, prevDir, nextDir, color, ref v);
        }

        /// <summary>
        /// Draws the line in the given colour and a radius-5 circle at each endpoint in the XY
        /// plane, always in blue.
        /// </summary>
        public void DebugRender(GraphicsDevice graphics, DrawHelper drawer, Color color)
        {
            Vector3 startPos = new Vector3((float)start.X, (float)start.Y, 0);
            Vector3 endPos = new Vector3((float)end.X, (float)end.Y, 0);

            drawer.DrawLine(startPos, endPos, color);
            drawer.DrawCircle(startPos, new Vector3(0.0f, 0.0f, 1.0f), 5.0f, 5, Color.Blue);
            drawer.DrawCircle(endPos, new Vector3(0.0f, 0.0f, 1.0f), 5.0f, 5, Color.Blue);
        }
        
        /// <summary>
        /// Orders the endpoints by X for horizontal threads and by Y otherwise, so minPt has the
        /// smaller coordinate; on a tie, start becomes minPt.
        /// </summary>
        public void GetMinMaxPt(out Point minPt, out Point maxPt)
        {
            if (IsHorizontal)
            {
                minPt = (start.X <= end.X) ? start : end;
                maxPt = (start.X <= end.X) ? end : start;
            }
            else
            {
                minPt = (start.Y <= end.Y) ? start : end;
                maxPt = (start.Y <= end.Y) ? end : start;
            }
        }

        /// <summary>
        /// Swapping the endpoints reverses Direction, DirNorm and InsideDirNorm and makes t count
        /// from the other end; the Prev and Next links are not touched.
        /// </summary>
        public void Invert()
        {
            Point temp = start;
            start = end;
            end = temp;
        }

        /// <summary>
        /// Both endpoints are included, and the fixed coordinate must match exactly. A thread that
        /// is neither horizontal nor vertical always returns false.
        /// </summary>
        public bool PointInThread(Point pt)
        {
            bool ret = false;
            if (IsHorizontal)
            {
                int ptXMin = (start.X <= end.X) ? start.X : end.X;
                int ptXMax = (start.X > end.X) ? start.X : end.X;
                ret = (pt.Y == start.Y) && (pt.X >= ptXMin) && (pt.X <= ptXMax);
            }
            else if (IsVertical)
            {
                int ptYMin = (start.Y <= end.Y) ? start.Y : end.Y;
                int ptYMax = (start.Y > end.Y) ? start.Y : end.Y;
                ret = (pt.X == start.X) && (pt.Y >= ptYMin) && (pt.Y <= ptYMax);
            }
            return ret;
        }

        /// <summary>
        /// Float positions are compared exactly: on a thread at y = 5, (3, 5) is inside but (3,
        /// 5.01) is not.
        /// </summary>
        public bool PointInThread(Vector2 pt)
        {
            bool ret = false;
            if (IsHorizontal)
            {
                int ptXMin = (start.X <= end.X) ? start.X : end.X;
                int ptXMax = (start.X > end.X) ? start.X : end.X;
                ret = (pt.Y == start.Y) && (pt.X >= ptXMin) && (pt.X <= ptXMax);
            }
            else if (IsVertical)
            {
                int ptYMin = (start.Y <= end.Y) ? start.Y : end.Y;
                int ptYMax = (start.Y > end.Y) ? start.Y : end.Y;
                ret = (pt.X == start.X) && (pt.Y >= ptYMin) && (pt.Y <= ptYMax);
            }
            return ret;
        }

        /// <summary>
        /// Linear interpolation with no clamping: on (0,0) to (10,0), t = 0.25 gives (2.5,0), and t
        /// = 1.5 extrapolates to (15,0).
        /// </summary>
        public CanvasPoint GetPointFromT(float t)
        {
            float ptX = ((1.0f - t) * start.X) + (t * end.X);
            float ptY = ((1.0f - t) * start.Y) + (t * end.Y);
            return new CanvasPoint(canvas, new Vector2(ptX, ptY));
        }

        public Vector2 GetPosFromT(float t)
        {
            float ptX = ((1.0f - t) * start.X) + (t * end.X);
            float ptY = ((1.0f - t) * start.Y) + (t * end.Y);
            return new Vector2(ptX, ptY);
        }

        /// <summary>
        /// Projects pt minus start onto the unit direction and divides by the length. On (0,0) to
        /// (10,0), pt (4,7) gives a dot product of 4, so t is 0.4. Points beyond the ends give t
        /// below 0 or above 1.
        /// </summary>
        public float GetTFromPoint(Point pt)
        {
            Vector2 dirNormVect = new Vector2(end.X - start.X, end.Y - start.Y);
            // A zero-length thread returns 0 here, which avoids normalising a zero vector and
            // dividing by a zero length.
            if (dirNormVect.LengthSquared() < 0.0001f)return 0.0f;

            // Normalise it
            float len = dirNormVect.Length();
            dirNormVect.Normalize();

            // Project the half-vector onto it
            Vector2 projVect = new Vector2(pt.X - start.X, pt.Y - start.Y);
            float ret = Vector2.Dot(projVect, dirNormVect) / len;

            return ret;
        }

        /// <summary>
        /// Same projection for a float position, e.g. (2.5,-3) on (0,0) to (10,0) gives 0.25.
        /// </summary>
        public float GetTFromPoint(Vector2 pos)
        {
            Vector2 dirNormVect = new Vector2(end.X - start.X, end.Y - start.Y);
            if (dirNormVect.LengthSquared() < 0.0001f) return 0.0f;

            // Normalise it
            float len = dirNormVect.Length();
            dirNormVect.Normalize();

            // Project the half-vector onto it
            Vector2 projVect = new Vector2(pos.X - start.X, pos.Y - start.Y);
            float ret = Vector2.Dot(projVect, dirNormVect) / len;

            return ret;
        }

        /// <summary>
        /// Snaps to the nearest point on the thread by clamping t, e.g. (14,3) on (0,0) to (10,0)
        /// gives t 1.4, clamped to 1, so the result is (10,0).
        /// </summary>
        public CanvasPoint AdaptPointToThread(Point pt)
        {
            float tVal = GetTFromPoint(pt);
            tVal = MathHelper.Clamp(tVal, 0.0f, 1.0f);
            return GetPointFromT(tVal);
        }

        public CanvasPoint AdaptPointToThread(Vector2 pos)
        {
            // Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4
            // before the projection.
            Point pt = new Point((int)Math.Round(pos.X), (int)Math.Round(pos.Y));
            float tVal = GetTFromPoint(pt);
            tVal = MathHelper.Clamp(tVal, 0.0f, 1.0f);
            return GetPointFromT(tVal);
        }

        /// <summary>
        /// crossPos is written only when an intersection is reported; otherwise the caller's value
        /// stays as it was.
        /// </summary>
        public bool DoesSegmentCrossThread(Segment2D segment, ref Vector2 crossPos)
        {
            Vector2? pos;
            bool ret = GeometryUtils2D.DoIntersect(segment, this.Segment, out pos);
            if (ret)
            {
                crossPos = pos.Value;
            }
            return ret;
        }

        /// <summary>
        /// Past either end along the axis, this is the Euclidean distance to that endpoint;
        /// otherwise it is the straight offset across. On (0,0) to (10,0), (13,4) gives 5 and (5,4)
        /// gives 4.
        /// </summary>
        public float DistanceToPoint(Point pt)
        {
            float ret;
            Point minPt, maxPt;
            this.GetMinMaxPt(out minPt, out maxPt);
            if (this.IsHorizontal)
            {
                if (pt.X < minPt.X) ret = GeometryUtils2D.Distance(minPt, pt);
                else if (pt.X > maxPt.X) ret = GeometryUtils2D.Distance(maxPt, pt);
                else ret = Math.Abs(pt.Y - minPt.Y);
            }
            else
            {
                if (pt.Y < minPt.Y) ret = GeometryUtils2D.Distance(minPt, pt);
                else if (pt.Y > maxPt.Y) ret = GeometryUtils2D.Distance(maxPt, pt);
                else ret = Math.Abs(pt.X - minPt.X);
            }
            return ret;
        }

        /// <summary>
        /// Same rules as above, also returning the point measured to: the endpoint, or the foot on
        /// the thread, e.g. (5,4) gives (5,0).
        /// </summary>
        public float DistanceToPoint(Point pt, out Point nearestPt)
        {
            float ret;
            Point minPt, maxPt;
            this.GetMinMaxPt(out minPt, out maxPt);
            if (this.IsHorizontal)
            {
                if (pt.X < minPt.X)
                {
                    ret = GeometryUtils2D.Distance(minPt, pt);
                    nearestPt = minPt;
                }
                else if (pt.X > maxPt.X)
                {
                    ret = GeometryUtils2D.Distance(maxPt, pt);
                    nearestPt = maxPt;
                }
                else
                {
                    ret = Math.Abs(pt.Y - minPt.Y);
                    nearestPt = new Point(pt.X, minPt.Y);
                }
            }
            else
            {
                if (pt.Y < minPt.Y)
                {
                    ret = GeometryUtils2D.Distance(minPt, pt);
                    nearestPt = minPt;
                }
                else if (pt.Y > maxPt.Y)
                {
                    ret = GeometryUtils2D.Distance(maxPt, pt);
                    nearestPt = maxPt;
                }
                else
                {
                    ret = Math.Abs(pt.X - minPt.X);
                    nearestPt = new Point(minPt.X, pt.Y);
                }
            }
            return ret;
        }

        /// <summary>
        /// Float version of the same rules, with the integer endpoints converted to Vector2 first.
        /// </summary>
        public float DistanceToPoint(Vector2 pos)
        {
            float ret;
            Point minPt, maxPt;
            this.GetMinMaxPt(out minPt, out maxPt);
            Vector2 minPos = new Vector2((float)minPt.X, (float)minPt.Y);
            Vector2 maxPos = new Vector2((float)maxPt.X, (float)maxPt.Y);
            if (this.IsHorizontal)
            {
                if (pos.X < minPos.X) ret = Vector2.Distance(minPos, pos);
                else if (pos.X > maxPos.X) ret = Vector2.Distance(maxPos, pos);
                else ret = Math.Abs(pos.Y - minPos.Y);
            }
            else
            {
                if (pos.Y < minPos.Y) ret = Vector2.Distance(minPos, pos);
                else if (pos.Y > maxPos.Y) ret = Vector2.Distance(maxPos, pos);
                else ret = Math.Abs(pos.X - minPos.X);
            }
            return ret;
        }

        /// <summary>
        /// Float version that also returns the nearest position, e.g. (-3,4) on (0,0) to (10,0)
        /// gives (0,0) at distance 5.
        /// </summary>
        public float DistanceToPoint(Vector2 pos, out Vector2 nearestPos)
        {
            float ret;
            Point minPt, maxPt;
            this.GetMinMaxPt(out minPt, out maxPt);
            Vector2 minPos = new Vector2((float)minPt.X, (float)minPt.Y);
            Vector2 maxPos = new Vector2((float)maxPt.X, (float)maxPt.Y);
            if (this.IsHorizontal)
            {
                if (pos.X < minPos.X)
                {
                    ret = Vector2.Distance(minPos, pos);
                    nearestPos = minPos;
                }
                else if (pos.X > maxPos.X)
                {
                    ret = Vector2.Distance(maxPos, pos);
                    nearestPos = maxPos;
                }
                else
                {
                    ret = Math.Abs(pos.Y - minPos.Y);
                    nearestPos = new Vector2(pos.X, minPos.Y);
                }
            }
            else
            {
                if (pos.Y < minPos.Y)
                {
                    ret = Vector2.Distance(minPos, pos);
                    nearestPos = minPos;
                }
                else if (pos.Y > maxPos.Y)
                {
                    ret = Vector2.Distance(maxPos, pos);
                    nearestPos = maxPos;
                }
                else
                {
                    ret = Math.Abs(pos.X - minPos.X);
                    nearestPos = new Vector2(minPos.X, pos.Y);
                }
            }
            return ret;
        }

        /// <summary>
        /// t is not clamped here, so a point past the end gives a negative distance. On (0,0) to
        /// (10,0), x = 4 gives t 0.4 and a distance of 6.
        /// </summary>
        public float DistanceToEndOfThread(Point pt)
        {
            // Get the t value
            float tVal = GetTFromPoint(pt);

            // Return the distance
            return DistanceToEndOfThread(tVal);
        }

        /// <summary>
        /// (1 - t) times Length, e.g. t 0.25 on a thread of length 8 gives 6.
        /// </summary>
        public float DistanceToEndOfThread(float t)
        {
            // Get the dist value
            float fullDist = this.Length;

            // Get the distance from the t value
            float distToEnd = (1.0f - t) * fullDist;
            return distToEnd;
        }

        public float DistanceToStartOfThread(Point pt)
        {
            // Get the t value
            float tVal = GetTFromPoint(pt);

            // Return the distance
            return DistanceToStartOfThread(tVal);
        }

        /// <summary>
        /// t times Length, e.g. t 0.4 on a thread of length 10 gives 4.
        /// </summary>
        public float DistanceToStartOfThread(float t)
        {
            // Get the dist value
            float fullDist = this.Length;

            // Get the distance from the t value
            float distToStart = t * fullDist;
            return distToStart;
        }

        /// <summary>
        /// Returns false when either thread is null. pt is written only when an intersection is
        /// found, so on false it keeps the caller's value.
        /// </summary>
        public static bool Intersect(Thread a, Thread b, ref Point pt)
        {
            if (a == null || b == null)return false;
            bool inter = false;

            Point aMinPt, aMaxPt;
            a.GetMinMaxPt(out aMinPt, out aMaxPt);
            Point bMinPt, bMaxPt;
            b.GetMinMaxPt(out bMinPt, out bMaxPt);
            if (a.IsHorizontal)
            {
                if (b.IsVertical)
                {
                    // For perpendicular threads, the crossing must lie within both threads'
                    // ranges, endpoints included; pt is that crossing.
                    inter = (b.start.X >= aMinPt.X) && (b.start.X <= aMaxPt.X) && (a.start.Y >= bMinPt.Y) && (a.start.Y <= bMaxPt.Y);
                    if (inter)
                    {
                        pt = new Point(b.start.X, a.start.Y);
                    }
                }
                else
                {
                    // Parallel horizontal threads can only meet on the same row; the overlap runs
                    // from the larger of the two min X values to the smaller of the two max X
                    // values.
                    if (a.start.Y == b.start.Y)
                    {
                        int interXMin = 0;
                        int interXMax = 0;
                        if (aMinPt.X <= bMinPt.X)
                        {
                            inter = bMinPt.X <= aMaxPt.X;
                            interXMin = bMinPt.X;
                            interXMax = (aMaxPt.X > bMaxPt.X) ? bMaxPt.X : aMaxPt.X;
                        }
                        else
                        {
                            inter = aMinPt.X <= bMaxPt.X;
                            interXMin = aMinPt.X;
                            interXMax = (aMaxPt.X > bMaxPt.X) ? bMaxPt.X : aMaxPt.X;
                        }

                        if (inter)
                        {
                            // pt is the overlap end reached first when travelling along a. For a
                            // running (0,0) to (10,0) and b running (6,0) to (15,0), the overlap
                            // is 6 to 10, so pt is (6,0); if a ran the other way, pt would be
                            // (10,0).
                            if (a.DirNorm.X > 0)
                            {
                                pt = new Point(interXMin, a.start.Y);
                            }
                            else
                            {
                                pt = new Point(interXMax, a.start.Y);
                            }
                        }
                    }
                }
            }
            else
            {
                if (b.IsHorizontal)
                {
                    inter = (b.start.Y >= aMinPt.Y) && (b.start.Y <= aMaxPt.Y) && (a.start.X >= bMinPt.X) && (a.start.X <= bMaxPt.X);
                    if (inter)
                    {
                        pt = new Point(a.start.X, b.start.Y);
                    }
                }
                else
                {
                    // This is the vertical counterpart of the collinear case: the threads must
                    // share a column, and pt is the overlap end that a reaches first.
                    if (a.start.X == b.start.X)
                    {
                        int interYMin = 0;
                        int interYMax = 0;
                        if (aMinPt.Y <= bMinPt.Y)
                        {
                            inter = bMinPt.Y <= aMaxPt.Y;
                            interYMin = bMinPt.Y;
                            interYMax = (aMaxPt.Y > bMaxPt.Y) ? bMaxPt.Y : aMaxPt.Y;
                        }
                        else
                        {
                            inter = aMinPt.Y <= bMaxPt.Y;
                            interYMin = aMinPt.Y;
                            interYMax = (aMaxPt.Y > bMaxPt.Y) ? bMaxPt.Y : aMaxPt.Y;
                        }

                        if (inter)
                        {
                            if (a.DirNorm.Y > 0)
                            {
                                pt = new Point(a.start.X, interYMin);
                            }
                            else
                            {
                                pt = new Point(a.start.X, interYMax);
                            }
                        }
                    }
                }
            }

            return inter;
        }

        /// <summary>
        /// Sets both sides of the link so that prev.Next and next.Prev agree; a null argument
        /// throws NullReferenceException.
        /// </summary>
        public static void LinkThreads(Thread prev, Thread next)
        {
            prev.next = next;
            next.prev = prev;
        }
    }
}
