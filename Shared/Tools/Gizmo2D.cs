/*
 * Draws and edits a 2D move handle placed in 3D space, with two axes given by XAssociation and
 * YAssociation. IsPointInGizmo turns a viewport point into a world point through an orthographic
 * camera and reports which part of the handle it is near. That result is normally stored in
 * MovementAllowed, which MoveGizmo then uses to limit later moves: free, along one axis, or not at
 * all. MoveGizmoToPos turns a target position into an offset for MoveGizmo unless forced.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Shared.Graphics;
using Shared.Utils;

namespace Shared.Tools
{
    public enum Gizmo2DMovement { Any, OnlyX, OnlyY, Tangent, None};

    public class Gizmo2D
    {
        /// <summary>
        /// World direction used for the gizmo's X axis; its length sets the X arrow length together
        /// with scale.
        /// </summary>
        private Vector3 xAssoc = new Vector3(1, 0, 0);
        public Vector3 XAssociation
        {
            get { return xAssoc; }
            set { xAssoc = value; }
        }

        /// <summary>
        /// The default maps the gizmo's Y axis to world Z, so an unchanged gizmo lies in the world
        /// XZ plane.
        /// </summary>
        private Vector3 yAssoc = new Vector3(0, 0, 1);
        public Vector3 YAssociation
        {
            get { return yAssoc; }
            set { yAssoc = value; }
        }

        private Vector3 pos = Vector3.Zero;
        public Vector3 Position
        {
            get { return pos; }
            set { pos = value; }
        }

        private float scale = 1.0f;
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        private bool visible = true;
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// Starts as None, so MoveGizmo ignores offsets until a caller sets a mode.
        /// </summary>
        private Gizmo2DMovement movementAllowed = Gizmo2DMovement.None;
        public Gizmo2DMovement MovementAllowed
        {
            get { return movementAllowed; }
            set { movementAllowed = value; }
        }

        public Gizmo2D()
        {
        }

        public virtual void Render(DrawHelper drawer)
        {
            if (!visible)
                return;

            // Each arrow is scale times its association vector long, so a non-unit association
            // changes the arrow length.
            drawer.DrawArrow(pos, pos + scale * xAssoc, Color.Red, 0.2f);
            drawer.DrawArrow(pos, pos + scale * yAssoc, Color.Blue, 0.2f);

            // Corners of a square of half-size 0.15*scale around pos, in the plane of the two
            // associations.
            float size = 0.15f * scale;
            Vector3[] points = new Vector3[4];
            points[0] = pos - size * xAssoc - size * yAssoc;
            points[1] = pos - size * xAssoc + size * yAssoc;
            points[2] = pos + size * xAssoc + size * yAssoc;
            points[3] = pos + size * xAssoc - size * yAssoc;

            //draw the triangle.
            drawer.FillTriangle(new TriangleDesc(points[0], points[2], points[1], Color.White));
            // Two triangles share the diagonal points[0]-points[2] and together fill the square.
            drawer.FillTriangle(new TriangleDesc(points[0], points[2], points[3], Color.White));
        }

        public virtual Gizmo2DMovement IsPointInGizmo(Vector2 pt, OrthographicCamera camera)
        {
            if (!visible)
                return Gizmo2DMovement.None;

            Vector3 up = camera.Up;
            Vector3 dir = camera.Direction;
            Vector3 side = Vector3.Cross(up, dir);

            float width = camera.Width;
            float height = camera.Height;

            // Maps pt into the camera plane: (0.5,0.5) gives camera.Center, and pt.X = 0 gives
            // Center + 0.5*width*side.
            Vector3 startPoint = camera.Center + (0.5f - pt.X) * width * side + (0.5f - pt.Y) * height * up;

            // The centre is tested first, so a point near both the centre and an axis tip resolves
            // to Any.
            float dist = LineMathUtils.DistToLine(startPoint, pos, dir);
            if (dist < 0.1f * scale)
                return Gizmo2DMovement.Any;

            // Axis hits are tested at 90% of each arrow's length, with the same 0.1*scale radius.
            Vector3 endPt = pos + xAssoc * 0.9f * scale;
            dist = LineMathUtils.DistToLine(startPoint, endPt, dir);
            if (dist < 0.1f * scale)
                return Gizmo2DMovement.OnlyX;

            Vector3 yEndPt = pos + yAssoc * 0.9f * scale;
            float distY = LineMathUtils.DistToLine(startPoint, yEndPt, dir);
            if (distY < 0.1f * scale)
                return Gizmo2DMovement.OnlyY;

            return Gizmo2DMovement.None;
        }

        public virtual void MoveGizmoToPos(Vector3 newPosition)
        {
            MoveGizmoToPos(newPosition, false);
        }

        public virtual void MoveGizmoToPos(Vector3 newPosition, bool forceMovement)
        {
            // A forced move sets pos directly and skips the MovementAllowed limits.
            if (forceMovement)
            {
                pos = newPosition;
                return;
            }

            Vector3 offset = newPosition - pos;
            MoveGizmo(offset);
        }

        public virtual void MoveGizmo(Vector3 offset)
        {
            // Tangent or None leave pos unchanged here, since only Any, OnlyX and OnlyY move it.
            if (movementAllowed == Gizmo2DMovement.None)
                return;
            if (movementAllowed == Gizmo2DMovement.Any)
            {
                pos += offset;
                return;
            }

            Vector3 unitXBasis = xAssoc;
            Vector3 unitYBasis = yAssoc;

            // Normalizing copies of the axes makes the dot products true lengths along each axis,
            // whatever their lengths.
            unitXBasis.Normalize();
            unitYBasis.Normalize();

            float distX = Vector3.Dot(offset, unitXBasis);
            float distY = Vector3.Dot(offset, unitYBasis);

            if (movementAllowed == Gizmo2DMovement.OnlyX)
            {
                // Only the X part of the offset is kept: with xAssoc (2,0,0) and offset (3,0,4),
                // pos moves by (3,0,0).
                pos += distX * unitXBasis;
                return;
            }

            if (movementAllowed == Gizmo2DMovement.OnlyY)
            {
                pos += distY * unitYBasis;
                return;
            }
        }
    }
}
