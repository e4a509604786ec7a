/*
 * Holds the player's tuning: render settings and skins, movement and respawn values, collision and
 * canvas-force sizes, responses to three player events, and shop data, grouped into categories for
 * a property grid. Static helpers read and write the whole object through GenericIO, using a
 * default or a given path. Loading falls back to constructor defaults when the read yields null.
 * Saving logs failures and reports them through its return value.
 */
using Microsoft.Xna.Framework;
using System.ComponentModel;
using Shared.Utils;
using Shared.Input;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// A plain key/value pair with public fields, pairing a string with a render descriptor.
    /// </summary>
    public struct PairStringCharRenderDesc
    {
        public string                   Key;
        public CharacterRenderDesc      Value;

        public PairStringCharRenderDesc(string key, CharacterRenderDesc val)
        {
            Key = key;
            Value = val;
        }
    }

    public class PlayerSetupInfo
    {
        public const string                                     PlayerSetupInfoDefaultFilename                  = "Content/PlayerSetupInfo.xml";

        [Category("Render")]
        [Description("The render descriptor used to render the player")]
        public CharacterRenderDesc                              RenderDesc                                      { get; set; }

        [Category("Render")]
        [Description("The different skins or characters that can be played as the player")]
        public SkinsList                                        Skins                                           { get; set; }
        
        /// <summary>
        /// Hidden from the property grid but still public, so code and the loaded file can still
        /// set it.
        /// </summary>
        [Browsable(false)]
        public InputType                                        InputType                                       { get; set; }

        // LOGIC

        [Category("Logic")]
        [Description("The player speed in units/sec")]
        public float                                            PlayerSpeed                                     { get; set; }

        [Category("Logic")]
        [Description("The player rewind speed multiplier")]
        public float                                            PlayerRewindSpeedFactor                         { get; set; }

        [Category("Logic")]
        [Description("If this variable is set to true then the game allows players to create threads both in the already filled area as well as the non-filled")]
        public bool                                             AllowUndoing                                    { get; set; }

        [Category("Logic")]
        [Description("The time that will pass since the player is killed and it's respawned (because he hasn't run out of lives)")]
        public float                                            RespawnTimer                                    { get; set; }


        /// <summary>
        /// Not set in the constructor, so a new object has radius 0 until a loaded file or an
        /// editor gives it a value; InputType likewise keeps its zero value.
        /// </summary>
        [Description("The radius of the collision circle for the player (for collision detection against enemies)")]
        [Category("Logic")]
        public float                                            CollisionCircleRadius                           { get; set; }



        // CANVAS INFLUENCE

        [Description("The force to apply to the canvas graphics elements")]
        [Category("Canvas Influence")]
        public float                                            CanvasForce                                     { get; set; }

        [Description("The radius where to apply the canvas force")]
        [Category("Canvas Influence")]
        public float                                            CanvasForceRadius                               { get; set; }






        // EVENTS

        [Category("Events")]
        [Description("Response to the event of covering an area")]
        public CharacterEventResponseDesc                       AreaCoveredEventResponse                        { get; set; }

        [Category("Events")]
        [Description("Response to the event of dying (the player is killed)")]
        public CharacterEventResponseDesc                       KilledEventResponse                             { get; set; }

        [Category("Events")]
        [Description("Response to the event of being respawned (after the player is killed)")]
        public CharacterEventResponseDesc                       RespawnedEventResponse                          { get; set; }


        // SHOPPING

        [Category("Shopping")]
        [Description("Information regarding the different items that can be purchased in the store")]
        public ShoppingItemsInfo                                ShoppingItemsInfo                               { get; set; }



        public PlayerSetupInfo()
        {
            RenderDesc = new CharacterRenderDesc();
            Skins = new SkinsList();


            // At these defaults the player moves at 180 units/s; read as a multiplier, rewinding
            // runs at 180 × 1.25 = 225 units/s.
            PlayerSpeed = 180f;
            PlayerRewindSpeedFactor = 1.25f;
            // Undoing starts off, and a killed player waits 3 s before respawning.
            AllowUndoing = false;
            RespawnTimer = 3f;



            // The default canvas push has strength 10 within 25 units.
            CanvasForce = 10f;
            CanvasForceRadius = 25f;


            // Each event gets its own response object, so editing one does not change the others;
            // each starts with the default canvas force set by CharacterEventResponseDesc.
            AreaCoveredEventResponse = new CharacterEventResponseDesc();
            KilledEventResponse = new CharacterEventResponseDesc();
            RespawnedEventResponse = new CharacterEventResponseDesc();

            ShoppingItemsInfo = new ShoppingItemsInfo();
        }

        /// <summary>
        /// Uses PlayerSetupInfoDefaultFilename.
        /// </summary>
        public static PlayerSetupInfo LoadPlayerInfo()
        {
            return LoadPlayerInfo(PlayerSetupInfoDefaultFilename);
        }

        public static PlayerSetupInfo LoadPlayerInfo(string filename)
        {
            // A null result gives a fresh default object, so callers never receive null.
            PlayerSetupInfo ret = GenericIO<PlayerSetupInfo>.Load(filename);
            if (ret == null)
            {
                ret = new PlayerSetupInfo();
            }
            return ret;
        }

        public static bool SavePlayerInfo(PlayerSetupInfo setupInfo)
        {
            return SavePlayerInfo(setupInfo, PlayerSetupInfoDefaultFilename);
        }

        public static bool SavePlayerInfo(PlayerSetupInfo setupInfo, string filename)
        {
            // The result from GenericIO is passed back unchanged after logging, so the caller
            // decides how to react to a failed save.
            bool ret = GenericIO<PlayerSetupInfo>.Save(setupInfo, filename);
            if (!ret)
            {
                Log.WriteLine("Error saving Player Setup Info to file: " + filename);
            }

            return ret;
        }


    }
}
