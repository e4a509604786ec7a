/*
 * Builds a six-plane frustum from the eight corners of an XNA frustum and tests spheres against
 * it. A camera's view-projection matrix goes into one static XNA frustum shared by every instance,
 * and its corners are then copied into this instance's own array. Each plane is set from three of
 * those corners. Intersects then rejects a sphere when its centre lies more than one radius on the
 * normal side of any plane. Initialize must run before the corners or planes hold anything but
 * default values.
 */
using Microsoft.Xna.Framework;
using Shared.Utils;

namespace Shared.Graphics
{
    public class BoundingFrustum
    {
        #region Members

        /// <summary>
        /// Shared by all instances and overwritten by each Initialize(BaseCamera) call, so building
        /// one frustum from a camera needs no new XNA frustum. Its construction matrix is replaced
        /// before it is ever read.
        /// </summary>
        static Microsoft.Xna.Framework.BoundingFrustum sharedFrustum = new Microsoft.Xna.Framework.BoundingFrustum(Matrix.CreateOrthographic(1, 1, 1, 2));

        #endregion

        #region Properties

        /// <summary>
        /// The instance's own array is returned, not a copy, so writes by callers change the stored
        /// corners. Those writes do not update the planes.
        /// </summary>
        public Vector3[] Corners
        {
            get { return corners; }
        }

        #endregion

        #region Attributes

        private Shared.Utils.Plane[] planes = new Shared.Utils.Plane[6];
        private Vector3[] corners = new Vector3[8];

        #endregion

        #region Methods

        /// <summary>
        /// Planes start default-constructed and corners are zero vectors until one of the
        /// Initialize overloads runs.
        /// </summary>
        public BoundingFrustum()
        {
            for (int i = 0; i < 6; ++i)
            {
                planes[i] = new Shared.Utils.Plane();
            }
        }

        public BoundingFrustum(BaseCamera camera)
        {
            for (int i = 0; i < 6; ++i)
            {
                planes[i] = new Shared.Utils.Plane();
            }
            Initialize(camera);
        }

        public BoundingFrustum(Microsoft.Xna.Framework.BoundingFrustum frustum)
        {
            for (int i = 0; i < 6; ++i)
            {
                planes[i] = new Shared.Utils.Plane();
            }
            Initialize(frustum);
        }

        /// <summary>
        /// Loads the camera's combined view-projection matrix into the shared XNA frustum and then
        /// reads its corners back. Each call overwrites whatever another instance last put there.
        /// </summary>
        public void Initialize(BaseCamera camera)
        {
            sharedFrustum.Matrix = camera.ViewProjMatrix;
            Initialize(sharedFrustum);
        }

        /// <summary>
        /// XNA fills corners with the near face in indices 0 to 3 and the far face in 4 to 7, each
        /// face ordered top-left, top-right, bottom-right, bottom-left. So each plane below gets
        /// three corners of one face, and the winding of those three points sets the plane's
        /// facing.
        /// </summary>
        public void Initialize(Microsoft.Xna.Framework.BoundingFrustum frustum)
        {
            frustum.GetCorners(corners);
            planes[0].Set(corners[1], corners[0], corners[2]); // Near
            planes[1].Set(corners[4], corners[5], corners[6]); // Far
            planes[2].Set(corners[3], corners[0], corners[4]); // Left
            planes[3].Set(corners[1], corners[2], corners[5]); // Right
            planes[4].Set(corners[0], corners[1], corners[4]); // Up
            planes[5].Set(corners[2], corners[3], corners[6]); // Down
        }

        public bool IsInitialized()
        {
            return planes != null && corners != null;
        }

        /// <summary>
        /// Determines if there is overlap between the sphere and the frustum.
        /// </summary>
        /// <param name="sphere">The sphere to check for intersection</param>
        /// <returns>True if there's and intersection; False otherwise</returns>
        public bool Intersects(Microsoft.Xna.Framework.BoundingSphere sphere)
        {
            // Signed distance of the centre from each plane, compared with the radius. Example:
            // normal (0,0,1), D -10, centre (0,0,15), radius 3 gives 15 - 10 = 5 > 3, so the
            // sphere is outside. All six planes are evaluated with no early exit. This only works
            // if every plane's normal faces out of the frustum.
            bool positionIsBehindPlane =
                (planes[0].Normal.X * sphere.Center.X +
                planes[0].Normal.Y * sphere.Center.Y +
                planes[0].Normal.Z * sphere.Center.Z + planes[0].D) > sphere.Radius;

            bool result = positionIsBehindPlane;

            positionIsBehindPlane =
                (planes[1].Normal.X * sphere.Center.X +
                planes[1].Normal.Y * sphere.Center.Y +
                planes[1].Normal.Z * sphere.Center.Z + planes[1].D) > sphere.Radius;

            result |= positionIsBehindPlane;

            positionIsBehindPlane =
                (planes[2].Normal.X * sphere.Center.X +
                planes[2].Normal.Y * sphere.Center.Y +
                planes[2].Normal.Z * sphere.Center.Z + planes[2].D) > sphere.Radius;

            result |= positionIsBehindPlane;

            positionIsBehindPlane =
                (planes[3].Normal.X * sphere.Center.X +
                planes[3].Normal.Y * sphere.Center.Y +
                planes[3].Normal.Z * sphere.Center.Z + planes[3].D) > sphere.Radius;

            result |= positionIsBehindPlane;

            positionIsBehindPlane =
                (planes[4].Normal.X * sphere.Center.X +
                planes[4].Normal.Y * sphere.Center.Y +
                planes[4].Normal.Z * sphere.Center.Z + planes[4].D) > sphere.Radius;

            result |= positionIsBehindPlane;

            positionIsBehindPlane =
                (planes[5].Normal.X * sphere.Center.X +
                planes[5].Normal.Y * sphere.Center.Y +
                planes[5].Normal.Z * sphere.Center.Z + planes[5].D) > sphere.Radius;

            result |= positionIsBehindPlane;

            // True unless some single plane has the whole sphere on its outer side. A sphere just
            // past a frustum edge or corner can still count as intersecting.
            return !result;
        }

        #endregion
    }
}
