/*
 * Names one wave system to spawn for a character event, with an RGBA tint.
 */
using Microsoft.Xna.Framework;

namespace EcoFishSetupInfo
{
    public class CharacterWaveSystemDesc
    {
        public string                   WaveSystemName                                  { get; set; }
        public Vector4                  Tint                                            { get; set; }

        public CharacterWaveSystemDesc()
        {
            WaveSystemName = "";
            // All components at 1 is opaque white.
            Tint = new Vector4(1f, 1f, 1f, 1f);
        }
    }
}
