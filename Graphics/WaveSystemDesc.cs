using Microsoft.Xna.Framework;

namespace Graphics
{
    /// <summary>
    /// Descriptor of a wave system, stored by name with the particle descriptors. The emitter
    /// sends EmitterGenerationFrequency rings per second for EmitterDuration seconds; the whole
    /// system fades out from FadeOutStartTime over FadeOutDuration seconds.
    /// </summary>
    public class WaveSystemDesc
    {
        public string Name { get; set; }

        /// <summary>
        /// Seconds the emitter sends new waves
        /// </summary>
        public float EmitterDuration { get; set; }

        /// <summary>
        /// Waves sent per second; the first one leaves at once
        /// </summary>
        public int EmitterGenerationFrequency { get; set; }

        /// <summary>
        /// Seconds after the start when the system starts fading out; a negative value never
        /// fades
        /// </summary>
        public float FadeOutStartTime { get; set; }

        public float FadeOutDuration { get; set; }

        /// <summary>
        /// Colours each wave goes through over its life
        /// </summary>
        public Vector4[] WaveColors { get; set; }

        /// <summary>
        /// Seconds a wave lives
        /// </summary>
        public float WaveDuration { get; set; }

        /// <summary>
        /// Thickness of a wave ring
        /// </summary>
        public float WaveSize { get; set; }

        /// <summary>
        /// Growth of a wave's radius, in units per second
        /// </summary>
        public float WaveSpeed { get; set; }

        public WaveSystemDesc()
        {
            Name = "Wave System";
            EmitterDuration = 0.1f;
            EmitterGenerationFrequency = 1;
            FadeOutStartTime = -1.0f;
            FadeOutDuration = 0.0f;
            WaveColors = new Vector4[] { Vector4.One };
            WaveDuration = 1.0f;
            WaveSize = 2.0f;
            WaveSpeed = 50.0f;
        }

        /// <summary>
        /// The colours are copied too, so the clone can be edited on its own.
        /// </summary>
        public WaveSystemDesc Clone()
        {
            WaveSystemDesc copy = MemberwiseClone() as WaveSystemDesc;
            if (WaveColors != null)
                copy.WaveColors = (Vector4[])WaveColors.Clone();
            return copy;
        }
    }
}
