/*
 * Describes one renderable part of a character as a node in a bone hierarchy, with its render
 * settings, per-animation texture overrides, parent link and spring limits. The component-model
 * attributes let it be edited in a property grid. Parts refer to their parent by ParentBoneIndex
 * rather than by reference, so a set of parts forms a forest with any number of roots. The
 * constructor gives every reference member its own new object or list. Clone relies on that: it
 * starts from a shallow copy and then replaces each reference member with a new copy, so edits to
 * the clone leave the source untouched.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.ResourceManagement;
using Shared.Utils;
using Microsoft.Xna.Framework.Content;


namespace EcoFishSetupInfo
{
    /// <summary>
    /// Four sides a part can sit on; nothing in this file reads it.
    /// </summary>
    public enum CharacterPartSide
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum CharacterPartAnimationType
    {
        None,
        ConstantRotation,
        SinOscilation,
        FinOscilation,
        ColorOscilation
    }
    
    /// <summary>
    /// The TypeConverter attribute makes the component model use CharacterRenderDescConverter when
    /// it displays or converts this type, for example in a property grid.
    /// </summary>
    [TypeConverter(typeof(CharacterRenderDescConverter))]
    public class CharacterRenderPartDesc
    {
        #region Basic properties
        
        /// <summary>
        /// The constructor gives this its own new instance, and Clone rebuilds it from its
        /// Filename, so two parts never share one.
        /// </summary>
        [Category("Render")]
        [Description("The filename of the texture used in the part. If none specified this part won't be rendered (which may be useful at times if it has some particle systems associated)")]
        public TextureFilename TextureFilename
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 10 by 10. Vector2 is a struct, so the shallow copy in Clone already
        /// duplicates it, as it does Tint and Offset.
        /// </summary>
        [Category("Render")]
        [Description("The size of the billboard used to render this part")]
        public Vector2 Size
        {
            get;
            set;
        }

        /// <summary>
        /// Clone copies this list element by element, using each element's own Clone.
        /// </summary>
        [Category("Render")]
        [Description("The list of particle systems associated with the part (that are happening all the time)")]
        public List<CharacterParticleSystemDesc> ParticleSystems
        {
            get;
            set;
        }

        [Category("Render")]
        [Description("Whether to use the tint color of the character for this part")]
        public bool UseTintFromParent
        {
            get;
            set;
        }

        [Category("Render")]
        [Description("Tint color to use when not using the one from the parent")]
        public Color Tint
        {
            get;
            set;
        }

        /// <summary>
        /// Must be non-null when Clone runs, because Clone calls AnimationDesc.Clone() directly;
        /// the constructor sets it.
        /// </summary>
        [Category("Render")]
        [Description("The animation for this part")]
        public CharacterPartAnimationDesc AnimationDesc
        {
            get;
            set;
        }

        [Category("Render")]
        [Description("The tentacles starting off this part")]
        public List<CharacterTentacleDesc> Tentacles
        {
            get;
            set;
        }

        /// <summary>
        /// The seven animation texture filenames here line up with the seven non-Default members of
        /// TextureAnimationType.
        /// </summary>
        [Category("Animations")]
        [Description("Texture to use for the Idle 1 animation")]
        public TextureFilename Idle1TextureFilename
        {
            get;
            set;
        }

        [Category("Animations")]
        [Description("Texture to use for the Idle 2 animation")]
        public TextureFilename Idle2TextureFilename
        {
            get;
            set;
        }

        [Category("Animations")]
        [Description("Texture to use for the Rebound animation")]
        public TextureFilename ReboundTextureFilename
        {
            get;
            set;
        }

        [Category("Animations")]
        [Description("Texture to use for the Die animation")]
        public TextureFilename DieTextureFilename
        {
            get;
            set;
        }

        [Category("Animations")]
        [Description("Texture to use for the Creating New Line animation")]
        public TextureFilename CreatingNewLineTextureFilename
        {
            get;
            set;
        }

        [Category("Animations")]
        [Description("Texture to use for the Finished New Line animation")]
        public TextureFilename FinishedNewLineTextureFilename
        {
            get;
            set;
        }

        [Category("Animations")]
        [Description("Texture to use when the 'special ability' of the character is active")]
        public TextureFilename SpecialAnimationTextureFilename
        {
            get;
            set;
        }


        #endregion

        #region Hierarchical bone properties

        /// <summary>
        /// Defaults to -1, so a newly constructed part is a root until an index is assigned. This
        /// class does not check the index against any collection.
        /// </summary>
        [Category("Hierarchy")]
        [Description("The index of the parent bone. If -1 this is the \"root\". There may be more than 1 root")]
        public int ParentBoneIndex
        {
            get;
            set;
        }

        [Category("Hierarchy")]
        [Description("The offset from the parent object. Normally the Z value will be 0")]
        public Vector3 Offset
        {
            get;
            set;
        }

        /// <summary>
        /// Stored in degrees; defaults to 0.
        /// </summary>
        [Category("Hierarchy")]
        [Description("The local rotation (in the XY plane) in degrees")]
        public float LocalRotation
        {
            get;
            set;
        }

        [Category("Hierarchy")]
        [Description("Whether the position animates with the hierarchy or is fixed related to its parent")]
        public bool FixedPosition
        {
            get;
            set;
        }

        #endregion

        #region Spring bone properties

        /// <summary>
        /// Spring defaults from the constructor are a distance offset of 0, a spring constant of 1,
        /// an angle limit of 45 degrees, and animated orientation.
        /// </summary>
        [Category("Hierarchy Spring")]
        [Description("The maximum distance a bone can be from it's ideal position")]
        public float MaxDistanceOffset
        {
            get;
            set;
        }

        [Category("Hierarchy Spring")]
        [Description("The maximum angle the bone can differ from its ideal (in degrees)")]
        public float MaxAngleOffset
        {
            get;
            set;
        }

        [Category("Hierarchy Spring")]
        [Description("The spring K constant to generate the acceleration to get a bone to it's ideal position (since the weight is 1, this is the accel)")]
        public float BoneSpringK
        {
            get;
            set;
        }

        [Category("Hierarchy Spring")]
        [Description("Whether to adjust the orientation according to the hierarchy dependencies")]
        public bool AnimateOrientation
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// A new part is a root with a 10 by 10 billboard that takes its tint from the parent
        /// (white otherwise), has zero offset and rotation, and has a fixed position. It has empty
        /// particle and tentacle lists and its own instance of each texture filename.
        /// </summary>
        public CharacterRenderPartDesc()
        {
            TextureFilename = new TextureFilename();
            Size = new Vector2(10.0f, 10.0f);

            ParticleSystems = new List<CharacterParticleSystemDesc>();

            UseTintFromParent = true;
            Tint = Color.White;

            AnimationDesc = new CharacterPartAnimationDesc();
            Tentacles = new List<CharacterTentacleDesc>();

            ParentBoneIndex = -1;
            Offset = new Vector3(0.0f, 0.0f, 0.0f);
            LocalRotation = 0.0f;
            FixedPosition = true;

            MaxDistanceOffset = 0.0f;
            BoneSpringK = 1.0f;
            MaxAngleOffset = 45.0f;
            AnimateOrientation = true;


            Idle1TextureFilename = new TextureFilename();
            Idle2TextureFilename = new TextureFilename();
            ReboundTextureFilename = new TextureFilename();
            DieTextureFilename = new TextureFilename();
            CreatingNewLineTextureFilename = new TextureFilename();
            FinishedNewLineTextureFilename = new TextureFilename();
            SpecialAnimationTextureFilename = new TextureFilename();
        }

        /// <summary>
        /// Deep copy: value members come from MemberwiseClone, and each reference member is rebuilt
        /// so that nothing is shared with this instance.
        /// </summary>
        public CharacterRenderPartDesc Clone()
        {
            // MemberwiseClone copies the structs, floats, bools and ParentBoneIndex by value. It
            // leaves every reference member pointing at this instance's objects, which the
            // following lines replace.
            CharacterRenderPartDesc copy = MemberwiseClone() as CharacterRenderPartDesc;

            //Clone objects
            copy.TextureFilename = new TextureFilename(TextureFilename.Filename);
            // Requires AnimationDesc to be non-null, as the constructor leaves it.
            copy.AnimationDesc = AnimationDesc.Clone();
            // Each texture filename is rebuilt from its Filename string, so changing a texture on
            // the clone does not change it on the source.
            copy.Idle1TextureFilename = new TextureFilename(Idle1TextureFilename.Filename);
            copy.Idle2TextureFilename = new TextureFilename(Idle2TextureFilename.Filename);
            copy.ReboundTextureFilename = new TextureFilename(ReboundTextureFilename.Filename);
            copy.DieTextureFilename = new TextureFilename(DieTextureFilename.Filename);
            copy.CreatingNewLineTextureFilename = new TextureFilename(CreatingNewLineTextureFilename.Filename);
            copy.FinishedNewLineTextureFilename = new TextureFilename(FinishedNewLineTextureFilename.Filename);
            copy.SpecialAnimationTextureFilename = new TextureFilename(SpecialAnimationTextureFilename.Filename);

            // New lists are needed because the shallow copy's lists are the source's own objects,
            // and adding clones to them would grow the source. The loops below also require both
            // source lists to be non-null.
            copy.ParticleSystems = new List<CharacterParticleSystemDesc>();
            copy.Tentacles = new List<CharacterTentacleDesc>();

            foreach (CharacterParticleSystemDesc particleSysDesc in ParticleSystems)
            {
                copy.ParticleSystems.Add(particleSysDesc.Clone());
            }

            foreach (CharacterTentacleDesc tentacleDesc in Tentacles)
            {
                copy.Tentacles.Add(tentacleDesc.Clone());
            }

            return copy;
        }


    }

}
