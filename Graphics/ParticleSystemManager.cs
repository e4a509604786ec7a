using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

// Project includes
using Shared.Graphics;

namespace Graphics
{
    /// <summary>
    /// Extends the shared particle manager so that pond descriptors become Pond systems, and owns a
    /// wave system manager that is updated and rendered after the base particles.
    /// </summary>
    public class ParticleSystemManager : Shared.Particles.ParticleSystemManager
    {
        #region Members

        // Info needed for canvas interaction
        CanvasInfo canvasInfo;

        // The system that manages the waves in the scene
        WaveSystemManager waveSystemManager;

        // For debug rendering
        SpriteBatch spriteBatch;

        #endregion

        #region Properties

        // For access from other systems
        internal WaveSystemManager WaveSystemManager
        {
            // Same instance as GetWaveSystemManager; it becomes null after UnloadContent, so
            // callers must not keep using it past that point.
            get { return waveSystemManager; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The base is built on the shared particles mega-texture, so every plain system's texture
        /// is packed into that one atlas.
        /// </summary>
        public ParticleSystemManager(GraphicsDevice graphics, ContentManager content, BaseCamera camera, CanvasInfo canvas)
            : base(graphics, content, camera, SharedMegaTextures.ParticlesMegaTexture)
        {
            // Save the params
            canvasInfo = canvas;

            // Create the wave system manager
            waveSystemManager = new WaveSystemManager(graphics, content, camera);

            // For debug rendering
            spriteBatch = new SpriteBatch(graphics);
        }

        public override void UnloadContent()
        {
            // Systems are removed before the wave manager and sprite batch are released, so no
            // system is still registered when the base unloads.
            RemoveAllParticleSystems();

            if (waveSystemManager != null)
            {
                waveSystemManager.UnloadContent();
            }
            // Nulled after unloading, so a second UnloadContent skips it instead of unloading
            // twice.
            waveSystemManager = null;

            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
            }
            // The sprite batch is disposed only once; later DebugRender calls would fail on the
            // null field.
            spriteBatch = null;

            // Sure the base releases all held resources (not much else needed)
            base.UnloadContent();
        }

        public override void Update(float deltaTime)
        {
            // Particles advance first, then waves, in the same order Render draws them.
            base.Update(deltaTime);

            // Update the wave system
            waveSystemManager.Update(deltaTime);
        }
        
        public override void Render(float deltaTime)
        {
            base.Render(deltaTime);

            // Wave rendering changes device states itself and restores them, so it runs after the
            // particles have drawn with theirs.
            waveSystemManager.Render(deltaTime);
        }

        /// <summary>
        /// Renders the debug info of all the systems
        /// </summary>
        public override void DebugRender(DrawHelper drawer)
        {
            base.DebugRender(drawer);

            waveSystemManager.DebugRender(drawer);

            // Plot the mega-texture
            spriteBatch.Begin();
            // Draws the whole atlas at the screen origin at its native size, so what was packed
            // into it can be checked by eye.
            spriteBatch.Draw(megaTexture.Texture, new Vector2(0.0f, 0.0f), Color.White);
            spriteBatch.End();
        }

        //
        // Public methods for particle systems creation and management
        //

        // This will create this specific type of system
        public override Shared.Particles.ParticleSystem CreateParticleSystem(Shared.Particles.ParticleSystemDesc desc, Matrix transform)
        {
            // If it's a pond then create a pond system, else create a regular one
            PondDesc pondDesc = desc as PondDesc;

            // Pond systems ignore the transform argument; only plain systems receive it.
            Shared.Particles.ParticleSystem psys = null;
            if (pondDesc != null)
            {
                // Pond textures are not added to the mega-texture here, unlike regular systems.
                psys = new Pond(this, pondDesc, canvasInfo);
            }
            else
            {
                psys = new Shared.Particles.ParticleSystem(this, desc, transform);
                // Systems without a texture add nothing to the atlas.
                if (psys.Texture != null)
                {
                    this.megaTexture.AddTexture(psys.Texture);
                }
            }

            // Add it to the systems
            if (psys != null)
            {
                // The system is registered as soon as it is created; it starts updating and
                // rendering on the next frame.
                systems.Add(psys);
            }

            return psys;
        }

        #endregion

        #region Public methods for Waves

        public WaveSystemManager GetWaveSystemManager()
        {
            return waveSystemManager;
        }

        /// <summary>
        /// Creates a wave system and adds it to the manager
        /// </summary>
        public virtual WaveSystem CreateWaveSystem(WaveSystemDesc desc, Vector3 pos)
        {
            return waveSystemManager.CreateWaveSystem(desc, pos);
        }

        /// <summary>
        /// Creates a wave system and doesn't add it to the manager
        /// </summary>
        public virtual WaveSystem CacheWaveSystem(WaveSystemDesc desc, Vector3 pos)
        {
            return waveSystemManager.CacheWaveSystem(desc, pos);
        }

        /// <summary>
        /// Adds a wave system to be rendered
        /// </summary>
        public virtual void AddWaveSystem(WaveSystem system)
        {
            waveSystemManager.AddWaveSystem(system);
        }

        /// <summary>
        /// Removes the specified wave system
        /// </summary>
        public virtual void RemoveWaveSystem(WaveSystem system)
        {
            waveSystemManager.RemoveWaveSystem(system);
        }

        /// <summary>
        /// Removes all the wave systems
        /// </summary>
        public virtual void RemoveAllWaveSystems()
        {
            waveSystemManager.RemoveAllWaveSystems();
        }

        /// <summary>
        /// Gets a wave system
        /// </summary>
        public virtual WaveSystem GetWaveSystem(int index)
        {
            return waveSystemManager.GetWaveSystem(index);
        }

        /// <summary>
        /// Determines if a wave system exists
        /// </summary>
        public virtual bool ExistsWaveSystem(WaveSystem system)
        {
            return waveSystemManager.ExistsWaveSystem(system);
        }

        #endregion
    }


    /// <summary>
    /// Owns a list of wave systems and one effect batch that all of them write into, flushed once
    /// per frame.
    /// </summary>
    public class WaveSystemManager
    {
        protected GraphicsDevice graphics;
        protected ContentManager content;
        protected BaseCamera camera;

        // The systems managed here
        protected List<WaveSystem> systems = new List<WaveSystem>();

        // Rendering
        protected EffectBatch batch;

        /// <summary>
        /// Whether some system is updating properly, so that we shouldn't remove systems when other updates
        /// </summary>
        protected bool updateInProgress;

        #region Properties

        public GraphicsDevice Graphics { get { return graphics; } }
        public ContentManager Content { get { return content; } }
        public BaseCamera Camera { get { return camera; } }
        public int NumSystems { get { return systems.Count; } }
        public EffectBatch Batch { get { return batch; } }

        /// <summary>
        /// Whether the manager should destroy systems when they're finished
        /// </summary>
        public bool DestroyFinishedSystems { get; set; }
        
        #endregion

        #region Public methods

        public WaveSystemManager()
        {
        }

        public WaveSystemManager(GraphicsDevice graphics, ContentManager content,
            BaseCamera camera)
        {
            Init(graphics, content, camera);
        }

        public void Init(GraphicsDevice graphics, ContentManager content, BaseCamera camera)
        {
            // Save params
            this.graphics = graphics;
            this.content = content;
            this.camera = camera;

            // Change this if you want to keep all systems (even finished)
            DestroyFinishedSystems = true;

            // The batch starts without an effect of its own; Render expects its Effect to be a
            // BasicEffect.
            batch = new EffectBatch(graphics, null);
        }

        public void UnloadContent()
        {
            // Only references are dropped here; systems stay in the list and nothing is disposed.
            batch = null;

            graphics = null;
            content = null;
            camera = null;
        }

        public void Update(float deltaTime)
        {
            // The index advances only when a system is kept, because RemoveAt shifts the next
            // system into slot i.
            for (int i = 0; i < systems.Count; )
            {
                // Update the system
                systems[i].Update(deltaTime);

                // Check for removal
                if (!systems[i].Finished || !DestroyFinishedSystems)
                {
                    ++i;
                }
                else
                {
                    // Finished systems are removed only while DestroyFinishedSystems is true,
                    // which is its value after Init.
                    systems.RemoveAt(i);
                }
            }
        }

        public void Render(float deltaTime)
        {
            // Remember the old states
            BlendState bs = this.Graphics.BlendState;
            DepthStencilState dss = this.Graphics.DepthStencilState;
            RasterizerState rs = this.Graphics.RasterizerState;

            // Waves are drawn additively with no depth test and no culling, so overlapping waves
            // brighten each other and either winding shows.
            this.Graphics.BlendState = BlendState.Additive;
            this.Graphics.DepthStencilState = DepthStencilState.None;
            this.Graphics.RasterizerState = RasterizerState.CullNone;

            // Config the effect used
			BasicEffect be = batch.Effect as BasicEffect;
			// Vertex colours alone shade the waves; the texture is cleared so one left from an
			// earlier draw cannot leak in.
			be.TextureEnabled = false;
			be.Texture = null;
			be.VertexColorEnabled = true;
            camera.SetBasicEffect(be);

            // Render the systems
            for (int i = 0; i < systems.Count; ++i)
            {
                // Systems only queue geometry into the shared batch; nothing is drawn until the
                // Flush below.
                systems[i].Render(deltaTime);
            }
            
            // Flush the batch
            batch.Flush();

            // Restore the device states
            this.Graphics.BlendState = bs;
            this.Graphics.DepthStencilState = dss;
            this.Graphics.RasterizerState = rs;
        }

        public void DebugRender(DrawHelper drawer)
        {
            // Make all systems draw via the system manager
            for (int i = 0; i < systems.Count; ++i)
            {
                systems[i].DebugRender(drawer);
            }
        }

        /// <summary>
        /// Creates a wave system and adds it to the manager
        /// </summary>
        public virtual WaveSystem CreateWaveSystem(WaveSystemDesc desc, Vector3 pos)
        {
            WaveSystem system = new WaveSystem(this, desc, pos);
            systems.Add(system);

            return system;
        }

        /// <summary>
        /// Creates a wave system and doesn't add it to the manager
        /// </summary>
        public virtual WaveSystem CacheWaveSystem(WaveSystemDesc desc, Vector3 pos)
        {
            WaveSystem system = new WaveSystem(this, desc, pos);
            return system;
        }

        /// <summary>
        /// Adds a wave system to be rendered
        /// </summary>
        public virtual void AddWaveSystem(WaveSystem system)
        {
            if (system != null)
            {
                // A system is never added twice, so it cannot be updated twice in one frame.
                if (systems.IndexOf(system) < 0)
                {
                    systems.Add(system);
                }
            }
        }

        /// <summary>
        /// Removes the specified wave system
        /// </summary>
        public virtual void RemoveWaveSystem(WaveSystem system)
        {
            systems.Remove(system);
        }

        /// <summary>
        /// Removes all the wave systems
        /// </summary>
        public virtual void RemoveAllWaveSystems()
        {
            systems.Clear();
        }

        /// <summary>
        /// Gets a wave system
        /// </summary>
        public virtual WaveSystem GetWaveSystem(int index)
        {
            // An index outside the list gives null instead of throwing.
            if (index >= 0 && index < systems.Count)
            {
                return systems[index];
            }

            return null;
        }

        /// <summary>
        /// Determines if a wave system exists
        /// </summary>
        public virtual bool ExistsWaveSystem(WaveSystem system)
        {
            int index = systems.IndexOf(system);
            return index >= 0;
        }

        #endregion
    }
}
