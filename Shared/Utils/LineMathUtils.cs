using System;
using Microsoft.Xna.Framework;

namespace Shared.Utils
{
    public static class LineMathUtils
    {
        /// <summary>
        /// Distance from point to the infinite line through linePoint along dir.
        /// </summary>
        public static float DistToLine(Vector3 linePoint, Vector3 point, Vector3 dir)
        {
            Vector3 d = Vector3.Normalize(dir);
            Vector3 v = point - linePoint;
            return (v - Vector3.Dot(v, d) * d).Length();
        }
    }
}
