/*
 * Runs one play session of the fish game as a state in the game state machine. LoadContent builds
 * a 16:9 render target. Activate needs that target, because it copies its size into setupInfo
 * before it builds and loads the EcoFishGame, subscribes to the game's end events, applies
 * difficulty factors and starts the in-game music. Update, Render and PauseGame forward to the
 * game, so they are valid only between Activate and Deactivate. The end-event handlers set
 * StateFinished together with WantToRestart or GoToNextLevel, and the owner of this state reads
 * those flags to decide what comes next.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Shared.GameStateMachine;
using Logic;
using Shared.Utils;
using EcoFishSetupInfo;


namespace EcoFishGame
{
	public class EcoFishGameState : SyrovioBaseState
	{
        /// <summary>
        /// Set true only at the end of Activate and set false first thing in Deactivate; the
        /// sign-in and sign-out handlers act only while it is true.
        /// </summary>
        private bool active;
        private bool stateFinished;
        private bool contentReady;

        public override bool Active { get { return active; } }
        public override bool StateFinished { get { return stateFinished; } }
        public override bool ContentReady { get { return contentReady; } }

        /// <summary>
        /// These two flags are always written together with stateFinished by the handlers below;
        /// both false means the session ended without a restart or next-level request.
        /// </summary>
        public bool WantToRestart { get; set; }
        public bool GoToNextLevel { get; set; }


        private EcoFishGame game;
        public EcoFishGame Game { get { return game; } }

        public EcoFishGameState(GameSetupInfo setupInfo)
		{
            this.setupInfo = setupInfo;

            SpriteBatch = new SpriteBatch(Graphics);

            // The game object exists only between Activate and Deactivate.
            game = null;
		}


		public override void LoadContent(ILoadingProgressMgr loadingProgressMgr)
		{
            Log.WriteLine("Game State LoadContent()");

            //set a render target to resolution independent rendering
            Log.WriteLine("Creating final target to render to (independently of resolution)");
            // Activate reads finalRenderTarget, so this must run before it.
            CreateFinalRenderTarget();

		    NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 100f);
            Log.WriteLine("Successfully Finished Loading content for the Game State");
		}

        public override void UnloadContent()
        {
            // Activate and UpdateDifficultySettings read setupInfo, so it must be set again before
            // another activation.
            setupInfo = null;
        }

        /// <summary>
        /// Loads game object and its contained data.
        /// Initializes music and screens.
        /// </summary>
        /// <param name="loadingProgressMgr"></param>
        public override void Activate(ILoadingProgressMgr loadingProgressMgr)
        {
            Log.WriteLine("Activating Game State");

            // Progress split: building the game reports into 1–80%, game.LoadContent runs in the
            // 80–95% range, and the last steps report 95% and then 100%.
            const float gameLoadTask = 80f;
            const float gameShowAndMusicLoadtask = 95f;

            ILoadingProgressMgr nestedLoadingProgressMgr = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, 1f, gameLoadTask);

            //set screen dimensions of final target
            setupInfo.RenderTargetWidth = finalRenderTarget.Width;
            setupInfo.RenderTargetHeight = finalRenderTarget.Height;

            Log.WriteLine("Create and Load game object");
            // The game is built from a setupInfo that now carries the render target size, not the
            // back buffer size, so the size assignments above must come first.
            game = new EcoFishGame(setupInfo, nestedLoadingProgressMgr);

            nestedLoadingProgressMgr = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, gameLoadTask, gameShowAndMusicLoadtask);

            game.LoadContent();

            //register to the event that triggers when the game is finished.
            game.GameFinishedEvent += OnGameFinished;
            game.RestartLevelEvent += OnPlayLevelAgain;
            game.PlayNextLevelEvent += OnPlayNextLevel;

            // A finished chapter takes the same path as a finished game: the state ends with both
            // restart and next-level flags cleared.
            game.ChapterFinishedEvent += OnGameFinished;

            // Clears any outcome left from an earlier session before the new one can run.
            stateFinished = false;
            WantToRestart = false;
            GoToNextLevel = false;

            UpdateDifficultySettings();

            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, gameShowAndMusicLoadtask);
            Log.WriteLine("Play in-game Music");
            MusicSelector.Instance.PlayInGameMusic();


            // Forces a full collection while loading progress is still on screen, before gameplay
            // starts.
            System.GC.Collect();

            active = true;
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 100f);
            Log.WriteLine("Finished activating Game State");
        }

        /// <summary>
        /// Unload screens.
        /// </summary>
        /// <param name="loadingProgressMgr"></param>
        public override void Deactivate(ILoadingProgressMgr loadingProgressMgr)
        {
            // Cleared before teardown so that sign-in and sign-out events arriving now are
            // ignored.
            active = false;

            // Mirrors the subscriptions made in Activate, so the discarded game keeps no
            // references to this state.
            game.GameFinishedEvent -= OnGameFinished;
            game.RestartLevelEvent -= OnPlayLevelAgain;
            game.PlayNextLevelEvent -= OnPlayNextLevel;

            game.ChapterFinishedEvent -= OnGameFinished;

            game.UnloadContent();
            game = null;

            Log.WriteLine("Game State Successfully Deactivated");
        }

		public override void Update(GameTime gameTime)
		{
            float elapsedInSecs = (float)gameTime.ElapsedGameTime.TotalSeconds;
			game.Update(elapsedInSecs);
		}

        public override void Render(float timeElapsedInSecs)
        {
            game.Render(timeElapsedInSecs);
        }

        /// <summary>
        /// Difficulty-related initializations.
        /// </summary>
        private void UpdateDifficultySettings()
        {
            // The difficulty enum's numeric value indexes three parallel tables, so it must lie
            // within each table's bounds.
            int difficultyIndex = (int)setupInfo.User.Options.Difficulty;

            // These are static members, so the factors apply to every enemy, player and enemies
            // manager until the next activation.
            BaseEnemy.SpeedFactor = GameDifficultySettings.EnemiesSpeedFactor[difficultyIndex];
            Player.PlayerRewindSpeed = GameDifficultySettings.RewindSpeedFactor[difficultyIndex];
            EnemiesManager.RespawnTimeFactor = GameDifficultySettings.RespawnTimeFactor[difficultyIndex];

            // Player speed is reset to 1 on every activation, whatever the difficulty.
            Player.PlayerSpeedFactor = 1;
        }

        protected override void CreateFinalRenderTarget()
        {
            PresentationParameters pp = Graphics.PresentationParameters;

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;

            // Example: a 1280x1024 back buffer has ratio 1.25, below 16:9, so height becomes
            // (int)(1280 * 9/16) = 720, giving 1280x720; at 2560x1080 (ratio 2.37) width becomes
            // (int)(1080 * 16/9) = 1920.
            float ratio = width / (float)height;
            float _16_9Ratio = 16f / 9f;

            // The 0.01 tolerance keeps near-16:9 sizes untouched, e.g. 1366x768 (ratio 1.7786).
            if ((Math.Abs(_16_9Ratio - ratio) > 0.01f))
            {
                //make render target to be 16:9 ratio
                if (_16_9Ratio > ratio)
                {
                    //render target must be wider
                    height = (int)(width * (1f / _16_9Ratio));
                }
                else
                {
                    //render target must be taller
                    width = (int)(height * _16_9Ratio);
                }
            }

            // The target has no mipmaps, uses the back buffer's surface format and has a 24-bit
            // depth buffer with an 8-bit stencil.
            finalRenderTarget = new RenderTarget2D(
                Graphics,
                width,
                height,
                false,
                pp.BackBufferFormat,
                DepthFormat.Depth24Stencil8);
        }

        public void PauseGame()
        {
            game.PauseGame();
        }

        
        public void OnSignedIn(object sender, SignedInEventArgs args)
        {
            // Matches only when the gamer's PlayerIndex and User.InputType have the same numeric
            // value; the session then ends as a menu quit that returns to the main menu.
            if (active && (int)args.Gamer.PlayerIndex == (int)User.InputType)
            {
                setupInfo.GameFinishedInfo.FinishReason = GameFinishReason.QuitThroughMenu;
                setupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.MainMenu;
                OnGameFinished(this);
            }
        }

        public void OnSignedOut(object sender, SignedOutEventArgs args)
        {
            if (active && (int)args.Gamer.PlayerIndex == (int)User.InputType)
            {
                setupInfo.GameFinishedInfo.FinishReason = GameFinishReason.QuitThroughMenu;
                setupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.MainMenu;
                OnGameFinished(this);
            }
        }

        /// <summary>
        /// Also called from the sign-in and sign-out handlers and the chapter-finished event, not
        /// only at game end.
        /// </summary>
        public void OnGameFinished(object sender)
        {
            WantToRestart = false;
            GoToNextLevel = false;
            stateFinished = true;
        }

        public void OnPlayLevelAgain(object sender)
        {
            WantToRestart = true;
            GoToNextLevel = false;
            stateFinished = true;
        }

        public void OnPlayNextLevel(object sender)
        {
            WantToRestart = false;
            GoToNextLevel = true;
            stateFinished = true;
        }

        
    }
}
