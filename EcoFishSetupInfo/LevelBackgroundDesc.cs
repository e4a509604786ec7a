/*
 * Describes a level background as data: an ordered list of element descriptors, each a single flat
 * record whose property groups (General, Render, Godrays, FishBank, Algae, Fairies Layer) cover
 * every element kind, with ElementType telling them apart. The System.ComponentModel Category and
 * Description attributes let a property-grid style editor group and label each setting. The
 * element constructor fills every property with a default, so a newly added element already has
 * values in all groups. Copying goes through LevelBackgroundDesc.CopyFrom, which refills its own
 * list with clones made by LevelBackgroundElementDesc.Clone, so the two descriptors end up holding
 * different element objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Shared.ResourceManagement;
using Microsoft.Xna.Framework;

namespace EcoFishSetupInfo
{
    #region LevelBackgroundElementDesc

    /// <summary>
    /// One background element of any kind. Every property exists on every instance whatever
    /// ElementType is, so settings of unused groups stay at their constructor defaults and are
    /// still carried through Clone.
    /// </summary>
    [Description("Background Element")]
    [TypeConverter(typeof(LevelBackgroundDescConverter))]
    public class LevelBackgroundElementDesc
    {
        #region Properties

        #region General

        /// <summary>
        /// Chooses the kind of element; nothing in this class reads the other properties based on
        /// it, so nothing here checks that the filled-in groups match the chosen kind.
        /// </summary>
        [Category("General")]
        [Description("The type of background element")]
        public LevelBackgroundElementType ElementType
        {
            get;
            set;
        }

        [Description("Name of the element. It's just useful for the editor (ignored in the game)")]
        [Category("General")]
        public string Name
        {
            get;
            set;
        }

        [Category("General")]
        [Description("The position of the center of the element")]
        public Vector2 Pos
        {
            get;
            set;
        }

        [Description("The Z position of the element, the bigger this value the further from the camera")]
        [Category("General")]
        public float Z
        {
            get;
            set;
        }

        [Category("General")]
        [Description("The size of the element, considering it's a rectangular element")]
        public Vector2 Size
        {
            get;
            set;
        }

        /// <summary>
        /// Stored in degrees, while the FishBank angle settings below are in radians; keep the two
        /// units apart when adding or converting settings.
        /// </summary>
        [Category("General")]
        [Description("The rotation that applies to the object (in degrees)")]
        public float RotationDegrees
        {
            get;
            set;
        }

        [Category("General")]
        [Description("The anchor point around which the element rotate. It's also where the position of the object is")]
        public Vector2 AnchorPoint
        {
            get;
            set;
        }

        [Category("General")]
        [Description("Whether to mirror the texture in the X axis")]
        public bool MirrorX
        {
            get;
            set;
        }

        [Category("General")]
        [Description("Whether to mirror the texture in the Y axis")]
        public bool MirrorY
        {
            get;
            set;
        }

        #endregion

        #region Render

        /// <summary>
        /// Each element carries two render states, normal and contaminated, each with its own
        /// texture, RGB mask and alpha; Clone gives the copy its own TextureFilename objects for
        /// both textures.
        /// </summary>
        [Category("Render")]
        [Description("The texture to tapply to the element in the non-contaminated part")]
        public TextureFilename TextureNormal
        {
            get;
            set;
        }

        [Category("Render")]
        [Description("The texture to tapply to the element in the contaminated part")]
        public TextureFilename TextureContaminated
        {
            get;
            set;
        }

        [Category("Render")]
        [Description("The mask to tapply to the texture in the non-contaminated part")]
        public Vector3 MaskNormal
        {
            get;
            set;
        }

        [Category("Render")]
        [Description("Alpha mask to apply to the texture in the normal state")]
        public float AlphaNormal
        {
            get;
            set;
        }

        [Category("Render")]
        [Description("The mask to tapply to the texture in the contaminated part")]
        public Vector3 MaskContaminated
        {
            get;
            set;
        }

        [Category("Render")]
        [Description("Alpha mask to apply to the texture in the polluted state")]
        public float AlphaContaminated
        {
            get;
            set;
        }

        #region Godrays

        /// <summary>
        /// The Target* values below pair with the base masks and alphas of each state; by default
        /// all of them are 1, the same as MaskNormal, AlphaNormal, MaskContaminated and
        /// AlphaContaminated.
        /// </summary>
        [Description("Whether to go oscilating the color of the godray")]
        [Category("Godrays")]
        public bool EnableColorVariations
        {
            get;
            set;
        }

        [Category("Godrays")]
        [Description("Target mask for the color oscilations in normal mode")]
        public Vector3 TargetMaskNormal
        {
            get;
            set;
        }

        [Category("Godrays")]
        [Description("Target alpha for the color oscilations in normal mode")]
        public float TargetAlphaNormal
        {
            get;
            set;
        }

        [Description("Target mask for the color oscilations in polluted mode")]
        [Category("Godrays")]
        public Vector3 TargetMaskContaminated
        {
            get;
            set;
        }

        [Category("Godrays")]
        [Description("Target alpha for the color oscilations in polluted mode")]
        public float TargetAlphaContaminated
        {
            get;
            set;
        }

        [Category("Godrays")]
        [Description("The color oscilation period in seconds")]
        public float ColorOscilationPeriod
        {
            get;
            set;
        }

        [Category("Godrays")]
        [Description("The color oscilation time offset in seconds")]
        public float ColorOscilationOffset
        {
            get;
            set;
        }

        #endregion

        #endregion

        #region FishBank

        [Category("FishBank")]
        [Description("The distance off the player the monster may wander freely. When outside this radius it will try to go back inside")]
        public float FishBankFreeWanderingPlayerDistance
        {
            get;
            set;
        }

        /// <summary>
        /// FishBankMinAngleOffset and FishBankMaxAngleOffset form a range in radians; the defaults
        /// Pi/8 (about 0.39, 22.5 degrees) and Pi/2 (about 1.57, 90 degrees) keep min below max,
        /// and nothing here enforces that order when they are edited.
        /// </summary>
        [Category("FishBank")]
        [Description("The minimum angle change when changing targets (in radians)")]
        public float FishBankMinAngleOffset
        {
            get;
            set;
        }

        [Description("The maximum angle change when changing targets (in radians)")]
        [Category("FishBank")]
        public float FishBankMaxAngleOffset
        {
            get;
            set;
        }

        [Description("The distance to the target to recalc a new target")]
        [Category("FishBank")]
        public float FishBankDistToTargetToRecalc
        {
            get;
            set;
        }

        [Category("FishBank")]
        [Description("The distance to use when calculating a new target")]
        public float FishBankNewTargetDistance
        {
            get;
            set;
        }

        [Category("FishBank")]
        [Description("The maximum angular velocity for the monster (in radians)")]
        public float FishBankMaxAngularVelocity
        {
            get;
            set;
        }

        [Category("FishBank")]
        [Description("The number of fishes in a background bank fish")]
        public int FishBankNumFishes
        {
            get;
            set;
        }

        [Category("FishBank")]
        [Description("The distance between the different fishes in the bank")]
        public float FishBankDistBetweenFishes
        {
            get;
            set;
        }

        [Category("FishBank")]
        [Description("The maximum speed for the little fishes")]
        public float FishBankMaxSpeed
        {
            get;
            set;
        }

        [Category("FishBank")]
        [Description("Time after which the bank will force a recalculation of the target point, independently of whether the target fish has reached the target")]
        public float FishBankTimeToForceTargetRecalc
        {
            get;
            set;
        }

        [Description("The duration of the swimming loop, on average, for the fishes in the bank")]
        [Category("FishBank")]
        public float FishBankSwimmingLoopDuration
        {
            get;
            set;
        }

        #endregion

        #region Algae

        /// <summary>
        /// With two vertices per bone, as the description states, the default of 4 bones gives 8
        /// vertices.
        /// </summary>
        [Category("Algae")]
        [Description("How many bones are going to compose the algae. Each bone has associated 2 vertices")]
        public int AlgaeNumBones
        {
            get;
            set;
        }

        [Description("What's the part that's going to be fixed in the algae")]
        [Category("Algae")]
        public LevelBackgroundAlgaeFixedPart AlgaeFixedPart
        {
            get;
            set;
        }

        [Category("Algae")]
        [Description("The room that the target of the algae movement has on each dimension")]
        public Vector2 AlgaeMaxTargetMovementMargin
        {
            get;
            set;
        }

        [Description("A constant force that will be applied to the target all the time")]
        [Category("Algae")]
        public Vector2 AlgaeConstantForce
        {
            get;
            set;
        }

        /// <summary>
        /// AlgaeMaxPositiveSinForce and AlgaeMaxNegativeSinForce bound the sinusoidal force on each
        /// axis; the defaults (1, 0) and (-1, 0) both have a zero Y component, so by default that
        /// force has no vertical part, with a period of 4 seconds.
        /// </summary>
        [Category("Algae")]
        [Description("The maximum positive force to apply with the sinusoidal force")]
        public Vector2 AlgaeMaxPositiveSinForce
        {
            get;
            set;
        }

        [Description("The maximum negative force to apply with the sinusoidal force")]
        [Category("Algae")]
        public Vector2 AlgaeMaxNegativeSinForce
        {
            get;
            set;
        }

        [Description("The period for the sinusoidal force of the algae (in seconds)")]
        [Category("Algae")]
        public float AlgaeSinForcePeriod
        {
            get;
            set;
        }

        [Category("Algae")]
        [Description("The offset for the sinusoidal force of the algae (in seconds)")]
        public float AlgaeSinForceOffset
        {
            get;
            set;
        }

        [Description("The factor to apply to the velocity when the target position 'crashes' against the invisible walls that define where it can exist")]
        [Category("Algae")]
        public float AlgaeTargetReboundFactor
        {
            get;
            set;
        }

        #endregion
        #region Fairies

        [Description("The number of fairies to use in the fairies layer")]
        [Category("Fairies Layer")]
        public int FairiesLayerNumFairies
        {
            get;
            set;
        }

        [Category("Fairies Layer")]
        [Description("The fade in time for a fairy (in seconds)")]
        public float FairiesLayerFadeInTime
        {
            get;
            set;
        }

        [Category("Fairies Layer")]
        [Description("The fade out time for a fairy (in seconds)")]
        public float FairiesLayerFadeOutTime
        {
            get;
            set;
        }

        [Category("Fairies Layer")]
        [Description("The maximum life time for a fairy (in seconds)")]
        public float FairiesLayerMaxLifeTime
        {
            get;
            set;
        }

        [Description("The area where the fairies appear and live")]
        [Category("Fairies Layer")]
        public Rectangle FairiesLayerLivingArea
        {
            get;
            set;
        }

        [Category("Fairies Layer")]
        [Description("The velocity the fairies have")]
        public float FairiesLayerVelocity
        {
            get;
            set;
        }

        [Category("Fairies Layer")]
        [Description("The alpha to apply to the fairies when in normal state (not fading in or out)")]
        public float FairiesLayerAlpha
        {
            get;
            set;
        }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Sets every property, including the groups that the default Static type does not use, so
        /// switching ElementType later finds each group already filled. Vector2, Vector3 and
        /// Rectangle are XNA value types, so each default here is an independent copy.
        /// </summary>
        public LevelBackgroundElementDesc()
        {
            ElementType = LevelBackgroundElementType.Static;
            Name = "Background Element";
            Pos = new Vector2(0, 0);
            Z = 25;
            Size = new Vector2(100, 100);
            RotationDegrees = 0.0f;
            // Both textures start as non-null TextureFilename objects; Clone depends on that.
            TextureNormal = new TextureFilename();
            TextureContaminated = new TextureFilename();
            MaskNormal = new Vector3(1.0f, 1.0f, 1.0f);
            AlphaNormal = 1.0f;
            MaskContaminated = new Vector3(1.0f, 1.0f, 1.0f);
            AlphaContaminated = 1.0f;
            AnchorPoint = new Vector2(0.5f, 0.5f);
            MirrorX = false;
            MirrorY = false;
            EnableColorVariations = false;
            TargetMaskNormal = new Vector3(1.0f, 1.0f, 1.0f);
            TargetAlphaNormal = 1.0f;
            TargetMaskContaminated = new Vector3(1.0f, 1.0f, 1.0f);
            TargetAlphaContaminated = 1.0f;
            ColorOscilationPeriod = 1.0f;
            ColorOscilationOffset = 0.0f;
            FishBankFreeWanderingPlayerDistance = 200.0f;
            FishBankMinAngleOffset = MathHelper.Pi / 8.0f;
            FishBankMaxAngleOffset = MathHelper.Pi / 2.0f;
            FishBankDistToTargetToRecalc = 10.0f;
            FishBankNewTargetDistance = 100.0f;
            FishBankMaxAngularVelocity = MathHelper.Pi / 2.0f;
            FishBankDistBetweenFishes = 15.0f;
            FishBankNumFishes = 25;
            FishBankMaxSpeed = 100.0f;
            FishBankTimeToForceTargetRecalc = 1.0f;
            FishBankSwimmingLoopDuration = 1.5f;
            AlgaeNumBones = 4;
            AlgaeFixedPart = LevelBackgroundAlgaeFixedPart.Bottom;
            AlgaeMaxTargetMovementMargin = new Vector2(10.0f, 5.0f);
            AlgaeConstantForce = new Vector2(0.0f, 0.0f);
            AlgaeMaxPositiveSinForce = new Vector2(1.0f, 0.0f);
            AlgaeMaxNegativeSinForce = new Vector2(-1.0f, 0.0f);
            AlgaeSinForcePeriod = 4.0f;
            AlgaeSinForceOffset = 0.0f;
            AlgaeTargetReboundFactor = 0.0f;
            FairiesLayerNumFairies = 25;
            FairiesLayerFadeInTime = 1.0f;
            FairiesLayerFadeOutTime = 1.0f;
            FairiesLayerMaxLifeTime = 10.0f;
            // XNA Rectangle takes X, Y, Width, Height, so the default (-400, -240, 800, 480) spans
            // X from -400 to 400 and Y from -240 to 240, centred on the origin.
            FairiesLayerLivingArea = new Rectangle(-400, -240, 800, 480);
            FairiesLayerVelocity = 5.0f;
            FairiesLayerAlpha = 0.5f;
        }

        #endregion

        #region Clone Method

        /// <summary>
        /// Returns a copy that can be edited without touching this element: MemberwiseClone copies
        /// every property value, which already separates the Vector, Rectangle and numeric members
        /// and leaves the immutable Name string shared, and the two texture properties are then
        /// rebuilt from their Filename so the copy holds its own TextureFilename instances.
        /// </summary>
        public LevelBackgroundElementDesc Clone()
        {
            // The as cast cannot yield null here, since MemberwiseClone returns an object of this
            // instance's own runtime type.
            LevelBackgroundElementDesc retValue = this.MemberwiseClone() as LevelBackgroundElementDesc;

            // Reads Filename from the shallow copy, which at this point still refers to this
            // element's texture objects; a texture property set to null would throw here.
            retValue.TextureNormal = new TextureFilename(retValue.TextureNormal.Filename);
            retValue.TextureContaminated = new TextureFilename(retValue.TextureContaminated.Filename);

            return retValue;
        }

        #endregion
    }

    #endregion

    #region LevelBackgroundDesc

    /// <summary>
    /// The whole background of a level: an ordered list of element descriptors, using the same
    /// editor TypeConverter as the element class.
    /// </summary>
    [Description("Background Descriptor")]
    [TypeConverter(typeof(LevelBackgroundDescConverter))]
    public class LevelBackgroundDesc
    {
        #region Properties

        /// <summary>
        /// Non-null after construction, though the setter can replace it; CopyFrom changes the
        /// existing list in place instead of assigning a new one, so any outside reference to this
        /// list sees the copied contents.
        /// </summary>
        [Category("General")]
        [Description("The elements that build the whole background")]
        public List<LevelBackgroundElementDesc> Elements
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        public LevelBackgroundDesc()
        {
            Elements = new List<LevelBackgroundElementDesc>();
        }

        #endregion

        #region CopyFrom

        /// <summary>
        /// Replaces this descriptor's elements with clones of other's elements, in the same order,
        /// so later edits to either descriptor's elements do not reach the other.
        /// </summary>
        public void CopyFrom(LevelBackgroundDesc other)
        {
            // Clearing first means other must be a different descriptor: if other is this object,
            // other.Elements is the list just emptied and the loop copies zero elements; a null
            // other throws after the clear, leaving this list empty.
            Elements.Clear();

            for (int i = 0; i < other.Elements.Count; i++)
            {
                LevelBackgroundElementDesc element = other.Elements[i];
                LevelBackgroundElementDesc clonedElement = element.Clone();
                Elements.Add(clonedElement);
            }
        }

        #endregion
    }

    #endregion
}
