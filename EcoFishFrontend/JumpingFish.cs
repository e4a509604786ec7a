/*
 * Animates one character in a ballistic jump. After an optional wait it moves under constant
 * gravity along +Y, facing either along its velocity or spinning at a fixed angular rate. Reset
 * sets the start position, velocity, spin and wait. Update counts the wait down, then integrates
 * motion and passes position and facing to the character. Render draws the character through its
 * own effect and batch, but only once it is jumping. The character's look comes from the named
 * enemy description, or from the player's when no enemy has that name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;
using Shared.Graphics;
using Graphics;

namespace EcoFishFrontend
{
    public class JumpingFish
    {
        private BasicEffect basicEffect;
        private MegaTexture megaTexture;
        private MegaTextureBatch batch;

        private BaseCamera camera;

        private Character character;

        private Vector2 pos = new Vector2(0, 0);
        private Vector2 vel = new Vector2(1, 0);
        private Vector2 dir = new Vector2(1, 0);
        private bool rotating;
        private float angularVel;
        /// <summary>
        /// Added to the Y velocity per second of jumping; it is 98 by default.
        /// </summary>
        public float Gravity { get; set; }        
        public Vector2 Pos { get { return pos; } }
        public Vector2 Vel { get { return vel; } }

        public enum State
        {
            Jumping,
            Waiting,
        }
        private State state = State.Waiting;
        public State CurrState
        {
            get { return state; }
        }

        private float timeLeftWaiting;
        public float TimeLeftWaiting
        {
            get { return timeLeftWaiting; }
            set { timeLeftWaiting = value; }
        }

        public JumpingFish(GameSetupInfo setupInfo, Graphics.ParticleSystemManager particlesManager, BaseCamera camera, string charName, bool rotating)
        {
            Gravity = 98.0f;
            this.camera = camera;
            this.rotating = rotating;

            this.basicEffect = new BasicEffect(setupInfo.Graphics);
            this.megaTexture = new MegaTexture(setupInfo.Graphics, 128, 128);
            megaTexture.ImmediateMode = true;
            this.batch = new MegaTextureBatch(setupInfo.Graphics, this.basicEffect, megaTexture);

            EnemyDesc desc = EnemyDescManager.Instance.GetEnemy(charName);
            if (desc == null)
            {
                this.character = new Character(setupInfo.Graphics, setupInfo.Content, batch, particlesManager, setupInfo.PlayerSetupInfo.RenderDesc);
            }
            else
            {
                this.character = new Character(setupInfo.Graphics, setupInfo.Content, batch, particlesManager, desc.RenderDesc);
            }
            // AlwaysLookUp is turned on only for fish that do not spin.
            this.character.AlwaysLookUp = !rotating;
        }

        public void Reset(Vector2 pos, Vector2 vel, float angularVel, float timeToWait)
        {
            this.pos = pos;
            this.vel = vel;
            this.angularVel = angularVel;
            this.timeLeftWaiting = timeToWait;
            // A zero or negative wait starts the jump right away.
            this.state = (timeToWait > 0)?State.Waiting:State.Jumping;
        }

        public void Update(float deltaTime)
        {
            if (state == State.Waiting)
            {
                timeLeftWaiting -= deltaTime;
                // The frame that ends the wait does not move the fish; motion starts on the next
                // Update.
                if (timeLeftWaiting <= 0)
                {
                    state = State.Jumping;
                    timeLeftWaiting = 0;
                }
                return;
            }

            // This is the exact position step for constant acceleration, using the velocity from
            // before the update below. Example: vel (10, -49), Gravity 98 and deltaTime 0.5 move
            // it by (5, -24.5) + (0, 12.25) = (5, -12.25), and then vel becomes (10, 0).
            this.pos += (vel * deltaTime + (0.5f * deltaTime * deltaTime * new Vector2(0, this.Gravity)));

            this.vel += new Vector2(0, deltaTime * this.Gravity);
            if (!rotating)
            {
                this.dir = this.vel;
            }
            else
            {
                this.RotateDir(deltaTime);
            }
            
            this.dir.Normalize();

            Vector3 pos = new Vector3( this.pos.X, this.pos.Y, 0);
            Vector3 dir = new Vector3(this.dir.X, this.dir.Y, 0);
            // Up is dir turned a quarter turn: for dir (1, 0) it is (0, -1).
            Vector3 upDir = new Vector3(dir.Y, -dir.X, 0);
            this.character.Update(deltaTime, pos, dir, upDir);
            
            return;
        }

        public void Render(float deltaTime)
        {
            if (state == State.Waiting)            
                return;

            GraphicsDevice device = batch.MegaTexture.Graphics;
            RasterizerState oldState = device.RasterizerState;

            // Culling is off while drawing, and afterwards only the rasterizer state is put back.
            device.RasterizerState = RasterizerState.CullNone;
            device.BlendState = BlendState.AlphaBlend;

            this.camera.SetBasicEffect(this.basicEffect);
            character.Render(deltaTime, camera);
            // Flush follows Render so the batched drawing is issued while these device states are
            // set.
            batch.Flush();

            device.RasterizerState = oldState;
        }

        private void RotateDir(float deltaTime)
        {
            // Turns the current facing by angularVel radians per second. If dir holds NaN, Atan2
            // returns NaN and the angle restarts at 0, facing +X.
            float angle = (float)Math.Atan2(this.dir.Y, this.dir.X);
            if (!float.IsNaN(angle) && !float.IsInfinity(angle))
            {
                angle += deltaTime * angularVel;
            }
            else
            {
                angle = 0;
            }
            dir.X = (float)Math.Cos(angle);
            dir.Y = (float)Math.Sin(angle);
        }

    }
}
