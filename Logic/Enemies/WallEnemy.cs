/*
 * Defines a static axis-aligned box enemy, stored as a center and half-extents, plus a slow-down
 * area built on the same box. Reset takes the box size from setup info and turns it sideways when
 * the direction is mostly vertical. The box answers two geometry queries. A circle-overlap test
 * returns a point that pushes the circle out across the nearest side. A segment-distance query
 * handles horizontal and vertical segments with interval arithmetic and any other segment with
 * intersection and endpoint tests. The slow-down area adds a glitter effect over the box and reads
 * its slow-down settings from setup info.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Shared.Graphics;
using Graphics;
using EcoFishSetupInfo;
using Shared.Particles;
using Shared.Utils;

namespace Logic.Enemies 
{
    public class WallEnemy : BaseEnemy
    {
        protected const float Epsilon = 0.00001f;
        protected Vector2 center;
        /// <summary>
        /// Half-extents, not full size: the box spans 2 * size.X by 2 * size.Y around center.
        /// </summary>
        protected Vector2 size;

        public override EnemyType Type { get { return EnemyType.Wall; } }
        public override bool GenerateCanvasForce { get { return false; } }
        public Vector2 Center { get { return center; } }
        public Vector2 Size { get { return size; } }
        public float Left { get { return center.X - size.X; } }
        public float Right { get { return center.X + size.X; } }
        public float Top { get { return center.Y - size.Y; } }
        public float Bottom { get { return center.Y + size.Y; } }

        public WallEnemy(EnemiesManager manager, EnemyInstance instanceInfo) : base(manager, instanceInfo) 
        {
            Reset(instanceInfo.InitialPos, instanceInfo.InitialDir);
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void Reset(Vector2 pos, Vector2 dir)
        {
            base.Reset(pos, dir);
            state = State.Playing;
            this.character.Visible = true;

            this.center = pos;
            this.character.Update(1, new Vector3(this.center.X, this.center.Y, 0), Vector3.UnitX, Vector3.UnitY);
            this.character.Update(1, new Vector3(this.center.X, this.center.Y, 0), Vector3.UnitX, Vector3.UnitY);

            // A mostly horizontal direction, or a tie such as a zero vector, keeps WallSize;
            // otherwise the axes swap. For example, WallSize (40, 10) with dir (0, 1) gives size
            // (10, 40).
            if (Math.Abs(dir.X) >= Math.Abs(dir.Y)) 
            {
                this.size = this.setupInfo.WallSize;
            }
            else 
            {
                this.size = new Vector2(this.setupInfo.WallSize.Y, this.setupInfo.WallSize.X);
            }
        }

        public override void Update(float deltaTime)
        {
            // Only refreshes the character at the fixed center; the wall never moves during play.
            this.character.Update(deltaTime, new Vector3(this.center.X, this.center.Y, 0), Vector3.UnitX, Vector3.UnitY);
        }

        public override void DebugRender()
        {
            if (this.Dead)
                return;

            DrawHelper drawer = this.manager.Drawer;

            drawer.DrawLine(new Vector3(this.Left, this.Top, 0), new Vector3(this.Right, this.Top, 0), Color.Magenta);
            drawer.DrawLine(new Vector3(this.Right, this.Top, 0), new Vector3(this.Right, this.Bottom, 0), Color.Magenta);
            drawer.DrawLine(new Vector3(this.Right, this.Bottom, 0), new Vector3(this.Left, this.Bottom, 0), Color.Magenta);
            drawer.DrawLine(new Vector3(this.Left, this.Bottom, 0), new Vector3(this.Left, this.Top, 0), Color.Magenta);
        }

        public override float KillEnemy()
        {
            // Hides the model before the base kill runs.
            this.character.Visible = false;
            return base.KillEnemy();
        }

        public override void UpdateEditor(EnemyInstance instance)
        {
            // Moves the box to the edited position; size keeps the orientation chosen at the last
            // Reset.
            this.pos = instance.InitialPos;
            this.center = pos;
            this.character.Update(0.001f, new Vector3(this.pos.X, this.pos.Y, 0), Vector3.UnitX, Vector3.UnitY);
        }

        public bool IsCircleOverlapping(Vector2 center, float radius, out Vector2 nearestPointOut) 
        {
            // Inside this method, center is the circle's center, which hides the field. When there
            // is no overlap, the output stays at the circle's center.
            nearestPointOut = center;
            // Tests against the box grown by radius on every side with strict bounds. The grown
            // region has square corners, so a circle near a corner can count as overlapping.
            bool isOverlapping = (center.X > Left - radius && center.X < Right + radius && center.Y > Top - radius && center.Y < Bottom + radius);

            if (isOverlapping) 
            {
                float distToL = center.X - Left;
                float distToR = Right - center.X;
                float distToT = center.Y - Top;
                float distToB = Bottom - center.Y;

                // Each candidate push target sits on the grown side, rounded outward to a whole
                // unit so the pushed circle ends clear of the box.
                float maxLeft = (float)Math.Floor(Left - radius);
                float maxRight = (float)Math.Ceiling(Right + radius);
                float maxTop = (float)Math.Floor(Top - radius);
                float maxBottom = (float)Math.Ceiling(Bottom + radius);

                KeyValuePair<float, Vector2>[] pairs = new KeyValuePair<float, Vector2>[4];
                pairs[0] = new KeyValuePair<float, Vector2>(distToL, new Vector2(maxLeft, center.Y));
                pairs[1] = new KeyValuePair<float, Vector2>(distToR, new Vector2(maxRight, center.Y));
                pairs[2] = new KeyValuePair<float, Vector2>(distToT, new Vector2(center.X, maxTop));
                pairs[3] = new KeyValuePair<float, Vector2>(distToB, new Vector2(center.X, maxBottom));

                // Sorts by the distance from the center to each side, ascending. Array.Sort is not
                // stable, so when two distances tie, either side may win. Example: a box spanning
                // x 0..100 and y 0..20 with a circle at (50, 3) of radius 5 gives distances 50,
                // 50, 3 and 17. The top side wins and the output is (50, -5).
                Array.Sort(pairs, (a, b) => 
                {
                    if (a.Key < b.Key)
                        return -1;
                    else if (a.Key > b.Key)
                        return 1;
                    return 0;
                });

                // Get the one that requires the smallest penetration
                nearestPointOut = pairs[0].Value;
            }

            return isOverlapping;
        }

        public float MinDistanceToSegment(Segment2D segment)
        {
            // A segment whose direction has an x or y magnitude under Epsilon is treated as
            // vertical or horizontal and measured with interval arithmetic.
            if (Math.Abs(segment.Dir.X) < Epsilon)
            {
                return MinDistanceVertical(segment);
            }
            else if (Math.Abs(segment.Dir.Y) < Epsilon)
            {
                return MinDistanceHorizontal(segment);
            }

            return MinDistance(segment);
        }

        private float MinDistanceHorizontal(Segment2D segment)
        {
            float dx;
            float dy;

            float segMinX = segment.P0.X < segment.P1.X ? segment.P0.X : segment.P1.X;
            float segMaxX = segment.P0.X < segment.P1.X ? segment.P1.X : segment.P0.X;

            // True when the segment's x interval and [Left, Right] overlap, endpoints included.
            bool updatesX = (segMinX >= Left && segMinX <= Right) || (segMaxX >= Left && segMaxX <= Right)
                             || (Left >= segMinX && Left <= segMaxX) || (Right >= segMinX && Right <= segMaxX);

            // The segment is taken as horizontal, so P0.Y stands for its whole height.
            float y = segment.P0.Y;
            if (y >= Top && y <= Bottom)
            {
                dy = 0.0f;

                if (updatesX) return 0.0f;
            }
            else
            {
                float distTop = Math.Abs(y - Top);
                float distBottom = Math.Abs(y - Bottom);
                dy = Math.Min(distTop, distBottom);
            }

            if (updatesX)
            {
                dx = 0.0f;
            }
            else
            {
                // With no x overlap, dx is the gap to whichever box side the segment lies beyond.
                // Example: box 0..10 on both axes and a segment from (13, 15) to (20, 15) give dx
                // 3 and dy 5, so the distance is sqrt(34), about 5.83.
                if (segMaxX < Left)
                {
                    dx = Left - segMaxX;
                }
                else
                {
                    dx = segMinX - Right;
                }
            }

            float dist = (float)Math.Sqrt(dx * dx + dy * dy);
            return dist;
        }

        private float MinDistanceVertical(Segment2D segment)
        {
            float dx;
            float dy;

            float segMinY = segment.P0.Y < segment.P1.Y ? segment.P0.Y : segment.P1.Y;
            float segMaxY = segment.P0.Y < segment.P1.Y ? segment.P1.Y : segment.P0.Y;

            // Mirrors MinDistanceHorizontal with the axes swapped. This is true when the segment's
            // y interval and [Top, Bottom] overlap.
            bool updatesY = (segMinY >= Top && segMinY <= Bottom) || (segMaxY >= Top && segMaxY <= Bottom)
                             || (Top >= segMinY && Top <= segMaxY) || (Bottom >= segMinY && Bottom <= segMaxY);

            // The segment is taken as vertical, so P0.X stands for its whole x position.
            float x = segment.P0.X;
            if (x >= Left && x <= Right)
            {
                dx = 0.0f;

                if (updatesY) return 0.0f;
            }
            else
            {
                float distL = Math.Abs(x - Left);
                float distR = Math.Abs(x - Right);
                dx = Math.Min(distL, distR);
            }

            if (updatesY)
            {
                dy = 0.0f;
            }
            else
            {
                if (segMaxY < Top)
                {
                    dy = Top - segMaxY;
                }
                else
                {
                    dy = segMinY - Bottom;
                }
            }

            float dist = (float)Math.Sqrt(dx * dx + dy * dy);
            return dist;
        }

        private float MinDistance(Segment2D segment)
        {
            // Box edges run clockwise, so each edge's P0 is a different corner; the corner checks
            // below rely on this.
            Segment2D segTop = new Segment2D(new Vector2(Left, Top), new Vector2(Right, Top));
            Segment2D segRight = new Segment2D(new Vector2(Right, Top), new Vector2(Right, Bottom));
            Segment2D segBottom = new Segment2D(new Vector2(Right, Bottom), new Vector2(Left, Bottom));
            Segment2D segLeft = new Segment2D(new Vector2(Left, Bottom), new Vector2(Left, Top));

            Vector2? intersection;

            // Any edge crossing, or P0 lying inside the box, means contact. The P0 test catches a
            // segment lying wholly inside, which crosses no edge. The intersection point is not
            // used.
            if (GeometryUtils2D.DoIntersect(segment, segTop, out intersection) ||
                GeometryUtils2D.DoIntersect(segment, segLeft, out intersection) ||
                GeometryUtils2D.DoIntersect(segment, segRight, out intersection) ||
                GeometryUtils2D.DoIntersect(segment, segBottom, out intersection) ||
                (segment.P0.X >= Left && segment.P0.X <= Right && segment.P0.Y >= Top && segment.P0.Y <= Bottom))
            {
                return 0.0f;
            }

            // Two segments that do not meet are closest at an endpoint of one of them. Checking
            // the corners against the segment and the segment's ends against every edge therefore
            // covers every case.
            float minDist = float.MaxValue;

            // Fish's segment distance to each box corner
            minDist = Math.Min(minDist, segment.DistanceToPoint(segTop.P0));
            minDist = Math.Min(minDist, segment.DistanceToPoint(segRight.P0));
            minDist = Math.Min(minDist, segment.DistanceToPoint(segBottom.P0));
            minDist = Math.Min(minDist, segment.DistanceToPoint(segLeft.P0));

            // Box distance to fish's segment extremes
            minDist = Math.Min(minDist, segTop.DistanceToPoint(segment.P0));
            minDist = Math.Min(minDist, segTop.DistanceToPoint(segment.P1));
            minDist = Math.Min(minDist, segRight.DistanceToPoint(segment.P0));
            minDist = Math.Min(minDist, segRight.DistanceToPoint(segment.P1));
            minDist = Math.Min(minDist, segBottom.DistanceToPoint(segment.P0));
            minDist = Math.Min(minDist, segBottom.DistanceToPoint(segment.P1));
            minDist = Math.Min(minDist, segLeft.DistanceToPoint(segment.P0));
            minDist = Math.Min(minDist, segLeft.DistanceToPoint(segment.P1));

            return minDist;
        }
    }

    public class SlowDownAreaEnemy : WallEnemy
    {
        /// <summary>
        /// Created in LoadContent and cleared in UnloadContent; Update, Render and DebugRender need
        /// LoadContent to have run first.
        /// </summary>
        private GlitterEffect glitter;

        public override EnemyType Type { get { return EnemyType.SlowDownArea; } }
        public float SlowDownFactor { get { return setupInfo.SlowDownAreaFactor; } }
        public bool SlowDownPlayers { get { return setupInfo.SlowDownPlayers; } }
        public bool SlowDownEnemies { get { return setupInfo.SlowDownEnemies; } }

        public SlowDownAreaEnemy(EnemiesManager manager, EnemyInstance instanceInfo) : base(manager, instanceInfo) 
        {

        }

        public override void LoadContent()
        {
            base.LoadContent();

            glitter = new GlitterEffect();
            // The rectangle is built once from the box at load time, with coordinates truncated to
            // integers. Example: center (50, 20) and size (40, 10) give x 10, y 10, width 80,
            // height 20.
            Rectangle rect = new Rectangle((int)(center.X - size.X), (int)(center.Y - size.Y), (int)(2.0f * size.X), (int)(2.0f * size.Y));
            glitter.Init(this.manager.Graphics, this.manager.BatchRender, instanceInfo.EnemyDesc.SlowDownGlitter, rect);
        }

        public override void UnloadContent()
        {
            base.UnloadContent();

            if (glitter != null) glitter.UnloadContent();
            glitter = null;
        }

        public override void Update(float deltaTime) 
        {
            base.Update(deltaTime);

            // The glitter keeps updating after the area dies; only its drawing stops.
            glitter.Update(deltaTime);
        }

        public override void Render(float deltaTime)
        {
            base.Render(deltaTime);

            if (!Dead)
                glitter.Render(deltaTime);
        }

        public override void DebugRender()
        {
            if (this.Dead)
                return;

            DrawHelper drawer = this.manager.Drawer;
            drawer.DrawLine(new Vector3(this.Left, this.Top, 0), new Vector3(this.Right, this.Top, 0), Color.LightBlue);
            drawer.DrawLine(new Vector3(this.Right, this.Top, 0), new Vector3(this.Right, this.Bottom, 0), Color.LightBlue);
            drawer.DrawLine(new Vector3(this.Right, this.Bottom, 0), new Vector3(this.Left, this.Bottom, 0), Color.LightBlue);
            drawer.DrawLine(new Vector3(this.Left, this.Bottom, 0), new Vector3(this.Left, this.Top, 0), Color.LightBlue);

            // Draws the glitter's own debug shapes over the light-blue outline.
            this.glitter.DebugRender(drawer);
        }
    }
}
