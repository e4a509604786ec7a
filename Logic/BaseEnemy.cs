/*
 * Provides the shared behaviour of enemies: position and normalised heading, a Spawning, Playing
 * and Dead lifecycle, canvas-force settings mirrored into an optional pond actor, and a Character
 * with its AnimationManager for drawing. The constructor builds the character, LoadContent builds
 * the response-asset pools and registers with the animation manager, and UnloadContent reverses
 * both, so the pools exist only between those two calls. Update advances the lifecycle and the
 * character each frame. Responses such as a death are only queued into tickEvents, and AsyncUpdate
 * later applies them as canvas forces, particles, waves and throttled sounds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;
using Graphics;
using Logic.Enemies;

namespace Logic
{
	public abstract class BaseEnemy : ICanvasFXActor
	{
		/// <summary>
		/// Seconds an enemy stays in Spawning before UpdateState switches it to Playing.
		/// </summary>
		public const float TotalTimeSpawning = 0.5f;
	    /// <summary>
	    /// Minimum gap in seconds between two response sounds from one enemy, enforced in
	    /// DoApplyEventResponse through timeSinceLastSound.
	    /// </summary>
	    public const float TimeBetweenEventResponseSounds = 0.25f;

		/// <summary>
		/// Static, so one value scales the reported Speed of every enemy at once.
		/// </summary>
		public static float SpeedFactor = 1;

		public virtual Boolean IsBackgroundActor
		{
			get { return false; }
		}
		public State CurrState
		{
			get { return state; }
			internal set { state = value; }
		}

		public enum State
		{
			Spawning,
            Playing,
            Dead
		}

		#region members
		
		protected EnemiesManager manager;	
		protected EnemyDesc setupInfo;
		protected EnemyInstance instanceInfo;

		// state
		protected State state = State.Dead;
		/// <summary>
		/// Grows only while Dead is true; Update sets it back to zero otherwise.
		/// </summary>
		protected Single timeDead;
		protected Single timeSpawning;

		// motion
		protected Vector2 pos;
		protected Vector2 dir;
		protected Single speed;
		/// <summary>
		/// Set by Reset and consumed by AsyncUpdate, so the character reset happens in the async
		/// pass rather than at the moment Reset is called.
		/// </summary>
		protected Boolean mustResetCharacter;
		
		// common state		
		protected AnimationManager animationManager;

		// canvas application
		protected Single canvasForce;
		protected Single canvasForceRadius;

		// visual representation
		protected Character character;
		protected Pond.PondActor pondActor;
		
		/// <summary>
		/// Responses queued during the frame, drained and cleared by AsyncUpdate.
		/// </summary>
		protected List<PendingEventInfo> tickEvents = new List<PendingEventInfo>();
	    /// <summary>
	    /// Pool of four rebound assets handed out in rotation by GetFreeReboundAssets.
	    /// </summary>
	    protected List<EventResponseAssets> reboundEventAssets;
        protected EventResponseAssets dieEventAssets;
        protected float timeSinceLastSound;
		#endregion

		#region properties
		public abstract EnemyType Type
		{
			get;
		}
        public String Name
        {
        	get { return setupInfo.Name; }
        }
		public Boolean Dead
		{
			get { return state == State.Dead; }
			// Setting false restarts spawning from zero, and any write clears timeDead. The
			// character's Active flag follows the new state when a character exists.
			internal set
			{
				if (value)
				{
					state = State.Dead;
				}
				else
				{
					state = State.Spawning;
					timeSpawning = 0;
				}
				if (character != null)
				{
					character.Active = !Dead;
				}
				timeDead = 0;
			}
		}
		public Vector2 Pos
		{
			get { return pos; }
		}
		public Point PosAsPoint
		{
			// Rounds each coordinate to the nearest integer, so (2.6, -1.4) gives (3, -1).
			get { return new Point((Int32)Math.Round(pos.X), (Int32)Math.Round(pos.Y)); }
		}
		public Vector2 Dir
		{
			get { return dir; }
		}
		public Single Speed
		{
			get { return SpeedFactor * speed; }
		}
		public Single CollisionCircleRadius
		{
			get { return setupInfo.CollisionCircleRadius; }
		}
        public Single RespawnTimer
		{
			get { return setupInfo.RespawnTimer; }
		}
		public EnemiesManager Manager
		{
			get { return manager; }
		}
		protected Canvas Canvas
		{
			get { return manager.Canvas; }
		}
		public Single TimeDead
		{
			get { return timeDead; }
		}
		public Pond.PondActor PondActor
		{
			get { return pondActor; }
			set { pondActor = value; }
		}

		#region ICanvasFXActor implementation
		public virtual Boolean GenerateCanvasForce
		{
			get { return true; }
		}
	    public virtual Vector2 ActorPos
	    {
	        get { return pos; }
	    }
	    public virtual Vector2 ActorDir
	    {
	        get { return dir; }
	    }
		public virtual Vector2 ActorUp
		{
			// The heading rotated 90 degrees counter-clockwise: a dir of (1, 0) gives an up of (0,
			// 1).
			get { return new Vector2(-dir.Y, dir.X); }
		}
		public virtual Boolean Active
		{
			get { return !Dead; }
		}
		public virtual Color ActorLightingColor
		{
			get { return character.LightingColor; }
		}
		public virtual Single CanvasForce
		{
			get { return canvasForce; }
			// The value is also pushed into the pond actor when one is attached, so both stay in
			// step.
			set
			{
				canvasForce = value;
				if (pondActor != null)
				{
					pondActor.maxForce = value;
				}
			} 
		}
		public virtual Single CanvasForceRadius
		{
			get{ return canvasForceRadius; }
			// Mirrors into the pond actor's actuation radius, just as CanvasForce mirrors into its
			// max force.
			set
			{
				canvasForceRadius = value;
				if (pondActor != null)
				{
					pondActor.actuationRadius = value;
				}
			}
		}
		#endregion

		#endregion

		#region event handlers		
		public event PlayerDelegate EnemyKilled;
		#endregion

			
		#region constructor & init
		public BaseEnemy(EnemiesManager manager, EnemyInstance instanceInfo)
		{
			this.manager = manager;
			this.setupInfo = instanceInfo.EnemyDesc;
			this.instanceInfo = instanceInfo;

			speed = setupInfo.Speed;
			pos = instanceInfo.InitialPos;
			dir = instanceInfo.InitialDir;
			// A squared length under 0.0001 (length under 0.01) cannot give a usable heading, so
			// (1, 1) is used and normalises to about (0.707, 0.707).
			if (dir.LengthSquared() < 0.0001f)
			{
				dir = new Vector2(1,1);
			}
			dir.Normalize();			    
			canvasForce = setupInfo.CanvasForce;
			canvasForceRadius = setupInfo.CanvasForceRadius;

            character = new Character(manager.Graphics, manager.Content, manager.BatchRender, manager.ParticleSystemManager, instanceInfo.EnemyDesc.RenderDesc);
            animationManager = new AnimationManager(character, instanceInfo.EnemyDesc.RenderDesc);
		}
	    public virtual void LoadContent()
	    {
            // initial event response assets
            reboundEventAssets = new List<EventResponseAssets>(4);
            // Four rebound asset sets, the same count that UnloadContent releases.
            for (int i = 0; i < 4; ++i)
            {
                EventResponseAssets eventAssets = new EventResponseAssets(setupInfo.WallReboundResponse, manager.ParticleSystemManager);
                reboundEventAssets.Add(eventAssets);
            }
	        dieEventAssets = new EventResponseAssets(setupInfo.DieResponse, manager.ParticleSystemManager);

            animationManager.RegisterEnemyEvents(this, true);
	    }

		public virtual void UnloadContent()
		{
			manager = null;
			setupInfo = null;
			instanceInfo = null;

			animationManager.RegisterEnemyEvents(this, false);
			animationManager = null;

            // unload response assets
	        for (int i = 0; i < 4; ++i)
	        {
	            reboundEventAssets[i].UnloadContent();
	        }
	        reboundEventAssets.Clear();
	        dieEventAssets.UnloadContent();
		}
		#endregion

		#region update
		public virtual void Update(Single deltaTime)
		{			
            UpdateState(deltaTime);
			// Runs after UpdateState, so a death on this frame starts counting from this frame's
			// delta.
			timeDead = Dead ? timeDead + deltaTime : 0;

            #region HACK_LIGHTNING            
            // The 2D position, heading and up vectors are lifted to 3D with z = 0 for the
            // character update.
            Vector3 position = new Vector3(ActorPos.X, ActorPos.Y, 0);
            Vector3 fw = new Vector3(ActorDir.X, ActorDir.Y, 0);
            Vector3 up = new Vector3(ActorUp.X, ActorUp.Y, 0);
            character.Update(deltaTime, position, fw, up);
            #endregion
            
		    animationManager.Update(deltaTime);
		}
		
		public virtual void AsyncUpdate(Single deltaTime)
		{
            // process pending events
            foreach(PendingEventInfo eventInfo in tickEvents)
            {
                // Assets are fetched now, when the event is applied, not when it was queued. A
                // pooled asset is therefore cleared only just before use.
                EventResponseAssets responseAssets = eventInfo.getResponseAssets();
                DoApplyEventResponse(eventInfo.response, responseAssets, eventInfo.transform);
            }
            tickEvents.Clear();
            // Advanced once per async pass, so the next response sound can play after
            // TimeBetweenEventResponseSounds seconds.
            timeSinceLastSound += deltaTime;

		    if (mustResetCharacter)
		    {
		        character.Reset();
		    }
		    mustResetCharacter = false;
		}
        public virtual void Render(Single deltaTime )
		{
            character.Render(deltaTime, manager.Camera);            
		}
		public virtual void DebugRender()
		{
			character.DebugRender(manager.Drawer);
            DrawInitialPosition();
		}
        public virtual void DrawInitialPosition()
        {
            Vector3 pos = new Vector3(instanceInfo.InitialPos.X, instanceInfo.InitialPos.Y, 0);
            Vector3 dir = new Vector3(instanceInfo.InitialDir.X, instanceInfo.InitialDir.Y, 0);
            manager.Drawer.DrawCircle(pos, Vector3.UnitZ, 10, 6, Color.Red);
            manager.Drawer.DrawCircle(pos, Vector3.UnitZ, 10, 12, Color.White);
            manager.Drawer.DrawArrow(pos, pos + (dir * 15), Color.Green, BaseEnemy.TimeBetweenEventResponseSounds);
        }
	    /// <summary>
	    /// Applies the same near-zero direction fallback as the constructor. Setting Dead to false
	    /// puts the enemy back into Spawning with timeSpawning at zero.
	    /// </summary>
	    public virtual void Reset(Vector2 pos, Vector2 dir)
        {
            this.pos = pos;
            if(dir.LengthSquared() < 0.0001f)
            {
                dir = new Vector2(1, 1);
            }
            dir.Normalize();
            this.dir = dir;
            mustResetCharacter = true;
            Dead = false;
        }
		/// <summary>
		/// Only the first call while alive sets Dead, queues the die response at the character's
		/// transform, raises EnemyKilled and returns KillScore. Later calls return 0 with no side
		/// effects.
		/// </summary>
		public virtual Single KillEnemy()
		{
			if (state != State.Dead)
			{
				Dead = true;
                AddNewEventResponse(setupInfo.DieResponse, GetDieResponseAssets, character.Transform);

				if (EnemyKilled != null)
				{
					EnemyKilled(this);
				}
				return setupInfo.KillScore;
			}
			return 0;
		}
	    /// <summary>
	    /// Marks the enemy dead without queuing a die response, raising EnemyKilled or giving a
	    /// score.
	    /// </summary>
	    public void KillEnemyForTutorial()
	    {
            Dead = true;
	    }
	    protected virtual void AddNewEventResponse(CharacterEventResponseDesc response, GetFreeResponseAssetsDelegate getResponseAssets, Matrix transform)
        {
            tickEvents.Add(new PendingEventInfo(response, getResponseAssets, transform));
	    }
	    protected virtual void DoApplyEventResponse(CharacterEventResponseDesc response, EventResponseAssets assets, Matrix transform)
        {
            // do the canvas response
            if (response.UseDefaultCanvasForceReaction || response.ApplyCanvasForce)
            {
                // The response is placed at the translation of the event transform, not at the
                // enemy's own position.
                Vector2 wcpos = new Vector2(transform.Translation.X, transform.Translation.Y); 

                CanvasForceDesc canvasForceDesc;
                if (response.UseDefaultCanvasForceReaction)
                {
                    // The default description is copied, and its position is then overwritten with
                    // the event position below.
                    canvasForceDesc = new CanvasForceDesc(CanvasForceDesc.DefaultDesc);
                }
                else
                {
                    canvasForceDesc = new CanvasForceDesc(wcpos, response.InitialForce, response.InitialRadius, response.FinalRadius, response.Duration);
                }
                canvasForceDesc.pos = wcpos;
                Canvas.AddCanvasForce(canvasForceDesc);
            }

            // set particle systems
            for (int i = 0; i < response.ParticleSystems.Count; ++i)
            {
                // The particle system at index i in the assets is paired with description i, so
                // both lists must follow the same order.
                CharacterParticleSystemDesc particleSystemDesc = response.ParticleSystems[i];
                if (assets.particleSystems[i] != null)
                {
                    float rot = MathHelper.ToRadians(particleSystemDesc.Rotation);
                    Matrix localMatrix = Matrix.CreateRotationZ(rot);
                    localMatrix.Translation = particleSystemDesc.Offset;

                    // The local rotation and offset come first and are then carried into the
                    // event's frame by the right-hand transform.
                    Matrix systemTransform = localMatrix * transform;

                    Shared.Particles.ParticleSystem particleSystem = assets.particleSystems[i];
                    particleSystem.Restart(systemTransform);
                    manager.ParticleSystemManager.AddParticleSystem(particleSystem);
                
                    if(particleSystem != null)
                    {
                        particleSystem.Tint = particleSystemDesc.Tint;
                    }
                }
            }

            // start wave systems
            for (int i = 0; i < assets.waveSystems.Length; ++i)
            {
                WaveSystem waveSystem = assets.waveSystems[i];
                if (waveSystem != null)
                {
                    waveSystem.Reset();
                    waveSystem.Pos = transform.Translation;
                    manager.ParticleSystemManager.AddWaveSystem(waveSystem);
                }
            }

            // do the sound response
            if (timeSinceLastSound >= TimeBetweenEventResponseSounds)
            {
                Canvas.PlaySound(response.SoundFX, ActorPos);
                timeSinceLastSound = 0;
            }
	    }
        protected virtual void UpdateState(Single deltaTime)
        {
            switch(state)
            {
                case State.Playing:
                    // Trails are drawn only while the manager itself is in its Playing state.
                    character.EnableTrailRendering = (manager.CurrState == EnemiesManager.State.Playing);
                    break;
                case State.Spawning:
                    timeSpawning += deltaTime;
                    character.EnableTrailRendering = false;
                    if (timeSpawning >= TotalTimeSpawning)
                    {
                        state = State.Playing;
                        character.EnableTrailRendering = true;
                        character.Visible = true;
                        character.Scale = 1;
                    }
                    else
                    {
                        // The scale starts large and shrinks to 1. At 0.25 s the ratio is 2 and
                        // the scale is 4. At time zero the division gives infinity, which Math.Min
                        // caps at 100, so the scale is 10000.
                        Single scale = TotalTimeSpawning / timeSpawning;
                        scale = Math.Min(100, scale );
                        scale *= scale;
                        character.Scale = scale;
                    }
                    break;
                default:
                    break;
            }
        }
		#endregion
		
        public bool IsEnemyFromInstance(EnemyInstance instance)
        {
            // Reference comparison: only the exact instance object this enemy was built from
            // matches.
            return (instanceInfo == instance);
        }

        public virtual void UpdateEditor(EnemyInstance instance)
	    {
	        // Only the position follows the edited instance; the heading and state are left as
	        // they are.
	        pos = instance.InitialPos;
	    }

        protected EventResponseAssets GetFreeReboundAssets()
        {
            // this function must return pointers to the unused elements of the pool
            // to do so, we take the first element of the pool and put it to the end of the pool
            // this places a free item at the beginning of the list every time we call this function
            EventResponseAssets eventAssets = reboundEventAssets[0];
            // Moving the head to the tail means successive calls cycle through all four entries
            // before any is handed out again.
            reboundEventAssets.RemoveAt(0);
            reboundEventAssets.Add(eventAssets);
            eventAssets.Clear(manager.ParticleSystemManager);
            return eventAssets;
        }

        protected EventResponseAssets GetDieResponseAssets()
        {
            // There is a single die asset set, so each call clears and reuses it.
            dieEventAssets.Clear(manager.ParticleSystemManager);
            return dieEventAssets;
        }

        public static bool IsActiveEnemy(BaseEnemy enemy)
        {
            // Null counts as inactive, as do the listed stationary or pickup types and background
            // actors.
            bool isInactive = (enemy == null || enemy is WallEnemy || enemy is MineEnemy || enemy is PowerUp || enemy is Collectable || enemy is LineKillerEnemy || enemy.IsBackgroundActor);
            return !isInactive;
        }

        public static bool IsPickUpItem(BaseEnemy enemy)
        {
            // Decided by the Type property rather than the runtime class, unlike IsActiveEnemy.
            bool isPickUp = (enemy != null && (enemy.Type == EnemyType.Collectable || enemy.Type == EnemyType.PowerUp));
            return isPickUp;
        }
    }
}
