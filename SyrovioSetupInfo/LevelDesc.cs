using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using Microsoft.Xna.Framework.Graphics;
using Shared.ResourceManagement;
using System.Drawing.Design;

namespace SyrovioSetupInfo
{
    /// <summary>
    /// Lets the property grid expand level, help screen and enemy instance values into their own
    /// sub-properties instead of showing them as one opaque string.
    /// </summary>
    public class LevelDescConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Reports conversion support for the three level-editor types; every other target type
        /// falls back to the default expandable-object behaviour.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context,
            Type destinationType)
        {
            if (destinationType == typeof(LevelDesc)
                || destinationType == typeof(LevelHelpScreenDesc)
                || destinationType == typeof(EnemyInstance))
                return true;

            // Defers to the base converter so string conversion and the expandable display keep
            // working for the listed types too.
            return base.CanConvertTo(context, destinationType);
        }
    }


    /// <summary>
    /// Class to let set enemies in a level in the level editor
    /// </summary>
    [Description("Descriptor for Enemy Instances")]
    [TypeConverter(typeof(LevelDescConverter))]
    public class EnemyInstance
    {
        /// <summary>
        /// The name of the enemy
        /// </summary>
        public string EnemyName { get; set; }
        /// <summary>
        /// EnemyDesc getter that will return the EnemyDesc based on the EnemyName property
        /// </summary>
        [XmlIgnore]
        public virtual EnemyDesc EnemyDesc { get { return EnemyDescManager.Instance.GetEnemy(EnemyName); } }

        /// <summary>
        /// The initial position of the enemy
        /// </summary>
        public Vector2 InitialPos { get; set; }

        /// <summary>
        /// The initial direction of the enemy
        /// </summary>
        public Vector2 InitialDir { get; set; }
    }

    /// <summary>
    /// Class that stores info on the help screen that can appear 
    /// right at the start of a level
    /// </summary>
    [TypeConverter(typeof(LevelDescConverter))]
    [Description("Level Help Screen Descriptor")]
    public class LevelHelpScreenDesc
    {
        /// <summary>
        /// When false the five text lines and the image are kept in the saved data but not shown at
        /// level start.
        /// </summary>
        [Category("General")]
        [Description("Whether to actually show a help screen at the start of the level or not")]
        public bool ShowHelpScreen { get; set; }

        /// <summary>
        /// Initialised to an empty TextureFilename in the constructor, so this is never null for a
        /// freshly built object.
        /// </summary>
        [Category("General")]
        [Description("The image that will show the help screen")]
        public TextureFilename Image { get; set; }

        /// <summary>
        /// The five text lines are separate properties so each gets its own row in the property
        /// grid under the Text category.
        /// </summary>
        [Category("Text")]
        [Description("Line 1 in the text description under the image (on the screen)")]
        public string Line1 { get; set; }
        [Category("Text")]
        [Description("Line 2 in the text description under the image (on the screen)")]
        public string Line2 { get; set; }
        [Category("Text")]
        [Description("Line 3 in the text description under the image (on the screen)")]
        public string Line3 { get; set; }
        [Category("Text")]
        [Description("Line 4 in the text description under the image (on the screen)")]
        public string Line4 { get; set; }
        [Category("Text")]
        [Description("Line 5 in the text description under the image (on the screen)")]
        public string Line5 { get; set; }

        /// <summary>
        /// Sets every string to empty rather than null, so a level saved straight after creation
        /// writes empty elements instead of omitting them.
        /// </summary>
        public LevelHelpScreenDesc()
        {
            ShowHelpScreen = false;
            // Created here so the property grid has an object to expand even before an image is
            // chosen.
            Image = new TextureFilename();

            // Empty strings mean an unused line; the five lines default to no text at all.
            Line1 = "";
            Line2 = "";
            Line3 = "";
            Line4 = "";
            Line5 = "";
        }
        
    }

    /// <summary>
    /// Class to store a level description and settings
    /// </summary>
    [TypeConverter(typeof(LevelDescConverter))]
    [Description("Level Descriptor")]
    public class LevelDesc
    {
        /// <summary>
        /// The name of the level
        /// </summary>
        [Category("General")]
        [Description("The name of the level")]
        public string Name { get; set; }

        /// <summary>
        /// The position of the level in the front end. Negative values mean this level 
        /// doesn't belong to the game level sequence
        /// </summary>
        [Category("General")]
        [Description("The position where to present this level in the front end. If negative this level doesn't belong to the game (like test levels)")]
        public int LevelPosition { get; set; }

        /// <summary>
        /// The filename of the image used to show the level in the level selection screen
        /// </summary>
        [Category("General")]
        [Description("The filename of the image to use for the level in the frontend")]
        public string FrontendImageFilename { get; set; }

        /// <summary>
        /// The image to use in the frontend
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public Texture2D FrontendImage { get; set; }

        /// <summary>
        /// This is the total width for the canvas space
        /// </summary>
        [Category("Size")]
        [Description("The width of the canvas")]
        public int Width { get; set; }
        /// <summary>
        /// The total height for the canvas space
        /// </summary>
        [Category("Size")]
        [Description("The height of the canvas")]
        public int Height { get; set; }

        /// <summary>
        /// The list of enemies that will be present in the level
        /// </summary>
        [Category("Logic")]
        [Description("The list of enemies in the level")]
        public List<EnemyInstance> Enemies { get; set; }

        /// <summary>
        /// The starting point for the player. When the game starts up, the player 
        /// will find the point in the canvas web that is closest to this point
        /// and that will be its initial position
        /// </summary>
        [Category("Logic")]
        [Description("The point where the player starts (or where it will start looking for the nearest poitn on the canvas web)")]
        public Vector2 PlayerStartingPoint { get; set; }

        /// <summary>
        /// The percentage of the area of the level that's covered to finish the level
        /// </summary>
        [Category("Logic")]
        [Description("The percetange of the level that needs to get covered for the level to finish")]
        public float PercentageCoveredToFinish { get; set; }

        /// <summary>
        /// The percentage covered that will spawn a power up
        /// </summary>
        [Description("The percetange of the level that needs to get covered to spawn a power-up")]
        [Category("Logic")]
        public float PercentageCoveredToSpawnPowerUp { get; set; }

        /// <summary>
        /// How often a "drop" will hit the level's canvas
        /// </summary>
        [Category("Background")]
        [Description("How often does a \"drop\" fall onto the canvas (in secs)")]
        public float DropFrequency { get; set; }

        /// <summary>
        /// Whether to show the drops outside covered area
        /// </summary>
        [Description("Whether to show the drops that fall outside the covered area")]
        [Category("Background")]
        public bool ShowDropsOutsideCoveredArea { get; set; }

        /// <summary>
        /// The event response to apply to the drops created based on time.
        /// That is, every X seconds a drop may be created (depending on coverage and other stuff).
        /// That event response is applied to those drops
        /// </summary>
        [Category("Background")]
        [Description("Response to apply to the drops that are generated every X seconds")]
        public CharacterEventResponseDesc DropEventDesc { get; set; }

        /// <summary>
        /// The name of the particle system to use for the level
        /// </summary>
        [Category("Render")]
        [Description("The name of the pond particle system for the level")]
        public string PondName { get; set; }
        /// <summary>
        /// The name of the matrix particle system to use for the level
        /// </summary>
        [Category("Render")]
        [Description("The name of the matrix effects system for the level")]
        public string MatrixName { get; set; }

        /// <summary>
        /// The camera zoom for the level
        /// </summary>
        [Category("Render")]
        [Description("The name of the matrix effects system for the level")]
        public float CameraZoom { get; set; }

        /// <summary>
        /// The backgorund color to use for the gradient on the top of the canvas
        /// </summary>
        [Category("Render")]
        [Description("The color for the top of the background texture")]
        public Color BackgroundColorTop { get; set; }

        /// <summary>
        /// The backgorund color to use for the gradient on the bottom of the canvas
        /// </summary>
        [Category("Render")]
        [Description("The color for the bottom of the background texture")]
        public Color BackgroundColorBottom { get; set; }

        /// <summary>
        /// The mask to apply to the uncovered area of the canvas. The alpha component will tell the 
        /// intensity
        /// </summary>
        [Category("Render")]
        [Description("The mask to apply to the uncovered area. The alpha part determines it's weight")]
        public Color UncoveredAreaMask { get; set; }

        /// <summary>
        /// The background color to use behind the canvas
        /// </summary>
        [Category("Render")]
        [Description("The main background color for the scene. The one that will be behind the canvas")]
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// The descriptor for the help screen that will be shown at the start of this level
        /// </summary>
        [Category("Help Screen")]
        [Description("Info on the help screen that may appear at the start of the level")]
        public LevelHelpScreenDesc HelpScreenDesc { get; set; }

        /// <summary>
        /// The target time for the level
        /// </summary>
        [Category("Scoring")]
        [Description("The target time (in seconds) for the level")]
        public int TargetTime { get; set; }
        /// <summary>
        /// The target score for a C score
        /// </summary>
        [Category("Scoring")]
        [Description("The target score for the level for a C score")]
        public int TargetScoreC { get; set; }
        /// <summary>
        /// The target score for a B score
        /// </summary>
        [Category("Scoring")]
        [Description("The target score for the level for a B score")]
        public int TargetScoreB { get; set; }
        /// <summary>
        /// The target score for an A score
        /// </summary>
        [Category("Scoring")]
        [Description("The target score for the level for a A score")]
        public int TargetScoreA { get; set; }

        /// <summary>
        /// Defaults describe a playable level straight from the editor: a 1000 by 560 canvas, no
        /// enemies, and scoring targets already in ascending C, B, A order.
        /// </summary>
        public LevelDesc()
        {
            Name = "";
            // Position 0 keeps the new level inside the game sequence; only negative values take
            // it out, for example test levels.
            LevelPosition = 0;
            Width = 1000;
            Height = 560;
            // Created empty rather than null so the editor can add enemies and the serializer
            // writes an empty list.
            Enemies = new List<EnemyInstance>();
            // The start point is only a search origin; the player begins at the nearest point on
            // the canvas web, here 240 units along negative Y from the origin.
            PlayerStartingPoint = new Vector2(0, -240.0f);
            // Fractions in the range 0 to 1: the level finishes at 0.75, that is 75 percent
            // covered, and a power-up spawns at 0.15, well before that.
            PercentageCoveredToFinish = 0.75f;
            PercentageCoveredToSpawnPowerUp = 0.15f;
            // In seconds, so a drop may fall about every 1.5 s, subject to coverage.
            DropFrequency = 1.5f;
            ShowDropsOutsideCoveredArea = false;
            // Built here so the drop response is always present for the grid to expand and for the
            // serializer to write.
            DropEventDesc = new CharacterEventResponseDesc();
            // Empty names match the blank entry the particle system name list offers, meaning no
            // system is chosen.
            PondName = ""; 
            MatrixName = ""; 
            // 1.0 is the unscaled view.
            CameraZoom = 1.0f;
            // Float colour components in the range 0 to 1; the top of the gradient is darker than
            // the bottom.
            BackgroundColorTop = new Color(0.0f, 0.15f, 0.0f);
            BackgroundColorBottom = new Color(0.1f, 0.4f, 0.3f);
            // The alpha of 0.5 sets how strongly the mask weighs over the uncovered area.
            UncoveredAreaMask = new Color(0.0f, 0.0f, 0.15f, 0.5f);
            BackgroundColor = new Color(0.0f, 0.05f, 0.275f);
            HelpScreenDesc = new LevelHelpScreenDesc();
            // Seconds; 120 gives a two minute target.
            TargetTime = 120;
            // Keep C below B below A: 20000, 50000 and 100000 by default.
            TargetScoreC = 20000;
            TargetScoreB = 50000;
            TargetScoreA = 100000;
        }
    }
}
