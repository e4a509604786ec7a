using System;
using Microsoft.Xna.Framework;

namespace Shared.Utils
{
    /// <summary>
    /// The segment from P0 to P1. Points on it are P0 + t * (P1 - P0), t in [0, 1].
    /// </summary>
    public struct Segment2D
    {
        public Vector2 P0;
        public Vector2 P1;

        public Segment2D(Vector2 p0, Vector2 p1)
        {
            P0 = p0;
            P1 = p1;
        }

        /// <summary>
        /// The unit direction from P0 to P1 (zero for a segment of no length).
        /// </summary>
        public Vector2 Dir
        {
            get
            {
                Vector2 d = P1 - P0;
                if (d != Vector2.Zero)
                {
                    d.Normalize();
                }
                return d;
            }
        }

        public float Length
        {
            get { return Vector2.Distance(P0, P1); }
        }

        public float LengthSquared
        {
            get { return Vector2.DistanceSquared(P0, P1); }
        }

        public Vector2 GetPoint(float t)
        {
            return P0 + t * (P1 - P0);
        }

        /// <summary>
        /// The t of the point of the segment's line nearest to p (not clamped to [0, 1]).
        /// </summary>
        public float GetTFromPoint(Vector2 p)
        {
            float lengthSq = LengthSquared;
            if (lengthSq == 0)
            {
                return 0;
            }
            return Vector2.Dot(p - P0, P1 - P0) / lengthSq;
        }

        /// <summary>
        /// Distance from p to the nearest point of the segment.
        /// </summary>
        public float DistanceToPoint(Vector2 p)
        {
            float t = MathHelper.Clamp(GetTFromPoint(p), 0, 1);
            return Vector2.Distance(p, GetPoint(t));
        }
    }
}
