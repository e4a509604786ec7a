using System;
using Microsoft.Xna.Framework;

using Shared.Graphics;

using EcoFishSetupInfo;

namespace Logic.Enemies
{
    /// <summary>
    /// A creature swimming in the background: it is never enclosed, never kills, and wanders from
    /// target to target around the first player (BackgroundMonsterFollowPlayer) or around where it
    /// was placed, turning at most BackgroundMonsterMaxAngularVelocity radians a second.
    /// </summary>
    public class BackgroundMonster : BaseEnemy
    {
        protected Vector2 target;

        public override EnemyType Type { get { return EnemyType.BackgroundMonster; } }
        public override bool IsBackgroundActor { get { return true; } }

        public BackgroundMonster(EnemiesManager manager, EnemyInstance instanceInfo)
            : base(manager, instanceInfo)
        {
            target = pos;
        }

        public override void Reset(Vector2 pos, Vector2 dir)
        {
            base.Reset(pos, dir);
            target = pos;
        }

        public override void Update(float deltaTime)
        {
            if (!Dead)
            {
                if (Vector2.Distance(pos, target) <= setupInfo.BackgroundMonsterDistToTargetToRecalc)
                {
                    CalcNewTarget();
                }

                // Turns towards the target, no faster than the maximum angular velocity.
                float heading = MathUtils.ToAngle(dir);
                float turn = MathUtils.AngleDist(MathUtils.ToAngle(target - pos), heading);
                float maxTurn = setupInfo.BackgroundMonsterMaxAngularVelocity * deltaTime;
                heading += MathHelper.Clamp(turn, -maxTurn, maxTurn);
                dir = MathUtils.ToVector(heading);

                pos += dir * Speed * deltaTime;
            }

            base.Update(deltaTime);
        }

        /// <summary>
        /// Too far from its centre it heads back there; otherwise the next target lies
        /// BackgroundMonsterNewTargetDistance ahead, turned left or right by an angle between the
        /// minimum and maximum offsets.
        /// </summary>
        protected void CalcNewTarget()
        {
            Vector2 center = instanceInfo.InitialPos;
            if (setupInfo.BackgroundMonsterFollowPlayer && Canvas.PlayerManager != null && Canvas.PlayerManager.NumPlayers > 0)
            {
                center = Canvas.PlayerManager.GetPlayer(0).ActorPos;
            }

            if (Vector2.Distance(pos, center) > setupInfo.BackgroundMonsterFreeWanderingPlayerDistance)
            {
                target = center;
                return;
            }

            Random rand = manager.Rand;
            float offset = MathHelper.Lerp(setupInfo.BackgroundMonsterMinAngleOffset, setupInfo.BackgroundMonsterMaxAngleOffset, (float)rand.NextDouble());
            if (rand.Next(2) == 0)
            {
                offset = -offset;
            }
            target = pos + setupInfo.BackgroundMonsterNewTargetDistance * MathUtils.ToVector(MathUtils.ToAngle(dir) + offset);
        }
    }
}
