using System;
using Microsoft.Xna.Framework;

namespace Shared.Utils
{
    /// <summary>
    /// The plane of the points x with Normal . x + D = 0.
    /// </summary>
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        /// <summary>
        /// The plane through three points; the normal is (p1 - p0) x (p2 - p0), normalized, so the
        /// order of the points picks its side.
        /// </summary>
        public void Set(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            Normal = Vector3.Normalize(Vector3.Cross(p1 - p0, p2 - p0));
            D = -Vector3.Dot(Normal, p0);
        }
    }
}
