using System;
using Microsoft.Xna.Framework;

namespace Shared.Utils
{
    public struct Circle
    {
        public Vector2 Center;
        public float Radius;

        public Circle(Vector2 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>
        /// The point of the circle in the given unit direction from the center.
        /// </summary>
        public Vector2 GetPoint(Vector2 dir)
        {
            return Center + Radius * dir;
        }
    }
}
