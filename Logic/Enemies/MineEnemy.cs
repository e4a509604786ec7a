/*
 * Models a mine that slowly arms and then explodes once. While Normal it counts down its explosion
 * timer, blends its tint and grows its size and canvas force as the timer runs out, and it also
 * starts exploding as soon as any player enters the trigger radius. Exploding kills the mine
 * through KillEnemy and kills every player within the explosion radius, and the mine then ends in
 * its Dead state. A shrinking ring is drawn around the mine only while it is Normal, using a
 * reusable vertex array filled by static geometry helpers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Graphics;
using EcoFishSetupInfo;
using Shared.Particles;
using Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Logic.Enemies
{
	public class MineEnemy : BaseEnemy
	{
		public enum MineState
		{
			Normal,
			Exploding,
            Dead
		}

		public const Single ExplosionDuration = 0.025f;
        public const Int32 NumCircleDivisions = 32;
        public const Single CircleWidth = 1.0f;
        public const Single BlackHoleAlpha = 1.0f;

		/// <summary>
		/// This state runs alongside the base lifecycle: Normal and Exploding are driven here, and
		/// reaching Dead sets the base Dead flag.
		/// </summary>
		protected MineState mineState;
		protected Single triggerRadius;
		protected Single explosionRadius;
		protected Single explosionTimer;
        /// <summary>
        /// Holds 4 × NumCircleDivisions vertices: the ring strip in the first half and the
        /// black-hole fan-strip in the second.
        /// </summary>
        protected VertexPositionColor[] circleVertices;

		public override EnemyType Type
		{
			get { return EnemyType.Mine; }
		}

		public MineState CurrentState
		{
			set { mineState = value; }
			get { return mineState; }
		}

		public Single TriggerRadius
		{
			get { return triggerRadius; }
		}

		public Single ExplosionRadius
		{
			get { return explosionRadius; }
		}

		public Single ExplosionTimer
		{
			get { return explosionTimer; }
		}

		public MineEnemy(EnemiesManager manager, EnemyInstance instanceInfo)
			: base(manager, instanceInfo)
		{
            InitCircleGraphics();
			// Reset is virtual and reads setupInfo, which the base constructor has already filled
			// before this line runs.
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

        protected void InitCircleGraphics()
        {
            circleVertices = new VertexPositionColor[4 * NumCircleDivisions];
            // Only the colours are set here; positions are rewritten on every render by the
            // Generate helpers.
            for (Int32 i = 0; i < 2 * NumCircleDivisions; ++i)
            {
                circleVertices[i] = new VertexPositionColor(new Vector3(), Color.White);
                circleVertices[2 * NumCircleDivisions + i] = new VertexPositionColor(new Vector3(), Color.White);
            }
        }

		public override void Reset(Vector2 pos, Vector2 dir)
		{
			base.Reset(pos, dir);

			// The radii and countdown are reloaded from setup on each reset, so a respawned mine
			// starts fully unarmed.
			triggerRadius = setupInfo.MineTriggerRadius;
			explosionRadius = setupInfo.MineExplosionRadius;
			explosionTimer = setupInfo.MineExplosionTimer;
			mineState = MineState.Normal;
		}

		public override void Update(Single deltaTime)
		{
			// A mine killed from outside is moved to MineState.Dead, so the switch below only
			// keeps it dead.
			if(Dead)
			{
				mineState = MineState.Dead;
				base.Update(deltaTime);
			}

			switch(mineState)
			{
				case MineState.Normal:
					UpdateNormal(deltaTime);
					break;
                case MineState.Exploding:
					UpdateExploding(deltaTime);
					break;
				case MineState.Dead:
					Dead = true;
					break;
			}

            base.Update(deltaTime);
		}
		public override void Render( Single deltaTime )
		{
			// Nothing is drawn once the mine leaves Normal, so the exploding and dead mine is
			// invisible.
			if(mineState == MineState.Normal)
			{
                RenderExplosionCircle();
                base.Render(deltaTime);
			}
		}

		public override void DebugRender()
		{
			if(Dead)
			{
				return;
			}
            base.DebugRender();
            Vector3 pos3 = new Vector3(ActorPos.X, ActorPos.Y, 0);

			switch(mineState)
			{
				default:
					return;
				case MineState.Normal:
					manager.Drawer.DrawCircle(pos3, Vector3.UnitZ, triggerRadius, 13, Color.Green);
					break;
				case MineState.Exploding:
					manager.Drawer.DrawCircle(pos3, Vector3.UnitZ, explosionRadius, 13, Color.Red);
					break;
			}

		}

		protected void UpdateNormal(Single deltaTime)
		{				        
			// A timer of zero or less never counts down, so such a mine is triggered only by
			// player proximity.
			if(explosionTimer > 0)
			{		
				explosionTimer -= deltaTime;
				if(explosionTimer <= 0)
				{
					explosionTimer = ExplosionDuration;
					mineState = MineState.Exploding;
				}                                    
			}

            // t goes from 1 when fully unarmed to 0 when the countdown ends. The tint moves from
            // the render tint to the explosion tint as t falls.
            Single t = explosionTimer / setupInfo.MineExplosionTimer;
            Vector3 tint = t * setupInfo.RenderDesc.Tint.ToVector3() + (1.0f - t) * setupInfo.ExplosionTint.ToVector3();
            character.Tint = new Color(tint);

            // The growth reaches its cap once t is 0.25. For example, t = 0.5 gives 0.667 and a
            // scale of 1.667, while t = 0.25 or less gives a scale of 2.
            Single scale = (1.0f - t)/0.75f;
            scale = Math.Min(scale, 1.0f);
            character.Scale = 1.0f + scale;

            // Both setters forward to the pond actor, so the canvas disturbance grows with the
            // countdown from zero up to the explosion radius.
            this.CanvasForce = this.setupInfo.ExplosionCanvasForceFactor * (1.0f - t) * this.explosionRadius;
			this.CanvasForceRadius = (1.0f - t) * this.explosionRadius;

			Single checkDistSq = triggerRadius * triggerRadius;
			for(Int32 i = 0; i < Canvas.PlayerManager.NumPlayers; ++i)
			{
				Player player = Canvas.PlayerManager.GetPlayer(i);
				Single distSq = Vector2.DistanceSquared(pos, player.ActorPos);
				// Squared distances are compared to avoid a square root. Any one player inside the
				// radius is enough to start the explosion.
				if(distSq <= checkDistSq)
				{
					explosionTimer = ExplosionDuration;
					mineState = MineState.Exploding;
				}
			}
		}

		protected void UpdateExploding(Single deltaTime)
		{
			if(!Dead)
			{
				// KillEnemy sets Dead on its first call, so the score and EnemyKilled event happen
				// once. The next Update then forces mineState to Dead through the Dead check.
				KillEnemy();
			}

			Single checkDistSq = explosionRadius*explosionRadius;
			for(Int32 i = 0; i < Canvas.PlayerManager.NumPlayers; ++i)
			{
				Player player = Canvas.PlayerManager.GetPlayer(i);				
				Single distSq = Vector2.DistanceSquared(pos, player.ActorPos);
				if(distSq <= checkDistSq)
				{
					// Every player inside the radius is killed with this mine passed as the cause.
					player.KillPlayer(Player.KillReason.EnemyHitPlayer, player.Pos, this);					
				}
			}

			explosionTimer -= deltaTime;
			if(explosionTimer <= 0)
			{
				explosionTimer = 0;
				mineState = MineState.Dead;
			}
		}

        protected override void UpdateState(Single deltaTime)
        {
            // Mines skip the base spawn-in scaling and become Playing immediately.
            if (state == State.Spawning)
            {
                state = State.Playing;
            }
        }

        protected void RenderExplosionCircle()
        {
            Shared.Utils.Profiler.Instance.StartProfiling("RenderExplosionCircle", Color.Green);

            // get current explosion radius
            Single explosionRadius = GetExplosionRadiusToRender(explosionTimer, setupInfo.MineExplosionTimer, setupInfo.MineExplosionRadius);
            Vector3 pos3 = new Vector3(pos.X, pos.Y, 0);

            // The ring is 2 units thick around the current radius, and its inner edge is clamped
            // at 0 for small radii.
            GenerateCircleVertices(circleVertices, 0, NumCircleDivisions, pos3, explosionRadius + CircleWidth, Math.Max(0.0f, explosionRadius - CircleWidth));
            // black hole
            GenerateBlackHoleVertices(circleVertices, 2 * NumCircleDivisions, NumCircleDivisions, pos3, explosionRadius, BlackHoleAlpha);

            GraphicsDevice graphicsDevice = manager.Graphics;
            // The device states are saved and restored below, so later drawing is not affected by
            // the alpha blend, no culling and no depth test used here.
            BlendState currentBlendState = graphicsDevice.BlendState;
            RasterizerState currentRasterizerState = graphicsDevice.RasterizerState;
            DepthStencilState currentDepthStencilState = graphicsDevice.DepthStencilState;

            graphicsDevice.BlendState = BlendState.AlphaBlend;
            graphicsDevice.RasterizerState = RasterizerState.CullNone;
            graphicsDevice.DepthStencilState = DepthStencilState.None;
                        
            BasicEffect effect = this.character.BatchRender.Effect as BasicEffect;

            manager.Camera.SetBasicEffect(effect);
            effect.World = Matrix.Identity;
            effect.TextureEnabled = false;
            effect.DiffuseColor = this.setupInfo.ExplosionCircleColor.ToVector3();

            effect.CurrentTechnique.Passes[0].Apply();
            // A strip of 2N vertices gives 2N − 2 triangles, so this call draws the 2N ring
            // vertices built at offset 0.
            graphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.TriangleStrip, circleVertices, 0, 2 * NumCircleDivisions - 2);

            graphicsDevice.BlendState = currentBlendState;
            graphicsDevice.RasterizerState = currentRasterizerState;
            graphicsDevice.DepthStencilState = currentDepthStencilState;



            Shared.Utils.Profiler.Instance.EndProfiling("RenderExplosionCircle");
        }

        public static void GenerateCircleVertices(VertexPositionColor[] vertices, int offset, int numDivisions, Vector3 pos, Single outerRadius, Single innerRadius)
        {
            for (Int32 i = 0; i < numDivisions; ++i)
            {
                // Dividing by numDivisions − 1 puts the last vertex at 2π, on top of the first,
                // which closes the strip. Outer and inner vertices alternate for a triangle strip.
                float t = (float)i/(float)(numDivisions-1);
                Single angle = MathHelper.TwoPi * t;
                Single sinVal = (Single)Math.Sin(angle);
                Single cosVal = (Single)Math.Cos(angle);

                vertices[offset + 2*i].Position = pos + new Vector3(cosVal * outerRadius, sinVal * outerRadius, 0);
                vertices[offset + 2*i+1].Position = pos + new Vector3(cosVal * innerRadius, sinVal * innerRadius, 0);
            }
        }

        public static void GenerateBlackHoleVertices(VertexPositionColor[] vertices, int offset, int numDivisions, Vector3 pos, Single outerRadius, Single alpha)
        {
            for (Int32 i = 0; i < numDivisions; ++i)
            {
                Single t = (Single)i / (Single)(numDivisions - 1);
                Single angle = MathHelper.TwoPi * t;
                Single sinVal = (Single)Math.Sin(angle);
                Single cosVal = (Single)Math.Cos(angle);

                vertices[offset + 2 * i].Position = pos + new Vector3(cosVal * outerRadius, sinVal * outerRadius, 0);
                vertices[offset + 2 * i].Color = Color.Black;
                // The rim is fully transparent and the centre takes the alpha given, so the disc
                // fades from the centre outward.
                vertices[offset + 2 * i].Color.A = 0;

                vertices[offset + 2 * i + 1].Position = pos;
                vertices[offset + 2 * i + 1].Color = Color.Black;
                vertices[offset + 2 * i + 1].Color.A = (byte)(255.0f * alpha);
            }
        }

        public static Single GetExplosionRadiusToRender(Single timeLeft, Single maxTime, Single explosionRadius)
        {
            Single t;
            // A countdown of at least 2 s holds the full-size ring until the last second. A
            // shorter one switches at its halfway point. For example, maxTime 3 and timeLeft 2
            // give t = 0.5, half the radius, and maxTime 1 and timeLeft 0.75 also give t = 0.5.
            if (maxTime >= 2.0f)
            {
                t = (timeLeft - 1.0f) / (maxTime - 1.0f);
            }
            else
            {
                t = (timeLeft - 0.5f * maxTime) / (0.5f * maxTime);
            }
            t = MathHelper.Clamp(t, 0, 1);

            // With t clamped to [0, 1], the radius grows from zero toward the full explosion
            // radius as time runs out.
            Single result = (1 - t) * explosionRadius;
            return result;
        }
	}
}
