/*
 * Describes one sound effect with a file, a volume and two distance radii, edited through
 * property-grid attributes. The constructor sets full volume, full loudness within 25 units and
 * silence beyond 250.
 */
using System.ComponentModel;
using Shared.ResourceManagement;

namespace EcoFishSetupInfo
{
    [Description("Sound Effect Descriptor")]
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    public class SoundFXDesc
    {
        [Category("Sound")]
        [Description("The sound effect filename. If set to \"\" it means that no sound will be played")]
        public SoundFXFilename              SoundFilename               { get; set; }

        [Description("The volume of the sound effect, in the range [0..1]")]
        [Category("Sound")]
        public float                        Volume                      { get; set; }

        [Description("The radius wherein the sound is played at maximum volume")]
        [Category("Sound")]
        public float                        RadiusForMaxVolume          { get; set; }

        [Category("Sound")]
        [Description("The radius where the sound will no longer be played")]
        public float                        RadiusForNoSound            { get; set; }

        public SoundFXDesc()
        {
            // The filename starts as a fresh object rather than null, so it can be read without a
            // null check.
            SoundFilename = new SoundFXFilename();

            Volume = 1f;
            RadiusForMaxVolume = 25f;
            RadiusForNoSound = 250f;
        }
    }
}
