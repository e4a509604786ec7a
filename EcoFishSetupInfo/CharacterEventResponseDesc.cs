/*
 * Describes how a character reacts to one game event: an optional canvas force whose radius goes
 * from a start value to an end value over a duration, lists of particle and wave systems to spawn,
 * and one sound effect. The constructor sets every member, so a new response applies a default
 * force, spawns nothing and holds a fresh sound descriptor until it is edited or loaded.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace EcoFishSetupInfo
{
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    [Description("Graphical Response to a Character Event")]
    public class CharacterEventResponseDesc
    {
        // CANVAS FORCE

        [Description("Whether to use the default canvas force reaction for the given event (which is basically a default force applied at the point it happened)")]
        [Category("CanvasForce")]
        public bool                                         UseDefaultCanvasForceReaction                   { get; set; }

        [Description("Whether to apply a canvas force at all")]
        [Category("CanvasForce")]
        public bool                                         ApplyCanvasForce                                { get; set; }

        [Category("CanvasForce")]
        [Description("The initial force")]
        public float                                        InitialForce                                    { get; set; }

        [Description("The initial radius")]
        [Category("CanvasForce")]
        public float                                        InitialRadius                                   { get; set; }

        [Category("CanvasForce")]
        [Description("The final radius")]
        public float                                        FinalRadius                                     { get; set; }

        [Description("The duration of the force")]
        [Category("CanvasForce")]
        public float                                        Duration                                        { get; set; }

        // PARTICLES

        [Category("Particles")]
        [Description("The list of particle systems used on the event")]
        public List<CharacterParticleSystemDesc>            ParticleSystems                                 { get; set; }

        // WAVE SYSTEMS

        [Category("Wave Systems")]
        [Description("The list of wave systems used on the event")]
        public List<CharacterWaveSystemDesc>                WaveSystems                                     { get; set; }

        // SOUND FX

        [Description("The sound effect to play when the event triggers")]
        [Category("Sound")]
        public SoundFXDesc                                  SoundFX                                         { get; set; }

        public CharacterEventResponseDesc()
        {
            // Both flags start true, so a new response uses the default force reaction unless an
            // editor turns it off.
            UseDefaultCanvasForceReaction = true;
            ApplyCanvasForce = true;

            // The default force is 750, applied over a radius that goes from 60 down to 40 within
            // 0.25 s.
            InitialForce = 750f;
            InitialRadius = 60f;
            FinalRadius = 40f;
            Duration = 0.25f;

            // The lists start empty rather than null, so callers can iterate or add to them
            // without a null check.
            ParticleSystems = new List<CharacterParticleSystemDesc>();

            WaveSystems = new List<CharacterWaveSystemDesc>();

            SoundFX = new SoundFXDesc();
        }
    }
}
