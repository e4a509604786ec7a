using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Shared.Particles;
using System.ComponentModel;

namespace SyrovioSetupInfo
{
    /// <summary>
    /// Turns the particle system name into a fixed drop-down in the property grid, filled from the
    /// loaded particle system descriptors.
    /// </summary>
    public class ParticleSystemNameConverter : StringConverter 
    {
        /// <summary>
        /// Tells the grid that a list of values exists, so it shows a drop-down.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// The empty entry always comes first so a name can be cleared; if no manager instance
        /// exists the list holds only that entry.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
        {
            if (ParticleSystemDescManager.Instance == null)
                return new StandardValuesCollection(new string[]{""});

            // Capacity is the system count plus one for the leading empty entry.
            List<string> names = new List<string>(ParticleSystemDescManager.Instance.NumParticleSystems + 1);
            names.Add("");

            foreach (ParticleSystemDesc psDesc in ParticleSystemDescManager.Instance.ParticleSystems)
                names.Add(psDesc.Name);

            return new StandardValuesCollection(names);
        }

        /// <summary>
        /// Exclusive, so the grid accepts only listed names; typed names absent from the list are
        /// not taken.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) 
        {
            return true;
        }
    }


    /// <summary>
    /// A particle system attached to a character; the name picks the system from the drop-down
    /// list.
    /// </summary>
    public class CharacterParticleSystemDesc
    {
        /// <summary>
        /// The particle system name for this system
        /// </summary>
        [TypeConverter(typeof(ParticleSystemNameConverter))]
        [Category("Render")]
        [Description("The name of the particle system used")]
        public string ParticleSystemName { get; set; }

        /// <summary>
        /// The color to use for tinting the particles
        /// </summary>
        [Category("Render")]
        [Description("The color to use for tinting the particles")]
        public Color Tint { get; set; }

        /// <summary>
        /// The level of detail of this particle system. That may be used for different purposes, but in general a high level of detail means that it won't be rendered in some machines
        /// In LightFish 0 is Low, 1 Medium and 2 High, any other number doesn't make any sense
        /// </summary>
        [Category("Render")]
        [Description("The level of detail of this particle system. That may be used for different purposes, but in general a high level of detail means that it won't be rendered in some machines. In LightFish 0 is Low, 1 Medium and 2 High, any other number doesn't make any sense")]
        public int LevelOfDetail { get; set; }

        /// <summary>
        /// The translation for this system with respect to the player position
        /// </summary>
        [Description("The local translation relative to the parent")]
        [Category("Position")]
        public Vector3 Offset { get; set; }

        /// <summary>
        /// The rotation for this system with respect to the owner
        /// </summary>
        [Description("The local rotation relative to the parent in the plane XY (in degrees)")]
        [Category("Position")]
        public float Rotation { get; set; }

        /// <summary>
        /// Whether to keep attached to the player or not
        /// </summary>
        [Description("Whether to keep the system attached to the parent or just stay where it started")]
        [Category("Position")]
        public bool AttachToPlayer { get; set; }

        /// <summary>
        /// Whether to use the character's velocity in the emitter or not
        /// </summary>
        [Description("Whether to use the character's velocity in the emitter or not (very useful for particle systems attached to something)")]
        [Category("Position")]
        public bool UseCharacterVelocity { get; set; }

        /// <summary>
        /// Starts with no system chosen, a white tint, the lowest level of detail, and attached to
        /// the owner at zero offset and rotation.
        /// </summary>
        public CharacterParticleSystemDesc()
        {
            ParticleSystemName = "";
            Tint = Color.White;
            LevelOfDetail = 0;
            Offset = new Vector3(0, 0, 0);
            Rotation = 0;
            AttachToPlayer = true;
            UseCharacterVelocity = false;
        }
    }
}
