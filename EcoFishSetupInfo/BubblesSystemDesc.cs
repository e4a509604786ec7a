/*
 * Settings for a character's lava bubbles, edited through the property-grid attributes and given
 * working defaults by the constructor. A bubble grows to a maximum radius, holds there, then
 * switches to the exploding texture and scale while a tinted particle system plays, and new
 * bubbles appear on a fixed period. The type holds data only.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Shared.ResourceManagement;
using System.ComponentModel;

namespace EcoFishSetupInfo
{
    [Description("Character Bubbles system descriptor")]
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    public class BubblesSystemDesc
    {
        [Description("The texture used for the bubbles system, in case it has them (only lava has them)")]
        public TextureFilename                      LavaBubblesTexture                      { get; set; }

        [Description("The texture used for the bubbles system when exploding")]
        public TextureFilename                      LavaBubblesExplodingTexture             { get; set; }

        [Description("The name of the particle system used when the bubbles explode")]
        [TypeConverter(typeof(ParticleSystemNameConverter))]
        public string                               LavaBubblesParticleSystemName           { get; set; }

        [Description("The tint color to apply to the particle systems used when the bubles explode")]
        public Color                                LavaBubblesParticleSystemTint           { get; set; }

        [Description("The maximum bubble radius")]
        public float                                MaxBubbleRadius                         { get; set; }

        [Description("The time it takes for a bubble to grow from no size to its maximum radius (in seconds)")]
        public float                                BubbleGrowingTime                       { get; set; }

        [Description("The time the bubble should stay at its maximum radius (in seconds)")]
        public float                                BubbleMaxSizeTime                       { get; set; }

        [Description("The time the bubble stays in the exploding state (in seconds)")]
        public float                                BubbleExplodingTime                     { get; set; }

        [Description("The time between the creation of 2 bubbles")]
        public float                                BubbleCreationPeriod                    { get; set; }

        [Description("The scale to apply to the bubble when in the exploding state")]
        public float                                BubbleExplodingScale                    { get; set; }

        public BubblesSystemDesc()
        {
            // The filename objects start as fresh instances rather than null, so code reading a
            // new descriptor can use them without a null check.
            LavaBubblesTexture = new TextureFilename();
            LavaBubblesExplodingTexture = new TextureFilename();

            LavaBubblesParticleSystemName = "";
            LavaBubblesParticleSystemTint = Color.White;

            // With these defaults a bubble grows to radius 5 over 1 s, holds for 0.1 s and
            // explodes for 0.15 s. That is 1.25 s in all if the phases run back to back, so with a
            // new bubble every 0.25 s about five are alive at once.
            MaxBubbleRadius = 5f;
            BubbleGrowingTime = 1f;
            BubbleMaxSizeTime = 0.1f;
            BubbleExplodingTime = 0.15f;
            BubbleCreationPeriod = 0.25f;
            // A scale of 1.25 enlarges an exploding bubble by a quarter, e.g. a radius of 5 shows
            // as 6.25.
            BubbleExplodingScale = 1.25f;
        }
    }
}
