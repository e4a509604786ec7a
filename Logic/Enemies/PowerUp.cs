/*
 * A power-up enemy whose kind and effect values (score multiplier increment, slow-down and shield
 * durations, extra time) are read from its setup instance, and which can start out dead if its
 * enemy description says so. While alive, each update moves it with rebounds, advances its state,
 * tracks time spent dead and refreshes the character animation. Once dead, the base class update
 * takes over entirely.
 */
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

            Vector2 newPos = this.pos + this.dir * this.Speed * deltaTime;
            // Only a positive time step moves the enemy, so a paused frame with deltaTime 0 makes
            // no rebound call.
            if (deltaTime > 0.0f)
            {
                this.MoveWithRebounds(newPos);
            }

            // State
            this.UpdateState(deltaTime);

            // Dead time
            this.timeDead = ((this.Dead) ? this.timeDead + deltaTime : 0.0f);

            // Update anim
            Vector3 renderPos = new Vector3(this.ActorPos.X, this.ActorPos.Y, 0.0f);
            // Facing is fixed along +X with +Y up, so the model is not turned to match its
            // movement direction.
            Vector3 renderDir = new Vector3(1.0f, 0.0f, 0.0f);
            Vector3 renderUp = new Vector3(0.0f, 1.0f, 0.0f);
            this.character.Update(deltaTime, renderPos, renderDir, renderUp);
        }
        
        protected override void UpdateState(float deltaTime)
        {
            switch (this.state)
            {
                // Power-ups have no spawn phase: the first update moves Spawning straight to
                // Playing, and every other state is left alone.
                case State.Spawning:
                    this.state = State.Playing;
                    break;
            }
        }
    }
}
