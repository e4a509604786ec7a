using Microsoft.Xna.Framework;
using System.ComponentModel;
using Shared.ResourceManagement;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// DescriptorDesc for a character tentacle
    /// </summary>
    public class CharacterTentacleDesc
    {
        /// <summary>
        /// With the defaults and constant spacing, 5 bones 5 apart give a tentacle about 20 to 25
        /// long, depending on whether the first bone sits at LocalPosition.
        /// </summary>
        public CharacterTentacleDesc()
        {
            LocalPosition = new Vector3(0.0f, 0.0f, 0.0f);
            // The default points the tentacle down along negative Y, in the parent bone's space.
            InitialDirection = new Vector3(0.0f, -1.0f, 0.0f);
            MaxTentacleVelDamping = 0.5f;
            NumBones = 5;
            BoneDistance = 5f;
            // When false, the spacing is the bone width plus BoneDistance, not BoneDistance alone.
            UseConstantDistance = true;

            RenderAsSpline = true;
            InitialWidth = 3f;
            // The spline narrows from InitialWidth at the first bone to FinalWidth at the last.
            FinalWidth = 1f;
            LastBoneSpriteSize = new Vector2(16f, 16f);
            // Empty names stand for no texture; the last-bone sprite is only drawn once
            // LastBoneTexture is set to a valid texture.
            Texture = (TextureFilename)"";
            LastBoneTexture = (TextureFilename)"";
        }

        /// <summary>
        /// Local position relative to parent bone
        /// </summary>
        [Description("The local position based on the parent bone")]
        [Category("Position")]
        public Vector3 LocalPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Initial direction
        /// </summary>
        [Description("The initial direction of the tentacle local to the parent bone")]
        [Category("Position")]
        public Vector3 InitialDirection
        {
            get;
            set;
        }

        /// <summary>
        /// The maximum damping we'll apply to each bone movement
        /// </summary>
        [Description("The maximum damping used on the bones of the tentacle")]
        [Category("Position")]
        public float MaxTentacleVelDamping
        {
            get;
            set;
        }

        /// <summary>
        /// The number of bones
        /// </summary>
        [Description("The number of bones used in the tentacle")]
        [Category("Position")]
        public int NumBones
        {
            get;
            set;
        }

        /// <summary>
        /// The distance between bones
        /// </summary>
        [Description("The distance between different bones")]
        [Category("Position")]
        public float BoneDistance
        {
            get;
            set;
        }

        /// <summary>
        /// Whether it uses a constant distance or not
        /// </summary>
        [Description("Whether it uses a constant distance between bones or a distance equals to the width of the bone + the given BoneDistance")]
        [Category("Position")]
        public bool UseConstantDistance
        {
            get;
            set;
        }

        /// <summary>
        /// Whether it's rendered as a spline that starts small and ends big or just rendered as sprites along the bones
        /// </summary>
        [Description("Whether to render the tentacle as a spline or each bone as an independent sprite")]
        [Category("Render")]
        public bool RenderAsSpline
        {
            get;
            set;
        }

        /// <summary>
        /// The width of the interpolated quad in the initial point
        /// </summary>
        [Description("The width in the first bone of the tentacle")]
        [Category("Render")]
        public float InitialWidth
        {
            get;
            set;
        }

        /// <summary>
        /// The width of the interpolated quad in the final point
        /// </summary>
        [Description("The width in the last bone of the tentacle")]
        [Category("Render")]
        public float FinalWidth
        {
            get;
            set;
        }

        /// <summary>
        /// The size of the last bone rendered
        /// </summary>
        [Description("The size of the sprite used for the last bone (if rendered)")]
        [Category("Render")]
        public Vector2 LastBoneSpriteSize
        {
            get;
            set;
        }

        /// <summary>
        /// The filename of the texture of the tentacle
        /// </summary>
        [Description("The texture used in the tentacle")]
        [Category("Render")]
        public TextureFilename Texture
        {
            get;
            set;
        }

        /// <summary>
        /// The filename of the texture used on top of the last bone
        /// </summary>
        [Description("If this is set to a valid texture it will render an sprite on the last bone (on top of the normal render)")]
        [Category("Render")]
        public TextureFilename LastBoneTexture
        {
            get;
            set;
        }

        #region Functions
        /// <summary>
        /// A shallow MemberwiseClone; the TextureFilename fields are shared with the original, not
        /// copied.
        /// </summary>
        public CharacterTentacleDesc Clone()
        {
            CharacterTentacleDesc ret = MemberwiseClone() as CharacterTentacleDesc;
            return ret;
        }
        #endregion Functions
    }
}
