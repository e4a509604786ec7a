/*
 * Builds and drives every enemy of a level from one array, laid out as each level entry, the mines
 * of any bomber right after it, one power-up and three line killers; a slot stays null where
 * creation fails. The constructor fills the array and sorts enemies into a staged creation queue
 * and four render lists. LoadContent must run before Update, AsyncUpdate or Render, because it
 * drops the null slots and those loops dereference every slot. Update moves from
 * CreatingCharacters, which releases one queued enemy every 0.15 s, to Playing, and the canvas's
 * game-finished event switches it to KillAllEnemies. Respawn requests are retried each frame at
 * random spots, and a slow-down power-up scales enemy time through an eased multiplier.
 */
namespace Logic
{
    using Graphics;
    using Logic.Enemies;
    using EcoFishSetupInfo;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Shared.Graphics;
    using Shared.Utils;
    using Shared.GameStateMachine;
    using System;
    using System.Collections.Generic;
    public class EnemiesManager
    {
        /// <summary>
        /// With MaxNumLineKillers, these are extra slots appended to the array after the level's
        /// own enemies and mines.
        /// </summary>
        public const int MaxNumPowerUpsPerLevel = 1;
        public const int MaxNumLineKillers = 3;
        public const float TimeBetweenCreations = 0.15f;
        public const float TimeBetweenEnemyKillings = 0.15f;
        public const float SlowDownFadeInOutTime = 0.5f;       // time the game takes to fade in/out
        public const float SlowDownTimeFactor = 0.25f;          // time factor while power-up is active
        protected GameSetupInfo setupInfo;
        protected Canvas canvas;
        protected BaseCamera camera;
        protected ParticleSystemManager particleSystemManager;
        protected MegaTexture megaTexture;
        protected MegaTextureBatch batchRender;
        protected State state;
        /// <summary>
        /// Reset to zero each time an enemy is released from the creation queue.
        /// </summary>
        protected float timeSinceLastCreation;                      // time since an enemy was created for first time
        protected float timeSinceLastKilledEnemy;                   // time since an enemy was killed
        protected BaseEnemy[] enemies;
        protected int numEnemiesAtStart;                            // number of enemies that are normally active
        /// <summary>
        /// Update recounts this from scratch each frame as active enemies whose Active flag is set;
        /// before the first Update it equals numEnemiesAtStart.
        /// </summary>
        protected int numActiveEnemies;                             // number of enemies that are normally active
        protected int numCollectables;                              // Number of collectables at the beginning
        /// <summary>
        /// A power-up leaves this list when spawned and is never added back.
        /// </summary>
        protected List<Logic.Enemies.PowerUp> unusedPowerUps;       // we create 1 power-up per level to be sure they do not appear too may times
        protected List<Logic.Enemies.LineKillerEnemy> lineKillers;  // 3 wall line killers are created, they represent the shockwave power-up
        /// <summary>
        /// Holds active enemies in array order; UpdateCreatingPlayers releases them from the front.
        /// </summary>
        protected List<BaseEnemy> enemiesNotYetCreated = new List<BaseEnemy>();
        /// <summary>
        /// Requests wait here until DoRespawnEnemy finds a spot clear of walls and web.
        /// </summary>
        protected List<BaseEnemy> listEnemiesPendingRespawn = new List<BaseEnemy>();
        /// <summary>
        /// Each non-null enemy goes into exactly one of these four lists, and the lists fix the
        /// render order.
        /// </summary>
        protected List<BaseEnemy> normalEnemies = new List<BaseEnemy>();
		protected List<BaseEnemy> listNonIceAreas = new List<BaseEnemy>(); 
        protected List<BaseEnemy> listIceAreas = new List<BaseEnemy>(); 
		protected List<BaseEnemy> listPickUps = new List<BaseEnemy>(); 
        private bool slowDownActive;                                // true if the power-up is active
        private float elapsedSlowDownTime;                          // time elapsed since power-up is active
        private float targetSlowDownTime;                           // max time the power-up will be active (the duration of the power-up)
        protected Random rand;
        /// <summary>
        /// Shared by every manager, this scales each enemy's RespawnTimer; 0 turns automatic
        /// respawning off, since the scaled wait must be above zero.
        /// </summary>
        public static float RespawnTimeFactor = 1.0f;
        public GraphicsDevice Graphics { get { return setupInfo.Graphics; } }
        public Microsoft.Xna.Framework.Content.ContentManager Content { get { return setupInfo.Content; } }            
        public DrawHelper Drawer { get { return setupInfo.Drawer; } }           
        public Canvas Canvas { get { return canvas; } }
        public BaseCamera Camera
        {
            get { return camera; }
            set { camera = value; }
        }
        public MegaTexture MegaTexture { get { return megaTexture; } }
        public MegaTextureBatch BatchRender { get { return batchRender; } }
        public State CurrState
        {
            get { return state; }
            set { state = value; }
        }
        public int NumEnemies { get { return enemies.Length; } }
        public int NumEnemiesAtStart { get { return numEnemiesAtStart; } }
        public int NumActiveEnemies { get { return numActiveEnemies; } }
        public int NumActiveEnemiesAlive
        {
            get
            {
                int numEnemies = 0;
                // This walks every slot without a null check, so it relies on LoadContent having
                // removed the null slots.
                for (int i = 0; i < enemies.Length; i++)
                {
                    if (!enemies[i].Dead && BaseEnemy.IsActiveEnemy(enemies[i]))
                    {
                        numEnemies++;
                    }
                }
                return numEnemies;
            }
        }
        public int NumCollectables
        {
            get { return numCollectables; }
        }
        public int NumCollectablesAlive
        {
            get
            {
                int numCollectables = 0;
                for (int i = 0; i < enemies.Length; i++)
                {
                    if (!enemies[i].Dead && enemies[i].Type == EnemyType.Collectable)
                    {
                        numCollectables++;
                    }
                }
                return numCollectables;
            }
        }
        public ParticleSystemManager ParticleSystemManager { get { return particleSystemManager; } }
        public Random Rand { get { return rand; } }
        public float SlowDownPowerUpTimeMultiplier
        {
            get
            {
                // Returns 1 when idle; otherwise it returns the factor that scales enemy time,
                // eased from 1 down to SlowDownTimeFactor over the first SlowDownFadeInOutTime.
                if (!slowDownActive)
                {
                    return 1.0f;
                }
                float value = SlowDownTimeFactor;
                if (elapsedSlowDownTime < SlowDownFadeInOutTime)
                {
                    float t = elapsedSlowDownTime / SlowDownFadeInOutTime;      // from 0..1 inside the fade in time
                    // Example: 0.25 s in gives t 0.5 and a value of 0.5 + 0.5 * 0.25 = 0.625.
                    value = (1.0f - t) + (t * SlowDownTimeFactor);
                }
                else if (elapsedSlowDownTime > targetSlowDownTime)
                {
                    float t = Math.Min(1.0f, (elapsedSlowDownTime - targetSlowDownTime) / SlowDownFadeInOutTime);
                    value = ((1.0f - t) * SlowDownTimeFactor) + t;
                }
                return value;
            }
        }
        public float ElapsedSlowDownPowerUpTime { get { return elapsedSlowDownTime; } } // the total time the Power-up has been active
        public float RemainingSlowDowndPowerUpTime { get { return targetSlowDownTime - elapsedSlowDownTime; } } // the remaining time the power-up will be active
        public EnemiesManager(GameSetupInfo setupInfo, Canvas canvas, BaseCamera camera, ParticleSystemManager particleSystemManager, ILoadingProgressMgr progressMgr) // 40%
        {
            this.setupInfo = setupInfo;
            this.canvas = canvas;
            this.camera = camera;
            this.particleSystemManager = particleSystemManager;

            megaTexture = global::Graphics.SharedMegaTextures.EnemiesMegaTexture;
            batchRender = new MegaTextureBatch(setupInfo.Graphics, null, megaTexture);

            NestedLoadingProgressMgr.ReportPercentage(progressMgr, 40);

            LevelDesc level = setupInfo.Level;
            // The count starts from the entries, and each bomber adds room for its maximum number
            // of mines.
            int numEnemies = level.Enemies.Count;
            // We count the number of mines from the BomberEnemies (each BomberEnemy can have multiple mines)
            for (int i = 0; i < level.Enemies.Count; i++)
            {
                if (level.Enemies[i].EnemyDesc != null && level.Enemies[i].EnemyDesc.Type == EnemyType.Bomber)
                {
                    numEnemies += level.Enemies[i].EnemyDesc.BomberMaxNumMines;
                }
            }

            // We count the power-ups that we want to have in each level
            enemies = new BaseEnemy[numEnemies + MaxNumPowerUpsPerLevel + MaxNumLineKillers]; // 1 power-up and 3 line killers
            // Example: five entries, one of them a bomber with BomberMaxNumMines 2, give 7 + 1 + 3
            // = 11 slots.
            int enemyCounter = 0;
            for (int i = 0; i < level.Enemies.Count; i++)
            {
                enemies[enemyCounter] = CreateEnemy(level.Enemies[i]);

                {
                    // A bomber's mines fill the slots right after it, and enemyCounter advances
                    // past them.
                    BomberEnemy bomber = enemies[enemyCounter] as BomberEnemy;
                    if (bomber != null)
                    {
                        foreach (MineEnemy mine in bomber.Mines)
                        {
                            enemyCounter++;
                            enemies[enemyCounter] = mine;
                        }
                    }
                }

                // A null slot left by CreateEnemy for this entry is skipped here.
                bool isActive = enemies[enemyCounter] != null && BaseEnemy.IsActiveEnemy(enemies[enemyCounter]);
                if (isActive)
                {
                    numEnemiesAtStart++;
                }
                if (enemies[enemyCounter] != null && enemies[enemyCounter].Type == EnemyType.Collectable)
                {
                    numCollectables++;
                }

                // Progress climbs from 40 toward 100 across the entries, e.g. 40, 55, 70 and 85
                // for four of them, and it reaches 100 at the end.
                NestedLoadingProgressMgr.ReportPercentage(progressMgr, 40.0f + 60.0f * i / level.Enemies.Count);

                enemyCounter++;
            }

            // Add PowerUps:
            CreatePowerUps(ref enemyCounter);

            // Add Line Killers:
            CreateLineKillers(ref enemyCounter);
            
            // This is only the starting value; Update recounts it every frame.
            numActiveEnemies = numEnemiesAtStart;

            // This must run after the power-ups and line killers are in the array; null slots
            // are skipped.
            GenerateListOfEnemiesToCreate();
            GenerateListTypesOfEnemies();

            // Seeded with the enemy-and-mine count, so a given level replays the same random
            // sequence for respawn positions and directions.
            rand = new Random(numEnemies);

            NestedLoadingProgressMgr.ReportPercentage(progressMgr, 100);
        }
            
        public void LoadContent()
        {
            int realCount = 0;
            foreach (BaseEnemy enemy in enemies)
            {
                if (enemy != null)
                {
                    ++realCount;
                    enemy.LoadContent();
                }
            }

            // After this compaction the array holds no nulls, so an index passed to GetEnemy can
            // point to a different enemy than the constructor's slot number.
            if (realCount != enemies.Length)
            {
                List<BaseEnemy> list = new List<BaseEnemy>(realCount);
                foreach (BaseEnemy enemy in enemies)
                {
                    if (enemy != null)
                    {
                        list.Add(enemy);
                    }
                }
                enemies = list.ToArray();
            }

            // Add the Loading one as the first one!
            megaTexture.AddTexture(null);

            // Subscribes to the game-finished event; UnloadContent removes the same handler.
            RegisterCallbacks(true);
        }

        public void UnloadContent()
        {
            RegisterCallbacks(false);
            foreach (BaseEnemy enemy in enemies)
            {
                if (enemy != null)
                {
                    enemy.UnloadContent();
                }
            }
            // Any later LoadContent, Update or Render would dereference these nulls.
            enemies = null;
            canvas = null;
            setupInfo = null;
        }
        
        public virtual BaseEnemy CreateEnemy(EnemyInstance info)
        {
            // Null info or a null description yields null, and so does a type with no case below;
            // the constructor tolerates the resulting null slot.
            if (info == null || info.EnemyDesc == null)
            {
                return null;
            }

            BaseEnemy enemy = null;
            switch (info.EnemyDesc.Type)
            {
                case EnemyType.PingPong:
                    enemy = new BasicEnemy(this, info);
                    break;

                case EnemyType.Wanderer:
                    enemy = new WandererEnemy(this, info);
                    break;

                case EnemyType.Jellyfish:
                    enemy = new JellyfishEnemy(this, info);
                    break;

                case EnemyType.Worm:
                    enemy = new WormEnemy(this, info);
                    break;

                case EnemyType.Hunter:
                    enemy = new HunterEnemy(this, info);
                    break;

                case EnemyType.Kamikaze:
                    enemy = new KamikazeEnemy(this, info);
                    break;

                case EnemyType.Mine:
                    enemy = new MineEnemy(this, info);
                    break;

                case EnemyType.Bomber:
                    enemy = new BomberEnemy(this, info);
                    break;

                case EnemyType.Wall:
                    enemy = new WallEnemy(this, info);
                    break;

                case EnemyType.Lava:
                    enemy = new LavaEnemy(this, info);
                    break;

                case EnemyType.SlowDownArea:
                    enemy = new SlowDownAreaEnemy(this, info);
                    break;

				case EnemyType.BackgroundMonster:
					enemy = new BackgroundMonster(this, info);
				    break;

				case EnemyType.BackgroundFishBank:
					enemy = new BackgroundFishBank(this, info);
				    break;

                case EnemyType.PowerUp:
					enemy = new PowerUp(this, info);
                    break;

                case EnemyType.Collectable:
					enemy = new Collectable(this, info);
                    break;

                case EnemyType.LineKiller:
                    enemy = new LineKillerEnemy(this, info);
                    break;
            }
            return enemy;
        }
        /// <summary>
        /// Takes the first power-up description; if there is none, no power-up is added
        /// and the list stays empty.
        /// </summary>
        private void CreatePowerUps(ref int enemyCount)
        {
            EnemyDesc powerup = null;
            EnemyDescManager descMgr = EnemyDescManager.Instance;
            for (int d = 0; d < descMgr.NumEnemies; ++d)
            {
                EnemyDesc desc = descMgr.GetEnemy(d);
                if (desc.Type != EnemyType.PowerUp)
                {
                    continue;
                }
                powerup = desc;
                break;
            }

            unusedPowerUps = new List<Logic.Enemies.PowerUp>();
            if (powerup == null)
            {
                return;
            }

            // Each instance starts at the origin; its real position is picked by DoRespawnEnemy
            // once SpawnPowerUp queues it.
            for (int d = 0; d < MaxNumPowerUpsPerLevel; ++d)
            {
                EnemyInstance instance = new EnemyInstance();
                instance.EnemyName = powerup.Name;
                instance.InitialPos = new Vector2(0, 0);
                instance.InitialDir = new Vector2(1.0f, 1.0f);
                enemies[enemyCount] = CreateEnemy(instance);
                unusedPowerUps.Add(enemies[enemyCount] as Logic.Enemies.PowerUp);

                ++enemyCount;
            }
        }

        /// <summary>
        /// Runs the same search as CreatePowerUps, for the first LineKiller description; without
        /// one the list stays empty and SpawnLineKiller has nothing to hand out.
        /// </summary>
        private void CreateLineKillers(ref int enemyCount)
        {
            EnemyDesc lineKillerDesc = null;
            EnemyDescManager descMgr = EnemyDescManager.Instance;
            for (int d = 0; d < descMgr.NumEnemies; ++d)
            {
                EnemyDesc desc = descMgr.GetEnemy(d);
                if (desc.Type != EnemyType.LineKiller)
                {
                    continue;
                }
                lineKillerDesc = desc;
                break;
            }

            lineKillers = new List<Logic.Enemies.LineKillerEnemy>();
            if (lineKillerDesc == null)
            {
                return;
            }

            for (int l = 0; l < MaxNumLineKillers; ++l)
            {
                EnemyInstance instance = new EnemyInstance();
                instance.EnemyName = lineKillerDesc.Name;
                instance.InitialPos = new Vector2(0, 0);
                // CreateLineKiller later replaces the position and direction with the thread's.
                instance.InitialDir = new Vector2(1.0f, 0.0f);
                enemies[enemyCount] = CreateEnemy(instance);
                Logic.Enemies.LineKillerEnemy lineKiller = enemies[enemyCount] as Logic.Enemies.LineKillerEnemy;
                lineKillers.Add(lineKiller);

                ++enemyCount;
            }
        }
        /// <summary>
        /// Queues every active enemy in array order and marks it Dead, so none appears until
        /// UpdateCreatingPlayers releases it.
        /// </summary>
        private void GenerateListOfEnemiesToCreate()
        {
            for (int i = 0; i < enemies.Length; ++i)
            {
                BaseEnemy enemy = enemies[i];
                if (enemy != null && BaseEnemy.IsActiveEnemy(enemy))
                {
                    enemiesNotYetCreated.Add(enemy);
                    enemy.CurrState = BaseEnemy.State.Dead;
                }
            }
        }

        /// <summary>
        /// Pick-up items are sorted first, then WallEnemy subclasses split into slow-down (ice)
        /// areas and other areas, and everything else counts as a normal enemy.
        /// </summary>
        private void GenerateListTypesOfEnemies()
        {
            for (int i = 0; i < enemies.Length; ++i)
            {
                if (enemies[i] == null)
                {
                    continue;
                }
				if (BaseEnemy.IsPickUpItem(enemies[i]))
                {
					listPickUps.Add(enemies[i]);
                }
                else if (enemies[i] is WallEnemy)
				{
					if (enemies[i].Type != EnemyType.SlowDownArea)
					{
						listNonIceAreas.Add(enemies[i]);
					}
					else
					{
						listIceAreas.Add(enemies[i]);
					}
				}
                else
                {
                    normalEnemies.Add(enemies[i]);
                }
            }
        }

        /// <summary>
        /// Adds or removes the same handler, so calls must pair true with false.
        /// </summary>
        private void RegisterCallbacks(bool register) 
        {
            if (register)
            {
                canvas.GameFinishedEvent += OnGameFinished;
                return;
            }
            canvas.GameFinishedEvent -= OnGameFinished;
        }

        public void Update(float deltaTime)
        {                   
            Profiler.Instance.StartProfiling("Enemies Update");

            // Creation advances before the enemies update, so an enemy released here already gets
            // this frame's time.
            if (state == State.CreatingCharacters)
            {
                UpdateCreatingPlayers(deltaTime);
            }

            numActiveEnemies = 0;
            foreach (BaseEnemy enemy in enemies)
            {
                // While characters are being created, non-background enemies already in Playing
                // get zero time and freeze; spawning or dead enemies and background actors keep
                // running.
                float enemyDeltaTime = state != State.CreatingCharacters || enemy.IsBackgroundActor || enemy.CurrState != BaseEnemy.State.Playing ? deltaTime : 0;
				enemy.Update(enemyDeltaTime);

                // Automatically respawn the a dead enemy after a few seconds
                float enemyTimeToRespawn = RespawnTimeFactor * enemy.RespawnTimer;
                // Once an enemy has been dead for at least its scaled timer, it is handed to the
                // canvas's respawn queue; this test runs every frame.
                if (enemy.Dead && enemyTimeToRespawn > 0 && enemy.TimeDead >= enemyTimeToRespawn)
                {
                    canvas.AddEnemyToRespawnQueue(enemy);
                }

                bool isActiveEnemy = BaseEnemy.IsActiveEnemy(enemy);
                if (isActiveEnemy && enemy.Active)
                {
                    numActiveEnemies++;
                }
            }

            // Respawn requests are not served while enemies are being killed off.
            if ( state != State.KillAllEnemies )
            {
                UpdatePendingRespawns();
            }
            else
            {
                UpdateKillAllEnemies(deltaTime);
            }

            UpdatePowerUps(deltaTime);

            Profiler.Instance.EndProfiling("Enemies Update");
        }

        public void AsyncUpdate(float deltaTime)
        {
            Profiler.Instance.StartProfiling("EnemiesManager.AsyncUpdate");

            foreach (BaseEnemy enemy in enemies)
            {
                enemy.AsyncUpdate(deltaTime);
            }

            Profiler.Instance.EndProfiling("EnemiesManager.AsyncUpdate");
        }

        public void Render(float deltaTime, bool waitingToStart)
        {                   
            Profiler.Instance.StartProfiling("Enemies Render");

            // The current device states are saved and restored at the end, so callers keep their
            // own settings.
            BlendState oldBlendState = Graphics.BlendState;
            RasterizerState oldRasterizerState = Graphics.RasterizerState;
            DepthStencilState oldDepthStencilState = Graphics.DepthStencilState;
            Graphics.BlendState = BlendState.NonPremultiplied;
            Graphics.RasterizerState = RasterizerState.CullNone;
            Graphics.DepthStencilState = DepthStencilState.None;

			foreach (BaseEnemy enemy in listIceAreas)
			{
				enemy.Render(deltaTime);
			}
            
            // The camera sets up the batch's effect before the batched enemies draw.
            BasicEffect effect = batchRender.Effect as BasicEffect;
            camera.SetBasicEffect(effect);
            
            // While waitingToStart is true, normal enemies and pick-ups are hidden, but areas
            // still draw.
            foreach (BaseEnemy enemy in normalEnemies)
            {
                if (!waitingToStart)
                {
					enemy.Render(deltaTime);
                }
            }

			foreach (BaseEnemy enemy in listIceAreas)
			{
				enemy.Render(deltaTime);
			}

			foreach (BaseEnemy enemy in listNonIceAreas)
			{
				enemy.Render(deltaTime);
			}

			foreach (BaseEnemy enemy in listPickUps)
			{
				if (!waitingToStart)
				{
					enemy.Render(deltaTime);
				}
			}

            batchRender.Flush();

            Graphics.BlendState = oldBlendState;
            Graphics.RasterizerState = oldRasterizerState;
            Graphics.DepthStencilState = oldDepthStencilState;

            Profiler.Instance.EndProfiling("Enemies Render");
        }
        
        public void DebugRender()
        {
        }

        public BaseEnemy GetEnemy(int index)
        {
            // An out-of-range index gives null instead of throwing.
            if (index >= 0 && index < enemies.Length)
            {
                return enemies[index];
            }
            return null;
        }
        public void RespawnEnemy(BaseEnemy enemy)
        {
            // There is no duplicate check; each entry is retried every frame until it succeeds.
            listEnemiesPendingRespawn.Add(enemy);
        }
        protected void UpdatePendingRespawns()
        {
            int i = 0;
            // RemoveAt leaves i unchanged, so the next request, which has shifted into i, is not
            // skipped.
            while (i < listEnemiesPendingRespawn.Count)
            {
                if (DoRespawnEnemy(listEnemiesPendingRespawn[i]))
                {
                    listEnemiesPendingRespawn.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }
        protected bool DoRespawnEnemy(BaseEnemy enemy)
        {
            // Find a random position, not inside any wall:
            float x = ((float)rand.NextDouble() - 0.5f) * canvas.Width;
            // x and y are uniform in a canvas-sized box centred on the origin; a width of 800
            // gives x in [-400, 400).
            float y = ((float)rand.NextDouble() - 0.5f) * canvas.Height;
            Vector2 pos = new Vector2(x, y);
            // The point is then pulled to the nearest spot in the uncovered area.
            pos = canvas.Web.FindNearestPointInsideUncoveredArea(pos);

            // The direction is one of the four diagonals, (±1, ±1), and is not normalised.
            float xDir = (rand.Next(2) == 0) ? -1.0f : 1.0f;
            float yDir = (rand.Next(2) == 0) ? -1.0f : 1.0f;
            Vector2 dir = new Vector2(xDir, yDir);

            // We need to take into account the collision radius
            Vector2 collidePos = pos;
            Thread collideThread;
            float collideRadius = enemy.CollisionCircleRadius;
            bool collideWithWall = canvas.CollideAgainstWalls(collideRadius, pos, true, ref collidePos);
            // The || operator short-circuits, so the web is tested only when no wall was hit.
            collideWithWall = collideWithWall || canvas.Web.DoesCircleIntersectWeb(pos, collideRadius, out collidePos, out collideThread);
            if (!collideWithWall)
            {
                enemy.Reset(pos, dir);
            }
            else
            {
                enemy.CurrState = BaseEnemy.State.Dead; // make sure it doesn't respawn this time
            }

            // False keeps the request pending, so the next frame tries a fresh random spot.
            return !collideWithWall;
        }
        protected void UpdateCreatingPlayers(float deltaTime)
        {
            timeSinceLastCreation += deltaTime;
            // At most one enemy is released per call, even when deltaTime spans several intervals,
            // because the timer resets to zero.
            if (timeSinceLastCreation >= TimeBetweenCreations && enemiesNotYetCreated.Count > 0)
            {
                timeSinceLastCreation = 0;
                enemiesNotYetCreated[0].CurrState = BaseEnemy.State.Spawning;
                enemiesNotYetCreated.RemoveAt(0);
            }

            // An empty queue, including one that was empty from the start, ends creation on the
            // first call.
            if (enemiesNotYetCreated.Count == 0)
            {
                state = State.Playing;
            }
        }
        protected void UpdateKillAllEnemies(float deltaTime)
        {
            timeSinceLastKilledEnemy += deltaTime;
            if (timeSinceLastKilledEnemy >= TimeBetweenEnemyKillings)
            {
                timeSinceLastKilledEnemy = 0;

                BaseEnemy enemyToKill = null;
                // The loop keeps overwriting its pick, so the living non-background enemy with the
                // highest index dies, one every 0.15 s.
                for (int i = 0; i < enemies.Length; i++)
                {
                    if (!enemies[i].Dead && !enemies[i].IsBackgroundActor)
                    {
                        enemyToKill = enemies[i];
                    }
                }

                if (enemyToKill != null)
                {
                    enemyToKill.KillEnemy();
                }
            }
        }
        public void DrawEnemiesInitialPositions()
        {
            foreach (BaseEnemy enemy in enemies)
            {
                enemy.DrawInitialPosition();
            }
        }
        public BaseEnemy GetEnemyFromInstance(EnemyInstance instanceInfo)
        {
            foreach (BaseEnemy enemy in enemies)
            {
                // Returns the first match in array order, or null when no enemy matches.
                if (enemy.IsEnemyFromInstance(instanceInfo))
                {
                    return enemy;
                }
            }
            return null;
        }

        public void UpdateEnemyFromInstance(EnemyInstance instanceInfo)
        {            
            BaseEnemy enemy = GetEnemyFromInstance(instanceInfo);
            // An instance with no matching enemy is ignored.
            if (enemy != null)
            {
                enemy.UpdateEditor(instanceInfo);
            }
        }


        //  Power Ups:
        //  ---------------------------------------------------------------------------------
        //
        public void SpawnPowerUp()
        {
            if (unusedPowerUps.Count == 0)
            {
                return;
            }

            // Power-ups are taken from the end of the list and never returned, so a level spawns
            // at most MaxNumPowerUpsPerLevel of them.
            Logic.Enemies.PowerUp powerup = unusedPowerUps[unusedPowerUps.Count - 1];
            unusedPowerUps.RemoveAt(unusedPowerUps.Count - 1);
            RespawnEnemy(powerup);
        }

        public void StartPowerUp(Logic.Enemies.PowerUp powerUp)
        {
            PowerUpType type = powerUp.PowerUpType;
            // Only the slow-down type has an effect; starting it again restarts the timer with the
            // new duration.
            switch (type)
            {
                case PowerUpType.SlowDownEnemies:
                    slowDownActive = true;
                    elapsedSlowDownTime = 0.0f;
                    targetSlowDownTime = powerUp.PowerUpSlowDownDuration;
                    break;
            }
        }

        public void UpdatePowerUps(float deltaTime)
        {
            // Update Slow Down Power up
            //
            if (slowDownActive)
            {
                // Dividing by the multiplier undoes the slow-down, so a multiplier of 0.25 turns
                // 0.004 into 0.016; while active, the multiplier stays between 0.25 and 1.
                float realDeltaTime = deltaTime / SlowDownPowerUpTimeMultiplier;
                elapsedSlowDownTime += realDeltaTime;
                // The effect ends once elapsed time reaches the duration, so a duration of zero or
                // less ends it on the first update.
                slowDownActive = elapsedSlowDownTime < targetSlowDownTime;
                if (!slowDownActive)
                {
                    elapsedSlowDownTime = 0.0f;
                    targetSlowDownTime = 0.0f;
                }
            }
        }

        public void SpawnLineKiller(Player player, Thread thread, Vector2 pos)
        {
            // The method sets a wall line killer to update. Changes its position and dir.
            for (int i = 0; i < lineKillers.Count; ++i)
            {
                // The first dead line killer is reused; if all are alive, the request is dropped.
                if (lineKillers[i].Dead)
                {
                    lineKillers[i].CreateLineKiller(player, thread, pos);
                    break;
                }
            }
        }

        public void OnGameFinished(object canvas)
        {
            // Within this class, only the CurrState setter can move out of this state afterwards.
            state = State.KillAllEnemies;
        }
        public enum State { CreatingCharacters, Playing, KillAllEnemies }
    }
}
