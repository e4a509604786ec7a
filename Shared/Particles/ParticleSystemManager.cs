using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Shared.Graphics;

namespace Shared.Particles
{
    /// <summary>
    /// Owns a list of particle systems, updates them, drops the finished ones and draws them all
    /// through one mega-texture batch, flushed once per frame.
    /// </summary>
    public abstract class ParticleSystemManager
    {
        #region Level of detail

        public enum LevelOfDetail
        {
            Low,
            Medium,
            High
        }

        /// <summary>
        /// Scales how many particles every system emits
        /// </summary>
        public static LevelOfDetail ParticlesLevelOfDetail = LevelOfDetail.High;

        /// <summary>
        /// The emission rate factor of the current level of detail
        /// </summary>
        public static float LevelOfDetailFactor
        {
            get
            {
                switch (ParticlesLevelOfDetail)
                {
                    case LevelOfDetail.Low: return 0.25f;
                    case LevelOfDetail.Medium: return 0.5f;
                    default: return 1.0f;
                }
            }
        }

        #endregion

        #region Members

        protected GraphicsDevice graphics;
        protected ContentManager content;
        protected BaseCamera camera;

        // The atlas all the systems' textures are packed in
        protected MegaTexture megaTexture;

        // The systems managed here
        protected List<ParticleSystem> systems = new List<ParticleSystem>();

        // Rendering
        protected MegaTextureBatch batch;

        #endregion

        #region Properties

        public ContentManager Content { get { return content; } }
        public MegaTextureBatch Batch { get { return batch; } }

        #endregion

        #region Public methods

        public ParticleSystemManager(GraphicsDevice graphics, ContentManager content,
            BaseCamera camera, MegaTexture megaTexture)
        {
            // Save params
            this.graphics = graphics;
            this.content = content;
            this.camera = camera;
            this.megaTexture = megaTexture;

            // The batch builds its own BasicEffect
            batch = new MegaTextureBatch(graphics, null, megaTexture);
        }

        public virtual void UnloadContent()
        {
            systems.Clear();

            if (batch != null)
            {
                batch.Dispose();
            }
            batch = null;

            graphics = null;
            content = null;
            camera = null;
        }

        public virtual void Update(float deltaTime)
        {
            // The index advances only when a system is kept, because RemoveAt shifts the next
            // system into slot i.
            for (int i = 0; i < systems.Count; )
            {
                systems[i].Update(deltaTime);

                if (!systems[i].Finished)
                {
                    ++i;
                }
                else
                {
                    systems.RemoveAt(i);
                }
            }
        }

        public virtual void Render(float deltaTime)
        {
            // Remember the old states
            BlendState bs = graphics.BlendState;
            DepthStencilState dss = graphics.DepthStencilState;
            RasterizerState rs = graphics.RasterizerState;

            // Particles fade with their alpha, with no depth test and no culling
            graphics.BlendState = BlendState.NonPremultiplied;
            graphics.DepthStencilState = DepthStencilState.None;
            graphics.RasterizerState = RasterizerState.CullNone;

            camera.SetBasicEffect(batch.Effect as BasicEffect);
            batch.World = Matrix.Identity;
            batch.DiffuseColor = Vector3.One;
            batch.Alpha = 1.0f;

            // Systems only queue geometry into the shared batch; nothing is drawn until the
            // Flush below.
            for (int i = 0; i < systems.Count; ++i)
            {
                systems[i].Render(deltaTime);
            }

            batch.Flush();

            // Restore the device states
            graphics.BlendState = bs;
            graphics.DepthStencilState = dss;
            graphics.RasterizerState = rs;
        }

        public virtual void DebugRender(DrawHelper drawer)
        {
            for (int i = 0; i < systems.Count; ++i)
            {
                systems[i].DebugRender(drawer);
            }
        }

        /// <summary>
        /// Creates a particle system and adds it to the manager
        /// </summary>
        public abstract ParticleSystem CreateParticleSystem(ParticleSystemDesc desc, Matrix transform);

        /// <summary>
        /// Creates a particle system and doesn't add it to the manager
        /// </summary>
        public virtual ParticleSystem CacheParticleSystem(ParticleSystemDesc desc, Matrix transform)
        {
            ParticleSystem system = new ParticleSystem(this, desc, transform);
            // Systems without a texture add nothing to the atlas
            if (system.Texture != null)
            {
                megaTexture.AddTexture(system.Texture);
            }

            return system;
        }

        /// <summary>
        /// Adds a particle system to be updated and rendered
        /// </summary>
        public virtual void AddParticleSystem(ParticleSystem system)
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
        /// Determines if a particle system is in the manager
        /// </summary>
        public virtual bool ExistsParticleSystem(ParticleSystem system)
        {
            return systems.IndexOf(system) >= 0;
        }

        /// <summary>
        /// Removes the specified particle system
        /// </summary>
        public virtual void RemoveParticleSystem(ParticleSystem system)
        {
            systems.Remove(system);
        }

        /// <summary>
        /// Removes all the particle systems
        /// </summary>
        public void RemoveAllParticleSystems()
        {
            systems.Clear();
        }

        #endregion
    }
}
