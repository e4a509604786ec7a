/*
 * An orthographic camera whose eye sits distance units back along direction from center. It
 * rebuilds the inherited view and projection matrices whenever a setting changes. GetRay maps a
 * 0..1 screen position onto the view rectangle and returns a ray along the view direction.
 * GetCenter converts a top-left corner into the centre point that SetCamera expects.
 */
using System;
using Microsoft.Xna.Framework;
using Shared.Utils;

namespace Shared.Graphics
{
    public class OrthographicCamera : BaseCamera
    {
        #region Members

        private Vector3 center = new Vector3(0, 0, 0);
        private Vector3 direction = new Vector3(0, 0, -1);
        private Vector3 up = new Vector3(0, 1, 0);

        protected float width = 1;
        protected float height = 1;
        protected float distance = 5000;

        #endregion

        #region Properties

        /// <summary>
        /// Unlike the other setters, this always recalculates, even when the value is unchanged.
        /// </summary>
        public Vector3 Center
        {
            get { return center; }
            set
            {
                center = value;
                RecalcMatrices();
            }
        }
        public Vector3 Direction
        {
            get { return direction; }
            set
            {
                if( direction != value )
                {
                    direction = value;
                    RecalcMatrices();
                }
            }
        }
        public Vector3 Up
        {
            get { return up; }
            set
            {
                if( up != value )
                {
                    up = value;
                    RecalcMatrices();
                }
            }
        }
        public virtual float Width
        {
            get { return width; }
            set
            {
                if( width != value )
                {
                    width = value;
                    RecalcMatrices();
                }
            }
        }
        public virtual float Height
        {
            get { return height; }
            set
            {
                if( height != value )
                {
                    height = value;
                    RecalcMatrices();
                }
            }
        }
        public virtual float Distance
        {
            get { return distance; }
            set
            {
                if( distance != value )
                {
                    distance = value;
                    RecalcMatrices();
                }
            }
        }

        #endregion

        #region Methods

        public OrthographicCamera()
        {
            RecalcMatrices();
        }

        /// <summary>
        /// Assigns the fields directly so the matrices are rebuilt once instead of once per
        /// property.
        /// </summary>
        public void SetCamera(Vector3 center, float width, float height)
        {
            this.center = center;
            this.width = width;
            this.height = height;
            RecalcMatrices();
        }

        public Vector3 GetCenter(Vector3 leftUpCorner, float width, float height)
        {
            Vector3 center = leftUpCorner;
            // With direction (0,0,-1) and up (0,1,0), right is (1,0,0). up is used unnormalized
            // here and in GetRay, so offsets scale with its length.
            Vector3 right = Vector3.Cross(direction, up);
            right.Normalize();
            center += (width / 2) * right;
            center -= (height / 2) * up;
            return center;
        }

        public Line GetRay(float xScreen, float yScreen)
        {
            // http://www.scratchapixel.com/lessons/3d-basic-lessons/lesson-4-a-simple-and-efficient-rendering-method-the-pipeline/computing-pixel-coordinates-of-3d-points/
            // http://www.scratchapixel.com/lessons/3d-basic-lessons/lesson-6-rasterization-writing-your-first-rasterizer/building-basic-rasterizer/

            Vector3 right = Vector3.Cross(direction, up);
            right.Normalize();

            // Screen coordinates run 0..1 from top-left, so y is flipped. Example: width 10,
            // height 6, screen (0.75, 0.25) gives 2.5 right and 1.5 up of center, and (0.5, 0.5)
            // gives center itself.
            float rightAmount = (xScreen - 0.5f) * width;
            float upAmount = (0.5f - yScreen) * height;
            Vector3 rayPoint = center + rightAmount * right + upAmount * up;

            // Starts the ray at the eye plane, distance back from the view rectangle, so it
            // crosses everything in front of the near plane.
            Vector3 rayIniPos = rayPoint - direction * distance;

            return new Line(rayIniPos, direction);
        }

        protected void RecalcMatrices()
        {
            // Eye position. With distance 5000 and direction (0,0,-1) it is center + (0,0,5000).
            pos = center - distance * direction;
            viewMatrix = Matrix.CreateLookAt(pos, pos + direction, up);
            // The far plane is twice distance, so center sits at mid-depth and geometry up to
            // distance beyond it is still visible.
            projMatrix = Matrix.CreateOrthographic(width, height, 0.1f, 2 * distance);
        }

        #endregion
    }
}
