using System;
using Microsoft.Xna.Framework;

using Shared.Utils;

using EcoFishSetupInfo;

namespace Logic.Enemies
{
    /// <summary>
    /// The ping-pong enemy: moves in a straight line and rebounds off the web, the walls and the
    /// threads a player is drawing. Touching a player, or crossing one of the threads a player is
    /// drawing, kills that player.
    /// </summary>
    public class BasicEnemy : BaseEnemy
    {
        public override EnemyType Type { get { return EnemyType.PingPong; } }

        #region Events
        public event ThreadReboundDelegate ReboundEvent;
        #endregion

        #region Constructor
        public BasicEnemy(EnemiesManager manager, EnemyInstance instanceInfo)
            : base(manager, instanceInfo)
        {
        }
        #endregion

        #region Update
        public override void Update(float deltaTime)
        {
            if (!Dead && deltaTime > 0.0f)
            {
                float slowDownFactor = Canvas.GetSlowdownFactorForPosition(CollisionCircleRadius, pos, false);
                Vector2 newPos = pos + dir * Speed * slowDownFactor * deltaTime;
                Segment2D motionSegment = new Segment2D(pos, newPos);

                // Threads being drawn are checked first: crossing one kills its player, and the
                // enemy bounces off it and stays where it was.
                bool reboundOnPlayerThread = (state == State.Playing) && CheckPlayersThreads(motionSegment);
                if (!reboundOnPlayerThread)
                    MoveWithRebounds(newPos);

                if (state == State.Playing)
                {
                    CheckPlayersHit();
                }
            }

            base.Update(deltaTime);
        }

        /// <summary>
        /// Kills every player whose thread being drawn the motion crosses, and bounces off the
        /// first one met.
        /// </summary>
        protected bool CheckPlayersThreads(Segment2D motionSegment)
        {
            bool rebound = false;
            PlayerManager players = Canvas.PlayerManager;
            for (int i = 0; i < players.NumPlayers; ++i)
            {
                Player player = players.GetPlayer(i);
                Vector2 hitPt = Vector2.Zero;
                Thread hitThread;
                if (player.SegmentIntersectsThreads(motionSegment, ref hitPt, out hitThread))
                {
                    player.KillPlayer(Player.KillReason.EnemyHitThread, player.Pos, this);
                    if (!rebound)
                    {
                        rebound = true;
                        dir = GenerateNewDirection(dir, hitThread.IsHorizontal);
                        Vector2 normal = hitThread.IsHorizontal ? new Vector2(0, Math.Sign(pos.Y - hitPt.Y)) : new Vector2(Math.Sign(pos.X - hitPt.X), 0);
                        RaiseReboundEvent(hitPt, normal);
                    }
                }
            }
            return rebound;
        }

        protected void CheckPlayersHit()
        {
            PlayerManager players = Canvas.PlayerManager;
            for (int i = 0; i < players.NumPlayers; ++i)
            {
                Player player = players.GetPlayer(i);
                if (Vector2.Distance(player.ActorPos, pos) <= CollisionCircleRadius + player.CollisionCircleRadius)
                {
                    player.KillPlayer(Player.KillReason.EnemyHitPlayer, player.Pos, this);
                }
            }
        }
        #endregion

        #region Rebound helpers
        /// <summary>
        /// Moves towards newPos, rebounding off the first thing met: a web thread the motion
        /// crosses (stopping one unit short of it), then a web thread the circle at newPos
        /// overlaps (pushed back to touch it), then a wall.
        /// </summary>
        protected void MoveWithRebounds(Vector2 newPos)
        {
            Segment2D motionSegment = new Segment2D(pos, newPos);
            Vector2 reboundPt;
            Thread reboundThread;
            if (Canvas.Web.DoesSegmentCrossWeb(motionSegment, out reboundPt, out reboundThread))
            {
                float t = motionSegment.GetTFromPoint(reboundPt);
                float len = t * motionSegment.Length;
                // Stops one unit short of the thread, never on or past it.
                if (len > 1)
                {
                    len--;
                    pos = motionSegment.GetPoint(len / motionSegment.Length);
                }
                dir = GenerateNewDirection(dir, reboundThread.IsHorizontal);
                RaiseReboundEvent(reboundPt, new Vector2(reboundThread.InsideDirNorm.X, reboundThread.InsideDirNorm.Y));
            }
            else if (Canvas.Web.DoesCircleIntersectWeb(newPos, CollisionCircleRadius, out reboundPt, out reboundThread))
            {
                pos = reboundPt;
                dir = GenerateNewDirection(dir, reboundThread.IsHorizontal);
                Vector2 reboundNormal = new Vector2(reboundThread.InsideDirNorm.X, reboundThread.InsideDirNorm.Y);
                // The event marks the contact on the thread, one radius back from the centre.
                RaiseReboundEvent(reboundPt - reboundNormal * CollisionCircleRadius, reboundNormal);
            }
            else
            {
                Vector2 wallPos = newPos;
                if (Canvas.CollideAgainstWalls(CollisionCircleRadius, pos, true, ref wallPos))
                {
                    pos = wallPos;
                    float xDelta = Math.Abs(wallPos.X - newPos.X);
                    float yDelta = Math.Abs(wallPos.Y - newPos.Y);
                    // The axis pushed back the most is the one facing the wall.
                    bool horizontalWall = yDelta > xDelta;
                    dir = GenerateNewDirection(dir, horizontalWall);
                    Vector2 reboundNormal = horizontalWall ? new Vector2(0.0f, (wallPos.Y - newPos.Y) / yDelta) : new Vector2((wallPos.X - newPos.X) / xDelta, 0.0f);
                    RaiseReboundEvent(pos - reboundNormal * CollisionCircleRadius, reboundNormal);
                }
                else
                {
                    pos = newPos;
                }
            }
        }

        /// <summary>
        /// Mirrors the direction on the thread (the Y part for a horizontal thread, the X part for
        /// a vertical one) and turns it by a random angle up to MaxAngleChangeOnCollision degrees,
        /// as long as it still leaves the thread.
        /// </summary>
        protected Vector2 GenerateNewDirection(Vector2 dir, bool horizontalThread)
        {
            Vector2 reflected = horizontalThread ? new Vector2(dir.X, -dir.Y) : new Vector2(-dir.X, dir.Y);

            float maxAngle = MathHelper.ToRadians(setupInfo.MaxAngleChangeOnCollision);
            float angle = maxAngle * (2.0f * (float)manager.Rand.NextDouble() - 1.0f);
            Vector2 turned = Vector2.Transform(reflected, Matrix.CreateRotationZ(angle));

            bool stillLeaves = horizontalThread ? (Math.Sign(turned.Y) == Math.Sign(reflected.Y))
                                                : (Math.Sign(turned.X) == Math.Sign(reflected.X));
            Vector2 newDir = stillLeaves ? turned : reflected;
            if (newDir.LengthSquared() < 0.0001f)
            {
                newDir = reflected;
            }
            newDir.Normalize();
            return newDir;
        }

        /// <summary>
        /// Queues the wall rebound response at the contact point, facing inside, and tells the
        /// listeners (the animation manager).
        /// </summary>
        protected void RaiseReboundEvent(Vector2 point, Vector2 insideNormal)
        {
            Matrix transform = Matrix.CreateRotationZ((float)Math.Atan2(insideNormal.Y, insideNormal.X));
            transform.Translation = new Vector3(point.X, point.Y, 0);
            AddNewEventResponse(setupInfo.WallReboundResponse, GetFreeReboundAssets, transform);

            if (ReboundEvent != null)
            {
                ReboundEvent(this, point, insideNormal);
            }
        }
        #endregion
    }
}
