/*
 * Runs one play session of a level or tutorial. The constructor builds the camera, canvas,
 * particle manager, player manager, enemies manager and in-game UI in dependency order, reports
 * loading progress, and then links the canvas back to both managers. The host calls LoadContent
 * once, then Update and Render each frame, and UnloadContent at the end, which detaches handlers
 * before releasing the parts. Update first checks win or loss for the game type, then advances the
 * parts either in sequence or through queued tasks that the calling thread spins on. The UI's
 * screen choices are forwarded out through this class's own events.
 */
namespace EcoFishGame
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Graphics;
    using Graphics.Background;
    using Logic;
    using Shared.Utils;
    using Shared.Graphics;
	using Shared.Input;
	using EcoFishSetupInfo;
	using Shared.GameStateMachine;
	using Shared.Localization;

    #region Delegate

    public delegate void EnemyDeathDelegate(EcoFishGame syrovio, Vector2 position, bool byFriend, Color enemyColor);
    public delegate void PortionDeathDelegate(EcoFishGame syrovio, Vector2 position);
    public delegate void CoinPickedDelegate(EcoFishGame syrovio, Vector2 position);

    #endregion Delegate

    /// <summary>
    /// Syrovio logic for each of the games (Tutorial and levels)
    /// </summary>
    public class EcoFishGame
    {
        //--------
        // COMMON
        //--------
        #region COMMON

        private GameSetupInfo   setupInfo;
        
        /// <summary>
        /// Both flags are cleared in the constructor. DebugRender reads them separately, so the
        /// profiler overlay and the per-subsystem debug drawing can be on together.
        /// </summary>
        public bool             EnableDebugRender   { get; set; }
        public bool             DebugRenderProfiler { get; set; }

        public GameSetupInfo    SetupInfo           { get { return setupInfo; } }
        public GraphicsDevice   Graphics            { get { return setupInfo.Graphics; } }
        public Microsoft.Xna.Framework.Content.ContentManager Content        { get { return setupInfo.Content; } }
        public UserInfo         UserInfo            { get { return setupInfo.User; } }
        public DrawHelper       Drawer              { get { return setupInfo.Drawer; } }
        public InputManager     InputManager       { get { return this.setupInfo.InputManager; } }        
        /// <summary>
        /// Exposed as the base type, while the private field keeps the LightFishCamera so the class
        /// can assign its Player and call Update on it.
        /// </summary>
        public BaseCamera       Camera              { get { return camera;            } }        

        public ParticleSystemManager ParticleSystemManager { get { return particleSystemManager; } }
        /// <summary>
        /// Reads through the canvas, so it only works between construction and UnloadContent, which
        /// sets the canvas to null.
        /// </summary>
        public LevelBackground  Background          { get { return canvas.Background; } }
        public Canvas           Canvas              { get { return canvas;            } }
        public PlayerManager    PlayerManager       { get { return playerManager;     } }
        public EnemiesManager   EnemiesManager      { get { return enemiesManager;    } }
        public InGameUI         InGameUI            { get { return inGameUI;          } }

        public GameType         GameType            { get { return setupInfo.GameType; } }
        /// <summary>
        /// The session clock comes from the canvas, so it runs on the canvas's update time and not
        /// on wall time.
        /// </summary>
        public float            TimeElapsed         { get { return canvas.Time;       } }
        /// <summary>
        /// Worked example: a target time of 120 with 45 elapsed gives 75. Bonuses add to
        /// timeTrialTime, so they raise this value. In every other game type it is always 0.
        /// </summary>
        public float            TimeLeft            { get { return (GameType == GameType.TimeTrial) ? (timeTrialTime - TimeElapsed) : 0; } }
        
        #endregion COMMON

        // PRIVATE -----------------------------------------------

        private LightFishCamera         camera;
        private ParticleSystemManager   particleSystemManager;
        private Canvas                  canvas;
        private PlayerManager           playerManager;
        private EnemiesManager          enemiesManager;
        /// <summary>
        /// Starts at the level's target time and only grows, through OnIncreaseTimeLeft. TimeLeft
        /// subtracts the elapsed time from it.
        /// </summary>
        private float                   timeTrialTime;
        private InGameUI                inGameUI;
        /// <summary>
        /// Defaults to false, so Update takes the sequential path unless RunInMultithread is set.
        /// </summary>
        private bool                    runInMultithread = false;
        /// <summary>
        /// Frame time after the UI multiplier. The calling thread writes it before any task is
        /// queued, so every worker task of one frame reads the same value. It is volatile so the
        /// workers see that write.
        /// </summary>
        private volatile float          lastTickDeltaTime;
        /// <summary>
        /// Each flag is reset to false at the start of a multithreaded update, set to true by its
        /// task when the work is done, and polled by the calling thread.
        /// </summary>
        private volatile bool           finishedUpdatingEnemies;
        private volatile bool           finishedUpdatingCanvas;
        private volatile bool           finishedUpdatingParticles;

        // Just for debugging!!
        private ProfilerRenderer        profilerRenderer = new ProfilerRenderer();

        /// <summary>
        /// Read at every Update, so a change takes effect on the next frame. Both paths finish all
        /// their work before they return.
        /// </summary>
        public bool RunInMultithread
        {
            get
            {
                return this.runInMultithread;
            }
            set
            {
                this.runInMultithread = value;
            }
        }


        #region Event Handling

        /// <summary>
        /// Raised only from the On… handlers below, with this instance as the argument. Nothing is
        /// raised when no handler is attached.
        /// </summary>
        public event GameEventDelegate GameFinishedEvent;
        public event GameEventDelegate RestartLevelEvent;
        public event GameEventDelegate PlayNextLevelEvent;
        public event GameEventDelegate ChapterFinishedEvent;

        #endregion Event Handling

        /// <summary>
        /// Constructor.
        /// </summary>
        public EcoFishGame(GameSetupInfo setupInfo, ILoadingProgressMgr loadingProgressMgr)
        {
            // 0- Setup.
            this.setupInfo = setupInfo;

            // Loading progress mgr.
            ILoadingProgressMgr loadingRange = NestedLoadingProgressMgr.StartRange(
                                        loadingProgressMgr,
                                        0.0f,
                                        10.0f);

            // Centres the level on the origin. For example, an 800×600 level gives the rectangle
            // (-400, -300, 800, 600).
            Rectangle rect = new Rectangle(
                (int)(-0.5f * setupInfo.Level.Width), 
                (int)(-0.5f * setupInfo.Level.Height), 
                setupInfo.Level.Width,
                setupInfo.Level.Height);

            this.camera   =  new LightFishCamera(rect, setupInfo.Level.CameraZoom, setupInfo.Graphics);
                        
            this.timeTrialTime  = setupInfo.Level.TargetTime;

            // Each StartRange call marks out the slice of the 0–100 progress that belongs to the
            // next construction step. Only the 65–80 slice is handed on, to the enemies manager.
            loadingRange        = NestedLoadingProgressMgr.StartRange(
                                        loadingProgressMgr,
                                        10.0f,
                                        30.0f);

            this.canvas         = new Canvas(setupInfo, camera);
            
			// The canvas has to exist first, because the particle manager needs the CanvasInfo it
			// produces.
			CanvasInfo canvasInfo = canvas.CreateCanvasInfo();
            loadingRange        = NestedLoadingProgressMgr.StartRange(
                                        loadingProgressMgr,
                                        30.0f,
                                        50.0f);

            this.particleSystemManager = new ParticleSystemManager(Graphics, Content, Camera, canvasInfo);

            loadingRange        = NestedLoadingProgressMgr.StartRange(
                                        loadingProgressMgr,
                                        50.0f,
                                        65.0f);

            // Needs the particle manager, so it is built after it. The enemies manager in turn
            // needs everything built above.
            this.playerManager  = new PlayerManager(setupInfo, canvas, camera, particleSystemManager);

            loadingRange        = NestedLoadingProgressMgr.StartRange(
                                        loadingProgressMgr,
                                        65.0f,
                                        80.0f);

            this.enemiesManager = new EnemiesManager(setupInfo, canvas, camera, particleSystemManager, loadingRange);

            // We need to set these in the canvas to perform the collision checks backwards (between line and enemy).
            this.canvas.PlayerManager  = playerManager;
            // Set only after both managers exist, because the canvas and the managers refer to
            // each other.
            this.canvas.EnemiesManager = enemiesManager;

            // 1st player active.
            camera.Player              = playerManager.GetPlayer(0);
            
            loadingRange        = NestedLoadingProgressMgr.StartRange(
                                        loadingProgressMgr,
                                        80.0f,
                                        95.0f);

            // Built last and given this instance, so it can reach the managers through the public
            // properties.
            this.inGameUI              = new InGameUI(this);
            
            loadingRange        = NestedLoadingProgressMgr.StartRange(
                                        loadingProgressMgr,
                                        95.0f,
                                        100.0f);

            // Metrics.
            Logic.Metrics.MetricsManager.Create();
            // Create has to run before Instance is used here. The matching Destroy is in
            // UnloadContent.
            Logic.Metrics.MetricsManager.Instance.AddMetricsEvent(new Logic.Metrics.StartGameEvent(setupInfo, playerManager.GetPlayer(0)));

            // 1- Render setup.                        
            EnableDebugRender   = false;
            DebugRenderProfiler = false;

            // 2- Final game data setup
            setupInfo.GameFinishedInfo.GameType = setupInfo.GameType;

            // Ends the loading bar at the full 100, whatever the sub-ranges reported.
            NestedLoadingProgressMgr.ReportPercentage(
                loadingProgressMgr,
                100.0f);
        }

        /// <summary>
        /// Loads every part first and only then hooks the UI and player events, so no handler runs
        /// against content that has not loaded yet.
        /// </summary>
        public void LoadContent()
        {
            canvas.LoadContent(particleSystemManager);
            playerManager.LoadContent();
            enemiesManager.LoadContent();
            inGameUI.LoadContent();

            RegisterCallbacks(true);

            // Reset game logic frame counter. 
            FrameCounter.Instance.Reset();
        }

        public void UnloadContent()
        {
            // Has to come first: RegisterCallbacks dereferences inGameUI and playerManager, and
            // both are set to null just below.
            RegisterCallbacks(false);
            
            this.inGameUI.UnloadContent();                      this.inGameUI       = null;
            this.canvas.UnloadContent();                        this.canvas         = null;
            this.playerManager.UnloadContent();                 this.playerManager  = null;
            this.enemiesManager.UnloadContent();                this.enemiesManager = null;
            this.particleSystemManager.UnloadContent();         this.particleSystemManager = null;
            this.camera.UnloadContent();                        this.camera         = null;
            this.profilerRenderer                               = null;
            this.setupInfo                                      = null;


            // Pairs with the Create in the constructor. After this, MetricsManager.Instance cannot
            // be relied on.
            Logic.Metrics.MetricsManager.Destroy();
        }

        /// <summary>
        /// Removing a handler through a freshly built delegate works because C# delegate equality
        /// compares the target and the method. The loop reads NumPlayers each time, so the player
        /// count has to be the same on registering and unregistering for every handler to come off.
        /// </summary>
        private void RegisterCallbacks(bool register)
        {
            if (register)
            {
                this.inGameUI.GoBackToMenu          += new InGameScreensDelegate(OnGoBackToMenu);
                this.inGameUI.RestartLevel          += new InGameScreensDelegate(OnRestartLevel);
                this.inGameUI.PlayNextLevel         += new InGameScreensDelegate(OnPlayNextLevel);
                this.inGameUI.ChapterFinished       += new InGameScreensDelegate(OnChapterFinished);

                for (int i = 0; i < playerManager.NumPlayers; i++)
                {
                    this.playerManager.GetPlayer(i).TimeIncreasedEvent += new TimeIncreaseDelegate(OnIncreaseTimeLeft);
                }
            }
            else
            {
                this.inGameUI.GoBackToMenu          -= new InGameScreensDelegate(OnGoBackToMenu);
                this.inGameUI.RestartLevel          -= new InGameScreensDelegate(OnRestartLevel);
                this.inGameUI.PlayNextLevel         -= new InGameScreensDelegate(OnPlayNextLevel);
                this.inGameUI.ChapterFinished       -= new InGameScreensDelegate(OnChapterFinished);

                for (int i = 0; i < playerManager.NumPlayers; i++)
                {
                    this.playerManager.GetPlayer(i).TimeIncreasedEvent -= new TimeIncreaseDelegate(OnIncreaseTimeLeft);
                }
            }
        }

        /// <summary>
        /// The finishing check runs before this frame's update, so it judges the state left by the
        /// previous frame.
        /// </summary>
        public void Update(float deltaTime)
        {
            Profiler.Instance.StartProfiling("SyrovioGame Update()");
            
            // Check game finishing conditions.
            CheckGameFinishingConditions();            


            if (runInMultithread)
            {
                MultiThreadUpdate(deltaTime);
            }
            else
            {
                SingleThreadUpdate(deltaTime);
            }            


            Profiler.Instance.EndProfiling("SyrovioGame Update()");
        }

        /// <summary>
        /// Clears to the canvas colour, then draws the canvas, players, enemies, particles and
        /// finally the UI. Enemies are told whether the UI is still in WaitingToStart.
        /// </summary>
        public void Render(float deltaTime)
        {
            Profiler.Instance.StartProfiling("SyrovioGame Render()");
            
            Graphics.Clear(canvas.BackgroundColor);

            // Game Rendering.
            canvas.Render(deltaTime);
            playerManager.Render(deltaTime);

            bool renderForInstructions = (this.InGameUI.CurrentState == InGameUI.State.WaitingToStart);
            enemiesManager.Render(deltaTime, renderForInstructions);
            particleSystemManager.Render(deltaTime);

            // UI Rendering.
            inGameUI.Render(deltaTime);

            Profiler.Instance.EndProfiling("SyrovioGame Render()");
        }


        /// <summary>
        /// The profiler parameters are set again on every call, before it draws. EnableDebugRender
        /// then adds each part's own debug drawing.
        /// </summary>
        public void DebugRender()
        {
            if (DebugRenderProfiler) 
            {
                profilerRenderer.Parameters.Metrics = ProfilerMetrics.AverageTime;
                profilerRenderer.Parameters.YOffset = -0.1f;
                
                profilerRenderer.Render(Drawer);
            }

            if (EnableDebugRender)
            {
                playerManager.DebugRender();
                enemiesManager.DebugRender();
                canvas.DebugRender();
                particleSystemManager.DebugRender(Drawer);
                inGameUI.DebugRender();            
            }
        }



        #region State Access

        /// <summary>
        /// Acts only while the UI is in Playing and passes on the user's input type. In any other
        /// state the call does nothing.
        /// </summary>
        public void PauseGame()
        {
            if (inGameUI.CurrentState == InGameUI.State.Playing)
            {
                inGameUI.SetPause(true, this.setupInfo.User.InputType);
            }
        }

        #endregion State Access

        /// <summary>
        /// Singlethread update.
        /// </summary>
        /// <param name="deltaTime"></param>
        protected void SingleThreadUpdate(float deltaTime)
        {
            // The UI is updated first so that its DeltaTimeMultiplier is current. For example,
            // 0.016 × 0.5 = 0.008 becomes the frame time for everything below.
            inGameUI.Update(deltaTime);
            
            // Consider UI & Slowdown Coin.
            deltaTime *= inGameUI.DeltaTimeMultiplier;

            // Store game time elapsed for the current gametick frame.
            // This deltaTime will be the same as we have synchronized!
            lastTickDeltaTime = deltaTime;

            Profiler.Instance.StartProfiling("Update Players");
            // Input and movement for the players stop while the game is paused or finished.
            // AsyncUpdate still runs in both cases.
            if (!inGameUI.Paused && !inGameUI.GameFinished)
            {
                playerManager.UpdateInputs(deltaTime);
                playerManager.Update(deltaTime);
            }
            playerManager.AsyncUpdate(deltaTime);
            Profiler.Instance.EndProfiling("Update Players");

            // Consider Slowdown Power Up.
            float enemiesDeltaTime = deltaTime * enemiesManager.SlowDownPowerUpTimeMultiplier;
            // Enemies run on the power-up scaled time. For example, 0.008 × 0.5 gives 0.004.
            enemiesManager.Update(enemiesDeltaTime);
            enemiesManager.AsyncUpdate(enemiesDeltaTime);


            // NOTE: all updates checking enemies (lines, endpoints, ...) HAVE TO BE after the enemies and portions update!
            canvas.Update(deltaTime);
            canvas.AsyncUpdate(deltaTime);


            // Runs after the canvas, so it sees this frame's player and canvas state.
            camera.Update(deltaTime);


            // NOTE: Update again the particle positions since enemies/lines/etc... positions could have changed.
            particleSystemManager.Update(enemiesDeltaTime);
        }

        /// <summary>
        /// Multithread update.
        /// </summary>
        /// <param name="deltaTime"></param>
        protected void MultiThreadUpdate(float deltaTime)
        {
            // Applies the same UI scaling as the sequential path before it stores the frame time.
            inGameUI.Update(deltaTime);
            
            // Consider UI & Slowdown Coin.
            deltaTime *= inGameUI.DeltaTimeMultiplier;

            // Store game time elapsed for the current gametick frame.
            // This deltaTime will be the same as we have synchronized!
            lastTickDeltaTime = deltaTime;

            // Add tasks to be executed in secondary thread.
            finishedUpdatingEnemies   = false;
            // The flags are cleared before any task is queued, so a flag left over from the last
            // frame cannot end the wait early.
            finishedUpdatingCanvas    = false;
            finishedUpdatingParticles = false;

            // As in the single-threaded path, the canvas runs after players and enemies have
            // finished updating.
            ParallelUtils.AddTask(UpdatePlayerAndEnemies, 0);
            // Players, enemies and particles start together. Meanwhile the camera updates on the
            // calling thread.
            ParallelUtils.AddTask(UpdateParticles, 2);

            // Do the camera update in the main thread.
            camera.Update(deltaTime);

            // The canvas task is queued only after players and enemies report done, which keeps
            // the canvas after them, as in the sequential path.
            while (!finishedUpdatingEnemies)
            {
                // Sleep(0) gives up the rest of this time slice to other ready threads while the
                // loop waits.
                System.Threading.Thread.Sleep(0);
            }
            ParallelUtils.AddTask(UpdateCanvas, 1);

            // Wait until the secondary thread worked its way.
            while ((!finishedUpdatingEnemies) || 
                   (!finishedUpdatingCanvas) ||
                   (!finishedUpdatingParticles))
            {
                // Waits for all three tasks, so nothing below overlaps with worker code.
                System.Threading.Thread.Sleep(0);
            }

            // Again, Non-safe threaded routines should be done here.
            playerManager.AsyncUpdate(deltaTime);
            // Enemies get the power-up scaled time, as in the single-threaded path.
            enemiesManager.AsyncUpdate(deltaTime * enemiesManager.SlowDownPowerUpTimeMultiplier);
            // The Async updates run on the calling thread, in the same order as the sequential
            // path. In this path the particles update alongside players, enemies and canvas rather
            // than after them.
            canvas.AsyncUpdate(deltaTime);

            // NOTE: all updates checking enemies (lines, endpoints, ...) HAVE TO BE after the enemies and portions update!
        }

        /// <summary>
        /// Runs as a queued task. It keeps the same pause/finish guard as the sequential path and
        /// reads the shared frame time.
        /// </summary>
        protected void UpdatePlayerAndEnemies()
        {
            if (!inGameUI.Paused && !inGameUI.GameFinished)
            {
                playerManager.UpdateInputs(lastTickDeltaTime);
                playerManager.Update(lastTickDeltaTime);
            }

            // Consider Slowdown Power Up.
            float enemiesDeltaTime = lastTickDeltaTime * enemiesManager.SlowDownPowerUpTimeMultiplier;
            enemiesManager.Update(enemiesDeltaTime);

            // Set only after both updates, so the calling thread goes on to queue the canvas only
            // when they are complete.
            finishedUpdatingEnemies = true;
        }

        protected void UpdateCanvas()
        {
            canvas.Update(lastTickDeltaTime);            
            finishedUpdatingCanvas = true;
        }

        protected void UpdateParticles()
        {
            // Consider Slowdown Power Up.
            float enemiesDeltaTime = lastTickDeltaTime * enemiesManager.SlowDownPowerUpTimeMultiplier;
            // Particles use the enemies' scaled time, as they do in the sequential path.
            particleSystemManager.Update(enemiesDeltaTime);
            finishedUpdatingParticles = true;
        }
        
        /// <summary>
        /// Tutorials never finish here. In other modes the check runs only while the UI is in
        /// Playing, and any unlisted game type falls back to the normal conditions.
        /// </summary>
        protected void CheckGameFinishingConditions()
        {
            if (setupInfo.IsTutorial) return;

            if (inGameUI.CurrentState == InGameUI.State.Playing)
            {
                switch (GameType)
                {
                    case GameType.NormalGame:
                        CheckNormalGameFinishingConditions();
                        break;

                    case GameType.TimeTrial:
                        CheckTimeTrialGameFinishingConditions();
                        break;

                    case GameType.CoinsGame:
                        CheckCoinsGameFinishingConditions();
                        break;

                    default:
                        CheckNormalGameFinishingConditions();
                        break;
                }
            }
        }

        private void CheckNormalGameFinishingConditions()
        {
            LevelFinishCondition finishingCondition = setupInfo.Level.FinishingCondition;
            switch (finishingCondition)
            {
                case LevelFinishCondition.PercentageFilled:
                    {
                        // Total check.
                        float uncoveredPercentage = 1.0f - ((float)canvas.UncoveredArea / (float)canvas.TotalArea);
                        // The value is one minus the uncovered share, which is the share that is
                        // covered. With 300 of 1000 uncovered it is 0.7, which wins if the level
                        // needs 0.7.
                        if (uncoveredPercentage >= canvas.PercentageNeededToFinishLevel) 
                        {
                            inGameUI.WinGame();
                        }
                    }
                    break;
                case LevelFinishCondition.KillAllEnemies:
                    {
                        // Waits until the enemies manager reaches Playing, so the level cannot be
                        // won before enemies exist.
                        if (enemiesManager.CurrState == EnemiesManager.State.Playing)
                        {
                            if (enemiesManager.NumActiveEnemiesAlive == 0)
                            {
                                inGameUI.WinGame();
                            }
                        }
                        break;
                    }
                    case LevelFinishCondition.KillParticularEnemy:
                    {
                        if (enemiesManager.CurrState == EnemiesManager.State.Playing)
                        {
                            EnemyType enemyTypeToKill = setupInfo.Level.EnemyToKillToFinish;
                            
                            int numEnemiesAlive = 0;
                            // Counts only living enemies of the target type. A level with none of
                            // that type gets a count of 0 and is won on the first check.
                            for (int i = 0; i < enemiesManager.NumEnemies; i++)
                            {
                                BaseEnemy enemy = enemiesManager.GetEnemy(i);
                                if (enemy.Type == enemyTypeToKill && !enemy.Dead)
                                {
                                    ++numEnemiesAlive;
                                }                                
                            }

                            // num of enemy of a type to kill alive == 0?.
                            if (numEnemiesAlive == 0)
                            {
                                inGameUI.WinGame();
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Applies the normal win rules first. The loss branch is skipped once the UI state is
        /// Finished.
        /// </summary>
        private void CheckTimeTrialGameFinishingConditions()
        {
            CheckNormalGameFinishingConditions();

            // NOTE: time trial might also complete a level. Moreover it can also be lost!!
            if ((GameType == GameType.TimeTrial) &&
                (TimeLeft <= 0) &&
                (inGameUI.CurrentState != InGameUI.State.Finished))
            {
                inGameUI.LoseGame();
            }
        }

        private void CheckCoinsGameFinishingConditions()
        {
            if (enemiesManager.CurrState == EnemiesManager.State.Playing)
            {
                // Check you've got all the coins to win the game!
                int numCoinsAlive = 0;
                // A level with no Collectable enemies counts 0 and is won as soon as the enemies
                // manager is Playing.
                for (int i = 0; i < enemiesManager.NumEnemies; i++)
                {
                    BaseEnemy enemy = enemiesManager.GetEnemy(i);
                    if ((enemy.Type == EnemyType.Collectable) && !enemy.Dead)
                    {
                        ++numCoinsAlive;
                    }                                
                }

                // all coins taken?.
                if (numCoinsAlive == 0)
                {
                    inGameUI.WinGame();
                }
            }

        }

        #region Event Handling

        /// <summary>
        /// Going back to the menu is reported as GameFinishedEvent.
        /// </summary>
        public void OnGoBackToMenu()
        {
            if (GameFinishedEvent != null)
            {
                GameFinishedEvent(this);
            }
        }

        public void OnChapterFinished()
        {
            if (ChapterFinishedEvent != null)
            {
                ChapterFinishedEvent(this);
            }
        }

        public void OnRestartLevel()
        {
            if (RestartLevelEvent != null)
            {
                RestartLevelEvent(this);
            }
        }

        public void OnPlayNextLevel()
        {
            if (PlayNextLevelEvent != null)
            {
                PlayNextLevelEvent(this);
            }
        }

        /// <summary>
        /// Worked example: with 30 seconds left, a +10 bonus raises timeTrialTime, so TimeLeft
        /// becomes 40. Outside time trials the bonus is ignored.
        /// </summary>
        public void OnIncreaseTimeLeft(object sender, float timeInc)
        {
            // NOTE: timeInc is in seconds.
            if (setupInfo.GameType == EcoFishSetupInfo.GameType.TimeTrial)
            {
                timeTrialTime += timeInc;
            }
        }

        #endregion Event Handling
    }
}
