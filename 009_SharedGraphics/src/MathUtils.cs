using System;
using Microsoft.Xna.Framework;
using Shared.Utils;

namespace Shared.Graphics
{
    public class MathUtils
    {
        /// <summary>
        /// These are mutable static fields, so any code can overwrite them.
        /// </summary>
        public static float PI = (float)Math.PI;
        public static float TwoPI = 2.0f * PI;
        public static float PIOver2 = 0.5f * PI;
        #region Methods

        /// <summary>
        /// Return the vector associated with the XYZ axis
        /// </summary>
        public static Vector3 GetVectorFromAxis( EAxis axis )
        {
            switch (axis)
            {
                case EAxis.X: return new Vector3( 1.0f, 0.0f, 0.0f);
                case EAxis.Y: return new Vector3( 0.0f, 1.0f, 0.0f);
                case EAxis.Z: return new Vector3( 0.0f, 0.0f, 1.0f);
                // An unknown axis gives the zero vector, not an exception.
                default: return new Vector3( 0.0f, 0.0f, 0.0f );
            }
        }

        /// <summary>
        /// Finds the 2 default vectors u,v orthogonal to the normal.
        /// </summary>
        public static void GetUAndVForAxisNormal( EAxis normal, out Vector3 u, out Vector3 v)
        {
            switch (normal)
            {
                case EAxis.X:
                    u = new Vector3(0.0f, 0.0f, 1.0f);
                    v = new Vector3(0.0f, 1.0f, 0.0f);
                    break;
                case EAxis.Y:
                    u = new Vector3(1.0f, 0.0f, 0.0f);
                    v = new Vector3(0.0f, 0.0f, 1.0f);
                    break;
                case EAxis.Z:
                    u = new Vector3(1.0f, 0.0f, 0.0f);
                    v = new Vector3(0.0f, 1.0f, 0.0f);
                    break;
                default:
                    u = new Vector3(0.0f, 0.0f, 0.0f);
                    v = new Vector3(0.0f, 0.0f, 0.0f);
                    break;
            }
        }

        public static float Deg2Rad(float angleInDeg)
        {
            return angleInDeg * (PI / 180.0f);
        }

        /// <summary>
        /// Despite the parameter name, the input is in radians.
        /// </summary>
        public static float Rad2Deg(float angleInDeg)
        {
            return angleInDeg * (180.0f / PI);
        }

        #endregion
    }
}
