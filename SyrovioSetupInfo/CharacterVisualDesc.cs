using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Shared.Particles;
using System.Xml.Serialization;
using System.ComponentModel;

namespace SyrovioSetupInfo
{
    /// <summary>
    /// Makes the property grid expand the character render, part, particle system, animation, event
    /// response and sound descriptors into sub-properties.
    /// </summary>
    public class CharacterRenderDescConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context,
            Type destinationType)
        {
            // Only these six types get the explicit yes; everything else goes through the base
            // expandable converter.
            if (destinationType == typeof(CharacterRenderDesc)
                || destinationType == typeof(CharacterRenderPartDesc)
                || destinationType == typeof(CharacterParticleSystemDesc)
                || destinationType == typeof(CharacterPartAnimationDesc)
                || destinationType == typeof(CharacterEventResponseDesc)
                || destinationType == typeof(SoundFXDesc))
                return true;

            return base.CanConvertTo(context, destinationType);
        }
    }

    /// <summary>
    /// Trail settings in seconds and stamp counts; the recorded history must hold at least as many
    /// stamps as are rendered.
    /// </summary>
    [Description("Character Trail Render Descriptor")]
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    public class CharacterTrailRenderDesc
    {
        /// <summary>
        /// Whether to use the trail or not
        /// </summary>
        public bool RenderTrail { get; set; }

        /// <summary>
        /// How often to add a new trail stamp to the record
        /// </summary>
        public float TimeBetweenTrailStamps { get; set; }

        /// <summary>
        /// The number of trail stamps to record
        /// </summary>
        public int NumTrailStampsRecord { get; set; }

        /// <summary>
        /// How often a new trail stamp has to be renderer
        /// </summary>
        public float TimeBetweenRenderTrailStamps { get; set; }

        /// <summary>
        /// How many trail stamps are going to be rendered simultaneously
        /// </summary>
        public int NumTrailStampsRender { get; set; }

        /// <summary>
        /// The initial color for the trail (the last stamp)
        /// </summary>
        public Vector3 TrailInitialColor { get; set; }

        /// <summary>
        /// The color reduction for the stamps
        /// </summary>
        public float TrailStampColorFactor { get; set; }

        /// <summary>
        /// Defaults: a stamp is recorded every 0.015 s and 15 are kept, about 0.225 s of history; 4
        /// are drawn, one every 0.05 s, spanning 0.2 s, so rendering fits inside the record.
        /// </summary>
        public CharacterTrailRenderDesc()
        {
            RenderTrail = true;
            TimeBetweenTrailStamps = 0.015f;
            NumTrailStampsRender = 4;
            TimeBetweenRenderTrailStamps = 0.05f;
            NumTrailStampsRecord = 15;
            TrailInitialColor = new Vector3(0.4f, 0.4f, 0.4f);
            // Each older stamp is dimmed by this factor: starting at 0.4 grey, the next stamps are
            // about 0.26, 0.17 and 0.11.
            TrailStampColorFactor = 0.65f;
        }
    }

    /// <summary>
    ///  Encapsulates info/data relevant rendering a character
    /// </summary>
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    [Description("Character Render Descriptor")]
    public class CharacterRenderDesc
    {
        /// <summary>
        /// Whether to use additive alpha or not. By default it is used, but there are some
        /// "lights" in the scene (specially on the different versions of the matrix
        /// that don't need to use additive alpha since they are trasnparent on the background 
        /// (particularly the very bright green "lights"). On the other hand on the level 6 matrix the lights use additive (that's why they look so bright)
        /// </summary>
        public bool UseAdditiveAlpha { get; set; }

        /// <summary>
        /// The list of parts/pieces that make up the complete character
        /// </summary>
        public List<CharacterRenderPartDesc> Parts { get; set; }

        /// <summary>
        /// The list of particle systems that will act upon the character
        /// </summary>
        public List<CharacterParticleSystemDesc> ParticleSystems { get; set; }

        /// <summary>
        /// The color for the lighting of this instance.
        /// </summary>
        public Color LightingColor { get; set; }

        /// <summary>
        /// The color to use for tinting the character. White to use original colors. NOTE that this 
        /// will tint all the pieces of the character (beauty, zorro, etc.). If you want to tint just one part
        /// use tint parameter on that part instead
        /// </summary>
        public Color Tint { get; set; }

        /// <summary>
        /// The descriptor for the trail effect
        /// </summary>
        public CharacterTrailRenderDesc TrailDesc { get; set; }

        /// <summary>
        /// Lists start empty and not null so parts and particle systems can be added in the editor;
        /// white lighting and tint leave the original colours unchanged.
        /// </summary>
        public CharacterRenderDesc()
        {
            UseAdditiveAlpha = true;
            Parts = new List<CharacterRenderPartDesc>();
            ParticleSystems = new List<CharacterParticleSystemDesc>();
            LightingColor = Color.White;
            Tint = Color.White;
            TrailDesc = new CharacterTrailRenderDesc();
        }
    }
}
