using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.ComponentModel;
using Shared.ResourceManagement;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Converter To and From structures from this namespace
    /// </summary>
    public class CharacterRenderDescConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Checks to see if the destination type is this object
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // One converter covers every character type shown in a property grid. Note that
            // CharacterTrailRenderDesc, which uses this converter, isn't in the list and falls
            // through to the base converter.
            if (destinationType == typeof(CharacterRenderDesc) ||
                destinationType == typeof(CharacterRenderPartDesc) ||
                destinationType == typeof(CharacterParticleSystemDesc) ||
                destinationType == typeof(CharacterPartAnimationDesc) ||
                destinationType == typeof(CharacterEventResponseDesc) ||
                destinationType == typeof(BubblesSystemDesc) ||
                destinationType == typeof(SoundFXDesc) ||
                destinationType == typeof(AnimationInfoDesc) ||
                destinationType == typeof(ItemShoppingInfo))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }
    }

    /// <summary>
    /// This is the info about the trail of character
    /// </summary>
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    [Description("Character Trail Render Descriptor")]
    public class CharacterTrailRenderDesc
    {
        /// <summary>
        /// Render trail?
        /// </summary>
        public bool RenderTrail { get; set; }
        
        /// <summary>
        /// Time between trail stamps
        /// </summary>
        public float TimeBetweenTrailStamps { get; set; }

        /// <summary>
        /// How to many stamps to record in the trail history
        /// </summary>
        public int NumTrailStampsRecord { get; set; }

        /// <summary>
        /// Time between the render trail stamps
        /// </summary>
        public float TimeBetweenRenderTrailStamps { get; set; }

        /// <summary>
        /// How many points to take from the trail history to create actual render trail stamps
        /// </summary>
        public int NumTrailStampsRender { get; set; }

        /// <summary>
        /// Trail alpha
        /// </summary>
        public float TrailInitialAlpha { get; set; }

        /// <summary>
        /// Trail alpha factor
        /// </summary>
        public float TrailStampAlphaFactor { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public CharacterTrailRenderDesc()
        {
            RenderTrail = true;

            // A stamp is recorded every 0.015 s and 15 are kept, which is about 0.225 s of
            // history. The render trail takes 4 stamps spaced 0.05 s apart, about 0.2 s, which
            // fits inside that history.
            TimeBetweenTrailStamps = 0.015f;
            NumTrailStampsRender = 4;

            TimeBetweenRenderTrailStamps = 0.05f;
            NumTrailStampsRecord = 15;

            // Alpha is meant to start at 0.4 and fall by a factor of 0.65 per stamp: 0.4, 0.26,
            // about 0.169, about 0.11.
            TrailInitialAlpha = 0.4f;
            TrailStampAlphaFactor = 0.65f;
        }

        /// <summary>
        /// Clones the class
        /// </summary>
        /// <returns></returns>
        public CharacterTrailRenderDesc Clone()
        {
            // A shallow copy is enough here because every field is a value type.
            CharacterTrailRenderDesc copy = MemberwiseClone() as CharacterTrailRenderDesc;
            return copy;
        }
    }

    /// <summary>
    /// Info we need to render the character
    /// </summary>
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    [Description("Character Render Descriptor")]
    public class CharacterRenderDesc
    {
        /// <summary>
        /// Whether to use additive alpha ot not on the default parts and the particle systems.
        /// The other render parts overrite this option (ie the part is always with additive alpha,
        /// the particle system won't be, etc, ie not enabled)
        /// </summary>
        public bool UseAdditiveAlpha { get; set; }

        /// <summary>
        /// Render parts, for now it's an array
        /// </summary>
        public List<CharacterRenderPartDesc> Parts { get; set; }

        /// <summary>
        /// Particle Systems of the given character
        /// </summary>
        public List<CharacterParticleSystemDesc> ParticleSystems { get; set; }

        /// <summary>
        /// Lighting color. It will be considered across all the definitions
        /// </summary>
        public Color LightingColor { get; set; }

        /// <summary>
        /// An extra tint to apply to the color
        /// </summary>
        public Color Tint { get; set; }

        /// <summary>
        /// Trail description info
        /// </summary>
        public CharacterTrailRenderDesc TrailDesc { get; set; }

        /// <summary>
        /// Animation names within this character group
        /// </summary>
        public List<AnimationInfoDesc> Animations { get; set; }
   
        /// <summary>
        /// Constructor
        /// </summary>
        public CharacterRenderDesc()
        {
            UseAdditiveAlpha = true;

            Parts = new List<CharacterRenderPartDesc>();
            ParticleSystems = new List<CharacterParticleSystemDesc>();

            LightingColor = Color.White;
            Tint = Color.White;

            TrailDesc = new CharacterTrailRenderDesc();

            Animations = new List<AnimationInfoDesc>();
        }

        /// <summary>
        /// Clones the class
        /// </summary>
        /// <returns></returns>
        public CharacterRenderDesc Clone()
        {
            // The copy gets fresh lists and clones of every element, so edits to the copy never
            // reach the source. The Colors are value types and are copied by MemberwiseClone.
            CharacterRenderDesc copy = MemberwiseClone() as CharacterRenderDesc;

            copy.TrailDesc = TrailDesc.Clone();

            copy.Parts = new List<CharacterRenderPartDesc>();
            copy.ParticleSystems = new List<CharacterParticleSystemDesc>();
            copy.Animations = new List<AnimationInfoDesc>();

            foreach (CharacterRenderPartDesc part in Parts)
            {
                copy.Parts.Add(part.Clone());
            }

            foreach (CharacterParticleSystemDesc particleSystem in ParticleSystems)
            {
                copy.ParticleSystems.Add(particleSystem.Clone());
            }

            foreach (AnimationInfoDesc animation in Animations)
            {
                copy.Animations.Add(animation.Clone());
            }

            return copy;
        }
    }
}
