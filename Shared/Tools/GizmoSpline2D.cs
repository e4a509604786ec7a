/*
 * Extends the 2D gizmo with a tangent handle whose end sits at Position + TangentScale * Tangent.
 * The handle is drawn as a yellow line with a yellow square at its end, and picking it yields the
 * Tangent movement mode. With MovementAllowed set to Tangent, moves change Tangent instead of
 * Position. Every other mode passes through to the base gizmo's behaviour.
 */
using Microsoft.Xna.Framework;
using Shared.Graphics;
using Shared.Utils;

namespace Shared.Tools
{
    public class GizmoSpline2D : Gizmo2D
    {
        public Vector3 Tangent { get; set; }
        /// <summary>
        /// Multiplies Tangent for drawing and picking, and divides offsets when editing, so it must
        /// not be zero.
        /// </summary>
        public float TangentScale { get; set; }

        /// <summary>
        /// The tangent end starts one unit along world X from Position.
        /// </summary>
        public GizmoSpline2D()
        {
            Tangent = Vector3.UnitX;
            TangentScale = 1.0f;
        }

        public override void Render(DrawHelper drawer)
        {
            if (!Visible)
                return;

            base.Render(drawer);

            Vector3 endPt = Position + TangentScale * Tangent;
            drawer.DrawLine(Position, endPt, Color.Yellow);

            // The end square uses Scale, not TangentScale, so it keeps the same size as the centre
            // square.
            float size = 0.15f * Scale;
            Vector3[] points = new Vector3[4];
            points[0] = endPt - size * XAssociation - size * YAssociation;
            points[1] = endPt - size * XAssociation + size * YAssociation;
            points[2] = endPt + size * XAssociation + size * YAssociation;
            points[3] = endPt + size * XAssociation - size * YAssociation;

            //draw the triangle.
            drawer.FillTriangle(new TriangleDesc(points[0], points[2], points[1], Color.Yellow));
            drawer.FillTriangle(new TriangleDesc(points[0], points[2], points[3], Color.Yellow));
        }


        public override Gizmo2DMovement IsPointInGizmo(Vector2 pt, OrthographicCamera camera)
        {
            if (!Visible)
                return Gizmo2DMovement.None;

            Vector3 up = camera.Up;
            Vector3 dir = camera.Direction;
            Vector3 side = Vector3.Cross(up, dir);

            float width = camera.Width;
            float height = camera.Height;

            Vector3 startPoint = camera.Center + (0.5f - pt.X) * width * side + (0.5f - pt.Y) * height * up;
            // Every handle uses this one pick radius of 0.1*Scale.
            float size = 0.1f * Scale;
            float dist = LineMathUtils.DistToLine(startPoint, Position, dir);
            if (dist < size)
                return Gizmo2DMovement.Any;

            //test X.
            Vector3 endPt = Position + XAssociation * 0.9f * Scale;
            dist = LineMathUtils.DistToLine(startPoint, endPt, dir);
            if (dist < size)
                return Gizmo2DMovement.OnlyX;

            //test Y.
            Vector3 yEndPt = Position + YAssociation * 0.9f * Scale;
            float distY = LineMathUtils.DistToLine(startPoint, yEndPt, dir);
            if (distY < size)
                return Gizmo2DMovement.OnlyY;

            //test the endpt of the tangent.
            Vector3 tanEnd = Position + TangentScale * Tangent;
            float tangentDist = LineMathUtils.DistToLine(startPoint, tanEnd, dir);
            if (tangentDist < size)
                return Gizmo2DMovement.Tangent;

            return Gizmo2DMovement.None;
        }

        public override void MoveGizmoToPos(Vector3 newPosition)
        {
            MoveGizmoToPos(newPosition, false);
        }

        public override void MoveGizmoToPos(Vector3 newPosition, bool forceMovement)
        {
            if (forceMovement)
            {
                if (MovementAllowed == Gizmo2DMovement.Tangent)
                {
                    // Sets Tangent so the end lands exactly at newPosition: Position (0,0,0),
                    // TangentScale 2, newPosition (4,0,0) gives Tangent (2,0,0).
                    Vector3 dir = newPosition - Position;
                    Tangent = dir / TangentScale;
                    return;
                }

                Position = newPosition;
                return;
            }

            Vector3 offset;
            if (MovementAllowed == Gizmo2DMovement.Tangent)
            {
                // In Tangent mode the offset is measured from the tangent end, not from Position,
                // so the end follows the target.
                Vector3 endPt = Position + TangentScale * Tangent;
                offset = newPosition - endPt;
            }
            else
                offset = newPosition - Position;
            MoveGizmo(offset);
        }

        public override void MoveGizmo(Vector3 offset)
        {
            if (MovementAllowed == Gizmo2DMovement.Tangent)
            {
                // Dividing by TangentScale moves the drawn end by exactly offset, with no axis
                // limits applied.
                Tangent += offset / TangentScale;
                return;
            }

            base.MoveGizmo(offset);
            return;
        }
    }
}
