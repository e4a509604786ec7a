/*
 * Runs the on-screen layer of one level. A small state machine moves from a tutorial or help
 * screen, through a waiting-to-start screen, into play, pause and a finished state. In each state
 * it updates and draws the matching overlay screen on top of a HUD that shows lives, time, level
 * progress and a pause button. The constructor picks the opening state and wires handlers to
 * player, input and screen events. LoadContent must follow it to load textures and activate the
 * opening screen, and UnloadContent detaches the handlers and drops the references. WinGame and
 * LoseGame write the outcome into the shared setup info, store records and credits on a win, and
 * raise events that the owner handles; the menu, restart and next-level callbacks pass on through
 * further events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Input;
using Shared.Graphics;
using Shared.Utils;
using Shared.GUI2D;
using Shared.ResourceManagement;
using Logic;
using EcoFishSetupInfo;
using EcoFishGame.Tutorial;

namespace EcoFishGame
{
    /// <summary>
    /// Holds one level's UI state. Update advances the current state and sets DeltaTimeMultiplier.
    /// Render or RenderToRenderTarget draw the HUD and the active overlay. Player, input and screen
    /// events drive the state changes.
    /// </summary>
    public class InGameUI
    {
        /// <summary>
        /// Bonus per remaining life, added to the raw score in WinGame before the difficulty
        /// multiplier applies; two lives left add 10000.
        /// </summary>
        public const int ScorePerLifeLeft = 5000;
        /// <summary>
        /// Bonus per whole second left under the time-trial target, used by CalculateTimeScore; 13
        /// seconds left give 3250.
        /// </summary>
        public const int ScorePerSecondLeft = 250;
        /// <summary>
        /// The time-trial clock turns red once the rounded-up seconds shown drop below this, so
        /// from 4 down.
        /// </summary>
        public const float TimeLeftToUseWarningColor = 5f;

        /// <summary>
        /// Progress bar size as fractions of the window width and height; at 1280x720 the bar is
        /// 128 by 28 pixels.
        /// </summary>
        public const float ProgressBarWidth = 0.1f;
        public const float ProgressBarHeight = 0.04f;

        /// <summary>
        /// Pause button placement as fractions of window size; the button is square, with its side
        /// taken from the width only.
        /// </summary>
        public const float PauseButtonPosX = 0.92f;
        public const float PauseButtonPosY = 0.02f;
        public const float PauseButtonWidth = 0.05f;

        /// <summary>
        /// Shared top of every HUD element, as a fraction of window height; at 720 pixels it lands
        /// on y = 18.
        /// </summary>
        public const float HUDPosY = 0.025f;
        public const float TimeCenterPosX = 0.5f;
        public const float ScoreRightPosX = 0.925f;
        public const float ScoreMultLeftPosX = 0.65f;

        /// <summary>
        /// Horizontal anchors, as fractions of window width: progress widgets start at AreaLeftPosX
        /// and the lives icon at LifesLeftPosX.
        /// </summary>
        public const float AreaLeftPosX = 0.075f;
        public const float LifesLeftPosX = 0.275f;
        /// <summary>
        /// Side of the square lives icon as a fraction of window width; the lives text starts right
        /// after it.
        /// </summary>
        public const float FishHeadSize = 0.04f;

        /// <summary>
        /// Side of the square target-enemy icon as a fraction of window width, drawn at the
        /// progress position.
        /// </summary>
        public const float TargetEnemyIconSize = 0.05f;

        /// <summary>
        /// A floating "+x.xx" label for a score multiplier increase. It stays fully opaque for
        /// StartFadeOutTime seconds, then fades over FadeOutDuration, drifting down at
        /// MovementVelocity pixels per second. Because this is a struct, a copy read from the list
        /// must be written back after each change.
        /// </summary>
        public struct MultiplierIncNotification
        {
            public const float StartFadeOutTime = 1f;
            public const float FadeOutDuration = 1f;
            public const float MovementVelocity = 25f;

            /// <summary>
            /// Text, seconds alive, starting and current tint, and screen position; time starts at
            /// 0 and only UpdateMultiplierInc advances it.
            /// </summary>
            public string msg;
            public float time;
            public Color initialColor;
            public Color color;
            public Vector2 pos;
            /// <summary>
            /// initialColor keeps the undimmed tint so the fade can scale from it each frame
            /// instead of compounding on the current color.
            /// </summary>
            public MultiplierIncNotification( string msg, Color color, Vector2 pos )
            {
                this.msg = msg;
                this.initialColor = color;
                this.color = color;
                this.pos = pos;
                time = 0f;
            }
        };

        private EcoFishGame game;
        private SpriteBatch spriteBatch;
        private PauseScreen pauseScreen;
        /// <summary>
        /// Current UI state; Update, Render and the input handlers all branch on it, and the
        /// handlers only move it along allowed transitions.
        /// </summary>
        private State state;
        /// <summary>
        /// Seconds since the finished state began; it drives the fade of the time multiplier after
        /// a loss.
        /// </summary>
        private float timeSinceGameFinished;
        private WinGameScreen winScreen;
        private LoseGameScreen loseScreen;
        private WaitingToStartScreen startScreen;
        private HelpScreen helpScreen;
        private TutorialScreen tutorialScreen;
        private TutorialManager tutorialManager;
        private Texture2D targetEnemyTexture;
        /// <summary>
        /// False until the first Update finishes; used to force the multiplier to 1 on that first
        /// tick.
        /// </summary>
        private bool firstTickDone;
        private SpriteFont hudFont;
        private Texture2D fishHead;
        private Texture2D progressBarEmpty;
        private Texture2D progressBarFull;
        private Texture2D pauseIcon;
        /// <summary>
        /// Pause button bounds in window pixels, computed once in LoadContent; RenderButtonsUI
        /// draws the button there and the mouse handler tests clicks against it.
        /// </summary>
        private Rectangle pauseIconRect;
        /// <summary>
        /// Off-screen target that RenderToRenderTarget fills with the HUD and overlays, and
        /// PresentHUDRenderTarget draws to the current target.
        /// </summary>
        private RenderTarget2D hudRenderTarget;

        /// <summary>
        /// Set each Update from the state and exposed through DeltaTimeMultiplier: 0 while an
        /// overlay holds the game, 1 during play, and falling from 1 to 0 over four seconds after a
        /// loss.
        /// </summary>
        private float deltaTimeMultiplier = 1f;
        /// <summary>
        /// Player 0's score multiplier seen on the previous play update, starting at 1; a rise
        /// above it spawns a notification.
        /// </summary>
        private float lastMultiplier = 1f;
        /// <summary>
        /// Live multiplier notifications; UpdateMultiplierInc ages them and removes each one once
        /// its fade ends.
        /// </summary>
        private List<MultiplierIncNotification> multiplierIncs = new List<MultiplierIncNotification>();
        /// <summary>
        /// Reusable text buffers; each draw clears Length to 0 and refills them, so no new builder
        /// is made per frame.
        /// </summary>
        private StringBuilder scoreStr = new StringBuilder( 16 );
        private StringBuilder scoreMultStr = new StringBuilder( 8 );
        private StringBuilder timeStr = new StringBuilder( 8 );
        private StringBuilder progressCountStr = new StringBuilder( 16 );
        private StringBuilder livesStr = new StringBuilder( 8 );

        /// <summary>
        /// Shortcuts to the game's subsystems; they read through game, so they fail once
        /// UnloadContent has cleared it.
        /// </summary>
        private Canvas Canvas { get { return game.Canvas; } }
        private PlayerManager PlayerManager { get { return game.PlayerManager; } }
        private EnemiesManager EnemiesManager { get { return game.EnemiesManager; } }
        private GraphicsDevice Graphics { get { return game.Graphics; } }
        private InputManager InputManager { get { return game.InputManager; } }
        private DrawHelper Drawer { get { return game.Drawer; } }

        /// <summary>
        /// Tutorial and HelpScreen lead into play or waiting; WaitingToStart leads to Playing;
        /// Playing and Paused swap; Finished is entered from Playing by WinGame or LoseGame.
        /// </summary>
        public enum State
        {
            Tutorial,
            HelpScreen,
            WaitingToStart,
            Playing,
            Paused,
            Finished
        };

        /// <summary>
        /// The setter is internal, so code in the same assembly can force a state without the
        /// activation and deactivation the handlers perform.
        /// </summary>
        public State CurrentState { get { return state; } internal set { state = value; } }
        public bool Paused { get { return (state == State.Paused); } }
        public PauseScreen PauseScreen { get { return pauseScreen; } }
        public float DeltaTimeMultiplier { get { return deltaTimeMultiplier; } }
        public bool GameFinished { get { return (state == State.Finished); } }
        public WinGameScreen WinScreen { get { return winScreen; } }
        public LoseGameScreen LoseScreen { get { return loseScreen; } }
        public WaitingToStartScreen StartScreen { get { return startScreen; } }
        public HelpScreen HelpScreen { get { return helpScreen; } }
        public TutorialManager TutorialManager { get { return tutorialManager; } }
        

        /// <summary>
        /// Builds every overlay screen with the back-buffer rectangle, chooses the opening state
        /// and subscribes to events. The game's PlayerManager, InputManager and SetupInfo must
        /// already exist, because RegisterCallbacks reads them here.
        /// </summary>
        public InGameUI( EcoFishGame game )
        {
            this.game = game;

            // Every overlay and the HUD target share this full back-buffer rectangle, and the HUD
            // layout later reads its size back through winScreen.WindowRect.
            PresentationParameters pp = game.Graphics.PresentationParameters;
            Rectangle rect = new Rectangle( 0, 0, pp.BackBufferWidth, pp.BackBufferHeight );

            // The HUD target matches the back buffer size. PresentHUDRenderTarget stretches it to the
            // setup's render target size.
            this.hudRenderTarget = new RenderTarget2D( this.Graphics, rect.Width, rect.Height, false, this.Graphics.PresentationParameters.BackBufferFormat, this.Graphics.PresentationParameters.DepthStencilFormat );

            this.spriteBatch = new SpriteBatch( this.Graphics );
            this.pauseScreen = new PauseScreen( game.SetupInfo, spriteBatch, rect );
            this.winScreen = new WinGameScreen( game.SetupInfo, spriteBatch, rect );
            this.loseScreen = new LoseGameScreen( game.SetupInfo, spriteBatch, rect );
            this.startScreen = new WaitingToStartScreen( game.SetupInfo, spriteBatch, rect );

            // A tutorial level skips the help screen entirely and starts in Tutorial with its own
            // manager; only this branch creates tutorialManager.
            if ( game.SetupInfo.IsTutorial )
            {
                this.tutorialScreen = new TutorialScreen( game.SetupInfo, spriteBatch, rect );
                this.helpScreen = null;
                this.state = State.Tutorial;

                tutorialManager = new TutorialManager( game, this, this.tutorialScreen );
            }
            else
            {
                this.tutorialScreen = null;

                // The help screen appears only when the level asks for it and the user's settings
                // allow tips for this level and game type; otherwise helpScreen stays null, and
                // every later use checks that.
                if ( game.SetupInfo.Level.HelpScreenDesc.ShowHelpScreen &&
                     game.SetupInfo.User.ShowTipsOnLevel( game.SetupInfo.LevelName, game.SetupInfo.GameType ) )
                {
                    this.helpScreen = new HelpScreen( game.SetupInfo, spriteBatch, rect );
                }
                else
                {
                    this.helpScreen = null;
                }

                // With no help screen the level opens straight on the waiting-to-start screen.
                this.state = ( ( this.helpScreen != null ) ? State.HelpScreen : State.WaitingToStart );
            }

            // Runs last so that every screen and the tutorial manager it subscribes to already
            // exist.
            RegisterCallbacks( true );
        }

        /// <summary>
        /// Loads resources for all screens and the HUD, then activates the screen that matches the
        /// opening state. It must run after the constructor and before the first Render, because
        /// the HUD layout depends on CalculatePauseIconRect and the loaded font.
        /// </summary>
        public void LoadContent()
        {
            this.pauseScreen.LoadResources();
            this.winScreen.LoadResources();
            this.loseScreen.LoadResources();
            this.startScreen.LoadResources();
            if ( this.helpScreen != null )
            {
                this.helpScreen.LoadResources();
            }
            if ( this.tutorialScreen != null )
            {
                this.tutorialScreen.LoadResources();
            }

            // Only the opening screen is activated here; Update also activates the current screen
            // lazily if it is found inactive.
            if ( this.state == State.WaitingToStart )
                this.startScreen.Activate( game.SetupInfo.User.InputType );

            else if ( this.state == State.HelpScreen )
                this.helpScreen.Activate( game.SetupInfo.User.InputType );

            else if ( this.state == State.Tutorial )
                this.tutorialScreen.Activate( game.SetupInfo.User.InputType );

            if( this.tutorialManager != null )
            {
                this.tutorialManager.LoadResources();
            }

            // The target-enemy icon is loaded only for kill-a-particular-enemy levels; other
            // levels leave it null.
            LoadTargetEnemyTexture();

            this.progressBarEmpty = game.Content.Load<Texture2D>( "Frontend/InGameUI/BarraProgreso-empty" );
            this.progressBarFull = game.Content.Load<Texture2D>( "Frontend/InGameUI/BarraProgreso" );
            this.pauseIcon = game.Content.Load<Texture2D>( "Frontend/Buttons/iconoPausa" );
            this.hudFont = game.Content.Load<SpriteFont>( "Fonts/FrontendBigFont" );
            this.fishHead = game.Content.Load<Texture2D>( "Frontend/InGameUI/LivesIcon" );

            // Needs winScreen, which was built in the constructor, for the window size.
            CalculatePauseIconRect();
        }

        /// <summary>
        /// Tears the UI down: it unhooks the handlers, deactivates any active screen and clears
        /// references. The instance can't be used afterwards because game is set to null.
        /// </summary>
        public void UnloadContent()
        {
            // Must come first, because unsubscribing reads the screens and PlayerManager through
            // game, and both are cleared below.
            RegisterCallbacks( false );

            if ( this.loseScreen.Active )
            {
                this.loseScreen.Deactivate();
            }
            this.loseScreen = null;

            if ( this.winScreen.Active )
            {
                this.winScreen.Deactivate();
            }
            this.winScreen = null;

            if ( this.pauseScreen.Active )
            {
                this.pauseScreen.Deactivate();
            }
            this.pauseScreen = null;

            if ( this.startScreen.Active )
            {
                this.startScreen.Deactivate();
            }
            this.startScreen = null;

            if( this.helpScreen != null && this.helpScreen.Active )
            {
                this.helpScreen.Deactivate();
            }
            this.helpScreen = null;

            if ( this.tutorialScreen != null && this.tutorialScreen.Active )
            {
                this.tutorialScreen.Deactivate();
            }
            this.tutorialScreen = null;

            if ( this.tutorialManager != null )
            {
                this.tutorialManager.UnloadResources();
            }
            this.tutorialManager = null;

            this.hudFont = null;
            this.fishHead = null;
            this.pauseIcon = null;
            this.hudRenderTarget = null;

            this.targetEnemyTexture = null;
            this.spriteBatch = null;
            // After this, every property that goes through game fails, so Update and Render must
            // not be called again.
            this.game = null;
        }

        /// <summary>
        /// Subscribes (true) or unsubscribes (false) this instance's handlers on each player, the
        /// input manager and the overlay screens. The tutorial and help screens are touched only
        /// when they exist, so the same null checks guard both directions.
        /// </summary>
        protected void RegisterCallbacks( bool register )
        {
            if ( register )
            {
                //player events
                for ( int i = 0; i < this.PlayerManager.NumPlayers; ++i )
                {
                    // Each player's fill, kill and death events are hooked; only the death handler
                    // does work, checking whether all players are out of lives.
                    Player player = this.PlayerManager.GetPlayer( i );
                    player.PlayerFilledSpaceEvent += OnPlayerFillsSpace;
                    player.PlayerKillsEnemyEvent += OnPlayerKillsEnemy;
                    player.PlayerKillsPlayerEvent += OnPlayerKillsPlayer;
                    player.PlayerKilledEvent += OnPlayerLosesALife;
                }

                //input events
                InputManager.StartGamePadButtonReleasedEvent += OnGamepadPauseGame;
                InputManager.KeyReleasedEvent += OnKeyReleasedEvent;
                InputManager.LeftMouseButtonReleasedEvent += OnLeftMouseButtonReleased;

                //tutorial related
                if ( this.tutorialManager != null )
                {
                    // Quitting the tutorial takes the same route as the menu button on the win and
                    // lose screens.
                    this.tutorialManager.QuitTutorial += OnGoBackToMenu;
                }

                //pause screen events
                pauseScreen.HidePauseScreenEvent += OnResumeGame;
                pauseScreen.GoBackToMenuEvent += OnPauseGoBackToMenu;
                pauseScreen.RestartLevelEvent += OnPlayAgainLevel;

                //win/lose screen events
                winScreen.GoBackToMenuEvent += OnGoBackToMenu;
                winScreen.PlayAgainEvent += OnPlayAgainLevel;
                winScreen.PlayNextLevelEvent += OnPlayNextLevel;

                loseScreen.GoBackToMenuEvent += OnGoBackToMenu;
                loseScreen.PlayAgainEvent += OnPlayAgainLevel;

                //waiting to start screen events
                startScreen.StartGameEvent += OnStartGame;

                //help screen events
                if ( helpScreen != null )
                {
                    // Leaving help moves on to the waiting screen, while quitting from help takes
                    // the pause menu's quit path, which marks the game as quit.
                    helpScreen.LeaveScreenEvent += OnLeaveHelpScreen;
                    helpScreen.QuitToMenu += OnPauseGoBackToMenu;
                }

                //tutoral screen events
                if( tutorialScreen != null )
                {
                    tutorialScreen.ContinueTutorialEvent += OnContinueTutorial;
                }
            }
            else
            {
                //player events
                for ( int i = 0; i < this.PlayerManager.NumPlayers; ++i )
                {
                    // Removal mirrors the registration above, player by player.
                    Player player = this.PlayerManager.GetPlayer( i );
                    player.PlayerFilledSpaceEvent -= OnPlayerFillsSpace;
                    player.PlayerKillsEnemyEvent -= OnPlayerKillsEnemy;
                    player.PlayerKillsPlayerEvent -= OnPlayerKillsPlayer;
                    player.PlayerKilledEvent -= OnPlayerLosesALife;
                }

                //input events
                InputManager.StartGamePadButtonReleasedEvent -= OnGamepadPauseGame;
                InputManager.KeyReleasedEvent -= OnKeyReleasedEvent;
                InputManager.LeftMouseButtonReleasedEvent -= OnLeftMouseButtonReleased;

                //pause screen events
                pauseScreen.HidePauseScreenEvent -= OnResumeGame;
                pauseScreen.GoBackToMenuEvent -= OnPauseGoBackToMenu;
                pauseScreen.RestartLevelEvent -= OnPlayAgainLevel;

                //win/lose screen events
                winScreen.GoBackToMenuEvent -= OnGoBackToMenu;
                winScreen.PlayAgainEvent -= OnPlayAgainLevel;
                winScreen.PlayNextLevelEvent -= OnPlayNextLevel;

                loseScreen.GoBackToMenuEvent -= OnGoBackToMenu;
                loseScreen.PlayAgainEvent -= OnPlayAgainLevel;

                //start screen events
                startScreen.StartGameEvent -= OnStartGame;

                //help screen events
                if ( helpScreen != null )
                {
                    helpScreen.LeaveScreenEvent -= OnLeaveHelpScreen;
                    helpScreen.QuitToMenu -= OnPauseGoBackToMenu;
                }

                //tutorial screen events
                if( tutorialScreen != null )
                {
                    tutorialScreen.ContinueTutorialEvent -= OnContinueTutorial;
                }
            }
        }

        /// <summary>
        /// Places the square pause button near the top-right corner. At 1280x720 it gives x = 1177,
        /// y = 14 and a side of 64 pixels; the casts truncate each value.
        /// </summary>
        private void CalculatePauseIconRect()
        {
            float width = this.winScreen.WindowRect.Width;
            float height = this.winScreen.WindowRect.Height;
            Log.WriteLine( "Screen size = " + width + ", " + height );
            // The width fraction is used for both sides so that the button stays square at any
            // aspect ratio.
            int x = (int)( width * PauseButtonPosX );
            int y = (int)( height * PauseButtonPosY );
            int itemWidth = (int)( width * PauseButtonWidth );
            this.pauseIconRect = new Rectangle( x, y, itemWidth, itemWidth );
        }

        /// <summary>
        /// Picks the icon of the enemy that must be killed to finish the level, using the same
        /// lookup as the waiting-to-start screen, and loads it through the setup's content manager.
        /// </summary>
        private void LoadTargetEnemyTexture()
        {
            GameSetupInfo setupInfo = this.game.SetupInfo;
            if ( setupInfo.Level.FinishingCondition == LevelFinishCondition.KillParticularEnemy )
            {
                string enemyIconName =
                    WaitingToStartScreen.GetTargetEnemyIcon( setupInfo.Level.EnemyToKillToFinish );
                // Loaded through the setup info's content manager rather than game.Content, unlike
                // the other HUD textures.
                this.targetEnemyTexture = setupInfo.Content.Load<Texture2D>( enemyIconName );
            }
            else
            {
                this.targetEnemyTexture = null;
            }
        }

        #region Events for callbacks

        /// <summary>
        /// Navigation events raised with no arguments; the owner of this UI handles the actual
        /// screen switch.
        /// </summary>
        public event InGameScreensDelegate GoBackToMenu;
        public event InGameScreensDelegate RestartLevel;
        public event InGameScreensDelegate PlayNextLevel;
        public event InGameScreensDelegate ChapterFinished;

        /// <summary>
        /// Raised after the outcome has been written to GameFinishedInfo and the end screen has
        /// been activated, passing this instance.
        /// </summary>
        public event InGameUIDelegate WinGameEvent;
        public event InGameUIDelegate LoseGameEvent;

        #endregion

        /// <summary>
        /// Advances the current state's overlay and sets deltaTimeMultiplier for this frame; the
        /// tutorial manager, if any, updates in every state.
        /// </summary>
        public void Update( float deltaTime )
        {
            // Each overlay state reactivates its screen if something left it inactive, using
            // player 0's input type.
            switch( state )
            {
                case State.Tutorial:
                    {
                        if( !this.tutorialScreen.Active )
                        {
                            this.tutorialScreen.Activate( this.game.PlayerManager.GetPlayer( 0 ).InputType );
                        }
                        tutorialScreen.Update( deltaTime );

                        // The tutorial, help and waiting screens all hold game time at zero while
                        // they are shown.
                        deltaTimeMultiplier = 0f;
                    }
                    break;
                case State.HelpScreen:
                    {
                        if( !this.helpScreen.Active )
                        {
                            this.helpScreen.Activate(this.game.PlayerManager.GetPlayer(0).InputType);
                        }
                        helpScreen.Update( deltaTime );

                        deltaTimeMultiplier = 0f;
                    }
                    break;
                case State.WaitingToStart:
                    {
                        if( !this.startScreen.Active )
                        {
                            this.startScreen.Activate(this.game.PlayerManager.GetPlayer(0).InputType);
                        }
                        startScreen.Update( deltaTime );

                        deltaTimeMultiplier = 0f;
                    }
                    break;

                case State.Playing:
                    {
                        // Only play advances the multiplier notifications and compares the score
                        // multiplier.
                        deltaTimeMultiplier = 1f;

                        UpdateMultiplierInc( deltaTime );
                    }
                    break;

                case State.Paused:
                    {
                        pauseScreen.Update( deltaTime );
                        deltaTimeMultiplier = 0f;
                    }
                    break;

                case State.Finished:
                    {
                        // Counts from the frame after WinGame or LoseGame and feeds the post-loss
                        // fade.
                        timeSinceGameFinished += deltaTime;

                        if ( this.winScreen.Active )
                        {
                            this.winScreen.Update( deltaTime );
                        }
                        if ( loseScreen.Active )
                        {
                            this.loseScreen.Update( deltaTime );
                        }

                        // Notifications keep ageing after the end, so labels spawned near the
                        // finish still fade out.
                        UpdateMultiplierInc( deltaTime );
                        // Only a loss fades time to a stop; after a win the multiplier keeps the 1
                        // left from play.
                        if ( this.loseScreen.Active )
                        {
                            UpdateDeltaTimeMultiplierWhenFinished();
                        }
                    }
                    break;
            }

            // Updated whatever the state, including pause and finished, so tutorial logic keeps
            // running under overlays.
            if ( tutorialManager != null )
            {
                tutorialManager.Update( deltaTime );
            }

            //Hack around how we start the game
            if ( !firstTickDone )
            {
                // On the very first tick the multiplier is 1 whatever the state set above; from
                // the next tick on, the state's value applies.
                firstTickDone = true;
                deltaTimeMultiplier = 1f;
            }
        }

        /// <summary>
        /// Draws directly to the current target: the HUD first, then the current state's overlay on
        /// top. Playing draws only the HUD.
        /// </summary>
        public void Render( float deltaTime )
        {
            // The HUD always shows player 0 only.
            RenderHUD( 0 /*only player one*/ );

            // In Finished, the win and lose screens are each drawn only while active; only one of
            // them is activated at a time.
            switch ( state )
            {
                case State.Tutorial:
                    {
                        tutorialScreen.Render( deltaTime );
                    }
                    break;
                case State.HelpScreen:
                    {
                        helpScreen.Render( deltaTime );
                    }
                    break;
                case State.WaitingToStart:
                    {
                        startScreen.Render( deltaTime );
                    }
                    break;
                case State.Paused:
                    {
                        pauseScreen.Render( deltaTime );
                    }
                    break;

                case State.Finished:
                    {
                        if ( this.winScreen.Active )
                        {
                            this.winScreen.Render( deltaTime );
                        }
                        if ( loseScreen.Active )
                        {
                            this.loseScreen.Render( deltaTime );
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the same content as Render into hudRenderTarget and then restores whatever targets
        /// were bound before. PresentHUDRenderTarget must then be called to get the result on
        /// screen.
        /// </summary>
        public void RenderToRenderTarget( float deltaTime )
        {
            // The current bindings are saved so that the restore below puts back exactly what the
            // caller had, including multiple targets.
            RenderTargetBinding[] originalTarget = this.Graphics.GetRenderTargets();

            this.Graphics.SetRenderTarget( this.hudRenderTarget );

            // A transparent clear leaves untouched pixels see-through when the target is later
            // drawn over the scene with SpriteBatch's default alpha blending.
            this.Graphics.Clear( Color.Transparent );

            RenderHUD( 0 /*only player one*/ );

            switch ( state )
            {
                case State.Tutorial:
                    {
                        tutorialScreen.Render( deltaTime );
                    }
                    break;

                case State.HelpScreen:
                    {
                        helpScreen.Render( deltaTime );
                    }
                    break;

                case State.WaitingToStart:
                    {
                        startScreen.Render( deltaTime );
                    }
                    break;

                case State.Paused:
                    {
                        pauseScreen.Render( deltaTime );
                    }
                    break;

                case State.Finished:
                    {
                        if ( this.winScreen.Active )
                        {
                            this.winScreen.Render( deltaTime );
                        }
                        if ( loseScreen.Active )
                        {
                            this.loseScreen.Render( deltaTime );
                        }
                    }
                    break;
            }

            // Without this restore, later scene drawing would land in the HUD target.
            this.Graphics.SetRenderTargets( originalTarget );
        }

        /// <summary>
        /// Writes per-player lives and the covered area as text lines for debugging.
        /// </summary>
        public void DebugRender()
        {
            //draw the number of lives left
            for ( int i = 0; i < this.PlayerManager.NumPlayers; ++i )
            {
                Player player = this.PlayerManager.GetPlayer( i );
                Drawer.DrawTextLine( String.Concat( "Player ", i, " has ", player.LivesLeft, " lives left" ) );
            }

            //draw the area covered
            float areaCovered = ( 1 - (float)Canvas.UncoveredArea / (float)Canvas.TotalArea ) * 100;
            // Covered percent is one minus the uncovered fraction; 2500 uncovered of 10000 prints
            // 75.
            Drawer.DrawTextLine( String.Concat( "Percetange of Area Covered: ", areaCovered, "%" ) );
        }

        /// <summary>
        /// Returns true when at least one player uses the given input type, so keys or pads that
        /// belong to no player are ignored. The loop stops at the first match.
        /// </summary>
        private bool ValidInputType( InputType type )
        {
            bool found = false;
            for ( int i = 0; i < PlayerManager.NumPlayers && !found; ++i )
            {
                found = ( PlayerManager.GetPlayer( i ).InputType == type );
            }
            return found;
        }

        /// <summary>
        /// Only the Playing to Paused and Paused to Playing transitions happen; a request in any
        /// other state, such as pausing on the help screen or after the end, is ignored.
        /// </summary>
        public void SetPause( bool pause, InputType inputType )
        {
            // Touch input for player 0 is switched off while paused and back on when resuming, so
            // the game behind the pause screen gets no touch input.
            if ( pause && state == State.Playing )
            {
                state = State.Paused;
                pauseScreen.Activate( inputType );
                game.PlayerManager.GetPlayer( 0 ).TouchInputManager.Deactivate();
            }
            else if ( !pause && state == State.Paused )
            {
                state = State.Playing;
                pauseScreen.Deactivate();
                game.PlayerManager.GetPlayer( 0 ).TouchInputManager.Activate();
            }
        }

        /// <summary>
        /// Saves the results of the game based on the score
        /// </summary>
        /// <param name="score">the score obtained by the player</param>
        /// <returns>Returns the best score obtained by the user in this particular level and game mode</returns>
        private int SaveGameResultsInUserInfo( int score )
        {
            // Only wins record anything; losses and quits return -1 and leave records and credits
            // unchanged.
            if ( game.SetupInfo.GameFinishedInfo.FinishReason != GameFinishReason.PlayerWins )
            {
                return -1;
            }

            LevelManager levelManager = LevelManager.Instance;
            LevelDesc currLevel = levelManager.GetLevel( game.SetupInfo.LevelName );
            int currLevelIndex = levelManager.NormalGameLevels.IndexOf( currLevel );

            UserInfo userInfo = game.SetupInfo.User;
            LevelUserRecords currLevelRecords = userInfo.GetLevelInfo( game.SetupInfo.LevelName );

            // Each normal mode keeps its own best score and recomputes its stars from that best,
            // not from this run; a lower score keeps the old stars.
            int bestScoreGameMode = -1;
            switch ( game.SetupInfo.GameType )
            {
                case GameType.NormalGame:
                    {
                        //save the best score for this level in the normal game mode
                        if ( currLevelRecords.BestScoreNormal < score )
                        {
                            currLevelRecords.BestScoreNormal = score;
                        }
                        // Stays the stored best even when this run scored less, so the win screen
                        // shows the record.
                        bestScoreGameMode = currLevelRecords.BestScoreNormal;
                        currLevelRecords.StarsNormal = GetStarsFromScore( bestScoreGameMode );
                    }
                    break;

                case GameType.TimeTrial:
                    {
                        //save the best score
                        if ( currLevelRecords.BestScoreTimeTrial < score )
                        {
                            currLevelRecords.BestScoreTimeTrial = score;
                        }
                        bestScoreGameMode = currLevelRecords.BestScoreTimeTrial;
                        currLevelRecords.StarsTimeTrial = GetStarsFromScore( bestScoreGameMode );
                    }
                    break;

                case GameType.CoinsGame:
                    {
                        //save the best score
                        if ( currLevelRecords.BestScoreCoinsGame < score )
                        {
                            currLevelRecords.BestScoreCoinsGame = score;
                        }
                        bestScoreGameMode = currLevelRecords.BestScoreCoinsGame;
                        currLevelRecords.StarsCoinsGame = GetStarsFromScore( bestScoreGameMode );
                    }
                    break;

                // Survival ranks the running total across the chapter's levels, not this level
                // alone.
                case GameType.Survival:
                    {
                        //save best score for this endless session
                        int totalScore = score + game.SetupInfo.SurvivalInfo.TotalScore;
                        // The chapter top score changes only on the chapter's final level; on
                        // earlier levels the stored top is returned unchanged.
                        SurvivalChapterInfo chapterInfo = userInfo.GetSurvivalChapterInfo( game.SetupInfo.LevelName );
                        bool isFinalChapterLevel = LevelManager.Instance.IsFinalChapterLevel( game.SetupInfo.LevelName );
                        // With a previous total of 20000 and 5000 this level, 25000 is compared
                        // against TopScore.
                        if ( isFinalChapterLevel && chapterInfo.TopScore < totalScore )
                        {
                            chapterInfo.TopScore = totalScore;
                        }

                        bestScoreGameMode = chapterInfo.TopScore;
                    }
                    break;
            }

            //give credits corresponding to score so far
            int credits = UserInfo.GetCreditsFromScore( score );
            // Credits come from this level's score only, also in survival.
            userInfo.AddCredits( credits );

            //unlock all levels that were unlocked with the number of stars so far
            userInfo.UnlockLevelsAccordingToStars( true );

            //save all levels records
            userInfo.SaveLevelRecords();

            // Returns the mode's best score, or in survival the chapter top score, for the win
            // screen.
            return bestScoreGameMode;
        }

        /// <summary>
        /// Unlocks, for the current game type, the level after currLevelIndex. Normal, time-trial
        /// and survival modes index into the normal level list, while coin games index into the
        /// coin level list. On the last level of a list nothing happens.
        /// </summary>
        private void UnlockNextLevel( UserInfo user, int currLevelIndex )
        {
            LevelManager levelManager = LevelManager.Instance;
            // Index 4 unlocks level 5 only if the list has at least six levels.
            int nextLevelIndex = currLevelIndex + 1;
            GameType gameType = game.SetupInfo.GameType;

            switch ( gameType )
            {
                case GameType.NormalGame:
                    {
                        if ( nextLevelIndex < levelManager.TotalNormalGameLevels )
                        {
                            LevelUserRecords userModesInfo =
                                user.GetLevelInfo( levelManager.GetNormalGameLevel( nextLevelIndex ).Name );
                            userModesInfo.UnlockLevel( gameType );
                        }
                    }
                    break;

                case GameType.TimeTrial:
                    {
                        if ( nextLevelIndex < LevelManager.Instance.TotalNormalGameLevels )
                        {
                            LevelUserRecords userModesInfo =
                                user.GetLevelInfo( levelManager.GetNormalGameLevel( nextLevelIndex ).Name );
                            userModesInfo.UnlockLevel( gameType );
                        }
                    }
                    break;

                case GameType.Survival:
                    {
                        if ( nextLevelIndex < LevelManager.Instance.TotalNormalGameLevels )
                        {
                            LevelUserRecords userModesInfo =
                                user.GetLevelInfo( levelManager.GetNormalGameLevel( nextLevelIndex ).Name );
                            userModesInfo.UnlockLevel( gameType );
                        }
                    }
                    break;

                case GameType.CoinsGame:
                    if ( nextLevelIndex < LevelManager.Instance.TotalCoinsGameLevels )
                    {
                        LevelUserRecords userModesInfo =
                            user.GetLevelInfo( levelManager.GetCoinsLevel( nextLevelIndex ).Name );
                        userModesInfo.UnlockLevel( gameType );
                    }
                    break;
            }
        }

        /// <summary>
        /// Finalises a win: it computes the score and stars, records the outcome, saves records and
        /// credits, shows the win screen, updates the survival totals and raises WinGameEvent and
        /// the metrics. Steps that read FinishReason rely on it being set first.
        /// </summary>
        public void WinGame()
        {
            // Score = difficulty multiplier times (player score + time bonus + lives bonus). For
            // example, 10000 + 3250 + 2 lives x 5000 = 23250, and at a multiplier of 1.5 that
            // gives 34875 after truncation.
            int playerScore = this.game.PlayerManager.GetPlayer( 0 ).Score;
            int timeScore = CalculateTimeScore();
            int livesLeftScore = this.game.PlayerManager.GetPlayer( 0 ).LivesLeft * ScorePerLifeLeft;
            // The difficulty enum value indexes the multiplier table, so the table's order must
            // follow the enum's.
            float diffMultiplier = GameDifficultySettings.ScoreMultiplier[(int)this.game.UserInfo.Options.Difficulty];
            int score = (int)( diffMultiplier * ( playerScore + timeScore + livesLeftScore ) );
            // Stars for this run, from the adjusted score; the saved records may keep a higher
            // star count from an earlier best.
            int numStars = GetStarsFromScore( score );

            // The setup info carries the outcome to whatever screen follows; ScreenAfterGame may
            // be changed later by the chapter-finished check in the navigation handlers.
            game.SetupInfo.GameFinishedInfo.FinishReason = GameFinishReason.PlayerWins;
            game.SetupInfo.GameFinishedInfo.PlayerScore = score;
            game.SetupInfo.GameFinishedInfo.NumStars = numStars;
            game.SetupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.LevelSection;

            // Marks the canvas as finished so the play area knows the level is over.
            this.game.Canvas.Finished = true;

            // Must run after FinishReason is set to PlayerWins just above, otherwise the save
            // returns -1 and stores nothing.
            int bestScore = SaveGameResultsInUserInfo( score );
            // Recomputed only for display; SaveGameResultsInUserInfo has already added the same
            // credits.
            int reward = UserInfo.GetCreditsFromScore( score );


            //Do the victory stuff!
            this.state = State.Finished;

            this.winScreen.TotalScore = score;
            this.winScreen.TopScore = bestScore;
            this.winScreen.NumStars = numStars;
            this.winScreen.Reward = reward;
            // The win screen is given all its figures before activation.
            this.winScreen.Activate( this.game.PlayerManager.GetPlayer( 0 ).InputType );

            // Player touch input stops so the level can no longer be steered behind the end
            // screen.
            this.game.PlayerManager.GetPlayer( 0 ).TouchInputManager.Deactivate();

            // Survival totals are updated after saving, so the save above already added this score
            // to the previous total on its own.
            if ( game.SetupInfo.GameType == GameType.Survival && game.SetupInfo.SurvivalInfo != null )
            {
                // Stores the lives carried into the next level and the new running total, which
                // the win screen also shows.
                int prevScore = this.game.SetupInfo.SurvivalInfo.TotalScore;
                this.game.SetupInfo.SurvivalInfo.NumLivesLeft = this.PlayerManager.GetPlayer( 0 ).LivesLeft;
                this.game.SetupInfo.SurvivalInfo.TotalScore = prevScore + score;
                this.winScreen.SurvivalTotalScore = this.game.SetupInfo.SurvivalInfo.TotalScore;
            }
            else
            {
                this.winScreen.SurvivalTotalScore = 0;
            }

            // Rechecks reward unlocks now that credits and records have changed.
            game.SetupInfo.User.CheckUnlockAllRewards();

            if ( this.WinGameEvent != null )
            {
                this.WinGameEvent( this );
            }

            // Logs a finish metric with the win flag, adjusted score and lives left, then tells
            // the metrics manager that the game is over.
            Logic.Metrics.MetricsManager.Instance.AddMetricsEvent( new Logic.Metrics.FinishGameEvent(
                 this.game.TimeElapsed,
                 this.game.PlayerManager.GetPlayer( 0 ).ActorPos,
                 true,
                 score,
                 this.game.PlayerManager.GetPlayer( 0 ).LivesLeft
                ) );
            Logic.Metrics.MetricsManager.Instance.GameFinished();
        }

        /// <summary>
        /// Finalises a loss: it records the raw score without bonuses or stars, activates the lose
        /// screen and raises LoseGameEvent and the metrics. Nothing is saved to the user's records.
        /// </summary>
        public void LoseGame()
        {
            game.SetupInfo.GameFinishedInfo.FinishReason = GameFinishReason.PlayerLoses;
            // On a loss the score has no time bonus, lives bonus or difficulty multiplier.
            game.SetupInfo.GameFinishedInfo.PlayerScore = game.PlayerManager.GetPlayer( 0 ).Score;
            game.SetupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.LevelSection;

            this.game.Canvas.Finished = true;

            //Do the lost stuff!
            this.state = State.Finished;

            // Activating the lose screen is also what starts the time fade in Update.
            this.loseScreen.Activate( this.game.PlayerManager.GetPlayer( 0 ).InputType );

            this.game.PlayerManager.GetPlayer( 0 ).TouchInputManager.Deactivate();

            if ( this.LoseGameEvent != null )
            {
                this.LoseGameEvent( this );
            }

            // Lives are reported as 0 because a loss comes when every player is out of lives.
            Logic.Metrics.MetricsManager.Instance.AddMetricsEvent( new Logic.Metrics.FinishGameEvent(
                 this.game.TimeElapsed,
                 this.game.PlayerManager.GetPlayer( 0 ).ActorPos,
                 false,
                 this.game.PlayerManager.GetPlayer( 0 ).Score,
                 0
                ) );
            Logic.Metrics.MetricsManager.Instance.GameFinished();
        }

        /// <summary>
        /// Falls linearly from 1 to 0 over four seconds after the end and then stays at 0; one
        /// second gives 0.75 and two seconds give 0.5.
        /// </summary>
        private void UpdateDeltaTimeMultiplierWhenFinished()
        {
            deltaTimeMultiplier = Math.Max( 0, 1 - timeSinceGameFinished / 4 );

        }

        /// <summary>
        /// Gives a time-trial bonus for each second left under the level's target time, rounded up;
        /// other modes get 0.
        /// </summary>
        private int CalculateTimeScore()
        {
            if ( game.SetupInfo.GameType == GameType.TimeTrial )
            {
                // A 90 s target finished at 77.4 s leaves 12.6 s, which rounds up to 13 and gives
                // 3250.
                float targetTime = game.SetupInfo.Level.TargetTime;
                float timeElapsed = game.TimeElapsed;

                float timeLeft = targetTime - timeElapsed;
                // Finishing over target clamps to 0 instead of producing a negative bonus.
                timeLeft = Math.Max( 0, timeLeft );

                //convert to seconds rounding up
                int intTimeLeft = (int)Math.Ceiling( timeLeft );

                // Ceiling means any fraction of a second left counts as a full second.
                int score = intTimeLeft * ScorePerSecondLeft;
                return score;
            }
            return 0;
        }

        /// <summary>
        /// Maps a score to 0 to 3 stars using the level's three thresholds, checked from A down to
        /// C; the first one met decides, and a score below C gets none.
        /// </summary>
        private int GetStarsFromScore( int score )
        {
            LevelDesc currLevel = game.SetupInfo.Level;

            int numStars = 0;
            if ( score >= currLevel.TargetScoreA )
            {
                numStars = 3;
            }
            else if ( score >= currLevel.TargetScoreB )
            {
                numStars = 2;
            }
            else if ( score >= currLevel.TargetScoreC )
            {
                numStars = 1;
            }

            // A score exactly on a threshold earns that threshold's stars, because the tests use
            // >=.
            return numStars;
        }

        /// <summary>
        /// Ages the multiplier notifications and removes expired ones, then spawns a new one when
        /// player 0's score multiplier has risen since the last call.
        /// </summary>
        private void UpdateMultiplierInc( float deltaTime )
        {
            int i = 0;
            // A while loop is used instead of for because removing an item shifts the rest down,
            // so the index only advances when an item is kept.
            while ( i < multiplierIncs.Count )
            {
                // This is a copy of the struct; the changes below take effect only through the
                // write-back further down.
                MultiplierIncNotification multInc = multiplierIncs[i];

                //Interpolate
                multInc.time += deltaTime;
                // Past the first second, the alpha scales down linearly: at 1.5 s the color is
                // half of the initial one, and at 2 s it reaches zero.
                if ( multInc.time > MultiplierIncNotification.StartFadeOutTime )
                {
                    float deltaTimeFadeOut = ( multInc.time - MultiplierIncNotification.StartFadeOutTime ) /
                                                MultiplierIncNotification.FadeOutDuration;
                    // Multiplying an XNA Color scales all four channels, which suits
                    // premultiplied-alpha drawing.
                    multInc.color = multInc.initialColor * ( 1 - deltaTimeFadeOut );
                }
                // Positive Y moves down on screen, so the label sinks 25 pixels per second.
                multInc.pos.Y += deltaTime * MultiplierIncNotification.MovementVelocity;

                //Check if out of duration and remove
                if ( multInc.time < MultiplierIncNotification.StartFadeOutTime +
                                    MultiplierIncNotification.FadeOutDuration )
                {
                    // Storing the modified copy back is what keeps the timer, fade and position
                    // changes.
                    multiplierIncs[i] = multInc;
                    ++i;
                }
                else
                {
                    // Expires once time reaches StartFadeOutTime + FadeOutDuration, 2 seconds.
                    multiplierIncs.RemoveAt( i ); //i stays the same
                }
            }

            //Update the player's multiplier inc
            float currMultiplier = game.PlayerManager.GetPlayer( 0 ).ScoreMultiplier;
            // Only rises create a notification: going from 1.00 to 1.25 shows "+0.25", while drops
            // just update lastMultiplier.
            if ( currMultiplier > lastMultiplier )
            {
                float multIncrement = currMultiplier - lastMultiplier;

                // This shares the buffer with RenderScore's "x" text; both rebuild it from scratch
                // before use.
                scoreMultStr.Length = 0;
                scoreMultStr.AppendFormat( "+{0:0.00}", multIncrement );

                // The label starts one line of text below the multiplier's HUD slot.
                int hudTop = (int)( HUDPosY * winScreen.WindowRect.Height );
                int textLeft = (int)( ScoreMultLeftPosX * winScreen.WindowRect.Width );

                string newMultIncMsg = scoreMultStr.ToString();
                Vector2 measures = hudFont.MeasureString( newMultIncMsg );

                // The message is turned into a string because the notification keeps it after the
                // shared buffer is reused.
                MultiplierIncNotification notification = new MultiplierIncNotification( newMultIncMsg, Color.Yellow,
                                                            new Vector2( textLeft, hudTop + measures.Y ) );
                multiplierIncs.Add( notification );
            }
            // Always updated, so a fall followed by a rise is measured from the lowered value.
            lastMultiplier = currMultiplier;
        }

        /// <summary>
        /// Draws the HUD in a single SpriteBatch pass. Lives, time and progress are left out during
        /// tutorials, and the pause button appears only while Playing.
        /// </summary>
        private void RenderHUD( int playerIndex )
        {
            this.spriteBatch.Begin();
            // Tutorial levels show no lives, clock or progress, only the pause button once
            // playing.
            if ( !game.SetupInfo.IsTutorial )
            {
                RenderLivesLeft( playerIndex );

                //Progress and time
                RenderTime();
                RenderProgress();
            }
            // The button is hidden on every overlay and after the end, matching SetPause, which
            // only pauses from Playing.
            if ( state == State.Playing )
                RenderButtonsUI();

            this.spriteBatch.End();
        }

        /// <summary>
        /// Draws the multiplier as "x1.50" at its left anchor and the score right-aligned to
        /// ScoreRightPosX.
        /// </summary>
        private void RenderScore( int playerIndex )
        {
            int hudTop = (int)( HUDPosY * winScreen.WindowRect.Height );
            float screenWidth = winScreen.WindowRect.Width;

            Player player = game.PlayerManager.GetPlayer( playerIndex );

            scoreMultStr.Length = 0;
            // Two decimals, so 1.5 reads "x1.50".
            scoreMultStr.AppendFormat( "x{0:0.00}", player.ScoreMultiplier );
            int textLeft = (int)( ScoreMultLeftPosX * screenWidth );
            spriteBatch.DrawString( hudFont, scoreMultStr, new Vector2( textLeft, hudTop ), Color.White );

            scoreStr.Length = 0;
            StringUtils.AppendInt( ref scoreStr, player.Score );
            Vector2 measures = hudFont.MeasureString( scoreStr );

            // Right alignment: the measured text width is subtracted from the anchor, so a growing
            // score extends leftward.
            textLeft = (int)( ScoreRightPosX * screenWidth - measures.X );
            spriteBatch.DrawString( hudFont, scoreStr, new Vector2( textLeft, hudTop ), Color.White );
        }

        /// <summary>
        /// Draws a centred mm:ss clock. In time trial it counts down the rounded-up time left and
        /// turns red below 5 seconds; in other modes it shows the elapsed time.
        /// </summary>
        private void RenderTime()
        {
            Color color = Color.White;
            float fTimeToShow;
            // Time trial rounds up, so 4.2 s left shows as 5 and stays white, while 3.9 s shows as
            // 4 and turns red.
            if ( game.GameType == GameType.TimeTrial )
            {
                fTimeToShow = (float)Math.Ceiling( game.TimeLeft );
                if ( fTimeToShow < TimeLeftToUseWarningColor )
                {
                    color = Color.Red;
                }
            }
            else
            {
                fTimeToShow = game.TimeElapsed;
            }
            // A negative time, for example after the countdown passes zero, shows as 00:00.
            fTimeToShow = Math.Max( 0, fTimeToShow );

            // Truncation drops the fraction of elapsed time, so 59.9 s shows 00:59.
            int time = (int)fTimeToShow;
            // The value is split into digits from the right: units of seconds, tens of seconds
            // (mod 6), units of minutes, then everything left as tens of minutes. So 125 s gives
            // 5, 2, 2, 0 and prints "02:05". From 100 minutes on, the leading part has more than
            // one digit.
            int seconds = time % 10;
            time = time / 10;
            int minutesLow = time % 6;
            time = time / 6;
            int minutesHigh = time % 10;
            int hoursLow = time / 10;

            // Writes tens of minutes, units of minutes, a colon, tens of seconds, then units of
            // seconds.
            timeStr.Length = 0;
            StringUtils.AppendInt( ref timeStr, hoursLow );
            StringUtils.AppendInt( ref timeStr, minutesHigh );
            timeStr.Append( ':' );
            StringUtils.AppendInt( ref timeStr, minutesLow );
            StringUtils.AppendInt( ref timeStr, seconds );

            int hudTop = (int)( HUDPosY * winScreen.WindowRect.Height );
            Vector2 measures = hudFont.MeasureString( timeStr ); //time must have the longest possible string
            // Centred on TimeCenterPosX using the measured width, so the clock stays centred as
            // the digit widths change.
            int textLeft = (int)( winScreen.WindowRect.Width * TimeCenterPosX - 0.5f * measures.X );
            spriteBatch.DrawString( hudFont, timeStr, new Vector2( textLeft, hudTop ), color );
        }

        /// <summary>
        /// Draws the lives icon at LifesLeftPosX and then "xN" directly to its right; at 1280
        /// pixels wide the icon is 51 pixels square.
        /// </summary>
        private void RenderLivesLeft( int playerIndex )
        {
            int hudTop = (int)( HUDPosY * winScreen.WindowRect.Height );
            int textLeft = (int)( LifesLeftPosX * winScreen.WindowRect.Width );
            // Rounded rather than truncated, so 51.2 becomes 51.
            int size = (int)Math.Round( FishHeadSize * winScreen.WindowRect.Width );
            // The icon sits 2 pixels above the HUD line.
            spriteBatch.Draw( fishHead, new Rectangle( textLeft, hudTop - 2, size, size ), Color.White );

            Player player = game.PlayerManager.GetPlayer( playerIndex );
            livesStr.Length = 0;
            livesStr.Append( "x" );
            StringUtils.AppendInt( ref livesStr, player.LivesLeft );

            // The text starts where the icon ends.
            textLeft += size;

            spriteBatch.DrawString( hudFont, livesStr, new Vector2( textLeft, hudTop ), Color.White );
        }

        /// <summary>
        /// Draws the progress widget for the level's finishing condition: an area bar, a kill
        /// count, the target enemy icon or a coin count. Other conditions draw nothing.
        /// </summary>
        private void RenderProgress()
        {
            LevelFinishCondition condition = this.game.SetupInfo.Level.FinishingCondition;

            switch( condition )
            {
                case LevelFinishCondition.PercentageFilled:
                    RenderAreaCovered();
                    break;

                case LevelFinishCondition.KillAllEnemies:
                    RenderEnemiesLeftToKill();
                    break;

                case LevelFinishCondition.KillParticularEnemy:
                    RenderTargetEnemyIcon();
                    break;

                case LevelFinishCondition.CoinsCollected:
                    RenderCoinsLeftToCollect();
                    break;
            }
        }

        /// <summary>
        /// Draws the empty bar, then crops the full-bar texture to the fraction of the required
        /// area covered so far, so it fills from left to right without stretching.
        /// </summary>
        private void RenderAreaCovered()
        {
            //Draw empty bar
            float windowWidth = this.winScreen.WindowRect.Width;
            float windowHeight = this.winScreen.WindowRect.Height;

            // The casts truncate, so at 1280x720 the bar starts at (96, 18) and is 128 by 28
            // pixels.
            int x = (int)(AreaLeftPosX * windowWidth);
            int y = (int)(HUDPosY * windowHeight);
            int width = (int)(ProgressBarWidth * windowWidth);
            int height = (int)(ProgressBarHeight * windowHeight);

            Rectangle emptyBarRect = new Rectangle(x, y, width, height);

            spriteBatch.Draw(progressBarEmpty, emptyBarRect, Color.White);

            //Draw full bar
            float area = (float)game.Canvas.CoveredArea / (float)game.Canvas.TotalArea;
            // Progress is measured against the level's required fraction: with 30% covered and 75%
            // required the bar is 40% full.
            float percentageCovered = area / game.SetupInfo.Level.PercentageCoveredToFinish;
            // Capped at 1 so that covering more than required never overflows the bar.
            percentageCovered = Math.Min(percentageCovered, 1);

            // The fill's width on screen and its source width in the texture use the same
            // fraction, so the texture keeps its proportions.
            width = (int)(width * percentageCovered);

            Rectangle fullBarRect = new Rectangle(x, y, width, height);
            // Cropping the source at 40% of the texture width shows the left 40% of the artwork
            // rather than squeezing all of it.
            Rectangle sourceFullBarRect = new Rectangle( 0, 0, (int)(percentageCovered * progressBarFull.Width), progressBarFull.Height );

            spriteBatch.Draw(progressBarFull, fullBarRect, sourceFullBarRect, Color.White);
        }

        /// <summary>
        /// Draws the kill count as "killed/total", with killed worked out as the starting enemies
        /// minus those still alive; 5 at the start with 2 alive shows "3/5".
        /// </summary>
        private void RenderEnemiesLeftToKill()
        {
            int numEnemiesLeftToKillHeight = (int)( HUDPosY * winScreen.WindowRect.Height );
            int numEnemiesLeftToKillLeft = (int)( AreaLeftPosX * winScreen.WindowRect.Width );

            EnemiesManager enemiesManager = this.EnemiesManager;
            int totalEnemiesAtStart = enemiesManager.NumEnemiesAtStart;
            // Counts kills by difference, so it depends on NumEnemiesAtStart and
            // NumActiveEnemiesAlive counting the same enemies.
            int numEnemiesKilled = totalEnemiesAtStart - enemiesManager.NumActiveEnemiesAlive;

            //numEnemiesKilled will always be less or equal to 9
            char c = (char)( '0' + numEnemiesKilled );

            // The killed digit is a single character offset from '0', so 3 becomes '3'; the total
            // is appended as a normal integer.
            progressCountStr.Length = 0;
            progressCountStr.Append( c );
            progressCountStr.Append( '/' );
            progressCountStr.Append( totalEnemiesAtStart );

            spriteBatch.DrawString( this.hudFont, progressCountStr, new Vector2( numEnemiesLeftToKillLeft, numEnemiesLeftToKillHeight ), Color.White );

            numEnemiesLeftToKillLeft += (int)hudFont.MeasureString( progressCountStr ).X;
        }

        /// <summary>
        /// Draws the icon of the enemy that must be killed, as a square at the progress position,
        /// or nothing if no texture was loaded.
        /// </summary>
        private void RenderTargetEnemyIcon()
        {
            //If this is not null, it means it should have been loaded.
            if ( this.targetEnemyTexture == null )
            {
                return;
            }

            int height = (int)( HUDPosY * winScreen.WindowRect.Height );
            int left = (int)( AreaLeftPosX * winScreen.WindowRect.Width );

            // At 1280 pixels wide the icon is 64 pixels square.
            int size = (int)( TargetEnemyIconSize * winScreen.WindowRect.Width );

            spriteBatch.Draw( this.targetEnemyTexture, new Rectangle( left, height, size, size ), Color.White );
        }

        /// <summary>
        /// Draws collected coins as "collected/total", with collected being the total minus the
        /// collectables still alive; 6 coins with 1 left shows "5/6".
        /// </summary>
        private void RenderCoinsLeftToCollect()
        {
            int numCoinsLeftToCollectHeight = (int)( HUDPosY * winScreen.WindowRect.Height );
            int numCoinsLeftToCollectLeft = (int)( AreaLeftPosX * winScreen.WindowRect.Width );

            EnemiesManager enemiesManager = this.EnemiesManager;
            int totalCoins = enemiesManager.NumCollectables;
            // Counts collected coins by difference, in the same way as the enemy count.
            int numCoinsCollected = totalCoins - enemiesManager.NumCollectablesAlive;

            //numCoinsCollected will always be less or equal to 9
            char c = (char)( '0' + numCoinsCollected );

            // The buffer is shared with the enemy counter; only one of the two runs in a frame,
            // depending on the finishing condition.
            progressCountStr.Length = 0;
            progressCountStr.Append( c );
            progressCountStr.Append( '/' );
            progressCountStr.Append( totalCoins );

            spriteBatch.DrawString( this.hudFont, progressCountStr, new Vector2( numCoinsLeftToCollectLeft, numCoinsLeftToCollectHeight ), Color.White );

            numCoinsLeftToCollectLeft += (int)hudFont.MeasureString( progressCountStr ).X;
        }

        /// <summary>
        /// Draws each live multiplier notification at its current position and faded color.
        /// </summary>
        private void RenderMultiplierNotifications()
        {
            for ( int i = 0; i < multiplierIncs.Count; ++i )
            {
                spriteBatch.DrawString( hudFont, multiplierIncs[i].msg,
                                        multiplierIncs[i].pos, multiplierIncs[i].color );
            }
        }

        /// <summary>
        /// Draws hudRenderTarget, filled by RenderToRenderTarget, onto the current target,
        /// stretched to the setup's render-target size.
        /// </summary>
        public void PresentHUDRenderTarget()
        {
            // Draws the HUD target scaled to the size taken from SetupInfo.
            int width = game.SetupInfo.RenderTargetWidth;
            // The target is drawn stretched to this size even when it differs from the back buffer
            // the HUD was laid out for.
            int height = game.SetupInfo.RenderTargetHeight;

            Rectangle targetRect = new Rectangle( 0, 0, width, height );

            // Default Begin alpha-blends, so the transparent areas cleared in RenderToRenderTarget
            // let the scene show through.
            this.spriteBatch.Begin();
            this.spriteBatch.Draw( this.hudRenderTarget, targetRect, Color.White );
            this.spriteBatch.End();
        }

        /// <summary>
        /// Must be called inside an open SpriteBatch pass; RenderHUD calls it only while Playing.
        /// </summary>
        private void RenderButtonsUI()
        {
            this.spriteBatch.Draw( pauseIcon, pauseIconRect, Color.White );
        }

        #region Callbacks

        /// <summary>
        /// Hooked on every player but does nothing.
        /// </summary>
        public void OnPlayerFillsSpace( object sender )
        {
        }

        public void OnPlayerKillsEnemy( object sender )
        {
        }

        public void OnPlayerKillsPlayer( object sender )
        {
        }

        /// <summary>
        /// Loses the game only when every player is out of lives; the loop stops at the first
        /// player who still has lives. With one player at 0 lives, LoseGame runs.
        /// </summary>
        public void OnPlayerLosesALife( object sender )
        {
            bool outOfLives = true;
            for ( int i = 0; outOfLives && i < game.PlayerManager.NumPlayers; ++i )
            {
                outOfLives = game.PlayerManager.GetPlayer( i ).LivesLeft <= 0;
            }
            // A death while lives remain changes nothing here.
            if ( outOfLives )
            {
                LoseGame();
            }
        }

        /// <summary>
        /// Turns a game-finished notification into a win.
        /// </summary>
        public void OnGameFinishedEvent( object sender )
        {
            WinGame();
        }

        /// <summary>
        /// Escape toggles pause, but only if some player uses the keyboard.
        /// </summary>
        public void OnKeyReleasedEvent( object sender, KeyEventArgs args )
        {
            if ( !ValidInputType( Shared.Input.InputType.Keyboard ) )
                return;

            // SetPause ignores the toggle outside Playing and Paused.
            if ( args.key == Keys.Escape )
            {
                SetPause( !Paused, InputType.Keyboard );
            }
        }

        /// <summary>
        /// The start button of a pad toggles pause if that pad's index matches some player's input
        /// type.
        /// </summary>
        public void OnGamepadPauseGame( object sender, GamePadEventArgs args )
        {
            // The event's player index is used directly as an InputType value, so the two enums
            // must line up.
            InputType gamepadType = args.playerIndex;
            if ( !ValidInputType( gamepadType ) )
                return;

            SetPause( !Paused, gamepadType );
        }

        /// <summary>
        /// A left click inside the pause button's rectangle pauses the game; clicks elsewhere, or
        /// while already paused, do nothing here.
        /// </summary>
        public void OnLeftMouseButtonReleased( object sender, MouseEventArgs args )
        {
            int x = args.X;
            int y = args.Y;

            // The test includes the Right and Bottom edges, which lie one pixel past the drawn
            // area.
            if ( x >= pauseIconRect.Left && x <= pauseIconRect.Right
                && y >= pauseIconRect.Top && y <= pauseIconRect.Bottom )
            {
                // The pause screen is activated with the keyboard input type for mouse clicks.
                SetPause( true, Shared.Input.InputType.Keyboard );
                return;
            }
        }

        /// <summary>
        /// Handles the pause screen's resume request by deactivating the pause screen and returning
        /// to Playing through SetPause.
        /// </summary>
        public void OnResumeGame()
        {
            pauseScreen.Deactivate();
            // InputType.None is passed because resuming does not activate the pause screen.
            SetPause( false, InputType.None );
        }

        /// <summary>
        /// Quitting from pause or help marks the game as quit with no score and sends the player to
        /// the main menu.
        /// </summary>
        public void OnPauseGoBackToMenu()
        {
            // Because FinishReason is no longer PlayerWins, OnGoBackToMenu skips its
            // chapter-finished branch and raises GoBackToMenu.
            game.SetupInfo.GameFinishedInfo.FinishReason = GameFinishReason.QuitThroughMenu;
            game.SetupInfo.GameFinishedInfo.PlayerScore = -1;
            game.SetupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.MainMenu;
            this.OnGoBackToMenu();
        }

        /// <summary>
        /// Leaves the level. A win on a chapter's final level in normal or survival mode first
        /// switches the next screen to the matching chapter-finished screen and raises
        /// ChapterFinished; everything else raises GoBackToMenu.
        /// </summary>
        public void OnGoBackToMenu()
        {
            // All three conditions are needed: a loss on a final level or a time-trial win still
            // goes straight back to the menu.
            if ( LevelManager.Instance.IsFinalChapterLevel( this.game.SetupInfo.LevelName ) &&
                 this.game.SetupInfo.GameFinishedInfo.FinishReason == GameFinishReason.PlayerWins &&
                 ( this.game.SetupInfo.GameType == GameType.NormalGame || this.game.SetupInfo.GameType == GameType.Survival ) )
            {
                if ( this.game.SetupInfo.GameType == GameType.NormalGame )
                {
                    this.game.SetupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.ChapterFinishedScreen;
                }
                else
                {
                    this.game.SetupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.SurvivalChapterFinishedScreen;
                }

                // Only one of ChapterFinished and GoBackToMenu fires per call.
                if ( this.ChapterFinished != null )
                {
                    this.ChapterFinished();
                }
            }
            else
            {
                if ( this.GoBackToMenu != null )
                {
                    this.GoBackToMenu();
                }
            }
        }

        /// <summary>
        /// Restarts the level after clearing the setup's buffs, so they don't carry over into the
        /// replay.
        /// </summary>
        public void OnPlayAgainLevel()
        {
            this.game.SetupInfo.ResetBuffs();
            if ( this.RestartLevel != null )
            {
                this.RestartLevel();
            }
        }

        /// <summary>
        /// Moves on after a win. On a chapter's final level in normal or survival mode it shows the
        /// chapter-finished screen instead, because there is no next level in the chapter.
        /// </summary>
        public void OnPlayNextLevel()
        {
            // Unlike OnGoBackToMenu there is no PlayerWins test, because only the win screen
            // raises this.
            if ( LevelManager.Instance.IsFinalChapterLevel( this.game.SetupInfo.LevelName ) &&
                 ( this.game.SetupInfo.GameType == GameType.NormalGame || this.game.SetupInfo.GameType == GameType.Survival ) )
            {
                if ( this.game.SetupInfo.GameType == GameType.NormalGame )
                {
                    this.game.SetupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.ChapterFinishedScreen;
                }
                else
                {
                    this.game.SetupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.SurvivalChapterFinishedScreen;
                }

                if ( this.ChapterFinished != null )
                {
                    this.ChapterFinished();
                }
            }
            else
            {
                if ( this.PlayNextLevel != null )
                {
                    this.PlayNextLevel();
                }
            }
        }

        /// <summary>
        /// Starts play from the waiting screen: it hides that screen, enables touch input and
        /// resets the frame counter. Calls in any other state are ignored.
        /// </summary>
        public void OnStartGame()
        {
            if ( this.state == State.WaitingToStart )
            {
                state = State.Playing;
                startScreen.Deactivate();

                game.PlayerManager.GetPlayer( 0 ).TouchInputManager.Activate();
                // Counting restarts when play begins, so time spent on the waiting screen is
                // excluded.
                FrameCounter.Instance.Reset();
            }
        }

        /// <summary>
        /// Leaving help moves to WaitingToStart; the next Update sees the start screen inactive and
        /// activates it.
        /// </summary>
        public void OnLeaveHelpScreen()
        {
            if ( this.state == State.HelpScreen )
            {
                this.state = State.WaitingToStart;
                helpScreen.Deactivate();
            }
        }

        /// <summary>
        /// Ends the tutorial overlay and starts play with touch input enabled; this does nothing
        /// outside the Tutorial state.
        /// </summary>
        public void OnContinueTutorial()
        {

            if( this.state == State.Tutorial )
            {
                state = State.Playing;
                tutorialScreen.Deactivate();

                this.game.PlayerManager.GetPlayer( 0 ).TouchInputManager.Activate();
            }
        }

        #endregion
    }
}
