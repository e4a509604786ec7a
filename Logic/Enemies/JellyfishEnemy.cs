using System;
using Microsoft.Xna.Framework;

using EcoFishSetupInfo;

namespace Logic.Enemies
{
    /// <summary>
    /// Bounces like the basic enemy but swims in pulses: its speed rises from JellyfishMinSpeed to
    /// JellyfishMaxSpeed over JellyfishTimeToAccelerate, then falls back over
    /// JellyfishTimeToDecelerate, and again.
    /// </summary>
    public class JellyfishEnemy : BasicEnemy
    {
        protected float pulseTime;

        public override EnemyType Type { get { return EnemyType.Jellyfish; } }

        public JellyfishEnemy(EnemiesManager manager, EnemyInstance instanceInfo)
            : base(manager, instanceInfo)
        {
            speed = setupInfo.JellyfishMinSpeed;
        }

        public override void Reset(Vector2 pos, Vector2 dir)
        {
            base.Reset(pos, dir);
            pulseTime = 0;
            speed = setupInfo.JellyfishMinSpeed;
        }

        public override void Update(float deltaTime)
        {
            if (!Dead)
            {
                float accelTime = setupInfo.JellyfishTimeToAccelerate;
                float decelTime = setupInfo.JellyfishTimeToDecelerate;
                float period = accelTime + decelTime;
                pulseTime = (period > 0) ? (pulseTime + deltaTime) % period : 0;

                // E.g. 0.5 s up and 1 s down: at 0.25 s it is halfway up, at 1 s halfway down.
                float amount;
                if (pulseTime < accelTime)
                {
                    amount = pulseTime / accelTime;
                }
                else
                {
                    amount = (decelTime > 0) ? 1.0f - (pulseTime - accelTime) / decelTime : 0;
                }
                speed = MathHelper.Lerp(setupInfo.JellyfishMinSpeed, setupInfo.JellyfishMaxSpeed, amount);
            }

            base.Update(deltaTime);
        }
    }
}
