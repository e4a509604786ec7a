using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Shared.Graphics;
using Shared.ResourceManagement;

namespace Shared.Particles
{
    /// <summary>
    /// A simple emitter: while active it throws out particles at its emitter, which move, grow and
    /// fade over their life. It is finished once its emitting time is over and its last particle
    /// has died, so that the manager can drop it.
    /// </summary>
    public class ParticleSystem
    {
        #region Particle

        protected struct Particle
        {
            public Vector3 pos;
            public Vector3 vel;
            public float age;
        }

        #endregion

        #region Members

        // Shared by all systems
        static Random rand = new Random();

        protected ParticleSystemManager manager;
        protected ParticleSystemDesc desc;

        protected Particle[] particles;
        protected int numParticles;

        // Seconds since the system (re)started
        protected float time;
        // Particles owed by the emission rate, kept between frames
        protected float emissionAccumulator;

        protected Matrix emitterTransform;
        protected Texture2D texture;

        // Rendering
        VertexPositionColorTexture[] vertices;

        // Particles drawn by each batch call
        const int ParticlesPerDraw = 256;

        // Two triangles per quad, the same for every system; a draw reads only its first quads
        static readonly short[] indices = CreateQuadIndices(ParticlesPerDraw);

        #endregion

        #region Properties

        public Texture2D Texture { get { return texture; } }

        /// <summary>
        /// Whether the emitter emits; the particles out already live on
        /// </summary>
        public bool Active { get; set; }

        public bool Visible { get; set; }

        public Matrix EmitterTransform
        {
            get { return emitterTransform; }
            set { emitterTransform = value; }
        }

        public Vector3 EmitterPos
        {
            get { return emitterTransform.Translation; }
            set { emitterTransform.Translation = value; }
        }

        /// <summary>
        /// The velocity of the emitter, part of which new particles take
        /// </summary>
        public Vector3 EmitterVel { get; set; }

        public Color Tint { get; set; }

        /// <summary>
        /// The emitting time is over and no particle is left
        /// </summary>
        public virtual bool Finished
        {
            get { return desc.SystemLifeTime > 0.0f && time >= desc.SystemLifeTime && numParticles == 0; }
        }

        #endregion

        #region Public methods

        public ParticleSystem(ParticleSystemManager manager, ParticleSystemDesc desc, Matrix transform)
        {
            this.manager = manager;
            this.desc = desc;

            particles = new Particle[Math.Max(desc.MaxParticles, 0)];
            int numQuads = Math.Min(particles.Length, ParticlesPerDraw);
            vertices = new VertexPositionColorTexture[4 * numQuads];
            for (int i = 0; i < numQuads; ++i)
            {
                vertices[4 * i + 0].TextureCoordinate = new Vector2(0.0f, 0.0f);
                vertices[4 * i + 1].TextureCoordinate = new Vector2(1.0f, 0.0f);
                vertices[4 * i + 2].TextureCoordinate = new Vector2(0.0f, 1.0f);
                vertices[4 * i + 3].TextureCoordinate = new Vector2(1.0f, 1.0f);
            }

            // The texture comes from the textures manager when it holds it, else from the content
            string textureName = (desc.Texture != null) ? desc.Texture.Filename : null;
            if (!string.IsNullOrEmpty(textureName))
            {
                if (TexturesManager.Instance != null && TexturesManager.Instance.TextureAvailable(textureName))
                {
                    texture = TexturesManager.Instance[textureName];
                }
                else
                {
                    texture = manager.Content.Load<Texture2D>(textureName);
                }
            }

            Tint = Color.White;
            Active = true;
            Visible = true;
            Restart(transform);
        }

        /// <summary>
        /// Starts again from nothing with the emitter at the given transform
        /// </summary>
        public virtual void Restart(Matrix transform)
        {
            emitterTransform = transform;
            numParticles = 0;
            time = 0.0f;
            emissionAccumulator = 0.0f;
        }

        public virtual void Update(float deltaTime)
        {
            time += deltaTime;

            // Age and move the particles; a dead one takes the place of the last
            for (int i = 0; i < numParticles; )
            {
                particles[i].age += deltaTime;
                if (particles[i].age >= desc.ParticlesLifeTime)
                {
                    particles[i] = particles[numParticles - 1];
                    --numParticles;
                    continue;
                }
                particles[i].vel += desc.Acceleration * deltaTime;
                particles[i].pos += particles[i].vel * deltaTime;
                ++i;
            }

            // Emit while active and within the system life
            if (Active && (desc.SystemLifeTime <= 0.0f || time <= desc.SystemLifeTime))
            {
                emissionAccumulator += desc.EmissionRate * ParticleSystemManager.LevelOfDetailFactor * deltaTime;
                while (emissionAccumulator >= 1.0f)
                {
                    emissionAccumulator -= 1.0f;
                    Emit();
                }
            }
            else
            {
                emissionAccumulator = 0.0f;
            }
        }

        /// <summary>
        /// Queues the particles in the manager's batch, which the manager flushes
        /// </summary>
        public virtual void Render(float deltaTime)
        {
            if (!Visible || numParticles == 0)
                return;

            MegaTextureBatch batch = manager.Batch;
            batch.Texture = texture;

            Vector4 tint = Tint.ToVector4();
            int numQuads = 0;
            for (int i = 0; i < numParticles; ++i)
            {
                float t = particles[i].age / desc.ParticlesLifeTime;
                float halfSize = 0.5f * MathHelper.Lerp(desc.InitialSize, desc.FinalSize, t);
                Color color = Color.Lerp(desc.InitialColor, desc.FinalColor, t);
                color = new Color(color.ToVector4() * tint);

                Vector3 pos = particles[i].pos;
                int v = 4 * numQuads;
                vertices[v + 0].Position = pos + new Vector3(-halfSize, -halfSize, 0.0f);
                vertices[v + 1].Position = pos + new Vector3(halfSize, -halfSize, 0.0f);
                vertices[v + 2].Position = pos + new Vector3(-halfSize, halfSize, 0.0f);
                vertices[v + 3].Position = pos + new Vector3(halfSize, halfSize, 0.0f);
                vertices[v + 0].Color = color;
                vertices[v + 1].Color = color;
                vertices[v + 2].Color = color;
                vertices[v + 3].Color = color;

                ++numQuads;
                if (numQuads == ParticlesPerDraw || i == numParticles - 1)
                {
                    batch.DrawIndexedListTriangles(vertices, 0, 4 * numQuads, indices, 0, 2 * numQuads);
                    numQuads = 0;
                }
            }
        }

        public virtual void DebugRender(DrawHelper drawer)
        {
            drawer.DrawCircle(EmitterPos, Vector3.UnitZ, Math.Max(desc.EmitterRadius, 2.0f), 8, Color.Yellow);
        }

        #endregion

        #region Private methods

        static short[] CreateQuadIndices(int numQuads)
        {
            short[] quadIndices = new short[6 * numQuads];
            for (int i = 0; i < numQuads; ++i)
            {
                quadIndices[6 * i + 0] = (short)(4 * i + 0);
                quadIndices[6 * i + 1] = (short)(4 * i + 1);
                quadIndices[6 * i + 2] = (short)(4 * i + 2);
                quadIndices[6 * i + 3] = (short)(4 * i + 1);
                quadIndices[6 * i + 4] = (short)(4 * i + 3);
                quadIndices[6 * i + 5] = (short)(4 * i + 2);
            }
            return quadIndices;
        }

        void Emit()
        {
            if (numParticles >= particles.Length)
                return;

            // Birth point within the emitter radius
            Vector3 pos = emitterTransform.Translation;
            if (desc.EmitterRadius > 0.0f)
            {
                float angle = (float)rand.NextDouble() * MathHelper.TwoPi;
                float dist = (float)Math.Sqrt(rand.NextDouble()) * desc.EmitterRadius;
                pos += new Vector3((float)Math.Cos(angle) * dist, (float)Math.Sin(angle) * dist, 0.0f);
            }

            // Velocity turned and scaled at random, from the emitter's space to the world
            float turn = MathHelper.ToRadians(desc.VelocityAngleVariation) * (2.0f * (float)rand.NextDouble() - 1.0f);
            float speedFactor = 1.0f + desc.VelocitySpeedVariation * (2.0f * (float)rand.NextDouble() - 1.0f);
            Vector3 vel = Vector3.Transform(desc.InitialVelocity * speedFactor, Matrix.CreateRotationZ(turn));
            vel = Vector3.TransformNormal(vel, emitterTransform);
            vel += EmitterVel * desc.EmitterVelocityFactor;

            particles[numParticles].pos = pos;
            particles[numParticles].vel = vel;
            particles[numParticles].age = 0.0f;
            ++numParticles;
        }

        #endregion
    }
}
