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

        public static float Rad2Deg(float angleInRad)
        {
            return angleInRad * (180.0f / PI);
        }

        /// <summary>
        /// Angle of the vector in radians, from -PI to PI, measured from +X towards +Y.
        /// </summary>
        public static float ToAngle(Vector2 dir)
        {
            return (float)Math.Atan2(dir.Y, dir.X);
        }

        /// <summary>
        /// Unit vector of the angle: the inverse of ToAngle.
        /// </summary>
        public static Vector2 ToVector(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Brings the angle into -PI..PI by whole turns.
        /// </summary>
        public static float ClampAngleToOneLoop(float angle)
        {
            return MathHelper.WrapAngle(angle);
        }

        /// <summary>
        /// Signed shortest turn from angle 'from' to angle 'to', from -PI to PI: adding it to
        /// 'from' gives 'to'.
        /// </summary>
        public static float AngleDist(float to, float from)
        {
            return MathHelper.WrapAngle(to - from);
        }

        /// <summary>
        /// Scales rect as large as fits inside area without changing its aspect ratio, centred in
        /// area.
        /// </summary>
        public static Rectangle ResizeToFitKeepingAspectRation(Rectangle rect, Rectangle area)
        {
            float scale = Math.Min((float)area.Width / rect.Width, (float)area.Height / rect.Height);
            int width = (int)(rect.Width * scale);
            int height = (int)(rect.Height * scale);
            return new Rectangle(area.X + (area.Width - width) / 2, area.Y + (area.Height - height) / 2, width, height);
        }

        #endregion
    }
}
