/*
 * Drives an enemy through a detect, countdown and explode cycle each frame. While searching it
 * runs the base enemy update and watches for any player within the detection radius, which starts
 * a countdown. During the countdown the character tints toward the explosion color, pushes on the
 * canvas with a growing force and draws an explosion ring. The countdown ends early when a player
 * enters the trigger radius, or when the timer reaches zero. The short explosion then kills every
 * player inside the explosion radius and the cycle returns to searching, with explosionTime
 * holding the time left in whichever timed state is current.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using EcoFishSetupInfo;
using Shared.Input;
using Shared.GameStateMachine;
using Shared.ResourceManagement;
using Shared.Graphics;
using Shared.Particles;
using Shared.Utils;
using Logic.Animations;

namespace Logic.Enemies
{
    public class KamikazeEnemy : BasicEnemy
    {
        #region Enums
        /// <summary>
        /// States follow the listed order, except that Exploding returns to SearchingPlayer and
        /// Dead is entered from any state whenever the Dead flag is set at the start of Update.
        /// </summary>
        public enum KamikazeState
        {
            SearchingPlayer,
            Countdown,
            Exploding,
            Dead,
        }
        #endregion

        #region Constants and Fields
        /// <summary>
        /// Length of the Exploding state in deltaTime units; starting from a full duration with a
        /// 1/60 step, 0.025 goes to about 0.0083 and then below zero, so it lasts two frames.
        /// </summary>
        protected const float ExplosionDuration = 0.025f;

        protected KamikazeState kamikazeState;         // current state
        /// <summary>
        /// Counts down the countdown in Countdown and the explosion in Exploding; Reset and the end
        /// of an explosion set it to zero.
        /// </summary>
        protected float explosionTime;                  // time remaining for the end of the explosion state

        // rendering stuff
        protected VertexPositionColor[] circleVertices;     // vertices for the explosion area
        #endregion

        #region Properties
        public override EnemyType Type { get { return EnemyType.Kamikaze; } }
        public KamikazeState CurrentState { get { return kamikazeState; } set { kamikazeState = value; } }
        public float ExplosionTime { get { return explosionTime; } }

        /// <summary>
        /// These radii and the timer are read from setupInfo on every access rather than cached.
        /// </summary>
        public float DetectionRadius { get { return setupInfo.KamikazeDetectionRadius; } }
        public float ExplosionRadius { get { return setupInfo.KamikazeExplosionRadius; } }
        public float TriggerRadius { get { return setupInfo.KamikazeTriggerRadius; } }
        public float ExplosionTimer { get { return setupInfo.KamikazeExplosionTimer; } }
        #endregion

        #region Constructors
        public KamikazeEnemy(EnemiesManager manager, EnemyInstance instanceInfo)
            : base(manager, instanceInfo)
        {
            InitCircleGraphics();
        }
        #endregion

        #region Assets Management
        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }
        #endregion

        #region Rendering Related
        /// <summary>
        /// The vertex array is allocated once from the constructor so RenderExplosionCircle can
        /// refill it each frame without allocating; both 64-entry halves start at the origin in
        /// white.
        /// </summary>
        protected void InitCircleGraphics()
        {
            // initialize vertices to empty, 64 * 2 vertices
            circleVertices = new VertexPositionColor[16 * 2 * 4];

            for (int i = 0; i < 16 * 4; ++i)
            {
                circleVertices[i] = new VertexPositionColor(Vector3.Zero, Color.White);
                circleVertices[16 * 4 + i] = new VertexPositionColor(Vector3.Zero, Color.White);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// A reset always returns the enemy to searching with no timer running, whatever state it
        /// was in.
        /// </summary>
        public override void Reset(Vector2 pos, Vector2 dir)
        {
            base.Reset(pos, dir);

            kamikazeState = KamikazeState.SearchingPlayer;
            explosionTime = 0.0f;
        }

        public override void Update(float deltaTime)
        {
            // A dead enemy is switched to the Dead state before the switch, so none of the timed
            // handlers run for it.
            if (Dead)
                kamikazeState = KamikazeState.Dead;

            switch (kamikazeState)
            {
                case KamikazeState.SearchingPlayer:
                    UpdateSearchingPlayer(deltaTime);
                    break;

                case KamikazeState.Countdown:
                    UpdateCountdown(deltaTime);
                    break;

                case KamikazeState.Exploding:
                    UpdateExploding(deltaTime);
                    break;

                case KamikazeState.Dead:
                    // While the game state is Playing the Dead state hands control back to
                    // SearchingPlayer; otherwise it keeps the Dead flag set.
                    if (state == State.Playing)
                        kamikazeState = KamikazeState.SearchingPlayer;
                    else
                        Dead = true;
                    break;
            }
        }

        public override void Render(float deltaTime)
        {
            // The ring is drawn only during the countdown and before the enemy itself, so the
            // enemy appears over it.
            if (kamikazeState == KamikazeState.Countdown)
            {
                RenderExplosionCircle();
            }
            
            base.Render(deltaTime);
        }

        public override void DebugRender()
        {
            if (Dead)
                return;

            base.DebugRender();

            Vector3 drawPos = new Vector3(pos.X, pos.Y, 0.0f);

            switch (kamikazeState)
            {
                case KamikazeState.SearchingPlayer:
                    manager.Drawer.DrawCircle(drawPos, Vector3.UnitZ, DetectionRadius, 13, Color.Green);
                    break;

                case KamikazeState.Countdown:
                    manager.Drawer.DrawCircle(drawPos, Vector3.UnitZ, ExplosionRadius, 13, Color.Yellow);
                    manager.Drawer.DrawCircle(drawPos, Vector3.UnitZ, TriggerRadius, 13, Color.Red);
                    break;

                case KamikazeState.Exploding:
                    manager.Drawer.DrawCircle(drawPos, Vector3.UnitZ, ExplosionRadius, 13, Color.Red);
                    break;
            }
        }

        protected void UpdateSearchingPlayer(float deltaTime)
        {
            // Only this state runs the base enemy update; Countdown and Exploding update just the
            // animation manager and character.
            base.Update(deltaTime);

            // notify character that no special animation is active
            animationManager.SpecialStateActive = false;

            // check if player is close enough for explosion
            float detectRadiusSq = DetectionRadius * DetectionRadius;

            for (int i = 0; i < manager.Canvas.PlayerManager.NumPlayers; ++i)
            {
                Player player = manager.Canvas.PlayerManager.GetPlayer(i);

                float distSq = Vector2.DistanceSquared(pos, player.ActorPos);

                // Squared distances avoid a square root; any one player in range starts the
                // countdown with the full ExplosionTimer.
                if (distSq <= detectRadiusSq)
                {
                    explosionTime = ExplosionTimer;
                    kamikazeState = KamikazeState.Countdown;
                }
            }
        }

        protected void UpdateCountdown(float deltaTime)
        {
            // notify character that explosion animation must start
            animationManager.SpecialStateActive = true;
            animationManager.Update(deltaTime);

            // check if player is in the trigger circle
            float triggerRadiusSq = TriggerRadius * TriggerRadius;

            for (int i = 0; i < manager.Canvas.PlayerManager.NumPlayers; ++i)
            {
                Player player = manager.Canvas.PlayerManager.GetPlayer(i);

                float distSq = Vector2.DistanceSquared(pos, player.ActorPos);

                // A player in the trigger radius cuts the countdown short, but the rest of this
                // frame still runs with explosionTime already at ExplosionDuration, so t is near
                // zero, the tint and canvas force jump close to their final values, and this
                // frame's deltaTime is taken off the explosion window.
                if (distSq <= triggerRadiusSq)
                {
                    explosionTime = ExplosionDuration;
                    kamikazeState = KamikazeState.Exploding;
                }
            }

            // update character transform vectors
            Vector3 pos3D = new Vector3(ActorPos.X, ActorPos.Y, 0.0f);
            Vector3 dir3D = new Vector3(ActorDir.X, ActorDir.Y, 0.0f);
            Vector3 up3d = new Vector3(ActorUp.X, ActorUp.Y, 0.0f);
            character.Update(deltaTime, pos3D, dir3D, up3d);

            // t falls from 1 at the countdown start to 0 at its end; e.g. ExplosionTimer 2 with
            // 0.5 left gives t = 0.25, a tint of 25% base and 75% explosion color, and a canvas
            // force radius of 0.75 × ExplosionRadius.
            float t = explosionTime / ExplosionTimer;

            // update character tint color linearly (from base color to explosion color), count down
            Vector3 tint = t * setupInfo.RenderDesc.Tint.ToVector3() +
                (1.0f - t) * setupInfo.ExplosionTint.ToVector3();

            character.Tint = new Color(tint);

            // update canvas disturbance
            CanvasForce = setupInfo.ExplosionCanvasForceFactor * (1.0f - t) * ExplosionRadius;
            CanvasForceRadius = (1.0f - t) * ExplosionRadius;

            // decrease time to explosion
            explosionTime -= deltaTime;

            // When the timer runs out the explosion starts with a full ExplosionDuration.
            if (explosionTime <= 0.0f)
            {
                explosionTime = ExplosionDuration;
                kamikazeState = KamikazeState.Exploding;
            }
        }

        protected void UpdateExploding(float deltaTime)
        {
            // notify character that explosion animation must start
            animationManager.SpecialStateActive = true;
            animationManager.Update(deltaTime);

            // update character tint color
            AddNewEventResponse(setupInfo.DieResponse, GetDieResponseAssets, character.Transform);

            // The die response above is added once per frame spent exploding, and the tint snaps
            // back from the explosion color to the base tint.
            character.Tint = setupInfo.RenderDesc.Tint;

            // detect player inside circle
            float explosionRadiusSq = ExplosionRadius * ExplosionRadius;

            for (int i = 0; i < manager.Canvas.PlayerManager.NumPlayers; ++i)
            {
                Player player = manager.Canvas.PlayerManager.GetPlayer(i);

                float distSq = Vector2.DistanceSquared(pos, player.ActorPos);

                if (distSq <= explosionRadiusSq)
                {
                    // Every player inside the explosion radius is killed, reported as an enemy hit
                    // with this enemy as the source.
                    player.KillPlayer(Player.KillReason.EnemyHitPlayer, player.Pos, this);
                }
            }

            // decrease explosion time
            explosionTime -= deltaTime;

            // if time exploding is over, change back to base state
            if (explosionTime <= 0.0f)
            {
                explosionTime = 0.0f;
                kamikazeState = KamikazeState.SearchingPlayer;
            }
        }

        protected void RenderExplosionCircle()
        {
            // get radius to render
            float radius = MineEnemy.GetExplosionRadiusToRender(explosionTime, ExplosionTimer, ExplosionRadius);

            // create the vertex buffer
            Vector3 drawPos = new Vector3(pos.X, pos.Y, 0.0f);
            // The ring spans radius ± CircleWidth, with the inner edge clamped at zero so a small
            // radius gives a filled disc rather than an inverted ring.
            MineEnemy.GenerateCircleVertices(circleVertices, 0, MineEnemy.NumCircleDivisions, drawPos, radius + MineEnemy.CircleWidth, Math.Max(0.0f, radius - MineEnemy.CircleWidth));
            MineEnemy.GenerateBlackHoleVertices(circleVertices, 2 * MineEnemy.NumCircleDivisions, MineEnemy.NumCircleDivisions, drawPos, radius, 1.0f);

            // setup the graphics
            GraphicsDevice device = manager.Graphics;

            // Device states are saved here and restored after drawing so alpha blending, no
            // culling and no depth test apply only to this ring.
            BlendState oldBlend = device.BlendState;
            RasterizerState oldRasterizer = device.RasterizerState;
            DepthStencilState oldDepthStencil = device.DepthStencilState;

            device.BlendState = BlendState.AlphaBlend;
            device.RasterizerState = RasterizerState.CullNone;
            device.DepthStencilState = DepthStencilState.None;

            // apply
            BasicEffect effect = character.BatchRender.Effect as BasicEffect;
            // The character's own BasicEffect is reused with the camera matrices, an identity
            // world and texturing off, so the ring is drawn flat in ExplosionCircleColor.
            manager.Camera.SetBasicEffect(effect);
            effect.World = Matrix.Identity;
            effect.TextureEnabled = false;
            effect.DiffuseColor = setupInfo.ExplosionCircleColor.ToVector3();
            effect.CurrentTechnique.Passes[0].Apply();

            // A triangle strip of 2 × NumCircleDivisions vertices yields that count minus two
            // triangles, read from the start of the array.
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, circleVertices, 0, 2 * MineEnemy.NumCircleDivisions - 2);

            // restore graphics
            device.BlendState = oldBlend;
            device.RasterizerState = oldRasterizer;
            device.DepthStencilState = oldDepthStencil;
        }
        #endregion
    }
}
