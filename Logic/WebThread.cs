using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Graphics;
using Shared.Utils;

namespace Logic
{
    /// <summary>
    /// The web: a closed ring of threads linked by Next/Prev around the still uncovered area. The
    /// ring runs so that every thread's InsideDirNorm points into that area, e.g. on the default
    /// rectangle the top thread runs towards +X and its inside is +Y.
    /// </summary>
    public class WebThread
    {
        #region Fields
        private Canvas canvas;
        private List<Thread> threads;
        private float area;
        #endregion

        #region Properties
        public List<Thread> Threads { get { return threads; } }

        /// <summary>
        /// Area enclosed by the ring, in square units.
        /// </summary>
        public float Area { get { return area; } }
        #endregion

        #region Constructors
        /// <summary>
        /// The default web: the canvas rectangle, threads in the order top, right, bottom, left.
        /// </summary>
        public WebThread(Canvas canvas)
        {
            this.canvas = canvas;
            List<Point> points = new List<Point>();
            points.Add(new Point(canvas.Left, canvas.Top));
            points.Add(new Point(canvas.Right, canvas.Top));
            points.Add(new Point(canvas.Right, canvas.Bottom));
            points.Add(new Point(canvas.Left, canvas.Bottom));
            threads = CreateRing(canvas, points);
            area = CalcArea(points);
        }

        /// <summary>
        /// A web from threads already linked into a ring; a ring running the other way round is
        /// turned so that the inside directions point into it.
        /// </summary>
        public WebThread(Canvas canvas, List<Thread> ring)
        {
            this.canvas = canvas;
            threads = ring;
            area = CalcArea(GetCorners());
            if (area < 0)
            {
                threads.Reverse();
                foreach (Thread t in threads)
                {
                    t.Invert();
                }
                for (int i = 0; i < threads.Count; ++i)
                {
                    Thread.LinkThreads(threads[i], threads[(i + 1) % threads.Count]);
                }
                area = -area;
            }
        }
        #endregion

        #region Splitting
        /// <summary>
        /// Splits the web along a line of new threads that starts and ends on the web. Side 1 is
        /// the new line followed by the web from its end back to its start, side 2 the reversed
        /// line followed by the web from its start to its end; both keep the web's winding. A side
        /// comes back null when the line does not enclose any area on it.
        /// </summary>
        public void CreateWebThreadOptions(List<Thread> newThreads, out WebThread side1, out WebThread side2)
        {
            side1 = null;
            side2 = null;
            if (newThreads == null || newThreads.Count == 0)
            {
                return;
            }

            List<Point> line = new List<Point>();
            line.Add(newThreads[0].StartPoint);
            foreach (Thread t in newThreads)
            {
                line.Add(t.EndPoint);
            }
            Point start = line[0];
            Point end = line[line.Count - 1];

            float perimeter;
            float sStart = GetPerimeterPos(start, out perimeter);
            float sEnd = GetPerimeterPos(end, out perimeter);
            if (sStart < 0 || sEnd < 0)
            {
                return;
            }

            // Side 1: start -> line -> end -> web -> start.
            List<Point> points1 = new List<Point>(line);
            points1.AddRange(GetCornersBetween(sEnd, sStart, perimeter));
            // Side 2: end -> reversed line -> start -> web -> end.
            List<Point> points2 = new List<Point>(line);
            points2.Reverse();
            points2.AddRange(GetCornersBetween(sStart, sEnd, perimeter));

            side1 = CreateSide(points1);
            side2 = CreateSide(points2);
        }

        private WebThread CreateSide(List<Point> points)
        {
            points = RemoveStraightCorners(points);
            if (points.Count < 4 || CalcArea(points) <= 0)
            {
                return null;
            }
            return new WebThread(canvas, CreateRing(canvas, points));
        }

        /// <summary>
        /// Distance along the ring from the start of thread 0 to the point, or -1 when the point
        /// is not on the web.
        /// </summary>
        private float GetPerimeterPos(Point pt, out float perimeter)
        {
            float pos = -1;
            perimeter = 0;
            foreach (Thread t in threads)
            {
                if (pos < 0 && t.PointInThread(pt))
                {
                    pos = perimeter + Math.Abs(pt.X - t.StartPoint.X) + Math.Abs(pt.Y - t.StartPoint.Y);
                }
                perimeter += t.Length;
            }
            if (pos >= perimeter)
            {
                pos -= perimeter;
            }
            return pos;
        }

        /// <summary>
        /// Corners met walking the ring forward from one perimeter position to another, both ends
        /// excluded.
        /// </summary>
        private List<Point> GetCornersBetween(float from, float to, float perimeter)
        {
            float span = to - from;
            if (span < 0)
            {
                span += perimeter;
            }

            List<float> dists = new List<float>();
            List<Point> corners = new List<Point>();
            float s = 0;
            foreach (Thread t in threads)
            {
                // Distance walked from 'from' to this corner, in (0, perimeter].
                float d = s - from;
                if (d <= 0)
                {
                    d += perimeter;
                }
                if (d < span)
                {
                    int index = 0;
                    while (index < dists.Count && dists[index] < d)
                    {
                        ++index;
                    }
                    dists.Insert(index, d);
                    corners.Insert(index, t.StartPoint);
                }
                s += t.Length;
            }
            return corners;
        }

        /// <summary>
        /// Drops repeated points and corners lying on a straight stretch, so each thread of the
        /// new ring is a whole side.
        /// </summary>
        private static List<Point> RemoveStraightCorners(List<Point> points)
        {
            List<Point> result = new List<Point>(points);
            bool removed = true;
            while (removed && result.Count >= 3)
            {
                removed = false;
                for (int i = 0; i < result.Count && result.Count >= 3; ++i)
                {
                    Point prev = result[(i + result.Count - 1) % result.Count];
                    Point curr = result[i];
                    Point next = result[(i + 1) % result.Count];
                    bool repeated = (curr == prev);
                    bool straight = (prev.X == curr.X && curr.X == next.X) || (prev.Y == curr.Y && curr.Y == next.Y);
                    if (repeated || straight)
                    {
                        result.RemoveAt(i);
                        removed = true;
                        --i;
                    }
                }
            }
            return result;
        }

        private static List<Thread> CreateRing(Canvas canvas, List<Point> points)
        {
            List<Thread> ring = new List<Thread>();
            for (int i = 0; i < points.Count; ++i)
            {
                ring.Add(new Thread(canvas, points[i], points[(i + 1) % points.Count]));
            }
            for (int i = 0; i < ring.Count; ++i)
            {
                Thread.LinkThreads(ring[i], ring[(i + 1) % ring.Count]);
            }
            return ring;
        }

        private List<Point> GetCorners()
        {
            List<Point> points = new List<Point>();
            foreach (Thread t in threads)
            {
                points.Add(t.StartPoint);
            }
            return points;
        }

        /// <summary>
        /// Shoelace area, positive for the web's winding (clockwise on screen, with Y down).
        /// </summary>
        private static float CalcArea(List<Point> points)
        {
            long sum = 0;
            for (int i = 0; i < points.Count; ++i)
            {
                Point a = points[i];
                Point b = points[(i + 1) % points.Count];
                sum += (long)a.X * b.Y - (long)b.X * a.Y;
            }
            return sum / 2.0f;
        }
        #endregion

        #region Queries
        public bool PointInWebThread(Point pt)
        {
            foreach (Thread t in threads)
            {
                if (t.PointInThread(pt))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ThreadInWeb(Thread thread)
        {
            foreach (Thread t in threads)
            {
                if (t.PointInThread(thread.StartPoint) && t.PointInThread(thread.EndPoint))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Strictly inside the ring; points on the threads are not inside.
        /// </summary>
        public bool PointInsideUncoveredArea(Point pt)
        {
            if (PointInWebThread(pt))
            {
                return false;
            }
            // Counts the vertical threads crossed by a ray towards +X.
            bool inside = false;
            foreach (Thread t in threads)
            {
                if (t.IsVertical && !t.IsHorizontal && t.StartPoint.X > pt.X)
                {
                    int minY = Math.Min(t.StartPoint.Y, t.EndPoint.Y);
                    int maxY = Math.Max(t.StartPoint.Y, t.EndPoint.Y);
                    if (pt.Y >= minY && pt.Y < maxY)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        /// <summary>
        /// Fills the list with every thread holding the point; the list is emptied first.
        /// </summary>
        public void FindThreads(Point pt, ref List<Thread> result)
        {
            result.Clear();
            foreach (Thread t in threads)
            {
                if (t.PointInThread(pt))
                {
                    result.Add(t);
                }
            }
        }

        public Point FindClosestPointOnWeb(Point pt)
        {
            Vector2 closest;
            FindClosestThread(new Vector2(pt.X, pt.Y), out closest, out _);
            return new Point((int)closest.X, (int)closest.Y);
        }

        /// <summary>
        /// The thread nearest to the position, its point nearest to it and their distance (the
        /// position itself and float.MaxValue when the web has no threads). On equal distances
        /// the first thread wins.
        /// </summary>
        private Thread FindClosestThread(Vector2 pos, out Vector2 closest, out float bestDist)
        {
            closest = pos;
            Thread closestThread = null;
            bestDist = float.MaxValue;
            foreach (Thread t in threads)
            {
                Vector2 nearest;
                float dist = t.DistanceToPoint(pos, out nearest);
                if (dist < bestDist)
                {
                    bestDist = dist;
                    closest = nearest;
                    closestThread = t;
                }
            }
            return closestThread;
        }

        /// <summary>
        /// The position itself when it is inside, otherwise the closest web point moved one unit
        /// inside.
        /// </summary>
        public Vector2 FindNearestPointInsideUncoveredArea(Vector2 pos)
        {
            Point pt = new Point((int)Math.Round(pos.X), (int)Math.Round(pos.Y));
            if (PointInsideUncoveredArea(pt))
            {
                return pos;
            }

            Vector2 closest;
            Thread closestThread = FindClosestThread(pos, out closest, out _);
            if (closestThread != null)
            {
                closest += new Vector2(closestThread.InsideDirNorm.X, closestThread.InsideDirNorm.Y);
            }
            return closest;
        }

        /// <summary>
        /// Finds the web point the thread reaches first, walking from its start.
        /// </summary>
        public bool IntersectsWeb(Thread thread, out Point webPt)
        {
            webPt = Point.Zero;
            bool found = false;
            int bestDist = int.MaxValue;
            foreach (Thread t in threads)
            {
                Point pt = Point.Zero;
                if (Thread.Intersect(thread, t, ref pt))
                {
                    int dist = Math.Abs(pt.X - thread.StartPoint.X) + Math.Abs(pt.Y - thread.StartPoint.Y);
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        webPt = pt;
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// First web crossing along the segment. Threads the segment starts on are skipped, so a
        /// move leaving a thread does not count as crossing it.
        /// </summary>
        public bool DoesSegmentCrossWeb(Segment2D segment, out Vector2 crossPos, out Thread crossThread)
        {
            crossPos = Vector2.Zero;
            crossThread = null;
            float minT = float.MaxValue;
            foreach (Thread t in threads)
            {
                if (t.DistanceToPoint(segment.P0) < 0.0001f)
                {
                    continue;
                }
                Vector2 pos = Vector2.Zero;
                if (t.DoesSegmentCrossThread(segment, ref pos))
                {
                    float tt = segment.GetTFromPoint(pos);
                    if (tt < minT)
                    {
                        minT = tt;
                        crossPos = pos;
                        crossThread = t;
                    }
                }
            }
            return (crossThread != null);
        }

        /// <summary>
        /// Whether a circle overlaps a thread; collidePos is then the centre pushed out to touch
        /// the nearest such thread from inside.
        /// </summary>
        public bool DoesCircleIntersectWeb(Vector2 pos, float radius, out Vector2 collidePos, out Thread collideThread)
        {
            Vector2 nearest;
            float dist;
            collideThread = FindClosestThread(pos, out nearest, out dist);
            if (collideThread == null || !(dist < radius))
            {
                collideThread = null;
                collidePos = pos;
                return false;
            }
            collidePos = nearest + new Vector2(collideThread.InsideDirNorm.X, collideThread.InsideDirNorm.Y) * radius;
            return true;
        }
        #endregion

        #region Render
        public void Render(ThreadRenderer renderer, LightFishCamera camera, Color color)
        {
            renderer.DashThread = false;
            renderer.StartRenderingThreads(camera);
            float v = 0;
            foreach (Thread t in threads)
            {
                t.Render(renderer, color, ref v);
            }
            renderer.EndRenderingThreads();
        }
        #endregion
    }
}
