using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using Shared.Particles;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// The converter to use to extract the particle system name from a given class
    /// </summary>
    public class ParticleSystemNameConverter: StringConverter
    {
        /// <summary>
        /// Yes, it's supported
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Retrieves the valid values
        /// </summary>
        public override System.ComponentModel.TypeConverter.StandardValuesCollection
            GetStandardValues(ITypeDescriptorContext context)
        {
            // With no manager instance, such as when the editor has nothing loaded, only the empty
            // choice is offered, so the dropdown still works.
            if (ParticleSystemDescManager.Instance == null)
            {
                return new System.ComponentModel.TypeConverter.StandardValuesCollection(new string[] { "" });
            }

            // The capacity allows one extra slot for the empty entry added first.
            List<string> list = new List<string>(ParticleSystemDescManager.Instance.NumParticleSystems + 1);
            // The empty string always comes first, so "no particle system" can be chosen and the
            // default empty name stays valid.
            list.Add("");

            foreach (ParticleSystemDesc desc in ParticleSystemDescManager.Instance.ParticleSystems)
            {
                list.Add(desc.Name);
            }
            return new TypeConverter.StandardValuesCollection(list);
        }

        /// <summary>
        /// Yes, only those values are allowed
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive values turn the grid field into a dropdown, so names cannot be typed
            // freely and must match a loaded particle system.
            return true;
        }
    }

    /// <summary>
    /// Desc for a character particle system
    /// </summary>
    public class CharacterParticleSystemDesc
    {
        /// <summary>
        /// Initializes a description
        /// </summary>
        public CharacterParticleSystemDesc()
        {
            // An empty name matches the empty entry the converter offers first.
            ParticleSystemName = "";
            Tint = Color.White;
            // Zero is the lowest detail level, so by default the system is rendered on every
            // machine.
            LevelOfDetail = 0;
            Offset = new Vector3(0.0f, 0.0f, 0.0f);
            Rotation = 0.0f;
            AttachToPlayer = true;
            UseCharacterVelocity = false;
        }

        #region EditableProperties

        /// <summary>
        /// The name of the particle system
        /// </summary>
        [Description("The name of the particle system used")]
        [Category("Render")]
        [TypeConverter(typeof(ParticleSystemNameConverter))]
        public string ParticleSystemName
        {
            get;
            set;
        }

        /// <summary>
        /// The tint to  use for rendering the particles
        /// </summary>
        [Category("Render")]
        [Description("The color to use for tinting the particles")]
        public Color Tint
        {
            get;
            set;
        }

        /// <summary>
        /// The level pf details will stablish some particle systems to be used and some not, based on the player's
        /// device capabilities. In PSP, for example, you won't see very many particle systems because it renders slowly
        /// But in PC you will see all of them.
        /// </summary>
        [Category("Render")]
        [Description("The level of detail of this particle system. That may be used for different purposes, but in general a high level of detail means that it won't be rendered in some machines. In LightFish 0 is Low, 1 Medium and 2 High, any other number doesn't make any sense")]
        public int LevelOfDetail
        {
            get;
            set;
        }

        /// <summary>
        /// The translation from the parent
        /// </summary>
        [Description("The local translation relative to the parent")]
        [Category("Position")]
        public Vector3 Offset
        {
            get;
            set;
        }

        // ROTATIONS
        // ---------

        /// <summary>
        /// The rotation around the Z axis
        /// </summary>
        [Description("The local rotation relative to the parent in the plane XY (in degrees)")]
        [Category("Position")]
        public float Rotation
        {
            get;
            set;
        }
                
        /// <summary>
        /// Whether the system moves with the parent or not
        /// </summary>
        [Description("Whether to keep the system attached to the parent or just stay where it started")]
        [Category("Position")]
        public bool AttachToPlayer
        {
            get;
            set;
        }

        /// <summary>
        /// Whether to use the velocity of the parent to calculate the emission or not (very useful for particle 
        /// systems attached to moving objects)
        /// </summary>
        [Description("Whether to use the character's velocity in the emitter or not (very useful for particle systems attached to something)")]
        [Category("Position")]
        public bool UseCharacterVelocity
        {
            get;
            set;
        }

        #endregion EditableProperties

        #region Functions
        /// <summary>
        /// Clones this description
        /// </summary>
        /// <returns>The clone</returns>
        public CharacterParticleSystemDesc Clone()
        {
            // MemberwiseClone makes a shallow copy; every field here is a value type or a string,
            // so editing the clone does not touch the original.
            CharacterParticleSystemDesc ret = this.MemberwiseClone() as CharacterParticleSystemDesc;

            return ret;
        }

        #endregion Functions
    }
}
