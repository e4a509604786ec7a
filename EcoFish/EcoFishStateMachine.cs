using System;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Shared.GameStateMachine;
using Shared.Input;

using EcoFishSetupInfo;
using EcoFishFrontend;
using EcoFishGame;
using Graphics;
using Shared.Graphics;
using Shared.Particles;
using Shared.Utils;
using EcoFish.Achievements;

namespace EcoFish
{
    /// <summary>
    /// Top-level flow between the menu and game states; each state switch loads on a background
    /// worker while the loading screen runs.
    /// </summary>
    public class EcoFishStateMachine : GameStateMachine
    {
        public GameSetupInfo GameSetupInfo
        {
            get { return gameSetupInfo; }
        }

        /// <summary>
        /// While true, Update and Render go only to the loading screen, never to the states.
        /// </summary>
        public bool Loading { get { return loading; } }
        
        #region Protected data

        private EcoFish game;
        private GameSetupInfo gameSetupInfo;
        private BackgroundWorker worker;

        private bool loading = false;
        private LoadingScreen loadingScreen;

        private EcoFishGameState gameState;
        private EcoFishFrontendState menuState;

        private ILoadingProgressMgr loadingProgressMgr;

        #endregion

        /// <summary>
        /// The constructor for the main state machine. Doesn't do much...
        /// </summary>
        public EcoFishStateMachine(EcoFish game) : base()
        {
            this.game = game;
        }

        /// <summary>
        /// Used to initialize the state loading system, and create all our 
        /// screens and states.
        /// </summary>
        public override void LoadContent(ILoadingProgressMgr progressMgr)
        {
            // Create the setup info that gets passed to all the GameStates:
            gameSetupInfo = CreateGameSetupInfo();

            // Create the game states:
            gameState = new EcoFishGameState(gameSetupInfo);
            menuState = new EcoFishFrontendState(gameSetupInfo);

            // Lets the menu hand the loaded user to the game object.
            menuState.UserLoadedEvent += OnUserLoaded;

            // Now add the states to the state machine:
            AddState(gameState);
            // Order matters: LoadStatesResources loads states[0] and states[1] by index, so the
            // game state comes first.
            AddState(menuState);

            // Now we can create a loading progress screen:
            Rectangle wndRect = new Rectangle(0, 0,
                game.GraphicsDevice.PresentationParameters.BackBufferWidth,
                game.GraphicsDevice.PresentationParameters.BackBufferHeight);

            loadingProgressMgr = new NestedLoadingProgressMgr();
            loadingScreen = new LoadingScreen(gameSetupInfo, new SpriteBatch(gameSetupInfo.Graphics), wndRect, loadingProgressMgr);

            // Loading screen resources are loaded here on the calling thread, before any
            // background work starts.
            loadingScreen.LoadResources();

            loading = true;
            loadingScreen.Activate(InputType.None);

            // start the loading of our state screen's resources.
            worker = new BackgroundWorker();
            worker.DoWork += LoadStatesResources;
            worker.RunWorkerCompleted += FinishedLoadingStatesResources;
            // Descriptors, levels and state content load off the main thread; its completion
            // handler then switches to the menu.
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Executed when the state machine is about to be shutdown.
        /// </summary>
        public override void UnloadContent()
        {
            // Call base method of base class
            base.UnloadContent();
        }
        
        /// <summary>
        /// Updates all the current state or screen of the machine.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!loading)
            {
                // Update the base class, which will update the current state
                // of the of the machine.
                base.Update(gameTime);

                CheckActiveStateFinished();
            }
            else
            {
                // Only the loading screen advances during a load, fed by the background worker's
                // progress.
                loadingScreen.Update((float)(gameTime.ElapsedGameTime.TotalSeconds));
            }
        }

        /// <summary>
        /// Calls the parent's method Render() to draw the current State or
        /// screen.
        /// </summary>
        public override void Render(float elapsedTimeInSecs)
        {
            if (!loading)
            {
                base.Render(elapsedTimeInSecs);
            }
            else
            {
                loadingScreen.Render(elapsedTimeInSecs);
            }
        }

        /// <summary>
        /// Check if the current state has finished and needs to move along.
        /// </summary>
        protected virtual void CheckActiveStateFinished()
        {
            // Checked every frame once loading is done; a finished state picks what comes next.
            if (activeState.StateFinished)
            {
                // The menu state isn't expected to change out, except to the quit game:
                if (activeState == menuState)
                {
                    // Leaving the menu always starts a game unless quit was chosen.
                    if (!menuState.QuitGame)
                        ChangeState(gameState, loadingProgressMgr);
                    else
                        game.Quit();
                }
                else
                {
                    // Otherwise the game has either ended, or been reset. So why don't 
                    // we assume that going back to the menu is the best bet..?

                    if (gameState.WantToRestart)
                    {
                        RestartCurrentState();
                    }
                    else if (gameState.GoToNextLevel)
                    {
                        GoToNextLevel();
                    }
                    else
                    {
                        ChangeState(menuState, loadingProgressMgr);
                    }
                }
            }
        }

        /// <summary>
        /// Create the initial <code>GameSetupInfo</code> structure to be passed
        /// into all the States and initialized them.
        /// </summary>
        /// <returns>The basic game setup info needed to start a game.</returns>
        public GameSetupInfo CreateGameSetupInfo()
        {
            // Have to initialize any fields that should be given to all states:
            GameSetupInfo setupInfo = new GameSetupInfo();
            setupInfo.Graphics = game.GraphicsDevice;
            setupInfo.Content = game.Content;
            setupInfo.Drawer = game.Drawer;
            setupInfo.InputManager = game.InputManager;
            // Fixed 1280x720 render target, independent of the back buffer size used for the
            // loading screen.
            setupInfo.RenderTargetWidth = GameConstants.NativeGameWidth;
            setupInfo.RenderTargetHeight = GameConstants.NativeGameHeight;
            setupInfo.NumPlayers = 1;
            // Empty until a level is chosen; GoToNextLevel overwrites it.
            setupInfo.LevelName = "";

            return setupInfo;
        }
        
        protected void RestartCurrentState()
        {
            // Reactivating the same state deactivates and then activates it again, reloading the
            // level.
            ChangeState(activeState, loadingProgressMgr);
        }

        protected void GoToNextLevel()
        {
            int currLevelIndex, lastLevelIndex;
            GetCurrentAndLastLevelIndex(out currLevelIndex, out lastLevelIndex);

            // A negative index means the current level wasn't found; the last index means no next
            // level. Both return to the menu.
            if (currLevelIndex < 0 || currLevelIndex >= lastLevelIndex)
            {
                // Didn't find the next level or there's no next level. Go to the menu.
                ChangeState(menuState, loadingProgressMgr);
            }
            else
            {
                // The next level name goes into the shared setup info, which the game state reads
                // when activated.
                gameSetupInfo.LevelName = GetNextLevelName(currLevelIndex);

                // Give back the new level to the game state to play:
                ChangeState(gameState, loadingProgressMgr);
            }
        }

        protected void GetCurrentAndLastLevelIndex(out int currLevelIndex, out int lastLevelIndex)
        {
            LevelManager levelMgr = LevelManager.Instance;
            if (gameSetupInfo.GameType == GameType.CoinsGame)
                currLevelIndex = levelMgr.GetCoinsGameLevelIndex(gameSetupInfo.LevelName);
            else
                currLevelIndex = levelMgr.GetNormalGameLevelIndex(gameSetupInfo.LevelName);

            if (gameSetupInfo.GameType == GameType.CoinsGame)
                lastLevelIndex = levelMgr.CoinsGameLevels.Count - 1;
            else
                lastLevelIndex = levelMgr.NormalGameLevels.Count - 1;
        }

        /// <summary>
        /// Returns an empty string when there is no next level; GoToNextLevel has already checked
        /// for that.
        /// </summary>
        protected string GetNextLevelName(int currLevelIndex)
        {
            LevelManager levelMgr = LevelManager.Instance;

            string nextLevelName = "";
            if (gameSetupInfo.GameType == GameType.CoinsGame)
            {
                // Coins game level transition
                if (currLevelIndex < levelMgr.CoinsGameLevels.Count - 1)
                    nextLevelName = levelMgr.CoinsGameLevels[currLevelIndex + 1].Name;
            }
            else
            {
                // Normal game level transition
                if (currLevelIndex < levelMgr.NormalGameLevels.Count - 1)
                    nextLevelName = levelMgr.NormalGameLevels[currLevelIndex + 1].Name;
            }
            return nextLevelName;
        }

        public override void ChangeState(IGameState newActiveState, ILoadingProgressMgr loadingProgressMgr)
        {
            // Achievements load lazily on the first state change.
            if (!AchievementsManager.AchievementsMgrInstance.AchievementsReady)
                AchievementsManager.AchievementsMgrInstance.Load();

            // Leaving the game state, including a restart or next level, counts as a finished game
            // for achievements.
            if (activeState == gameState)
                AchievementsManager.AchievementsMgrInstance.NotifyGameFinished(gameState.Game);

            // If there is an active state, make it deactivate and deallocate
            if (activeState != null)
                activeState.Deactivate(loadingProgressMgr);

            // Change to the new state and start it asynchronously:
            activeState = newActiveState;
            // A null new state only deactivates the old one and never enters loading.
            if (activeState != null)
            {
                // Create a new thread to load the ActivateNewState method, which in turn will activate
                // the state:
                loading = true;
                loadingScreen.Activate(InputType.None);

                worker = new BackgroundWorker();
                // Activation runs on a worker; the loading flag keeps Update and Render away from
                // the state until it finishes.
                worker.DoWork += ActivateNewState;
                worker.RunWorkerCompleted += NewStateFinishedActivating;
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Synchronous form of a state change: activation and its completion run on the calling
        /// thread.
        /// </summary>
        private void DoActivateNewState()
        {
            ActivateNewState(null, null);
            NewStateFinishedActivating(null, null);
            loading = false;
        }

        public void PauseGame()
        {
            if (activeState == gameState)
                gameState.PauseGame();
        }

        public void ActivateNewState(object sender, DoWorkEventArgs e)
        {
            // Activate the new state
            activeState.Activate(loadingProgressMgr);
        }

        public void NewStateFinishedActivating(object sender, RunWorkerCompletedEventArgs e)
        {
            loadingScreen.Deactivate();

            // Handlers are removed so a reused worker would not fire them twice.
            worker.DoWork -= ActivateNewState;
            worker.RunWorkerCompleted -= NewStateFinishedActivating;
            if (e != null && e.Error != null)
                throw new InvalidOperationException("State activation failed.", e.Error);
            loading = false;

            // Game start is announced only after activation has completed, so the game is set up
            // when handlers read it.
            if (activeState == gameState)
                AchievementsManager.AchievementsMgrInstance.NotifyGameStarting(gameState.Game);
        }

        #region Preload stuff

        public void LoadStatesResources(object sender, DoWorkEventArgs e)
        {
            LoadDescManagers();

            ILoadingProgressMgr subLoadingProgressMgr;

            // Load the first state's content, from 40 to 45 percent of the whole thing
            subLoadingProgressMgr = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, 40f, 45f);
            states[0].LoadContent(subLoadingProgressMgr);

            // Load the second state's content, from 45 to 100 percent of the whole thing
            subLoadingProgressMgr = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, 45f, 100f);
            states[1].LoadContent(subLoadingProgressMgr);

            // Forces the bar to 100 even if the nested loads didn't report their ends.
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 100f);
        }

        public void FinishedLoadingStatesResources(object sender, RunWorkerCompletedEventArgs e)
        {
            loadingScreen.Deactivate();
            worker.DoWork -= LoadStatesResources;
            worker.RunWorkerCompleted -= FinishedLoadingStatesResources;
            if (e.Error != null)
                throw new InvalidOperationException("Loading the state resources failed.", e.Error);

            // The first state change after the initial load always goes to the menu.
            ChangeState(menuState, loadingProgressMgr);
            
            Profiler.Instance.TickFinished();
            Profiler.Instance.LogProfilerToTTY();
        }

        private void LoadDescManagers()
        {
            Profiler.Instance.StartProfiling("Load Logic Desc Managers", Color.LightBlue);
            Profiler.Instance.StartProfiling("Load ParticleSystemDescManager", Color.LightBlue);
            // PondDesc is handed over as an extra particle pool type.
            Type[] customPools = { typeof(PondDesc) };
            ParticleSystemDescManager.Instance.Load(customPools);
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 5f);
            Profiler.Instance.EndProfiling("Load ParticleSystemDescManager");

            Profiler.Instance.StartProfiling("Load EnemyDescManager", Color.LightBlue);
            EnemyDescManager.Instance.LoadEnemyDescs();
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 10f);
            Profiler.Instance.EndProfiling("Load EnemyDescManager");

            Profiler.Instance.StartProfiling("Load LevelManager", Color.LightBlue);
            RewardsSetupInfo.Instance.Load();
            // Rewards are loaded before the levels.
            LevelManager.Instance.LoadAllLevels();
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 15f);
            Profiler.Instance.EndProfiling("Load LevelManager");    
    
            Profiler.Instance.StartProfiling("CreatePlainTexture", Color.LightBlue);
            PlainColorTexture.CreatePlainTexture(game.GraphicsDevice);
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 25f);
            Profiler.Instance.EndProfiling("CreatePlainTexture");
            
            Profiler.Instance.StartProfiling("GenerateSharedMegaTextures", Color.LightBlue);
            SharedMegaTextures.GenerateSharedMegaTextures(game.GraphicsDevice);
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 35f);
            Profiler.Instance.EndProfiling("GenerateSharedMegaTextures");
            
            // Player info is read last, after the shared textures.
            gameSetupInfo.PlayerSetupInfo = PlayerSetupInfo.LoadPlayerInfo();
            Profiler.Instance.EndProfiling("Load Logic Desc Managers");
        }

        #endregion

        #region Event Handlers

        public void OnUserLoaded(EcoFishScreen sender)
        {
            game.OnUserLoaded(gameSetupInfo.User);
        }

        #endregion
    }
}
