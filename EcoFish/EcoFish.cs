/*
 * Hosts the XNA game loop: it configures the back buffer and frame timing from the graphics
 * settings, creates the game-wide singletons and the EcoFishStateMachine, loads shared content,
 * and each frame updates input, the state machine and the notification layer before drawing the
 * state machine with notifications on top. The game exits itself once the state machine has no
 * active state and is not loading. It also tracks the current UserInfo so that a user's
 * achievement reset clears the AchievementsManager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.GameStateMachine;
using Shared.ResourceManagement;
using Shared.Input;
using System.IO;
using Shared.GUI2D;
using Shared.Graphics;
using Shared.Localization;
using EcoFishSetupInfo;
using Shared.Utils;

namespace EcoFish
{
    public class EcoFish : Microsoft.Xna.Framework.Game
    {
        #region Members

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        DrawHelper drawer;
        FrameCounter frameCounter;
        InputManager inputManager;
        EcoFishStateMachine stateMachine;
        UserInfo user;

        #endregion

        #region Properties

        public DrawHelper Drawer { get { return drawer; } }
        public InputManager InputManager { get { return inputManager; } }
        public EcoFishStateMachine StateMachine { get { return stateMachine; } }

        #endregion

        #region Constructor & Destructor

        public EcoFish()
        {
            // General setup
            graphics = new GraphicsDeviceManager(this);

            // The preferred size is read again in Initialize to build the input viewport, so the
            // two stay in step.
            graphics.PreferredBackBufferWidth = Graphics.GraphicsSettings.ScreenResolutionX;
            graphics.PreferredBackBufferHeight = Graphics.GraphicsSettings.ScreenResolutionY;
            graphics.IsFullScreen = Graphics.GraphicsSettings.Fullscreen;
            this.IsMouseVisible = true;

            // Force the system to use locked framerate
            IsFixedTimeStep = true;

            // Set FPS based on selected DetailLevel.
            switch (Graphics.GraphicsSettings.GraphicsDetailLevel)
            {
                // With a fixed step, XNA calls Update at the TargetElapsedTime rate; High targets
                // 60 updates per second, about 16.7 ms each.
                case Graphics.GraphicsDetail.High:
                    {
                        TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 60.0);

                        break;
                    }
                case Graphics.GraphicsDetail.Medium:
                    {
                        // Medium keeps the fixed step at 30 per second, about 33.3 ms.
                        TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 30.0);

                        break;
                    }
                case Graphics.GraphicsDetail.Low:
                    {
                        // Low sets the same 30 per second target but then turns the fixed step
                        // off, so XNA runs Update once per drawn frame with a variable elapsed
                        // time.
                        TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 30.0);

                        // Free FPS
                        IsFixedTimeStep = false;

                        break;
                    }
                // Any other detail level keeps XNA's default TargetElapsedTime and the fixed step.
                default:
                    {
                        break;
                    }
            }

            // Content paths used later, such as the texture folders and icon names, are relative
            // to this root.
            Content.RootDirectory = "Content";


            // Creation on singletons
            LocalizationManager.Create();
            // The singletons are created before the state machine is constructed, so they already
            // exist when it starts loading.
            AchievementsManager.Create();
            Graphics.FXSystemDescManager.Create();
            EnemyDescManager.Create();
            LevelManager.Create();
            RewardsSetupInfo.Create();

            frameCounter = FrameCounter.Create();

            Console.WriteLine("Creating Game State Machine");
            stateMachine = new EcoFishStateMachine(this);

            // Setup quality
            SetUpLevelOfDetail();
        }

        #endregion

        #region Protected Methods

        protected override void Initialize()
        {
            Log.WriteLine("Creating Live Editor Manager");
            Shared.LiveParamsEditor.LiveEditorInGameManager.Create();

            Log.WriteLine("Creating Draw Helper");
            drawer = new Shared.Graphics.DrawHelper();

            Log.WriteLine("Creating Input Manager");
            Rectangle viewport = new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
            inputManager = new InputManager(viewport);
            inputManager.MouseEnabled = true;

            // XNA's base Initialize calls LoadContent, so the draw helper and input manager must
            // exist before this line: LoadContent loads the draw helper and hands the input
            // manager to the NotificationsLayer.
            base.Initialize();

            // Reset after base Initialize with the target frame time in seconds, for example 1/60,
            // about 0.0167, on High.
            frameCounter.Reset((float)TargetElapsedTime.TotalSeconds);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Initialize the MusicSelector
            MusicSelector.Create(Content);
            MusicSelector.Instance.LoadResources();

            // Initialize the TexturesManager
            TexturesManager.Create(Content);
            TextureFilename.CheckWithTextureManager = false;

            // Load textures
            LoadTextures();

            // Initialize the SoundFXManager
            SoundFXManager.Create(Content);
            SoundFXFilename.CheckWithSoundFXManager = false;

            // Load sound effects
            LoadSoundEffects();

            // Create NotificationsLayer
            Log.WriteLine("Creating Notifications Layer");
            // The safe area is the created device's back buffer size from its presentation
            // parameters.
            Rectangle safeArea = new Rectangle(0, 0, graphics.GraphicsDevice.PresentationParameters.BackBufferWidth, graphics.GraphicsDevice.PresentationParameters.BackBufferHeight);
            NotificationsLayer.Create(GraphicsDevice, Content, inputManager, safeArea, "Frontend/Labels/ListBoxSlot");

            // Load draw helper
            drawer.LoadContent(GraphicsDevice, Content);

            // No loading progress manager is passed, so the state machine loads its content with
            // null as its progress reporter.
            stateMachine.LoadContent((ILoadingProgressMgr)null);
        }

        protected override void UnloadContent()
        {

            // The state machine unloads first, while the texture, sound and music managers
            // destroyed below still exist.
            stateMachine.UnloadContent();
            stateMachine = null;

            spriteBatch = null;
            drawer = null;
            inputManager = null;

            // Destroy the source music dictionary.
            MusicSelector.Destroy();
            TexturesManager.Destroy();
            SoundFXManager.Destroy();
        }

        protected void LoadTextures()
        {
            TexturesManager.Instance.LoadTextures("Characters");
            TexturesManager.Instance.LoadTextures("Effects");
        }

        protected void LoadSoundEffects()
        {
            SoundFXManager.Instance.LoadSounds("Sounds");
        }

        public void Quit()
        {
            this.Exit();
        }

        public void PauseGame()
        {
            stateMachine.PauseGame();
        }

        protected override void Update(GameTime gameTime)
        {
            Profiler.Instance.StartProfiling("Game Update", Color.White);

            frameCounter.UpdateCall();
            base.Update(gameTime);

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Input is updated before the state machine so states read this frame's input.
            inputManager.Update(elapsedTime);

            // Update the state machine
            stateMachine.Update(gameTime);

            // Update the NotificationLayer
            Shared.GUI2D.NotificationsLayer.Instance.Update(elapsedTime);

            // Check whether there are any states
            if (stateMachine == null || (stateMachine.ActiveState == null && !stateMachine.Loading))
            {
                // Quits once no state is active and no state is loading, so an empty state machine
                // between loads does not end the game.
                Quit();
            }

            Profiler.Instance.EndProfiling("Game Update");
        }

        protected override bool BeginDraw()
        {
            bool drawSuccess = base.BeginDraw();

            // The Render profile starts only when drawing will happen; XNA skips Draw and EndDraw
            // when BeginDraw returns false, so the matching end in EndDraw never runs unpaired.
            if (drawSuccess)
            {
                Profiler.Instance.StartProfiling("Render");
            }

            return drawSuccess;
        }

        protected override void Draw(GameTime gameTime)
        {
            Profiler.Instance.StartProfiling("Draw");

            // Drawing
            GraphicsDevice.Clear(Color.Black);

            // Render receives seconds as a float; the state machine is drawn before the
            // NotificationsLayer below, so notifications appear over the game.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Render the state machine
            stateMachine.Render(elapsedTime);

            // Render the NotificationLayer
            Shared.GUI2D.NotificationsLayer.Instance.Render(elapsedTime);

            base.Draw(gameTime);

            Profiler.Instance.EndProfiling("Draw");
        }

        protected override void EndDraw()
        {
            Profiler.Instance.StartProfiling("EndDraw");

            base.EndDraw();

            Profiler.Instance.EndProfiling("EndDraw");

            Profiler.Instance.EndProfiling("Render");

            if (!stateMachine.Loading) // Only when not using the threaded loading
            {
                Profiler.Instance.TickFinished();
            }

            frameCounter.RenderCall();
        }

        /// <summary>
        /// Sets up the Particle System Level of Detail based on the Eco Fish
        /// current configuration for Level of Detail.
        /// </summary>
        private void SetUpLevelOfDetail()
        {
            // Particle detail follows the same GraphicsDetail as the frame timing; any other value
            // leaves ParticlesLevelOfDetail unchanged.
            switch (Graphics.GraphicsSettings.GraphicsDetailLevel)
            {
                case Graphics.GraphicsDetail.Low:
                    {
                        Shared.Particles.ParticleSystemManager.ParticlesLevelOfDetail = Shared.Particles.ParticleSystemManager.LevelOfDetail.Low;

                        break;
                    }
                case Graphics.GraphicsDetail.Medium:
                    {
                        Shared.Particles.ParticleSystemManager.ParticlesLevelOfDetail = Shared.Particles.ParticleSystemManager.LevelOfDetail.Medium;

                        break;
                    }
                case Graphics.GraphicsDetail.High:
                    {
                        Shared.Particles.ParticleSystemManager.ParticlesLevelOfDetail = Shared.Particles.ParticleSystemManager.LevelOfDetail.High;

                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        #endregion

        public void OnUserLoaded(UserInfo user)
        {
            // Detaching from the previous user first means a reset raised by an earlier user no
            // longer clears the achievements.
            if (this.user != null)
            {
                this.user.ResetAchievementsEvent -= new UserDelegate(OnAchievementsReset);
                this.user = null;
            }

            this.user = user;
            user.ResetAchievementsEvent += new UserDelegate(OnAchievementsReset);
        }

        /// <summary>
        /// Clears the achievements held by the AchievementsManager singleton, whose Instance must
        /// be an AchievementsManager for this cast to succeed.
        /// </summary>
        public void OnAchievementsReset()
        {
            ((AchievementsManager)AchievementsManager.Instance).ResetAchievements();
        }
    }

}
