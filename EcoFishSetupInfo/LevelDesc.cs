using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.ComponentModel;
using System.Xml.Serialization;
using Shared.Utils;
using Shared.ResourceManagement;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Converter To and From structures from this namespace
    /// </summary>
    public class LevelDescConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Checks to see if the destination type is this object
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // One converter serves all four level types so a property grid can expand them as
            // nested objects. Anything else goes to the base converter.
            if (destinationType == typeof(LevelDesc) ||
                destinationType == typeof(LevelHelpScreenDesc) ||
                destinationType == typeof(EnemyInstance) ||
                destinationType == typeof(LevelContourPoint))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }
    }

    /// <summary>
    /// Describes an enemy in the level
    /// </summary>
    [TypeConverter(typeof(LevelDescConverter))]
    [Description("Descriptor for Enemy Instances")]
    public class EnemyInstance
    {
        /// <summary>
        /// Name of the enemy. Keeping it as a name because it's going to be kept in xml files..
        /// </summary>
        public string EnemyName { get; set; }

        /// <summary>
        /// Enemy description
        /// </summary>
        [XmlIgnore]
        public virtual EnemyDesc EnemyDesc
        {
            get
            {
                // This is resolved by name on every access and isn't serialized. Only EnemyName is
                // stored in XML.
                return EnemyDescManager.Instance.GetEnemy(EnemyName);
            }
        }

        /// <summary>
        /// Initial position of the enemy (or a starting point for certain types of enemies that
        /// move on with no constraints)
        /// </summary>
        public Vector2 InitialPos { get; set; }

        /// <summary>
        /// Some (optional) initial direction
        /// </summary>
        public Vector2 InitialDir { get; set; }
    }

    /// <summary>
    /// Level help screen descriptor
    /// </summary>
    [TypeConverter(typeof(LevelDescConverter))]
    [Description("Level Help Screen Descriptor")]
    public class LevelHelpScreenDesc
    {
        /// <summary>
        /// Whether to actually show a help screen at the start of the level or not
        /// </summary>
        [Category("General")]
        [Description("Whether to actually show a help screen at the start of the level or not")]
        public bool ShowHelpScreen { get; set; }

        /// <summary>
        /// Image to show the help screen
        /// </summary>
        [Category("General")]
        [Description("The image that will show the help screen")]
        public TextureFilename Image { get; set; }

        /// <summary>
        /// Line 1 of text
        /// </summary>
        [Category("Text")]
        [Description("Line 1 in the text description under the image (on the screen)")]
        public string Line1 { get; set; }

        /// <summary>
        /// Line 2 of text
        /// </summary>
        [Category("Text")]
        [Description("Line 2 in the text description under the image (on the screen)")]
        public string Line2 { get; set; }

        /// <summary>
        /// Line 3 of text
        /// </summary>
        [Category("Text")]
        [Description("Line 3 in the text description under the image (on the screen)")]
        public string Line3 { get; set; }

        /// <summary>
        /// Line 4 of text
        /// </summary>
        [Category("Text")]
        [Description("Line 4 in the text description under the image (on the screen)")]
        public string Line4 { get; set; }

        /// <summary>
        /// Line 5 of text
        /// </summary>
        [Category("Text")]
        [Description("Line 5 in the text description under the image (on the screen)")]
        public string Line5 { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public LevelHelpScreenDesc()
        {
            // Strings default to empty rather than null, so the text lines can be drawn without
            // null checks.
            ShowHelpScreen = false;

            Image = new TextureFilename();

            Line1 = "";
            Line2 = "";
            Line3 = "";
            Line4 = "";
            Line5 = "";

        }
    }

    /// <summary>
    /// Level point descriptor
    /// </summary>
    [TypeConverter(typeof(LevelDescConverter))]
    [Description("Point structure")]
    public class LevelContourPoint
    {
        /// <summary>
        /// x coordinate
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// y coordinate
        /// </summary>
        public int Y{ get; set; }

        /// <summary>
        /// Converts the level contour point to a vector2
        /// </summary>
        /// <returns></returns>
        public Vector2  ToVector2()
        {
            // Integer coordinates convert to float exactly for any realistic canvas size.
            return new Vector2(X, Y);
        }

        /// <summary>
        /// Converts toi a point
        /// </summary>
        /// <returns></returns>
        public Point ToPoint()
        {
            return new Point(X, Y);
        }
    }

    /// <summary>
    /// Descriptor for a single level
    /// </summary>
    [TypeConverter(typeof(LevelDescConverter))]
    [Description("Level Descriptor")]
    public class LevelDesc
    {
        /// <summary>
        /// Level name
        /// </summary>
        [Category("General")]
        [Description("The name of the level")]
        public string Name { get; set; }

        /// <summary>
        /// The level position. If -1 then it's a level made by the player
        /// </summary>
        [Category("General")]
        [Description("The position where to present this level in the front end. If negative this level doesn't belong to the game (like test levels)")]
        public int LevelPosition { get; set; }

        /// <summary>
        /// The image to use in the frontend for this level
        /// </summary>
        [Category("General")]
        [Description("The filename of the image to use for the level in the frontend")]
        public string FrontendImageFilename { get; set; }

        /// <summary>
        /// Width of the game canvas
        /// </summary>
        [Category("Size")]
        [Description("The width of the canvas")]
        public int Width { get; set; }

        /// <summary>
        /// Height of the game canvas
        /// </summary>
        [Category("Size")]
        [Description("The height of the canvas")]
        public int Height { get; set; }

        /// <summary>
        /// points where the level surface is initially
        /// </summary>
        [Category("Size")]
        [Description("The initial points of the leve. If the level is a rectangle then you don't need to write them. If the values don't add up (they are not vertical or horizontal lines or they cross each other) then it will generate a rectangle with the Width and Height parameters")]
        public List<LevelContourPoint> InitialPoints { get; set; }

        /// <summary>
        /// Zero Sum = all the area has to be covered.
        /// Limited by Time = you have a certain limited time to cover some of the area
        /// Kill all boss = you need to kill all bosses in this level to finish it
        /// Kill a boss = you need to kill a certain boss type to finish the level
        /// </summary>
        [Category("Logic")]
        [Description("The type of finishing condition for the level")]
        public LevelFinishCondition FinishingCondition { get; set; }

        /// <summary>
        /// enemies desc list
        /// </summary>
        [Category("Logic")]
        [Description("The list of enemies in the level")]
        public List<EnemyInstance> Enemies { get; set; }

        /// <summary>
        /// Initial position for the player
        /// </summary>
        [Category("Logic")]
        [Description("The point where the player starts (or where it will start looking for the nearest poitn on the canvas web)")]
        public Vector2 PlayerStartingPoint { get; set; }

        /// <summary>
        /// amount of level to cover to finish the level
        /// </summary>
        [Category("Logic")]
        [Description("The percetange of the level that needs to get covered for the level to finish")]
        public float PercentageCoveredToFinish { get; set; }

        /// <summary>
        /// Enemy to kill to finish the game
        /// </summary>
        [Category("Logic")]
        [Description("The name of the enemy to kill to finish the level")]
        public EnemyType EnemyToKillToFinish { get; set; }

        /// <summary>
        /// area covered by user before spawning a power up
        /// </summary>
        [Category("Logic")]
        [Description("The percetange of the level that needs to get covered to spawn a power-up")]
        public float PercentageCoveredToSpawnPowerUp { get; set; }

        /// <summary>
        /// Reward type
        /// </summary>
        [Category("Rewards")]
        [Description("The type of reward this level grants, if any")]
        public RewardType RewardType { get; set; }

        /// <summary>
        /// Reward index in the list (types will have different rewards)
        /// </summary>
        [Category("Rewards")]
        [Description("The reward index for the given type. It's got a different meaning per reward type")]
        public int RewardIndex { get; set; }

        /// <summary>
        /// Level background descriptor
        /// </summary>
        [Category("Background")]
        [Description("Background descriptor object")]
        public LevelBackgroundDesc Background { get; set; }

        /// <summary>
        /// Background for the IPhone
        /// </summary>
        [Category("Render")]
        [Description("The filename of the image that should be loaded on low resolution renders")]
        public string IPhoneBackgroundImage { get; set; }

        /// <summary>
        /// pond particle system name
        /// </summary>
        [Category("Render")]
        [Description("The name of the pond particle system for the level")]
        public string PondName { get; set; }

        /// <summary>
        /// matrix particle system name
        /// </summary>
        [Category("Render")]
        [Description("The name of the matrix effects system for the level")]
        public string MatrixName { get; set; }

        /// <summary>
        /// Camera zoom on this level
        /// </summary>
        [Category("Render")]
        [Description("The name of the matrix effects system for the level")]
        public float CameraZoom { get; set; }

        /// <summary>
        /// background Color top
        /// </summary>
        [Category("Render")]
        [Description("The color for the top of the background texture")]
        public Color BackgroundColorTop { get; set; }

        /// <summary>
        /// background Color bottom
        /// </summary>
        [Category("Render")]
        [Description("The color for the bottom of the background texture")]
        public Color BackgroundColorBottom { get; set; }

        /// <summary>
        /// uncovered area mask. The alpha byte value will be used for the mask factor (overall).
        /// </summary>
        [Category("Render")]
        [Description("The mask to apply to the uncovered area. The alpha part determines it's weight")]
        public Color UncoveredAreaMask { get; set; }

        /// <summary>
        /// Color of the "background" where "nothing" is going to be behind the level, and if the
        /// full screen level render is not working, it's what will be shown
        /// </summary>
        [Category("Render")]
        [Description("The main background color for the scene. The one that will be behind the canvas")]
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Regular actions level help screen
        /// </summary>
        [Category("Help Screen")]
        [Description("Info on the help screen that may appear at the start of the level")]
        public LevelHelpScreenDesc HelpScreenDesc { get; set; }

        /// <summary>
        /// Target time for this level, used to calculate the score C, B, A
        /// If the target times are set to '0' them the A,B,C score will always
        /// be '-'
        /// </summary>
        [Category("Scoring")]
        [Description("The target time (in seconds) for the level")]
        public int TargetTime { get; set; }

        /// <summary>
        /// Target score for a C mark in this level
        /// </summary>
        [Category("Scoring")]
        [Description("The target score for the level for a C score")]
        public int TargetScoreC { get; set; }

        /// <summary>
        /// Target score for a B mark in this level
        /// </summary>
        [Category("Scoring")]
        [Description("The target score for the level for a B score")]
        public int TargetScoreB { get; set; }

        /// <summary>
        /// Target score for a A mark in this level
        /// </summary>
        [Category("Scoring")]
        [Description("The target score for the level for a A score")]
        public int TargetScoreA { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public LevelDesc()
        {
            Name = "";
            LevelPosition = 0;

            // The default canvas is 1000x560. PlayerStartingPoint (0,-240) is a position in that
            // space.
            Width = 1000;
            Height = 560;

            Enemies = new List<EnemyInstance>();

            PlayerStartingPoint = new Vector2(0, -240);

            // Coverage values are fractions in 0..1. 0.75 means three quarters of the area must be
            // covered.
            PercentageCoveredToFinish = 0.75f;

            // 0.15 means a power-up is spawned once 15% of the area is covered.
            PercentageCoveredToSpawnPowerUp = 0.15f;

            RewardType = EcoFishSetupInfo.RewardType.None;
            RewardIndex = 0;

            Background = new LevelBackgroundDesc();

            IPhoneBackgroundImage = "";
            PondName = "";
            MatrixName = "";

            CameraZoom = 1.0f;

            // These Color constructors take float components in 0..1. Alpha is 1 where it isn't
            // given.
            BackgroundColorTop = new Color(0, 0.15f, 0);
            BackgroundColorBottom = new Color(0.1f, 0.4f, 0.3f);
            // An alpha of 0.5 gives the mask half weight over uncovered area.
            UncoveredAreaMask = new Color(0, 0, 0.15f, 0.5f);
            BackgroundColor = new Color(0, 0.05f, 0.275f);

            HelpScreenDesc = new LevelHelpScreenDesc();

            // The score targets rise from C to A. TargetTime is in seconds.
            TargetTime = 120;
            TargetScoreC = 20000;
            TargetScoreB = 50000;
            TargetScoreA = 100000;
        }

        /// <summary>
        /// Creates a copy with empty lists for indexing purposes
        /// </summary>
        /// <returns></returns>
        public LevelDesc CreateIndexCopy()
        {
            // MemberwiseClone is shallow: InitialPoints, HelpScreenDesc and the strings are still
            // shared with the original. Only Enemies and Background are cut off.
            LevelDesc copyLevel = this.MemberwiseClone() as LevelDesc;

            copyLevel.Enemies = null;
            copyLevel.Background = null;

            return copyLevel;
        }
    }
}
