using System;
using Microsoft.Xna.Framework;

namespace Shared.Utils
{
    /// <summary>
    /// A line (or ray) in 3D: a point on it and its direction.
    /// </summary>
    public class Line
    {
        public Vector3 Origin;
        public Vector3 Direction;

        public Line(Vector3 origin, Vector3 direction)
        {
            Origin = origin;
            Direction = direction;
        }
    }
}
