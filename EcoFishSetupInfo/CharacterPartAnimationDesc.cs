using System.Linq;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Xml.Serialization;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Descriptor for an aimation applied to a body part
    /// </summary>
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    [Description("Character Part Animation Descriptor")]
    public class CharacterPartAnimationDesc
    {
        /// <summary>
        /// The defaults only take effect for the matching AnimationType; with None no animation
        /// uses them.
        /// </summary>
        public CharacterPartAnimationDesc()
        {
            AnimationType = CharacterPartAnimationType.None;
            SpeedUpFactor = 2f;
            ConstantRotationFrequency = 90f;
            // A 15 degree amplitude at a 2 second period gives a full swing, center, left, right
            // and back to center, every 2 seconds.
            SinOscilationMaxAngle = 15f;
            SinOscilationPeriod = 2f;
            // The default axis is X; an axis of zero length gives no usable rotation.
            SinOscilationAxis = new Vector3(1f, 0f, 0f);
            ColorOscilationTargetTint = Color.White;
            ColorOscilationPeriod = 5f;
            ColorOscilationOffset = 0f;
        }

        // GENERAL PROPERTIES
        // ------------------

        /// <summary>
        /// The type of animation to apply
        /// </summary>
        [Category("General")]
        [Description("The type of animation to use for this part")]
        public CharacterPartAnimationType AnimationType
        {
            get;
            set;
        }

        /// <summary>
        /// The speed up factor the animation will be accelerated when the player moves
        /// </summary>
        [Category("General")]
        [Description("The speed up factor applied to the animation (delta time) when the fish moves or does other stuff that deserves it")]
        public float SpeedUpFactor
        {
            get;
            set;
        }
        
        // CONSTANT ROTATION PROPERTIES
        // ----------------------------

        /// <summary>
        /// The frequency in degrees/second
        /// </summary>
        [Category("Constant Rotation")]
        [Description("The frequency: how many degrees are rotated each second")]
        public float ConstantRotationFrequency
        {
            get;
            set;
        }

        // SIN OSCILATION PROPERTIES
        // -------------------------

        /// <summary>
        /// The maximum angle to oscilate
        /// </summary>
        [Category("Sin Oscilation")]
        [Description("The maximum angle to oscilate (in degrees)")]
        public float SinOscilationMaxAngle
        {
            get;
            set;
        }

        /// <summary>
        /// The period of the oscilation
        /// </summary>
        [Category("Sin Oscilation")]
        [Description("The period (in seconds) for a whole oscilation (center-left-right-center)")]
        public float SinOscilationPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// The axis we're rotating around
        /// </summary>
        [Description("The axis around which the oscilation happens")]
        [Category("Sin Oscilation")]
        public Vector3 SinOscilationAxis
        {
            get;
            set;
        }
                
        // FIN OSCILATION PROPERTIES
        // -------------------------

        /// <summary>
        /// Fixed side on the fin oscilation
        /// </summary>
        [Category("Fin Oscilation")]
        [Description("The side that's fixed in the fin")]
        public CharacterPartSide FinOscilationFixedSide
        {
            // No default is set, so this starts at the first member of CharacterPartSide.
            get;
            set;
        }

        // COLOR OSCILATION PROPERTIES
        // ---------------------------

        [Description("The other colour this part uses to oscilate the tint of the part")]
        [Category("Color Oscilation")]
        public Color ColorOscilationTargetTint
        {
            get;
            set;
        }

        /// <summary>
        /// This is a round trip: with 5 seconds the tint reaches the target at 2.5 seconds and
        /// returns by 5.
        /// </summary>
        [Category("Color Oscilation")]
        [Description("The period (in seconds) to go from the original tint to the target one and back")]
        public float ColorOscilationPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// Giving parts different offsets puts their color cycles out of phase with each other.
        /// </summary>
        [Description("The offset (in seconds) in the oscilation")]
        [Category("Color Oscilation")]
        public float ColorOscilationOffset
        {
            get;
            set;
        }

        #region Functions
        
        /// <summary>
        /// Clones the description by performing a shallow copy
        /// </summary>
        /// <returns></returns>
        public CharacterPartAnimationDesc Clone()
        {
            // A shallow copy; all fields are value types, so the clone can be edited on its own.
            CharacterPartAnimationDesc desc = this.MemberwiseClone() as CharacterPartAnimationDesc;

            return desc;
        }
        #endregion Functions
    }
}
