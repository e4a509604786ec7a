using System;
using Microsoft.Xna.Framework;

namespace Shared.Utils
{
    public static class GeometryUtils2D
    {
        /// <summary>
        /// Whether two segments cross or touch, and where. Parallel segments never intersect.
        /// </summary>
        public static bool DoIntersect(Segment2D a, Segment2D b, out Vector2? intersection)
        {
            intersection = null;

            Vector2 r = a.P1 - a.P0;
            Vector2 s = b.P1 - b.P0;
            float denom = Cross(r, s);
            if (denom == 0)
            {
                return false;
            }

            Vector2 qp = b.P0 - a.P0;
            float t = Cross(qp, s) / denom;
            float u = Cross(qp, r) / denom;
            if (t < 0 || t > 1 || u < 0 || u > 1)
            {
                return false;
            }

            intersection = a.P0 + t * r;
            return true;
        }

        /// <summary>
        /// Clips a segment with a convex polygon (e.g. the four corners of a rectangle, in either
        /// winding). u1 and u2 are the segment's t where its part inside the polygon starts and
        /// ends (u1 &lt;= u2); false when no part of it is inside.
        /// </summary>
        public static bool DoIntersect(Segment2D segment, Vector2[] corners, out float u1, out float u2)
        {
            u1 = 0;
            u2 = 1;

            // The winding decides which side of each edge is inside.
            float area = 0;
            for (int i = 0; i < corners.Length; i++)
            {
                area += Cross(corners[i], corners[(i + 1) % corners.Length]);
            }
            float sign = area < 0 ? -1 : 1;

            Vector2 d = segment.P1 - segment.P0;
            for (int i = 0; i < corners.Length; i++)
            {
                Vector2 edge = corners[(i + 1) % corners.Length] - corners[i];
                // Positive inside: the distance of a point to this edge's line, signed.
                float start = sign * Cross(edge, segment.P0 - corners[i]);
                float rate = sign * Cross(edge, d);
                if (rate == 0)
                {
                    if (start < 0)
                    {
                        return false;
                    }
                    continue;
                }

                float t = -start / rate;
                if (rate > 0)
                {
                    u1 = Math.Max(u1, t);
                }
                else
                {
                    u2 = Math.Min(u2, t);
                }
                if (u1 > u2)
                {
                    return false;
                }
            }
            return true;
        }

        public static float Distance(Point a, Point b)
        {
            float dx = a.X - b.X;
            float dy = a.Y - b.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }
    }
}
