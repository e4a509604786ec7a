using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Description for a glitter applied to ice and smooth surfaces
    /// </summary>
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    [Description("Glitter used for ice and reflectance surfaces")]
    public class CharacterPartGlitterDesc
    {
        /// <summary>
        /// Defaults move a bar 5 wide at 200 per second about every 5 to 6 seconds.
        /// </summary>
        public CharacterPartGlitterDesc()
        {
            // This direction is not unit length; whether it gets normalized depends on the code
            // that reads it.
            Direction = new Vector2(1f, 1f);
            Width = 5f;
            Velocity = 200f;
            Alpha = 0.5f;
            Period = 5f;
            // The randomness is only added on top of the period, so with defaults each gap falls
            // between 5 and 5 + 1 = 6 seconds.
            PeriodRandomness = 1f;
        }

        /// <summary>
        /// The direction in which the glitter moves (diagonal if 1+, parallel to the horizontal if 1,0 and parallel to the vertical if 0,1)
        /// </summary>
        [Category("General")]
        [Description("The direction in which the glitter bar moves")]
        public Vector2 Direction
        {
            get;
            set;
        }

        /// <summary>
        /// The width of the bar in pixels
        /// </summary>
        [Category("General")]
        [Description("The width of the glitter bar")]
        public float Width
        {
            get;
            set;
        }

        /// <summary>
        /// The velocity of the bar in pixels/second
        /// </summary>
        [Category("General")]
        [Description("The velocity in which the glitter bar moves")]
        public float Velocity
        {
            get;
            set;
        }

        /// <summary>
        /// The alpha to use
        /// </summary>
        [Category("General")]
        [Description("The alpha to use for the glitter bar (it's semi transparent white)")]
        public float Alpha
        {
            get;
            set;
        }

        /// <summary>
        /// The period between 2 appearences of the glitter bar
        /// </summary>
        [Category("General")]
        [Description("The period between glitter bars (in seconds)")]
        public float Period
        {
            get;
            set;
        }

        /// <summary>
        /// The max value we can randomly add to the period (always positive)
        /// </summary>
        [Category("General")]
        [Description("The max random portion that can be added to the period")]
        public float PeriodRandomness
        {
            get;
            set;
        }
    }
}
