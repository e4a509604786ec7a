using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Shared.Graphics;
using EcoFishSetupInfo;

namespace Graphics
{
    /// <summary>
    /// Represents a particle system attached to a character bone
    /// </summary>
    public class CharacterParticleSystem
    {
        #region Members

        /// <summary>
        /// The description of the particle system
        /// </summary>
        CharacterParticleSystemDesc desc;

        /// <summary>
        /// The generated particle system (from ParticleSystemManager)
        /// </summary>
        Shared.Particles.ParticleSystem particleSystem;

        /// <summary>
        /// The bone this particle system is attached to
        /// </summary>
        IBone bone;

        /// <summary>
        /// The local transform of the particle system with respect to the bone
        /// </summary>
        Matrix localTransform;

        #endregion

        #region Properties

        /// <summary>
        /// The particle system this represents
        /// </summary>
        public Shared.Particles.ParticleSystem ParticleSystem { get { return particleSystem; } }

        /// <summary>
        /// The transform of the system to compose with the bone transform
        /// </summary>
        public Matrix LocalTransform { get { return localTransform; } }

        /// <summary>
        /// The offset of the system origin with respect to the bone origin in local space
        /// </summary>
        public Vector3 Offset { get { return localTransform.Translation; } }

		/// <summary>
		/// Gets/sets the tint used for the system
		/// </summary>
		public Color Tint
		{
			get { return particleSystem != null ? particleSystem.Tint : desc.Tint; }
			set { if (particleSystem != null) particleSystem.Tint = value; }
		}

        /// <summary>
        /// Property that creates a transform that will apply the right offset to the player's character
        /// </summary>
        private Matrix Transform { get { return localTransform * bone.Transform; } }

        #endregion

        #region Public methods

        public CharacterParticleSystem(IBone bone, CharacterParticleSystemDesc desc, Graphics.ParticleSystemManager mgr)
        {
            // Save params
            this.bone = bone;
            this.desc = desc;

            // Create the transform for the local part as a combination of translation and rotation
            // We assume no scale is set
            float rotZ = MathHelper.ToRadians(desc.Rotation);
            // Rotation is given in degrees and applied around Z only; since only rotation and
            // translation are used, there is no scale.
            localTransform = Matrix.CreateRotationZ(rotZ);
            localTransform.Translation = desc.Offset;

            // Create the particle system
            Shared.Particles.ParticleSystemDesc psd = Shared.Particles.ParticleSystemDescManager.Instance.GetParticleSystemDesc(desc.ParticleSystemName);
            // When the name is not found, no system is created and particleSystem stays null;
            // later methods skip it in that case.
            if (psd != null)
            {
                particleSystem = mgr.CreateParticleSystem(psd, Transform);
            }
            if (particleSystem != null)
            {
                particleSystem.Tint = desc.Tint;
            }
        }

        public void Reset(Graphics.ParticleSystemManager mgr)
        {
            // Restarts at the bone's current transform and registers the system again if the
            // manager had dropped it, for example after it finished.
            if (particleSystem == null)
            {
                return;
            }

            particleSystem.Restart(Transform);

            if (!mgr.ExistsParticleSystem(particleSystem))
            {
                mgr.AddParticleSystem(particleSystem);
            }
        }

        public void Update(float deltaTime)
        {
            if (particleSystem == null)
            {
                return;
            }
            // Update the system's world if it's attached to the player
            if (desc.AttachToPlayer)
            {
                // Without AttachToPlayer, the emitter stays where it was created or last
                // restarted.
                particleSystem.EmitterTransform = Transform;
            }

            // Update the system velocity if needed
            if (desc.UseCharacterVelocity)
            {
                particleSystem.EmitterVel = bone.Vel;
            }        
        }

        public void DebugRender(DrawHelper drawer)
        {
            if (particleSystem != null)
            {
                drawer.DrawLine(bone.Pos, particleSystem.EmitterPos, Color.LightGreen);
            }
        }

        #endregion
    }
}
