using Microsoft.Xna.Framework;

using Shared.ResourceManagement;

namespace Shared.Particles
{
    /// <summary>
    /// Describes a particle system: what its emitter throws out, how often and for how long, and
    /// how the particles move, grow and fade. Stored as XML, so every setting is a public property.
    /// </summary>
    public class ParticleSystemDesc
    {
        #region Properties

        /// <summary>
        /// The name the system is looked up by
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The texture of every particle; none draws plain coloured quads
        /// </summary>
        public TextureFilename Texture { get; set; }

        /// <summary>
        /// Seconds the emitter emits for. 0 or less emits until the system is removed.
        /// </summary>
        public float SystemLifeTime { get; set; }

        /// <summary>
        /// Seconds each particle lives
        /// </summary>
        public float ParticlesLifeTime { get; set; }

        /// <summary>
        /// Particles emitted per second at the high level of detail
        /// </summary>
        public float EmissionRate { get; set; }

        /// <summary>
        /// The most particles alive at once
        /// </summary>
        public int MaxParticles { get; set; }

        /// <summary>
        /// Particles are born at a random point within this distance of the emitter
        /// </summary>
        public float EmitterRadius { get; set; }

        /// <summary>
        /// The velocity of a new particle in units/sec, in the emitter's space
        /// </summary>
        public Vector3 InitialVelocity { get; set; }

        /// <summary>
        /// The initial velocity is turned by a random angle up to this many degrees either way
        /// </summary>
        public float VelocityAngleVariation { get; set; }

        /// <summary>
        /// The initial speed is scaled by a random factor within 1 +/- this
        /// </summary>
        public float VelocitySpeedVariation { get; set; }

        /// <summary>
        /// How much of the emitter's own velocity new particles take
        /// </summary>
        public float EmitterVelocityFactor { get; set; }

        /// <summary>
        /// Added to the particles' velocity every second (gravity, buoyancy...)
        /// </summary>
        public Vector3 Acceleration { get; set; }

        /// <summary>
        /// The side of a particle when born
        /// </summary>
        public float InitialSize { get; set; }

        /// <summary>
        /// The side of a particle when it dies
        /// </summary>
        public float FinalSize { get; set; }

        /// <summary>
        /// The colour of a particle when born
        /// </summary>
        public Color InitialColor { get; set; }

        /// <summary>
        /// The colour a particle fades to when it dies
        /// </summary>
        public Color FinalColor { get; set; }

        #endregion

        #region Public methods

        public ParticleSystemDesc()
        {
            Name = "";
            Texture = new TextureFilename();
            SystemLifeTime = 1.0f;
            ParticlesLifeTime = 1.0f;
            EmissionRate = 20.0f;
            MaxParticles = 50;
            EmitterRadius = 0.0f;
            InitialVelocity = new Vector3(0.0f, 50.0f, 0.0f);
            VelocityAngleVariation = 30.0f;
            VelocitySpeedVariation = 0.2f;
            EmitterVelocityFactor = 0.0f;
            Acceleration = Vector3.Zero;
            InitialSize = 8.0f;
            FinalSize = 8.0f;
            InitialColor = Color.White;
            FinalColor = new Color(255, 255, 255, 0);
        }

        #endregion
    }
}
