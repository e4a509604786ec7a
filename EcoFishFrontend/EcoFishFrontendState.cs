#region File Description
//-----------------------------------------------------------------------------
// EcoFishFrontend.cs
// Code for EcoFish's front end state, to control the different screens
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Shared.GameStateMachine;
using Shared.GUI2D;
using Shared.Input;
using Shared.Utils;
using EcoFishSetupInfo;
using Logic;        //EcoFish's logic namespace
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace EcoFishFrontend
{
    /// <summary>
    /// Class to control the front end state of EcoFish
    /// </summary>
    public class EcoFishFrontendState : SyrovioBaseState
    {
        #region Screen Types Enum
        /// <summary>
        /// Enum with the different screens there are in this state
        /// </summary>
        public enum ScreenTypes
        {
            CompanyLogoScreen,
            InitialScreen,
            ConfirmQuit,
            GoodByeScreen,
            GraphicsSettingsChangedMsg,
            MainMenu,
            GameModeScreen,
            NormalLevelSelect,
            CoinsLevelSelect,
            MapSelect,
            OptionsScreen,
            ExtrasScreen,             
            CreditsScreen, 
            ChapterStoryScreen,
            PostcardScreen,
            EnemyInfoPageScreen,
            SurvivalChapterFinishedScreen,
            StartTutorialScreen,
            StoryRewardsScreen,
            PostcardsRewardsScreen,
            EnemyInfoRewardsScreen,
            ShopMainScreen,
            ShopItemsScreen,
            ConfigurePlayerScreen,
            ConfirmResetProgressScreen,
            /// <summary>
            /// Screen values double as indices into the screens array, which is sized from
            /// NumScreens. A new screen must go before this value and needs an entry created in
            /// LoadContent, or the lookups and casts in RegisterCallbacks will fail.
            /// </summary>
            NumScreens          //Always keep this the last value
        };
        #endregion

        #region State Variables
        // Members to check state of this object
        private bool active = false;
        private bool stateFinished = false;
        private bool contentReady = false;

        //Wether is the first time the person has gone to the tutorial
        private bool needToRunTutorialBeforeGame = false;
        private bool wentToTutorialFromAdventureGame = false;

        // Scene to draw in the loopy background
        private SimpleBgScene background;

        // Each screen/menu the player will see, corresponding to each tutorial step
        private EcoFishScreen [] screens;                       //List of all the screens

        // Reference to the active screen, so we dont have to search for it in the array
        // All objects that hold a reference to this one should always be destroyed before.  
        // Otherwise they will throw a nullpointer exception.            
        private EcoFishScreen activeScreen;

        // Reference to the next screen to display once the current screen has deactivated
        private EcoFishScreen nextScreen;


        // EcoFish returns the status to continue execution, so it can
        // carry on executing the original state or exit the game
        public override bool Active
        {
            get
            {
                return active;
            }
        }

        public override bool StateFinished 
        { 
            get 
            { 
                return stateFinished; 
            } 
        }

        public override bool ContentReady 
        { 
            get 
            { 
                return contentReady; 
            } 
        }

        //Returns the background scene reference
        public SimpleBgScene Background
        {
            get { return background; }
        }

        //Returns the active screen
        public EcoFishScreen ActiveScreen
        {
            get
            {
                return activeScreen;
            }
        }

        /// <summary>
        /// Wether the user pressed exit during the frontend state (true) or pressed play (false)
        /// </summary>
        public bool QuitGame 
        { 
            get;
            private set;
        }


        /// <summary>
        /// To force the frontend to start at an specific screen
        /// </summary>
        private int forceStartScreenIndex = -1;
        public int ForceStartScreenIndex
        {
            get
            {
                return forceStartScreenIndex;
            }
            set
            {
                forceStartScreenIndex = value;
            }
        }

        /// <summary>
        /// Index of the active screen in the list of screens, or -1 if it is not in it
        /// </summary>
        public int ActiveScreenIndex
        {
            get
            {
                for (int i = 0; i < screens.Length; i++)
                {
                    if (activeScreen == screens[i])
                        return i;
                }
                return -1;
            }
        }
        #endregion

        #region Public Methods
        public EcoFishFrontendState(GameSetupInfo setupInfo)
            : base()
        {
            Log.WriteLine("Constructor for the front end state");
            this.setupInfo = setupInfo as EcoFishSetupInfo.GameSetupInfo;
            this.SpriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(Graphics);

            QuitGame = false;

            Log.WriteLine("Successfully finished the FrontEndState constructor");
        }

        public override void LoadContent(ILoadingProgressMgr loadingProgressMgr)
        {
            Log.WriteLine("Loading Content for FrontEndState");

            //Profile our operation
            Profiler.Instance.StartProfiling("SyrovioFrontendScene.LoadContent", Microsoft.Xna.Framework.Color.LightBlue);

            //Load the GUI sound effects
            Log.WriteLine("Loading the GUI sounds");
            GUISounds.LoadDefaultGUISounds(setupInfo.Content);

            // Create a RenderTarget2D onto which we will render the scene.  We
            // will then use this as a texture to render to the backbuffer with
            // an appropriate aspect ratio.
            Log.WriteLine("Creating final target to render to (independently of resolution)");
            CreateFinalRenderTarget();
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 10);

            //Create the screens
            //Make the screen take the entire back buffer of the device
            Microsoft.Xna.Framework.Rectangle FullScreen = new Microsoft.Xna.Framework.Rectangle(0, 0, Graphics.PresentationParameters.BackBufferWidth, Graphics.PresentationParameters.BackBufferHeight);

            //Background scene
            ILoadingProgressMgr topProgressMgr = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, 10, 50);
            background = new SimpleBgScene(setupInfo, FullScreen);

            Log.WriteLine("Creating all the screens for the front end state");
            // The array has one slot per ScreenTypes value. Slots that are not filled stay null,
            // which is why the resource loop below skips nulls. Activate and RegisterCallbacks
            // index the slots directly, though, so each screen they use must be created here.
            screens = new EcoFishScreen[(int)ScreenTypes.NumScreens];
            screens[(int)ScreenTypes.CompanyLogoScreen] = new CompanyLogoScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.MainMenu] = new MainMenuScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.GameModeScreen] = new GameModeScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.NormalLevelSelect] = new LevelSelectScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background, GameType.NormalGame);            
            screens[(int)ScreenTypes.CoinsLevelSelect] = new LevelSelectScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background, GameType.CoinsGame);            
            screens[(int)ScreenTypes.MapSelect] = new MapSelectScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.OptionsScreen] = new OptionsScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.StartTutorialScreen] = new StartTutorialScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, background, setupInfo);
            screens[(int)ScreenTypes.ExtrasScreen] = new ExtrasScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.StoryRewardsScreen] = new StoryRewardsScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.PostcardsRewardsScreen] = new PostcardsRewardsScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.EnemyInfoRewardsScreen] = new EnemiesInfoRewardsScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.ShopMainScreen] = new ShopMainScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.ShopItemsScreen] = new ShopItemsScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.ConfigurePlayerScreen] = new ConfigurePlayerScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.CreditsScreen] = new CreditsScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.ChapterStoryScreen] = new ChapterStoryScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.PostcardScreen] = new PostcardScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.EnemyInfoPageScreen] = new EnemyInfoPageScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.SurvivalChapterFinishedScreen] = new SurvivalChapterFinishedScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.ConfirmResetProgressScreen] = new ConfirmResetProgressScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.InitialScreen] = new InitialScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);            
            screens[(int)ScreenTypes.ConfirmQuit] = new ConfirmExitScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.GoodByeScreen] = new GoodByeScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);
            screens[(int)ScreenTypes.GraphicsSettingsChangedMsg] = new GraphicsSettingsChangedMsgScreen(Content, Graphics, SpriteBatch, InputManager, FullScreen, setupInfo, background);

            // Initially, no screen is active
            activeScreen = null;

            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 55);

            
            // The background is loaded before the screens, because every screen was built with a
            // reference to it.
            background.LoadContent();

            //Load the resources for all the screens
            topProgressMgr = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, 60, 100);
            Profiler.Instance.StartProfiling("FrontendScene.Screens.LoadResources", Microsoft.Xna.Framework.Color.LightBlue);
            Log.WriteLine("Loading Content for the different screens");
            for(int i = 0; i < screens.Length; i++)
            {
                if (screens[i] != null)
                {
                    Profiler.Instance.StartProfiling("["+screens[i].Name+"].LoadResources()", Microsoft.Xna.Framework.Color.LightBlue);
                    screens[i].LoadResources();
                    Profiler.Instance.EndProfiling("[" + screens[i].Name + "].LoadResources()");
                }
                // The progress counts every slot, including null ones, so that it ends at exactly
                // 100. For example, with 25 slots, slot index 4 reports (5 * 100) / 25 = 20
                // percent of the 60 to 100 range.
                NestedLoadingProgressMgr.ReportPercentage(topProgressMgr, (((i + 1) * 100.0f) / screens.Length));
            }
            Profiler.Instance.EndProfiling("FrontendScene.Screens.LoadResources");

            Log.WriteLine("Loading Content for the Front End background Scene");
            // The content is flagged as ready only after every screen has loaded its resources.
            contentReady = true;
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 100);

            //Stop profiling
            Profiler.Instance.EndProfiling("SyrovioFrontendScene.LoadContent");


            Log.WriteLine("Successfully finished loading content");
        }


        public override void UnloadContent()
        {
            // The screens array is cleared without unhooking their events.
            // RegisterCallbacks(false) must run before this, which Deactivate does. Once this has
            // run, Activate cannot be used again until LoadContent runs.
            screens = null;
            activeScreen = null;            
            if(background != null)
                background.UnloadContent();
            background = null;
            SpriteBatch = null;
            setupInfo = null;
        }

        //Event for when the active screen has loaded the user info
        public event ScreenEventDelegate UserLoadedEvent;


        public override void Activate(ILoadingProgressMgr loadingProgressMgr)
        {
            this.stateFinished = false;


            if(loadingProgressMgr != null)
                loadingProgressMgr.FinishPercentage = 1.0f;


            //Play frontend music
            PlayFrontendMusic();
            //Set up the render target to the right resolution if everything worked fine
            setupInfo.RenderTargetWidth = GameConstants.NativeGameWidth;
            setupInfo.RenderTargetHeight = GameConstants.NativeGameHeight;

            // Always show the company logo unless the user came here from the game level select
            int startScreenIndex = forceStartScreenIndex;
            if (startScreenIndex < 0)
            {
                switch (setupInfo.GameFinishedInfo.ScreenAfterGame)
                {
                    case ScreenAfterGame.InitialScreen:
                        startScreenIndex = (int)EcoFishFrontendState.ScreenTypes.InitialScreen;
                        break;
                    case ScreenAfterGame.MainMenu:
                        startScreenIndex = (int)EcoFishFrontendState.ScreenTypes.MainMenu;
                        break;
                    case ScreenAfterGame.LevelSection:
                        {
                            if (setupInfo.GameType == GameType.CoinsGame)
                                startScreenIndex = (int)EcoFishFrontendState.ScreenTypes.CoinsLevelSelect;
                            else
                                startScreenIndex = (int)EcoFishFrontendState.ScreenTypes.NormalLevelSelect;
                        }
                        break;
                    case ScreenAfterGame.ChapterFinishedScreen:
                        startScreenIndex = (int)EcoFishFrontendState.ScreenTypes.ChapterStoryScreen;
                        // LevelSet is increased before the reward is unlocked and saved, so the
                        // reward id is the new level set value. For example, winning in level set
                        // 2 unlocks reward 3.
                        setupInfo.LevelSet++;
                        //Unlock a reward (the reward id equals the level set + 1)
                        setupInfo.User.UnlockStoryChapterReward(setupInfo.LevelSet);
                        // The records are saved right away, so the unlocked chapter is kept even
                        // if the player quits before Deactivate saves the user data.
                        setupInfo.User.SaveLevelRecords();
                        ChapterStoryScreen chapterStoryScreen = screens[startScreenIndex] as ChapterStoryScreen;
                        // After a chapter is won, its story screen leads into normal level select.
                        chapterStoryScreen.NextScreen = ScreenTypes.NormalLevelSelect;
                        break;
                    case ScreenAfterGame.SurvivalChapterFinishedScreen:
                        startScreenIndex = (int)EcoFishFrontendState.ScreenTypes.SurvivalChapterFinishedScreen;
                        break;
                    // A first launch, and any outcome not listed here, falls through to the
                    // company logo.
                    default:
                        startScreenIndex = (int)EcoFishFrontendState.ScreenTypes.CompanyLogoScreen;
                        break;
                }
            }
            // No screen is active at this point, so ChangeScreen switches immediately without
            // waiting for a deactivation.
            ChangeScreen(screens[startScreenIndex]);
            // The forced index is used only once, and later activations go back to the
            // outcome-based choice.
            forceStartScreenIndex = -1;        //Reset this value to the default

            if (loadingProgressMgr != null)
                loadingProgressMgr.FinishPercentage = 30.0f;

            //Register callbacks for the screens
            RegisterCallbacks(true);

            if (loadingProgressMgr != null)
                loadingProgressMgr.FinishPercentage = 70.0f;

            // Active is set only after the first screen and callbacks exist. The sign-in handlers
            // check this flag before touching User.
            active = true;

            // Run the garbage collector carefully
            GC.Collect();

            if (loadingProgressMgr != null)
                loadingProgressMgr.FinishPercentage = 100.0f;
        }

        public override void Deactivate(ILoadingProgressMgr loadingProgressMgr)
        {
            //Reset the next screen variable to avoid messing with the active screen
            ChangeScreen(null);

            if (activeScreen != null)
            {
                activeScreen.FinishedDeactivating -= OnFinishedDeactivatingScreen;
                activeScreen.State = Screen.ScreenState.Inactive;
                activeScreen = null;
            }

            active = false;

            // Save the user data (settings and progress)
            if (User != null)
                User.SaveUserData();

            //Unregister callbacks for all the screens
            RegisterCallbacks(false);
        }

        public override void Update(GameTime gameTime)
        {
            // Update the time
            float timeInSecs = (float)(gameTime.ElapsedGameTime.TotalSeconds);

            // Update the screen
            if (activeScreen != null)
                activeScreen.Update(timeInSecs);
        }

        public override void Render(float timeElapsedInSecs)
        {
            // Then perform actual rendering
            if (activeScreen != null)
                activeScreen.Render(timeElapsedInSecs);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Change the current screen. This involves firing the event to tell the current screen to
        /// deactivate.  Then once it has deactivated, we must change the active screen and prepare 
        /// the next screen for activating. This is all automated in the OnFinishedDeactivatingScreen
        /// event.
        /// Any object holding a reference to the old screen must remove that reference through the 
        /// event. If the old screen does not completely deactivate, this is a bug.
        /// </summary>
        private void ChangeScreen(EcoFishScreen newScreen)
        {
            //In the case this being the first screen, there will be no active screen to deactivate
            if (activeScreen != null)
            {
                //Make changes only if the screen is not the current one
                if (newScreen != nextScreen)
                {
                    //Register the callback so it knows when to change over
                    activeScreen.FinishedDeactivating += OnFinishedDeactivatingScreen;
                    activeScreen.Deactivate();
                    nextScreen = newScreen;
                }
            }
            else //Set the screen directly
            {
                // With no active screen, the switch happens at once. This includes the first
                // screen and the null target.
                DoChangeScreen(newScreen);
            }
        }

        /// <summary>
        /// Perform the actual screen change (with no deactivation/activation procedure).
        /// This is used for the first screen. All other screens switch in OnFinishedDeactivatingScreen.
        /// </summary>
        private void DoChangeScreen(EcoFishScreen newScreen)
        {
            // A null screen is allowed here. It leaves the frontend with nothing to update or
            // render.
            activeScreen = newScreen;

            if (activeScreen != null)
            {
                //Get the user input type, or if it's null then just default to player 1
                InputType defaultType = InputType.Keyboard;
                // When no user exists yet, such as during the logo screen before SetUpUser, input
                // goes to player one (keyboard and mouse, on a computer).
                InputType usersInputType = (User != null) ? User.InputType : defaultType;

                activeScreen.Activate(usersInputType);
            }
        }

        /// <summary>
        /// Register or unregister for all the different callbacks of the different frontend screens
        /// </summary>
        /// <param name="register"></param>
        public void RegisterCallbacks(bool register)
        {
            #region Get references to the screens
            CompanyLogoScreen logoScreen = (CompanyLogoScreen)screens[(int)ScreenTypes.CompanyLogoScreen];
            InitialScreen initialScreen = (InitialScreen)screens[(int)ScreenTypes.InitialScreen];
            ConfirmExitScreen confirmScreen = (ConfirmExitScreen)screens[(int)ScreenTypes.ConfirmQuit];
            GoodByeScreen goodbyeScreen = (GoodByeScreen)screens[(int)ScreenTypes.GoodByeScreen];
            GraphicsSettingsChangedMsgScreen graphicsSettingsChangedMsgScreen = (GraphicsSettingsChangedMsgScreen)screens[(int)ScreenTypes.GraphicsSettingsChangedMsg];
            MainMenuScreen mainMenu = (MainMenuScreen)screens[(int)ScreenTypes.MainMenu];
            GameModeScreen gameModeScreen = (GameModeScreen)screens[(int)ScreenTypes.GameModeScreen];
            LevelSelectScreen normalLevelSelect = (LevelSelectScreen)screens[(int)ScreenTypes.NormalLevelSelect];
            LevelSelectScreen coinLevelSelect = (LevelSelectScreen)screens[(int)ScreenTypes.CoinsLevelSelect];
            MapSelectScreen mapSelect = (MapSelectScreen)screens[(int)ScreenTypes.MapSelect];
            OptionsScreen optionsScreen = (OptionsScreen)screens[(int)ScreenTypes.OptionsScreen];
            ExtrasScreen extrasScreen = (ExtrasScreen)screens[(int)ScreenTypes.ExtrasScreen];
            StoryRewardsScreen storyRewardsScreen = (StoryRewardsScreen)screens[(int)ScreenTypes.StoryRewardsScreen];
            PostcardsRewardsScreen postcardsScreen = (PostcardsRewardsScreen)screens[(int)ScreenTypes.PostcardsRewardsScreen];
            EnemiesInfoRewardsScreen enemiesScreen = (EnemiesInfoRewardsScreen)screens[(int)ScreenTypes.EnemyInfoRewardsScreen];
            ShopMainScreen shopMainScreen = (ShopMainScreen)screens[(int)ScreenTypes.ShopMainScreen];
            ShopItemsScreen shopItemsScreen = (ShopItemsScreen)screens[(int)ScreenTypes.ShopItemsScreen];
            ConfigurePlayerScreen configPlayerScreen = (ConfigurePlayerScreen)screens[(int)ScreenTypes.ConfigurePlayerScreen];
            CreditsScreen creditsScreen = (CreditsScreen)screens[(int)ScreenTypes.CreditsScreen];
            ChapterStoryScreen chapterStoryScreen = (ChapterStoryScreen)screens[(int)ScreenTypes.ChapterStoryScreen];
            PostcardScreen postcardScreen = (PostcardScreen)screens[(int)ScreenTypes.PostcardScreen];
            EnemyInfoPageScreen enemyInfoPageScreen = (EnemyInfoPageScreen)screens[(int)ScreenTypes.EnemyInfoPageScreen];
            SurvivalChapterFinishedScreen survivalChapterFinishedScreen = (SurvivalChapterFinishedScreen)screens[(int)ScreenTypes.SurvivalChapterFinishedScreen];
            ConfirmResetProgressScreen confirmResetProgressScreen = (ConfirmResetProgressScreen)screens[(int)ScreenTypes.ConfirmResetProgressScreen];
            StartTutorialScreen tutorialScreen = (StartTutorialScreen)screens[(int)ScreenTypes.StartTutorialScreen];
            #endregion


            //Register
            if (register)
            {
                logoScreen.ScreenFinishedEvent += OnGoToInitialScreen;
                logoScreen.ExitEvent += OnQuitGame;

                initialScreen.QuitGameEvent += OnQuitGame;
                initialScreen.ScreenFinishedEvent += OnInitialScreenFinished;

                confirmScreen.GoBackEvent += OnGoToInitialScreen;
                confirmScreen.QuitGameEvent += OnQuitGameConfirmed;

                goodbyeScreen.ScreenFinishedEvent += OnGoodByeScreenFinished;

                mainMenu.GoToGameModeEvent += OnGoToGameModeSelection;
                mainMenu.ShopEvent += OnGoToShop;
                mainMenu.ConfigPlayerEvent += OnGoToConfigPlayerScreen;
                mainMenu.GoToOptionsEvent += OnGoToOptionsScreen;
                mainMenu.GoToExtrasEvent += OnGoToExtrasScreen;
                mainMenu.ExitEvent += OnQuitGame;

                gameModeScreen.NormalGameEvent += OnGoToNormalGame;
                gameModeScreen.TimeTrialEvent += OnGoToTimeTrial;
                gameModeScreen.SurvivalEvent += OnGoToSurvival;
                gameModeScreen.CoinsGameEvent += OnGoToCoinsGame;
                gameModeScreen.GoToTutorialConfirmationEvent += OnGoToConfirmTutorialScreen;
                gameModeScreen.GoBackToMenu += OnGoToMainMenu;
                gameModeScreen.GoToChapterStoryEvent += OnGoToChapterStory;

                normalLevelSelect.GoBackToMainMenu += OnGoToGameModeSelection;
                normalLevelSelect.StartGame += OnGoToMapSelect;
                normalLevelSelect.StartSurvivalGame += OnStartGame;

                coinLevelSelect.GoBackToMainMenu += OnGoToGameModeSelection;
                coinLevelSelect.StartGame += OnGoToMapSelect;

                mapSelect.GoBackToLevelSelect += OnGoBackToLevelSelect;
                mapSelect.StartGame += OnStartGame;

                optionsScreen.GoBackToMainMenu += OnGoToMainMenu;
                optionsScreen.GoToConfirmResetProgress += OnGoToConfirmResetProgress;
                optionsScreen.GoToGraphicsChangedMessage += OnGoToGraphicsChangedMessage;

                graphicsSettingsChangedMsgScreen.QuitGameEvent += OnQuitGameConfirmed;
                graphicsSettingsChangedMsgScreen.GoBackEvent += OnGoToMainMenu;

                tutorialScreen.GoBackEvent += OnGoBackToMenuFromTutorialScreen;
                tutorialScreen.StartTutorialEvent += OnStartTutorial;

                extrasScreen.StoryEvent += OnGoToStoryRewards;
                extrasScreen.EnemiesInfoEvent += OnGoToEnemiesInfoRewards;
                extrasScreen.PostcardsEvent += OnGoToPostcardsRewards;
                extrasScreen.GoToCreditsScreen += OnGoToCredtisScreen;
                extrasScreen.GoBackToMenu += OnGoToMainMenu;

                storyRewardsScreen.GoToChapterStoryScreen += OnGoToChapterStory;
                storyRewardsScreen.GoBackToExtras += OnGoToExtrasScreen;

                postcardsScreen.GoToPostcardScreen += OnGoToPoscardPage;
                postcardsScreen.GoBackToExtras += OnGoToExtrasScreen;

                enemiesScreen.GoToEnemyInfoScreen += OnGoToEnemyInfoPage;
                enemiesScreen.GoBackToExtras += OnGoToExtrasScreen;

                shopMainScreen.GoToShopCharacters += OnGoToShopCharacters;
                shopMainScreen.GoToShopSkins += OnGoToShopSkins;
                shopMainScreen.GoToShopItems += OnGoToShopItems;
                shopMainScreen.GoToBuyCredits += OnGoToBuyCredits;
                shopMainScreen.GoBackToMenu += OnGoToMainMenu;
                shopMainScreen.GoToConfigPlayer += OnGoToConfigPlayerScreen;

                shopItemsScreen.GoBackToStoreMain += OnGoToShop;

                configPlayerScreen.GoBackToMenu += OnGoToMainMenu;
                configPlayerScreen.GoToStore += OnGoToShop;

                creditsScreen.GoBackToMainMenu += OnGoToMainMenu;

                chapterStoryScreen.GoToNextScreen += OnGoToNextScreenAfterChapterStory;

                postcardScreen.LeaveScreen += OnGoToPostcardsRewards;

                enemyInfoPageScreen.LeaveScreen += OnGoToEnemiesInfoRewards;

                survivalChapterFinishedScreen.GoBackToMainMenu += OnGoToMainMenu;

                confirmResetProgressScreen.ResetProgressEvent += OnResetProgress;
                confirmResetProgressScreen.GoBackEvent += OnGoToOptionsScreen;
            }
            else
            {
                logoScreen.ScreenFinishedEvent -= OnGoToInitialScreen;
                logoScreen.ExitEvent -= OnQuitGame;

                initialScreen.QuitGameEvent -= OnQuitGame;
                initialScreen.ScreenFinishedEvent -= OnInitialScreenFinished;

                confirmScreen.GoBackEvent -= OnGoToInitialScreen;
                confirmScreen.QuitGameEvent -= OnQuitGameConfirmed;

                goodbyeScreen.ScreenFinishedEvent -= OnGoodByeScreenFinished;

                mainMenu.GoToGameModeEvent -= OnGoToGameModeSelection;
                mainMenu.ShopEvent -= OnGoToShop;            
                mainMenu.ConfigPlayerEvent -= OnGoToConfigPlayerScreen;
                mainMenu.GoToOptionsEvent -= OnGoToOptionsScreen;
                mainMenu.GoToExtrasEvent -= OnGoToExtrasScreen;
                mainMenu.ExitEvent -= OnQuitGame;

                gameModeScreen.NormalGameEvent -= OnGoToNormalGame;
                gameModeScreen.TimeTrialEvent -= OnGoToTimeTrial;
                gameModeScreen.SurvivalEvent -= OnGoToSurvival;
                gameModeScreen.CoinsGameEvent -= OnGoToCoinsGame;
                gameModeScreen.GoBackToMenu -= OnGoToMainMenu;
                gameModeScreen.GoToTutorialConfirmationEvent -= OnGoToConfirmTutorialScreen;
                gameModeScreen.GoToChapterStoryEvent -= OnGoToChapterStory;

                normalLevelSelect.GoBackToMainMenu -= OnGoToGameModeSelection;
                normalLevelSelect.StartGame -= OnGoToMapSelect;
                normalLevelSelect.StartSurvivalGame -= OnStartGame;

                coinLevelSelect.GoBackToMainMenu -= OnGoToGameModeSelection;
                coinLevelSelect.StartGame -= OnGoToMapSelect;

                mapSelect.GoBackToLevelSelect -= OnGoBackToLevelSelect;
                mapSelect.StartGame -= OnStartGame;

                optionsScreen.GoBackToMainMenu -= OnGoToMainMenu;
                optionsScreen.GoToConfirmResetProgress -= OnGoToConfirmResetProgress;
                optionsScreen.GoToGraphicsChangedMessage -= OnGoToGraphicsChangedMessage;

                graphicsSettingsChangedMsgScreen.QuitGameEvent -= OnQuitGameConfirmed;
                graphicsSettingsChangedMsgScreen.GoBackEvent -= OnGoToMainMenu;

                tutorialScreen.GoBackEvent -= OnGoBackToMenuFromTutorialScreen;
                tutorialScreen.StartTutorialEvent -= OnStartTutorial;

                extrasScreen.StoryEvent -= OnGoToStoryRewards;
                extrasScreen.EnemiesInfoEvent -= OnGoToEnemiesInfoRewards;
                extrasScreen.PostcardsEvent -= OnGoToPostcardsRewards;
                extrasScreen.GoToCreditsScreen -= OnGoToCredtisScreen;
                extrasScreen.GoBackToMenu -= OnGoToMainMenu;

                storyRewardsScreen.GoToChapterStoryScreen -= OnGoToChapterStory;
                storyRewardsScreen.GoBackToExtras -= OnGoToExtrasScreen;

                postcardsScreen.GoToPostcardScreen -= OnGoToPoscardPage;
                postcardsScreen.GoBackToExtras -= OnGoToExtrasScreen;

                enemiesScreen.GoToEnemyInfoScreen -= OnGoToEnemyInfoPage;
                enemiesScreen.GoBackToExtras -= OnGoToExtrasScreen;

                shopMainScreen.GoToShopCharacters -= OnGoToShopCharacters;
                shopMainScreen.GoToShopSkins -= OnGoToShopSkins;
                shopMainScreen.GoToShopItems -= OnGoToShopItems;
                shopMainScreen.GoToBuyCredits -= OnGoToBuyCredits;
                shopMainScreen.GoBackToMenu -= OnGoToMainMenu;
                shopMainScreen.GoToConfigPlayer -= OnGoToConfigPlayerScreen;

                shopItemsScreen.GoBackToStoreMain -= OnGoToShop;

                configPlayerScreen.GoBackToMenu -= OnGoToMainMenu;
                configPlayerScreen.GoToStore -= OnGoToShop;

                creditsScreen.GoBackToMainMenu -= OnGoToMainMenu;

                chapterStoryScreen.GoToNextScreen -= OnGoToNextScreenAfterChapterStory;

                postcardScreen.LeaveScreen -= OnGoToPostcardsRewards;

                enemyInfoPageScreen.LeaveScreen -= OnGoToEnemiesInfoRewards;

                survivalChapterFinishedScreen.GoBackToMainMenu -= OnGoToMainMenu;

                confirmResetProgressScreen.ResetProgressEvent -= OnResetProgress;
                confirmResetProgressScreen.GoBackEvent -= OnGoToOptionsScreen;
            }
        }

        /// <summary>
        /// Select the music based on the setup info
        /// </summary>
        private void PlayFrontendMusic()
        {
            // Music volume is stored as 0 to 100 and scaled to 0 to 1. For example, 80 becomes
            // 0.8. Before a user exists, the volume is half.
            if (User != null && User.Options != null)
            {
                MusicSelector.Instance.Volume = User.Options.MusicVolume / 100.0f;
            }
            else
            {
                MusicSelector.Instance.Volume = 0.5f;
            }

            MusicSelector.Instance.PlayFrontendMusic();
        }

        /// <summary>
        /// Set up the user info in the setupInfo class
        /// </summary>
        public void SetUpUser()
        {
            // The user is set up only once. Later calls keep the loaded user and do not reload
            // their data.
            if (setupInfo.User == null)
            {
                //Get the user name
                setupInfo.User = new UserInfo(InputType.Keyboard);
                // With no signed-in gamer, the fixed name "User" is used. Otherwise the name of
                // the gamer at PlayerIndex.One is used, even though the user is always created
                // with player one's input (keyboard and mouse).
                if (SignedInGamer.SignedInGamers.Count > 0)
                {
                    SignedInGamer signedInGamer = SignedInGamer.SignedInGamers[PlayerIndex.One];
                    setupInfo.User.Name = (signedInGamer != null) ? signedInGamer.DisplayName : "User";
                }
                else
                {
                    setupInfo.User.Name = "User";
                }

                //Load options from the file
                setupInfo.User.LoadUserData();

                //Check that the player has all the resources of the shopping items
                setupInfo.User.CheckInventory(setupInfo.PlayerSetupInfo.ShoppingItemsInfo);

                //If the user is defined, fire the event
                if (UserLoadedEvent != null)
                    UserLoadedEvent(null);


                // Players who have never done the tutorial are sent to it the first time they pick
                // game mode.
                needToRunTutorialBeforeGame = !setupInfo.User.HasPlayedTutorial;
            }
        }
        #endregion

        #region Event Delegates
        //Animate the screens to transition between them
        public void OnFinishedDeactivatingScreen(Screen sender)
        {
            //When the active screen deactivates, we want to switch to the next screen.
            if (sender == activeScreen)
            {
                DoChangeScreen(nextScreen);
            }
            //No more need to use the callback
            sender.FinishedDeactivating -= OnFinishedDeactivatingScreen;
        }


        //Event for signin and signout by xbox live players
        public void OnSignedIn(object sender, SignedInEventArgs args)
        {
            //If this is not the active state, do nothing
            if (!active || activeScreen == screens[(int)ScreenTypes.InitialScreen] || 
                activeScreen == screens[(int)ScreenTypes.GoodByeScreen]
                || activeScreen == screens[(int)ScreenTypes.CompanyLogoScreen])
                return;

            //If the signed in user is the same user as the one playing, show the sign in page
            if ((int)args.Gamer.PlayerIndex == (int)User.InputType)
            {
                ChangeScreen(screens[(int)ScreenTypes.InitialScreen]);
            }
        }
        public void OnSignedOut(object sender, SignedOutEventArgs args)
        {
            //If this is not the active state, or the active screen is already the initial screen (because
            //the user signed out) or the active screen is the goodbye screen (player pressed exit), do nothing
            if (!active || activeScreen == screens[(int)ScreenTypes.InitialScreen] || 
                activeScreen == screens[(int)ScreenTypes.GoodByeScreen]
                || activeScreen == screens[(int)ScreenTypes.CompanyLogoScreen])
                return;

            //If the signed in user is the same user as the one playing, show the sign in page
            if ((int)args.Gamer.PlayerIndex == (int)User.InputType)
            {
                //Go back to the initial screen in cases the user sign's out in online games
                ChangeScreen(screens[(int)ScreenTypes.InitialScreen]);
            }
        }

        /// <summary>
        /// Go to initial screen event code block
        /// </summary>
        /// <param name="sender"></param>
        public void OnGoToInitialScreen(EcoFishScreen sender)
        {
            // The user is created and loaded when leaving the logo screen, before the main menu
            // needs it. In spite of its name, this handler goes to the main menu.
            SetUpUser();
            ChangeScreen(screens[(int)ScreenTypes.MainMenu]);
        }

        public void OnQuitGame(EcoFishScreen sender)
        {
            //Show the confirmation screen
            ChangeScreen(screens[(int)ScreenTypes.ConfirmQuit]);
        }

        public void OnInitialScreenFinished(EcoFishScreen sender)
        {
            //Start playing the game now
            ChangeScreen(screens[(int)ScreenTypes.MainMenu]);
        }

        /// <summary>
        /// Quit the game => Exit the frontend state
        /// </summary>
        /// <param name="sender"></param>
        public void OnQuitGameConfirmed(EcoFishScreen sender)
        {
            //The user wants to quit the game           
            QuitGame = true;
            stateFinished = true;
        }

        /// <summary>
        /// Quit the game => Exit the frontend state
        /// </summary>
        /// <param name="sender"></param>
        public void OnGoodByeScreenFinished(EcoFishScreen sender)
        {
            //The user wants to quit the game           
            QuitGame = true;
            stateFinished = true;
        }


        public void OnGoToGameModeSelection(EcoFishScreen sender)        
        {
            //Check if they the user has never played the game before (doesn't have any progress saved).
            //If so, show the tutorial for each different game type before the player can play that
            if (needToRunTutorialBeforeGame)
            {
                ChangeScreen(screens[(int)ScreenTypes.StartTutorialScreen]);
                // The flag is cleared on the first detour, so the tutorial is offered only once
                // per session even if it is backed out of.
                needToRunTutorialBeforeGame = false;
                // This remembers that the player came from game mode, so backing out of the
                // tutorial returns to game mode instead of the main menu.
                wentToTutorialFromAdventureGame = true;
            }
            else
            {
                ChangeScreen(screens[(int)ScreenTypes.GameModeScreen]);
            }
        }

        public void OnGoToNormalGame(EcoFishScreen sender)
        {           
            setupInfo.GameType = GameType.NormalGame;
            ChangeScreen(screens[(int)ScreenTypes.NormalLevelSelect]);
        }

        public void OnGoToTimeTrial(EcoFishScreen sender)
        {
            setupInfo.GameType = GameType.TimeTrial;
            ChangeScreen(screens[(int)ScreenTypes.NormalLevelSelect]);
        }

        public void OnGoToSurvival(EcoFishScreen sender)
        {
            setupInfo.GameType = GameType.Survival;
            ChangeScreen(screens[(int)ScreenTypes.NormalLevelSelect]);
        }

        public void OnGoToCoinsGame(EcoFishScreen sender)
        {
            setupInfo.GameType = GameType.CoinsGame;
            ChangeScreen(screens[(int)ScreenTypes.CoinsLevelSelect]);
        }



        public void OnGoToOptionsScreen(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.OptionsScreen]);
        }


        public void OnGoToExtrasScreen(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.ExtrasScreen]);
        }


        public void OnGoToCredtisScreen(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.CreditsScreen]);
        }

        public void OnGoToMainMenu(EcoFishScreen sender)               //Goes to the menu where to choose to play, buy, etc
        {
            ChangeScreen(screens[(int)ScreenTypes.MainMenu]);
        }

        public void OnGoBackToLevelSelect(EcoFishScreen sender)
        {
            if (setupInfo.GameType == GameType.CoinsGame)
                ChangeScreen(screens[(int)ScreenTypes.CoinsLevelSelect]);
            else
                ChangeScreen(screens[(int)ScreenTypes.NormalLevelSelect]);
        }

        public void OnGoToMapSelect(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.MapSelect]);
        }


        public void OnGoToLeaderboards(EcoFishScreen sender)
        {
        }


        public void OnStartGame(EcoFishScreen sender)
        {           
            // The menu is deactivated before the state is flagged finished. The outcome is read
            // from setupInfo.
            ChangeScreen(null);      //Hide the current frontend menu

            //The user wants to start the game
            QuitGame = false;
            stateFinished = true;
        }

        public void OnGoToGraphicsChangedMessage(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.GraphicsSettingsChangedMsg]);
        }

        public void OnGoToConfirmTutorialScreen(EcoFishScreen sender)
        {
            // Going to the tutorial explicitly clears the first-time detour, so backing out
            // afterwards goes to the main menu.
            needToRunTutorialBeforeGame = false;
            wentToTutorialFromAdventureGame = false;
            // The setup info is prepared for a tutorial run before the game state starts.
            StartTutorialScreen.FillSetupInfo(setupInfo);
            OnStartTutorial(sender);
        }

        public void OnStartTutorial(EcoFishScreen sender)
        {
            ChangeScreen(null);      //Hide the current frontend menu

            //The user wants to start the game
            QuitGame = false;
            stateFinished = true;
        }

        public void OnGoBackToMenuFromTutorialScreen(EcoFishScreen sender)
        {
            if (!wentToTutorialFromAdventureGame)
                ChangeScreen(screens[(int)ScreenTypes.MainMenu]);
            else
                OnGoToGameModeSelection(sender);
            // The flag is cleared after the branch, because OnGoToGameModeSelection can set it
            // again.
            wentToTutorialFromAdventureGame = false;
        }

        public void OnGoToShop(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.ShopMainScreen]);
        }

        public void OnGoToStoryRewards(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.StoryRewardsScreen]);
        }
        public void OnGoToEnemiesInfoRewards(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.EnemyInfoRewardsScreen]);
        }
        public void OnGoToPostcardsRewards(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.PostcardsRewardsScreen]);
        }

        public void OnGoToChapterStory(EcoFishScreen sender)
        {
            ChapterStoryScreen chapterStoryScreen = screens[(int)ScreenTypes.ChapterStoryScreen] as ChapterStoryScreen;

            // The return target depends on which screen opened the story, and is decided by the
            // sender's runtime type.
            if (sender is GameModeScreen)
                chapterStoryScreen.NextScreen = ScreenTypes.NormalLevelSelect;           //Go to the game into that level that was unlocked
            else if (sender is StoryRewardsScreen)
                chapterStoryScreen.NextScreen = ScreenTypes.StoryRewardsScreen;     //Go to the rewards page
            else
                chapterStoryScreen.NextScreen = ScreenTypes.MainMenu;

            ChangeScreen(chapterStoryScreen);
        }
        public void OnGoToNextScreenAfterChapterStory(EcoFishScreen sender)
        {
            ChapterStoryScreen chapterStoryScreen = sender as ChapterStoryScreen;

            // If the sender is not a ChapterStoryScreen, it falls back to the main menu.
            int nextScreen = (int)ScreenTypes.MainMenu;
            if (chapterStoryScreen != null)
                nextScreen = (int)chapterStoryScreen.NextScreen;

            ChangeScreen(screens[nextScreen]);
        }
        public void OnGoToPoscardPage(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.PostcardScreen]);
        }

        public void OnGoToEnemyInfoPage(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.EnemyInfoPageScreen]);
        }

        public void OnGoToShopCharacters(EcoFishScreen sender)
        {
            ShopItemsScreen shopItemsScreen = (ShopItemsScreen)screens[(int)ScreenTypes.ShopItemsScreen];
            // A single items screen serves every shop category. The category must be set before it
            // activates.
            shopItemsScreen.ShopItemType = ShopItemType.Characters;
            ChangeScreen(shopItemsScreen);
        }

        public void OnGoToShopSkins(EcoFishScreen sender)
        {
            ShopItemsScreen shopItemsScreen = (ShopItemsScreen)screens[(int)ScreenTypes.ShopItemsScreen];
            shopItemsScreen.ShopItemType = ShopItemType.Costumes;
            ChangeScreen(shopItemsScreen);
        }

        public void OnGoToShopItems(EcoFishScreen sender)
        {
            ShopItemsScreen shopItemsScreen = (ShopItemsScreen)screens[(int)ScreenTypes.ShopItemsScreen];
            shopItemsScreen.ShopItemType = ShopItemType.Items;
            ChangeScreen(shopItemsScreen);
        }


        public void OnGoToBuyCredits(EcoFishScreen sender)
        {
            ShopItemsScreen shopItemsScreen = (ShopItemsScreen)screens[(int)ScreenTypes.ShopItemsScreen];
            shopItemsScreen.ShopItemType = ShopItemType.Credits;
            ChangeScreen(shopItemsScreen);
        }


        public void OnGoToConfigPlayerScreen(EcoFishScreen sender)
        {
            ConfigurePlayerScreen configPlayerScreen = screens[(int)ScreenTypes.ConfigurePlayerScreen] as ConfigurePlayerScreen;
            // The config screen returns to whichever screen opened it, either the main menu or the
            // shop.
            configPlayerScreen.ScreenToGoBackTo = sender;
            ChangeScreen(configPlayerScreen);
        }


        public void OnGoToConfirmResetProgress(EcoFishScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.ConfirmResetProgressScreen]);
        }

        public void OnResetProgress(EcoFishScreen sender)
        {
            //Reset the user's progress
            User.ResetProgress();

            //Go back to the main menu
            ChangeScreen(screens[(int)ScreenTypes.MainMenu]);
        }
        #endregion
    } //End of class EcoFishFrontendState
} //End of namespace EcoFishFrontend
