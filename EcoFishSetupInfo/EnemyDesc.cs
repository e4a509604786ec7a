using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using Shared.Particles;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Desc used for all different enemies in the mission game play
    /// </summary>
    public class EnemyDesc
    {
        /// <summary>
        /// Every property gets a usable default here so a descriptor created fresh in the editor is
        /// playable before any field is edited; properties not assigned here (Name, KillScore,
        /// RespawnTimer, hunter and bomber fields) start at their type defaults, so null strings
        /// and zero values.
        /// </summary>
        public EnemyDesc()
        {
            // Nested descriptors are created eagerly so the property grid can expand them and
            // callers can read their fields without null checks.
            RenderDesc = new CharacterRenderDesc();

            // One descriptor class serves every enemy type, so most groups below only matter for
            // the type chosen here; the rest keep their defaults and are ignored.
            Type = EnemyType.PingPong;
            Speed = 200f;
            CollisionCircleRadius = 4f;
            // Zero means a PingPong enemy rebounds without any random turn; the editor states this
            // value in degrees.
            MaxAngleChangeOnCollision = 0f;
            CanvasForce = 5f;
            CanvasForceRadius = 15f;
            // The explicit namespace picks the XNA Color, which takes byte channels 0 to 255 with
            // alpha last, so this tint is fully opaque.
            ExplosionTint = new Microsoft.Xna.Framework.Color(255, 60, 16, 255);
            // A negative factor reverses the sign of the force; with the radius being rendered at
            // 50 units, the canvas force works out to 50 * -2 = -100.
            ExplosionCanvasForceFactor = -2f;
            // The three-argument constructor leaves alpha at 255, so the explosion circle is
            // opaque unless edited.
            ExplosionCircleColor = new Microsoft.Xna.Framework.Color(100, 128, 150);

            KamikazeDetectionRadius = 20f;
            KamikazeExplosionRadius = 50f;
            // A trigger radius of zero means no player can be inside it, so by default the
            // kamikaze only explodes when its timer runs out.
            KamikazeTriggerRadius = 0f;
            KamikazeExplosionTimer = 2f;

            WallSize = new Vector2(25f, 25f);

            LavaBubbles = new BubblesSystemDesc();

            MineTriggerRadius = 25f;
            MineExplosionRadius = 100f;
            // A negative timer means the mine never explodes because of time; it only goes off
            // when a player comes within MineTriggerRadius.
            MineExplosionTimer = -1f;

            // Keep the minimum at or below JellyfishMaxSpeed; the two timings below are measured
            // between these two speeds.
            JellyfishMinSpeed = 100f;
            JellyfishMaxSpeed = 250f;
            JellyfishTimeToAccelerate = 0.5f;
            JellyfishTimeToDecelerate = 1f;

            // The factor multiplies character speed, so 0.5 halves it and 1 leaves it unchanged.
            SlowDownAreaFactor = 0.5f;
            SlowDownPlayers = true;
            SlowDownEnemies = false;

            SlowDownGlitter = new CharacterPartGlitterDesc();

            BackgroundMonsterFollowPlayer = false;
            // Defaults are given in degrees and converted to radians, because the editor shows
            // these angles in radians: 22.5 / 180 * pi is about 0.393.
            BackgroundMonsterMinAngleOffset = 22.5f / 180.0f * MathHelper.Pi;
            // 90 / 180 * pi is about 1.571 radians; keep this value at or above the minimum
            // offset.
            BackgroundMonsterMaxAngleOffset = 90.0f / 180.0f * MathHelper.Pi;
            BackgroundMonsterFreeWanderingPlayerDistance = 200f;
            BackgroundMonsterDistToTargetToRecalc = 10f;
            BackgroundMonsterNewTargetDistance = 100f;
            // This is 90 degrees per second stored as about 1.571 radians per second.
            BackgroundMonsterMaxAngularVelocity = 90f / 180.0f * MathHelper.Pi;

            BackgroundFishBankNumFishes = 20;
            BackgroundFishDistBetweenFishes = 15f;

            PowerUpType = PowerUpType.ScoreMultiplicator;
            // Only score power-ups should start dead, and the default type is ScoreMultiplicator,
            // so check this flag when changing the type.
            PowerUpStartDead = false;
            PowerUpScoreMultiplicatorInc = 1f;
            PowerUpShieldDuration = 10f;
            PowerUpSlowDownDuration = 5f;
            PowerUpExtraTime = 10f;

            // Each response gets its own instance, so editing the wall response never changes the
            // die response.
            WallReboundResponse = new CharacterEventResponseDesc();
            DieResponse = new CharacterEventResponseDesc();
        }

        /********************EDITABLE PROPERTIES*******************************/

        /// <summary>
        /// The render descriptor used to render the enemy
        /// </summary>
        [System.ComponentModel.Description("The render descriptor used to render the player")]
        [System.ComponentModel.Category("Render")]
        public CharacterRenderDesc RenderDesc
        {
            // The editor text says "player" although this descriptor renders the enemy.
            get;
            set;
        }

        /// <summary>
        /// Type of enemy
        /// </summary>
        [Description("The type for this enemy. Some parameters may not be applicable for some enemy types")]
        [Category("Basic")]
        public EnemyType Type
        {
            get;
            set;
        }

        /// <summary>
        /// The enemy descriptor file name
        /// </summary>
        [System.ComponentModel.Category("Basic")]
        [System.ComponentModel.Description("The enemy descriptor name")]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The speed the enemy moves
        /// </summary>
        [Description("The speed the enemy moves in units/sec")]
        [Category("Logic")]
        public float Speed
        {
            get;
            set;
        }

        /// <summary>
        /// Radius of the collision circle that approximates the shape of this enemy
        /// </summary>
        [Description("The radius of the collision circle for the enemy")]
        [Category("Logic")]
        public float CollisionCircleRadius
        {
            get;
            set;
        }

        /// <summary>
        /// The score we will get when we kill the enemy
        /// </summary>
        [Description("The score the enemy will grant  the player when killed")]
        [Category("Logic")]
        public float KillScore
        {
            get;
            set;
        }

        /// <summary>
        /// The timer in which the enemy will respawn if dead
        /// </summary>
        [Description("The time after the enemy dies to be respawned. If 0 or negative it won't be respawned")]
        [Category("Logic")]
        public float RespawnTimer
        {
            // Zero or a negative value disables respawning, so the type default of 0 means a
            // killed enemy stays dead.
            get;
            set;
        }

        /// <summary>
        /// The maximum angle this enemy can turn when rebounding againt a wall (if it's a PingPong enemy)
        /// </summary>
        [Category("PingPong Movement")]
        [Description("The maximum angle the enemy can turn when rebounding against a wall (in degrees)")]
        public float MaxAngleChangeOnCollision
        {
            get;
            set;
        }

        /// <summary>
        /// If the enemy has canvas influence, the radius of it
        /// </summary>
        [Description("The radius where to apply the canvas force")]
        [Category("Canvas Influence")]
        public float CanvasForce
        {
            // The summary and the editor description both say radius, but this holds the force
            // itself; the radius is in CanvasForceRadius.
            get;
            set;
        }

        /// <summary>
        /// The radius where we apply energy back to the canvas
        /// </summary>
        [Description("The radius where to apply the canvas force")]
        [Category("Canvas Influence")]
        public float CanvasForceRadius
        {
            get;
            set;
        }

        /// <summary>
        /// The radius where the hunter will accelerate and go to the player at max speed
        /// </summary>
        [Category("Hunter Attributes")]
        [Description("The radius where the hunter will accelerate and go for the player directly")]
        public float HunterDetectionRadius
        {
            get;
            set;
        }

        /// <summary>
        /// The speed to use when the player is inside this radius
        /// </summary>
        [Category("Hunter Attributes")]
        [Description("The speed to use when the player is inside the detection radius")]
        public float HunterSpeedInsideDetectionRadius
        {
            get;
            set;
        }

        /// <summary>
        /// The size of the wall
        /// </summary>
        [Description("The size of the 2D rectangle that represents the wall")]
        [Category("Wall Attributes")]
        public Vector2 WallSize
        {
            get;
            set;
        }

        /// <summary>
        /// The descriptor of the lava bubbles system
        /// </summary>
        [Category("Lava Attributes")]
        [Description("The descriptor of the lava bubbles system")]
        public BubblesSystemDesc LavaBubbles
        {
            get;
            set;
        }

        /// <summary>
        /// The tint to use when the kamikaze is going to explode
        /// </summary>
        [Description("The tint to use when the enemy (kamikaze, mine...) is going to explode")]
        [Category("Explosion Attributes")]
        public Color ExplosionTint
        {
            get;
            set;
        }

        /// <summary>
        /// The factor to apply to the radius to use as the canvas force
        /// </summary>
        [Category("Explosion Attributes")]
        [Description("The factor to apply to the radius being rendered to use as the canvas force")]
        public float ExplosionCanvasForceFactor
        {
            get;
            set;
        }

        /// <summary>
        /// The color of the circle where the kamikaze will explode
        /// </summary>
        [Description("The color to use to render the circle where the explosion will have effect")]
        [Category("Explosion Attributes")]
        public Color ExplosionCircleColor
        {
            get;
            set;
        }

        /// <summary>
        /// The radius in which the player is detected
        /// </summary>
        [Category("Kamikaze Attributes")]
        [Description("The distance inside which the player will be detecetd and thus the kamikaze will stop to explode")]
        public float KamikazeDetectionRadius
        {
            get;
            set;
        }

        /// <summary>
        /// The explosion radius that will kill all players inside
        /// </summary>
        [Category("Kamikaze Attributes")]
        [Description("The explosion radius that will kill all players inside")]
        public float KamikazeExplosionRadius
        {
            get;
            set;
        }

        /// <summary>
        /// When a player passes inside this radius, the explosion (if started) will trigger automatically
        /// </summary>
        [Category("Kamikaze Attributes")]
        [Description("The radius of the circle inside which if any player enters the explosion will trigger automatically (no timer wait)")]
        public float KamikazeTriggerRadius
        {
            get;
            set;
        }

        /// <summary>
        /// The timer to start the explosion
        /// </summary>
        [Category("Kamikaze Attributes")]
        [Description("The timer to start when the player enters the detection radius and after which the enemy will explode")]
        public float KamikazeExplosionTimer
        {
            get;
            set;
        }

        /// <summary>
        /// The radius to trigger the mine when a player is inside
        /// </summary>
        [Category("Mine Attributes")]
        [Description("The radius to trigger the mine when a player is inside")]
        public float MineTriggerRadius
        {
            get;
            set;
        }

        /// <summary>
        /// The explosion radius for the mine
        /// </summary>
        [Description("The explosion radius (inside which enemies die) for the mine")]
        [Category("Mine Attributes")]
        public float MineExplosionRadius
        {
            get;
            set;
        }

        /// <summary>
        /// The explosion timer for the mine
        /// </summary>
        [Category("Mine Attributes")]
        [Description("The explosion timer, that is, the time after which the mine will explode. If negative the mine won't explode due to timer")]
        public float MineExplosionTimer
        {
            get;
            set;
        }

        /// <summary>
        ///  The maximum number of mines the bomber can drop
        /// </summary>
        [Description("The maximum number of mines the bomber can drop")]
        [Category("Bomber Attributes")]
        public int BomberMaxNumMines
        {
            // This is not set in the constructor, so a new bomber starts with a maximum of 0 mines
            // until it is edited.
            get;
            set;
        }

        /// <summary>
        /// The name of the mine enemy to use for this bomber
        /// </summary>
        [Category("Bomber Attributes")]
        [Description("The name of the mine enemy to use as the mines for this bomber")]
        public string BomberMineName
        {
            // This must match the Name of a mine enemy descriptor; it stays null until it is set.
            get;
            set;
        }

        /// <summary>
        /// The period to drop a mine (in seconds)
        /// </summary>
        [Category("Bomber Attributes")]
        [Description("The time in seconds between 2 bombs are dropped")]
        public float BomberMineDropPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// The minimum speed for the enemy
        /// </summary>
        [Category("Jellyfish Attributes")]
        [Description("The minimum speed for the enemy")]
        public float JellyfishMinSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// The maximum speed for the jellyfish
        /// </summary>
        [Description("The maximum speed for the enemy")]
        [Category("Jellyfish Attributes")]
        public float JellyfishMaxSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// The time to arrive to the maximum speed from the minimum speed
        /// </summary>
        [Category("Jellyfish Attributes")]
        [Description("The time to go from the minimum speed to the maximum speed")]
        public float JellyfishTimeToAccelerate
        {
            get;
            set;
        }

        /// <summary>
        /// The time to arrive to the minimum speed from the maximum speed
        /// </summary>
        [Description("The time to go from the maximum speed to the minimum speed")]
        [Category("Jellyfish Attributes")]
        public float JellyfishTimeToDecelerate
        {
            get;
            set;
        }

        /// <summary>
        /// The slow down factor over the player (only applies to the players inside the area where this piece is).
        /// If 1 doesn't have any effect
        /// </summary>
        [Category("SlowDown Area Attributes")]
        [Description("The factor to apply to the speed of the characters (particularly the player) that enter inside the area")]
        public float SlowDownAreaFactor
        {
            get;
            set;
        }

        /// <summary>
        /// Whether we're considering the players or not
        /// </summary>
        [Browsable(false)]
        [Description("Whether to apply the slow down to players (should always be true?)")]
        [Category("SlowDown Area Attributes")]
        public bool SlowDownPlayers
        {
            // Hidden from the property grid, so this keeps its constructor value unless it is set
            // in code or loaded from data.
            get;
            set;
        }

        /// <summary>
        /// Whether we're considering the enemies for this zone or not
        /// </summary>
        [Browsable(false)]
        [Description("Whether to apply the slow down to enemies")]
        [Category("SlowDown Area Attributes")]
        public bool SlowDownEnemies
        {
            get;
            set;
        }

        /// <summary>
        /// The glitter desc for the ice blocks
        /// </summary>
        [Category("SlowDown Area Attributes")]
        [Description("The glitter bar that appears every now and then on the ice blocks")]
        public CharacterPartGlitterDesc SlowDownGlitter
        {
            get;
            set;
        }

        /// <summary>
        /// The editor lists the event responses under "Events".
        /// </summary>
        [Category("Events")]
        [Description("The response to apply when the enemy rebounds against a wall")]
        public CharacterEventResponseDesc WallReboundResponse
        {
            get;
            set;
        }

        [Description("The response to apply when the enemy dies")]
        [Category("Events")]
        public CharacterEventResponseDesc DieResponse
        {
            get;
            set;
        }

        /// <summary>
        /// Whether the background monster will move around following the player or will stay around the point where it spawned
        /// </summary>
        [Description("Whether the background monster will stay around the player or around the initial position")]
        [Category("Background Monster Attributes")]
        public bool BackgroundMonsterFollowPlayer
        {
            get;
            set;
        }

        /// <summary>
        /// When the monster calculates a new target radio it will take as a constraint this minimum angle difference with the previous one
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The minimum angle change when changing targets (in radians)")]
        public float BackgroundMonsterMinAngleOffset
        {
            get;
            set;
        }

        /// <summary>
        /// When the monster calculates a new target radio it will take as a constraint this maximum angle difference with the previous one
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The maximum angle change when changing targets (in radians)")]
        public float BackgroundMonsterMaxAngleOffset
        {
            get;
            set;
        }

        /// <summary>
        /// The distance off the player the monster will try to go whenever it's too far (and not inside the wandering circle)
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The distance off the player the monster may wander freely. When outside this radius it will try to go back inside")]
        public float BackgroundMonsterFreeWanderingPlayerDistance
        {
            get;
            set;
        }

        /// <summary>
        /// The distance to the target where the monster will recalc its target
        /// </summary>
        [Description("The distance to the target to recalc a new target")]
        [Category("Background Monster Attributes")]
        public float BackgroundMonsterDistToTargetToRecalc
        {
            get;
            set;
        }

        /// <summary>
        /// The distance to use when calculating a new target for the bg monster
        /// </summary>
        [Description("The distance to use when calculating a new target")]
        [Category("Background Monster Attributes")]
        public float BackgroundMonsterNewTargetDistance
        {
            get;
            set;
        }

        /// <summary>
        /// The maximum angular velocity the monster will ever reach
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The maximum angular velocity for the monster (in radians)")]
        public float BackgroundMonsterMaxAngularVelocity
        {
            get;
            set;
        }

        /// <summary>
        /// The number of fishes in a  bank fish
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The number of fishes in a background bank fish")]
        public int BackgroundFishBankNumFishes
        {
            get;
            set;
        }

        /// <summary>
        /// The distance between the different fishes in a bank
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The distance between the different fishes in the bank")]
        public float BackgroundFishDistBetweenFishes
        {
            get;
            set;
        }

        /// <summary>
        /// The power-up type
        /// </summary>
        [Category("Power-Up Attributes")]
        [Description("The type of power-up")]
        public PowerUpType PowerUpType
        {
            get;
            set;
        }

        /// <summary>
        /// Whether the power up will start dead or not. Know that all the power ups will take a while to start spawning
        /// but after that they'll spawn off/on forever. But the score power ups will start dead by default so they'll be hidden
        /// </summary>
        [Category("Power-Up Attributes")]
        [Description("Whether this power-up will start dead (invisible) or not. Only score power-ups should start dead")]
        public bool PowerUpStartDead
        {
            get;
            set;
        }

        // ----------------------------------------
        // POWER UPS STUFF
        // ----------------------------------------
        /// <summary>
        /// The increase in score multiplicator
        /// </summary>
        [Category("Power-Up Attributes")]
        [Description("Score multiplicator increase")]
        public float PowerUpScoreMultiplicatorInc
        {
            get;
            set;
        }

        /// <summary>
        /// The duration of the slow down
        /// </summary>
        [Description("Enemies slow down duration (in secs)")]
        [Category("Power-Up Attributes")]
        public float PowerUpSlowDownDuration
        {
            get;
            set;
        }

        /// <summary>
        /// The shield duration
        /// </summary>
        [Description("Shield duration (in secs)")]
        [Category("Power-Up Attributes")]
        public float PowerUpShieldDuration
        {
            get;
            set;
        }

        /// <summary>
        /// The extra time given in time trial
        /// </summary>
        [Description("The extra time in time trial (in secs)")]
        [Category("Power-Up Attributes")]
        public float PowerUpExtraTime
        {
            get;
            set;
        }
    }
}
