using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using Shared.GameStateMachine;

using Shared.Utils;
using Shared.Graphics;
using Shared.Input;

using EcoFishSetupInfo;

namespace Logic.Enemies
{
    /// <summary>
    /// PowerUp enemy.
    /// </summary>
    public class PowerUp : BasicEnemy
    {
        public override EnemyType Type { get { return EnemyType.PowerUp; } }
        public PowerUpType PowerUpType { get { return setupInfo.PowerUpType; } }
        public float PowerUpScoreMultiplicatorInc { get { return setupInfo.PowerUpScoreMultiplicatorInc; } }
        public float PowerUpSlowDownDuration { get { return setupInfo.PowerUpSlowDownDuration; } }
        public float PowerUpShieldDuration { get { return setupInfo.PowerUpShieldDuration; } }
        public float PowerUpExtraTime { get { return setupInfo.PowerUpExtraTime; } }

        public PowerUp(EnemiesManager manager, EnemyInstance setupInfo)
            : base (manager, setupInfo)
        {
            // Created dead when the description asks for it; Update then only runs the base update
            // until it is revived.
            if (setupInfo.EnemyDesc.PowerUpStartDead)
            {
                this.Dead = true;
            }
        }

        public override void Update(float deltaTime)
        {
            if (this.Dead)
            {
                base.Update(deltaTime);
                return;
            }

            // The move is worked out first so the path for this frame can be tested before the
            // pickup is moved.
            Vector2 newPos = this.pos + this.dir * this.Speed * deltaTime;
            // With zero or negative deltaTime the position stays the same and no rebound is
            // checked.
            if (deltaTime > 0.0f)
            {
                Segment2D motionSegment = new Segment2D(this.pos, newPos);
                Vector2 reboundPt;
                Thread reboundThread;
                // The motion segment is tested first, so a fast pickup cannot pass through a
                // thread between two frames.
                bool reboundOnWeb = this.Canvas.Web.DoesSegmentCrossWeb(motionSegment, out reboundPt, out reboundThread);
                if (reboundOnWeb)
                {
                    float t = motionSegment.GetTFromPoint(reboundPt);
                    float len = t * motionSegment.Length;
                    // Places the pickup one unit back from the hit point along its path. If the
                    // hit is within one unit of the old position, it stays where it is, so it
                    // never ends up on or past the thread.
                    if (len > 1)
                    {
                        len--;
                        t = len / motionSegment.Length;
                        this.pos = motionSegment.GetPoint(t);
                    }

                    // Horizontal threads and vertical threads each give a different new direction.
                    this.dir = this.GenerateNewDirection(dir, reboundThread.IsHorizontal);
                    this.RaiseReboundEvent(reboundPt, new Vector2((float)reboundThread.InsideDirNorm.X, (float)reboundThread.InsideDirNorm.Y));
                }
                else if (this.Canvas.Web.DoesCircleIntersectWeb(newPos, setupInfo.CollisionCircleRadius, out reboundPt, out reboundThread))
                {
                    this.pos = reboundPt;
                    this.dir = this.GenerateNewDirection(dir, reboundThread.IsHorizontal);
                    Vector2 reboundNormal = new Vector2((float)reboundThread.InsideDirNorm.X, (float)reboundThread.InsideDirNorm.Y);
                    // The event point is moved from the pickup position back by one radius against
                    // the thread's inside normal, so it marks the contact on the thread.
                    reboundPt -= reboundNormal * setupInfo.CollisionCircleRadius;
                    this.RaiseReboundEvent(reboundPt, reboundNormal);
                }
                else
                {
                    Vector2 wallPos = newPos;
                    // Walls are only tested when no thread was hit; wallPos comes back as the
                    // corrected position.
                    bool reboundOnWall = this.Canvas.CollideAgainstWalls(this.CollisionCircleRadius, this.pos, true, ref wallPos);
                    if (reboundOnWall)
                    {
                        this.pos = wallPos;
                        float xDeltaDir = Math.Abs(wallPos.X - newPos.X);
                        float yDeltaDir = Math.Abs(wallPos.Y - newPos.Y);
                        // The axis that was corrected more is the one of the wall that was hit,
                        // e.g. newPos (100,205) pushed to (100,190) gives yDelta 15 > xDelta 0, so
                        // it is a horizontal wall.
                        bool reboundIsHorizontal = yDeltaDir > xDeltaDir;
                        this.dir = this.GenerateNewDirection(dir, reboundIsHorizontal);
                        // Unit normal pointing from the overshoot back into the play area; the
                        // divide only happens on the axis whose delta was the larger, so that axis
                        // is never zero.
                        Vector2 reboundNormal = reboundIsHorizontal ? new Vector2(0.0f, (wallPos.Y - newPos.Y) / yDeltaDir) : new Vector2((wallPos.X - newPos.X) / xDeltaDir, 0.0f);
                        reboundPt = this.pos - reboundNormal * setupInfo.CollisionCircleRadius;
                        this.RaiseReboundEvent(reboundPt, reboundNormal);
                    }
                    else
                    {
                        this.pos = newPos;
                    }
                }
            }

            // State
            this.UpdateState(deltaTime);

            // Dead time
            this.timeDead = ((this.Dead) ? this.timeDead + deltaTime : 0.0f);

            // Update anim
            Vector3 playerPos = new Vector3(this.ActorPos.X, this.ActorPos.Y, 0.0f);
            Vector3 playerDir = new Vector3(1.0f, 0.0f, 0.0f);
            Vector3 playerSide = new Vector3(0.0f, 1.0f, 0.0f);
            this.character.Update(deltaTime, playerPos, playerDir, playerSide);
        }
        
        protected override void UpdateState(float deltaTime)
        {
            switch (this.state)
            {
                // A pickup that is not yet playing becomes playing on its first update; other
                // states are left as they are.
                case State.Spawning:
                    this.state = State.Playing;
                    break;
            }
        }
    }
}
