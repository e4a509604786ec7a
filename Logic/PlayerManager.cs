/*
 * Owns the fixed set of players for a session and forwards load, input, update, async-update,
 * render and debug calls to each of them in array order. The player count comes from the game
 * setup, and player i starts at the canvas's i-th valid initial point. Rendering shares one
 * MegaTextureBatch: Render sets the device states and camera effect, lets every player render,
 * flushes the batch once, and then restores the previous states. UnloadContent releases the
 * players and drops the array, so no other member that touches players may run afterwards.
 */
using System;
using Shared.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using EcoFishSetupInfo;
using Graphics;

namespace Logic
{
	public class PlayerManager
	{
		public const int MaxTotalPlayersEver = 4;

		private GameSetupInfo setupInfo;
		private Canvas canvas;	
		private BaseCamera camera;
        private Graphics.ParticleSystemManager particleSystemManager;

		private Shared.Graphics.MegaTexture megaTexture;
		private MegaTextureBatch batchRender;

		/// <summary>
		/// Sized once in the constructor, so NumPlayers stays fixed for the manager's lifetime.
		/// </summary>
		private Player[] players;

		public GraphicsDevice Graphics
		{
			get{ return setupInfo.Graphics; }
		}
		public ContentManager Content
		{
			get{ return setupInfo.Content; }
		}
        public GameSetupInfo GameSetupInfo
        {
            get { return setupInfo; }
        }
		public Shared.Input.InputManager InputManager
		{
			get { return setupInfo.InputManager; }
		}
		public Shared.Graphics.DrawHelper Drawer
		{
			get { return setupInfo.Drawer; }
		}
		public PlayerSetupInfo PlayerSetupInfo
		{
			get { return setupInfo.PlayerSetupInfo; }
		}
        public UserInfo UserInfo
        {
            get { return setupInfo.User; }
        }
		public Canvas Canvas
		{
			get { return canvas; }
		}
		public BaseCamera Camera
		{
			set	{ camera = value; }
            get { return camera; }
		}
		public Int32 NumPlayers
		{
			get	{ return players.Length; }
		}
        public ParticleSystemManager ParticleSystemManager
        {
            get { return particleSystemManager; }
        }
		public Shared.Graphics.MegaTexture MegaTexture
		{
			get { return megaTexture; }
		}
		public Shared.Graphics.MegaTextureBatch BatchRender
		{
			get { return batchRender; }
		}

		public PlayerManager(GameSetupInfo setupInfo, Canvas canvas, BaseCamera camera, Graphics.ParticleSystemManager particleSystemManager)
		{
			this.setupInfo = setupInfo;
			this.canvas = canvas;
            this.camera = camera;
            this.particleSystemManager = particleSystemManager;

			// create rendering batch
			megaTexture = SharedMegaTextures.PlayerMegaTexture;
			batchRender = new MegaTextureBatch(setupInfo.Graphics, null, megaTexture);

			players = new Player[setupInfo.NumPlayers];
			// Requires canvas.ValidInitialPoints to hold at least setupInfo.NumPlayers entries.
			for(Int32 i = 0; i < setupInfo.NumPlayers; ++i)
			{
				players[i] = new Player(this, canvas.ValidInitialPoints[i] );
			}
		}
		public void LoadContent()
		{
			foreach(Player player in players)
			{				
				player.LoadContent();
			}
		}
		public void UnloadContent()
		{
			foreach(Player player in players)
			{				
				player.UnloadContent();
			}

			// After this, NumPlayers and every per-player loop would dereference a null array.
			players = null;
			setupInfo = null;
		}
        public void UpdateInputs(Single deltaTime)
		{
			foreach(Player player in players)
			{				
				 player.UpdateInputs(deltaTime);
			}
		}
		public void Update(Single deltaTime)
		{
            Shared.Utils.Profiler.Instance.StartProfiling("Players Update");

			foreach(Player player in players)
			{				
				 player.Update(deltaTime);
			}

            Shared.Utils.Profiler.Instance.EndProfiling("Players Update");
		}
		public void AsyncUpdate(Single deltaTime)
		{
            Shared.Utils.Profiler.Instance.StartProfiling("Players AsyncUpdate");
			foreach(Player player in players)
			{				
				 player.AsyncUpdate(deltaTime);
			}
            Shared.Utils.Profiler.Instance.EndProfiling("Players AsyncUpdate");
		}
        public void Render(Single deltaTime)
        {
            Shared.Utils.Profiler.Instance.StartProfiling("Players Render");

					       // set rendering modes
			BlendState oldBlendState = Graphics.BlendState;
			RasterizerState oldRasterizerState = Graphics.RasterizerState;
			DepthStencilState oldDepthStencilState = Graphics.DepthStencilState;
			// Non-premultiplied blending, no culling and no depth test apply to everything the
			// players draw this pass.
			Graphics.BlendState = BlendState.NonPremultiplied;
			Graphics.RasterizerState = RasterizerState.CullNone;
			Graphics.DepthStencilState = DepthStencilState.None;               
			
			// setup effect
			BasicEffect effect = batchRender.Effect as BasicEffect;		
            camera.SetBasicEffect(effect);

			// render
			foreach(Player player in players)
			{
				player.Render(deltaTime);
			}
			// One flush after all players, so the queued batch is drawn once with the effect set
			// above.
			batchRender.Flush();				  
						
			// restore modes
			Graphics.BlendState = oldBlendState;
			Graphics.RasterizerState = oldRasterizerState;			
			Graphics.DepthStencilState = oldDepthStencilState;

            Shared.Utils.Profiler.Instance.EndProfiling("Players Render");
        }
		public void DebugRender()
		{
			foreach(Player player in players)
			{
				player.DebugRender();
			}
		}
		public Player GetPlayer(Int32 index)
		{
			// Out-of-range indices return null instead of throwing, so callers must check the
			// result.
			if(0 <= index && index < players.Length)
			{
				return players[index];
			}
			return null;
		}
    }
}
