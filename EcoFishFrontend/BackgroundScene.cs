using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Shared.Input;
using Shared.Graphics;
using Shared.GameStateMachine;
using Shared.Utils;
using Logic;
using Graphics;
using EcoFishSetupInfo;

namespace EcoFishFrontend
{
	/// <summary>
	/// Implements a 3D game world scene.
	/// </summary>
	public class BackgroundScene
	{
		public const float BlurRadius = 1.0f;
		public static bool RenderDebugInfo = false;
		public static bool RenderParticlesDebugInfo = false;
		public static bool RenderEnemiesdebugInfo = false;
		
        /// <summary>
        /// Reference to the graphics device
        /// </summary>
        private GraphicsDevice graphics;

        /// <summary>
        /// Render target for when using multiple render targets
        /// </summary>
        private RenderTarget2D renderTarget;

        /// <summary>
        /// Reference to the LightFishCamera
        /// </summary>
        private LightFishCamera camera;

        /// <summary>
        /// Setup configuration for the game
        /// </summary>
        private GameSetupInfo setupInfo;
		
		/// <summary>
		/// Object for drawing various debug information to the screen
		/// </summary>
		private DrawHelper drawer;
		
		/// <summary>
		/// Canvas for the game
		/// </summary>
		BackgroundSceneCanvas canvas;
		
		/// <summary>
		/// Reference to the player manager
		/// </summary>
		private PlayerManager playerManager;
		
		/// <summary>
		/// Reference to the object in charge of all enemies
		/// </summary>
		private EnemiesManager enemiesManager;
		
		/// <summary>
		/// Reference to the object in charge of all particle systems
		/// </summary>
		private ParticleSystemManager particlesManager;

        public GraphicsDevice Graphics
        {
            get { return graphics; }
        }

        public RenderTarget2D RenderTarget
        {
            get { return renderTarget; }
        }

        public LightFishCamera Camera
        {
            get { return camera; }
        }

        public GameSetupInfo SetupInfo
        {
            get { return setupInfo; }
        }
        
        public Canvas Canvas
        {
        	get { return canvas; }
        }
        
        public PlayerManager PlayerManager
        {
        	get { return playerManager; }
        }

        public EnemiesManager EnemiesManager
        {
        	get { return enemiesManager; }
        }
        
        public ParticleSystemManager ParticlesManager
        {
        	get { return particlesManager; }
        }
		
		/// <summary>
		/// Flag to indicate whether this game should use multiple threads to take advantage of a multicore system
		/// </summary>
		bool useMultithread;
		public bool UseMultithread
		{
			get { return useMultithread; }
		}

        /// <summary>
        /// Initializes a new Scene.
        /// </summary>
        /// <param name="graphics">Device used for displaying graphics</param>
        /// <param name="content">Contains game content</param>
        /// <param name="inputManager">Provides input readings</param>
        public BackgroundScene(GraphicsDevice graphics, ContentManager content, InputManager inputManager, ILoadingProgressMgr progressMgr)
        {
            this.graphics = graphics;
			
			// Create the debug information renderer
			drawer = new DrawHelper();
			setupInfo = new GameSetupInfo();
			setupInfo.Content = content;
			setupInfo.Graphics = graphics;
			setupInfo.InputManager = inputManager;
			setupInfo.Drawer = drawer;
			
			setupInfo.LevelName = "FrontendScene";
			setupInfo.NumPlayers = 0;
			
			// Create the camera
			const float ZoomFactor = 0.75f;
			// The camera rectangle is centred on the origin and covers ZoomFactor of the level,
			// so a 1000 x 600 level gives a rectangle at (-375, -225) sized 750 x 450.
			float levelWidth = (float)setupInfo.Level.Width;
			float levelHeight = (float)setupInfo.Level.Height;
			Rectangle cameraBounds = new Rectangle(
				(int)(-(ZoomFactor * 0.5f) * levelWidth), 
				(int)(-(ZoomFactor * 0.5f) * levelHeight), 
				(int)(ZoomFactor * levelWidth), 
				(int)(ZoomFactor * levelHeight));
			camera = new LightFishCamera(cameraBounds, 1.0f, setupInfo.Graphics);
			camera.Center = new Vector3(0, 0, 0);
			
			Profiler.Instance.StartProfiling("BackgroundScene.Canvas Creation", Color.LightBlue);
			NestedLoadingProgressMgr.ReportPercentage(progressMgr, 20.0f);
			canvas = new BackgroundSceneCanvas(setupInfo, camera);
			Profiler.Instance.EndProfiling("BackgroundScene.Canvas Creation");
			
			Profiler.Instance.StartProfiling("BackgroundScene.ParticleSystemManager Creation", Color.LightBlue);
			NestedLoadingProgressMgr.ReportPercentage(progressMgr, 30.0f);
			particlesManager = new ParticleSystemManager(
				graphics, 
				setupInfo.Content, 
				camera,
				canvas.CreateCanvasInfo());
			Profiler.Instance.EndProfiling("BackgroundScene.ParticleSystemManager Creation");
			
			Profiler.Instance.StartProfiling("BackgroundScene.PlayerManager Creation", Color.LightBlue);
			NestedLoadingProgressMgr.ReportPercentage(progressMgr, 40.0f);
			playerManager = new PlayerManager(setupInfo, canvas, camera, particlesManager);
			Profiler.Instance.EndProfiling("BackgroundScene.PlayerManager Creation");
			
			Profiler.Instance.StartProfiling("BackgroundScene.EnemiesManager Creation", Color.LightBlue);
			// Enemy loading reports progress only within the 50–100% part of the loading bar,
			// after the fixed 20/30/40% steps above.
			ILoadingProgressMgr enemiesProgressMgr = NestedLoadingProgressMgr.StartRange(progressMgr, 50.0f, 100.0f);
			enemiesManager = new EnemiesManager(setupInfo, canvas, camera, particlesManager, enemiesProgressMgr);
			Profiler.Instance.EndProfiling("BackgroundScene.EnemiesManager Creation");
			
			// Assign the managers to the canvas after they are created
			canvas.PlayerManager = playerManager;
			canvas.EnemiesManager = enemiesManager;
        }

        /// <summary>
        /// Loads the scene details when we need them
        /// </summary>
        public void LoadContent()
        {
        	int width = GameConstants.NativeGameWidth;
        	int height = GameConstants.NativeGameHeight;
			// The scene always renders at 1280x720, whatever the back buffer size is.
			this.renderTarget = new RenderTarget2D(graphics, width, height);
				
			drawer.LoadContent(this.graphics, this.setupInfo.Content);
			canvas.LoadContent(this.particlesManager);
			playerManager.LoadContent();
			enemiesManager.LoadContent();
        }
		
        /// <summary>
        /// Clear out the scene
        /// </summary>
		public void UnloadContent()
		{
			// Every field is set to null here, so Update, Render and DebugRender must not be
			// called after UnloadContent.
			canvas.UnloadContent();
			canvas = null;

			this.enemiesManager.UnloadContent();
			this.enemiesManager = null;
			
			this.playerManager.UnloadContent();
			this.playerManager = null;

			// Clean all data related to the game
			this.setupInfo = null;

			// Clean the particle system manager
			this.particlesManager.UnloadContent();
			this.particlesManager = null;

			// Clean the graphics stuff
			this.renderTarget = null;
			this.drawer = null;

			// Clean the camera
			this.camera.UnloadContent();
			this.camera = null;
		}

        /// <summary>
        /// Updates the game entities
        /// </summary>
        public void Update(float deltaTime)
		{
			// update as usual
			if (!useMultithread)
			{
				SingleThreadUpdate(deltaTime);
				return;
			}

			// run in its own thread
			MultiThreadUpdate(deltaTime);

		}
		
        /// <summary>
        /// Draws the scene.
        /// </summary>		
		public void Render(float deltaTime)
		{
            Profiler.Instance.StartProfiling("BackgroundScene.Render");

            // Saves the caller's render targets so they can be restored at the end; otherwise
            // later drawing would keep going into this scene's target.
            RenderTargetBinding[] previousRenderTargets = graphics.GetRenderTargets();
            graphics.SetRenderTarget(renderTarget);

            Color clearColor = canvas.BackgroundColor;
            // Alpha is forced to opaque so the cleared target has no see-through areas when it is
            // composited, even if the canvas colour has alpha.
            clearColor.A = 255;
            graphics.Clear(clearColor);

            // Draw order sets layering: canvas first, then enemies, then particles on top.
            canvas.Render(deltaTime);			
			enemiesManager.Render(deltaTime, false);
			particlesManager.Render(deltaTime);

            graphics.SetRenderTargets(previousRenderTargets);

            Profiler.Instance.EndProfiling("BackgroundScene.Render");
        }

        /// <summary>
        /// Displays debug information using the drawer.
        /// </summary>
        public void DebugRender()
        {
            Profiler.Instance.StartProfiling("BackgroundScene.DebugRender()");

			this.drawer.DrawTextLine("fps = " + FrameCounter.Instance.AvgFrameRate + " Missed frames = " + FrameCounter.Instance.MissedFrames);
			
            // draw the performance metrics if the global flag is enabled
            if(RenderDebugInfo)
            {
            	renderer.Parameters.Metrics = ProfilerMetrics.AverageTime;
            	renderer.Render(drawer);
            }
			
			// Render the particles info if the flag is on
			if (RenderParticlesDebugInfo)
			    particlesManager.DebugRender(drawer);

            // Render the enemies info if the flag is on     
            if (RenderEnemiesdebugInfo)
                enemiesManager.DebugRender();
			
			// Render to the drawer to display all that debug info
			drawer.Render(this.graphics, this.camera);

            Profiler.Instance.EndProfiling("BackgroundScene.DebugRender()");
		}
		
		#region Single- and Multi- Threaded Update
		
		/// <summary>
		/// Triggers entities' per-frame update in sequenced order (using only 1 thread)
		/// </summary>
		/// <param name="deltaTime">Time in seconds since last update</param>
		protected void SingleThreadUpdate(float deltaTime)
		{
			// update the drawn world elements
			this.lastDeltaTime = deltaTime;
			this.playerManager.Update(deltaTime);
			this.playerManager.AsyncUpdate(deltaTime);
			this.enemiesManager.Update(deltaTime);
			this.enemiesManager.AsyncUpdate(deltaTime);
			this.canvas.Update(deltaTime);
			this.canvas.AsyncUpdate(deltaTime);
			this.camera.Update(deltaTime);

			// update the particle systems
			this.particlesManager.Update(deltaTime);
		}
		
		/// <summary>
		/// Triggers entities' per-frame on multiple threads for maximum performance
		/// </summary>
		/// <param name="deltaTime">Time in seconds since last update</param>
		protected void MultiThreadUpdate(float deltaTime)
		{
			this.lastDeltaTime = deltaTime;

			// Post all the threads that will be concurrently executed in the main thread
			// First, we mark the updates of all components as not finished
			this.finishedEnemiesUpdate = false;
			this.finishedCanvasUpdate = false;
			this.finishedParticlesUpdate = false;

			// Add tasks to the queue
			ParallelUtils.AddTask(new ParallelUtils.ThreadFunc(UpdateEnemies), 0);
            ParallelUtils.AddTask(new ParallelUtils.ThreadFunc(UpdateCanvas), 1);
			ParallelUtils.AddTask(new ParallelUtils.ThreadFunc(UpdateParticles), 2);

			// Wait for all managers to finish updating, then trigger the ASync update
			while (!this.finishedEnemiesUpdate || !this.finishedCanvasUpdate || !this.finishedParticlesUpdate)
			{
				System.Threading.Thread.Sleep(0);
			}

			// run the updates that are allowed to interact with difference threads
			playerManager.AsyncUpdate(deltaTime);
			enemiesManager.AsyncUpdate(deltaTime);
			canvas.AsyncUpdate(deltaTime);
		}
		
		/// <summary>
		/// Updates the player and enemies
		/// </summary>
		protected void UpdateEnemies()
		{
			// Player and enemies share one task, so the player update always comes before the
			// enemy update, as in the single-threaded path.
			playerManager.Update(lastDeltaTime);
			enemiesManager.Update(lastDeltaTime);
			this.finishedEnemiesUpdate = true;
		}
		
		/// <summary>
		/// Updates the Canvas
		/// </summary>
		protected void UpdateCanvas()
		{
			canvas.Update(lastDeltaTime);
			camera.Update(lastDeltaTime);
			this.finishedCanvasUpdate = true;
		}
		
		/// <summary>
		/// Updates the Particle System Manager
		/// </summary>
		protected void UpdateParticles()
		{
			this.particlesManager.Update(lastDeltaTime);
			this.finishedParticlesUpdate = true;
		}
		
		/// <summary>
		/// lastDeltaTime is written before the tasks are queued, so each worker reads the current
		/// frame's value.
		/// </summary>
		private volatile float lastDeltaTime = 0.0f;
		private volatile bool finishedEnemiesUpdate = false;
		private volatile bool finishedCanvasUpdate = false;
		private volatile bool finishedParticlesUpdate = false;
		
		#endregion
		
		/// <summary>
		/// Profiler renderer
		/// </summary>
		ProfilerRenderer renderer = new ProfilerRenderer();
    }
}
