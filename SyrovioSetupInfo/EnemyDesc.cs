using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using System.ComponentModel;

namespace SyrovioSetupInfo
{
    /// <summary>
    /// One descriptor shared by every enemy type; Type decides which category groups of settings
    /// apply, and the others are ignored.
    /// </summary>
    public class EnemyDesc
    {
        /// <summary>
        /// The rendering desc for this enemy
        /// </summary>
        [Category("Render")]
        [Description("The render descriptor used to render the player")]
        public CharacterRenderDesc RenderDesc { get; set; }

        /// <summary>
        /// The type of the enemy
        /// </summary>
        [Description("The type for this enemy. Some parameters may not be applicable for some enemy types")]
        [Category("Basic")]
        public EnemyType Type { get; set; }

        /// <summary>
        /// The name for this enemy descriptor
        /// </summary>
        [Description("The enemy descriptor name")]
        [Category("Basic")]
        public string Name { get; set; }

        /// <summary>
        /// The speed in units/sec
        /// </summary>
        [Category("Logic")]
        [Description("The speed the enemy moves in units/sec")]
        public float Speed { get; set; }

        /// <summary>
        /// The radius to use in collisions with the player
        /// </summary>
        [Category("Logic")]
        [Description("The radius of the collision circle for the enemy")]
        public float CollisionCircleRadius { get; set; }

        /// <summary>
        /// The score the enemy gives when the player kills it
        /// </summary>
        [Category("Logic")]
        [Description("The score the enemy will grant  the player when killed")]
        public float KillScore { get; set; }

        /// <summary>
        /// The time it will take to respawn this enemy when killed. If negative it is not respawned 
        /// </summary>
        [Category("Logic")]
        [Description("The time after the enemy dies to be respawned. If 0 or negative it won't be respawned")]
        public float RespawnTimer { get; set; }

        /// <summary>
        /// The maximum angle change when the enemy collides with a wall. Tipycally the angle that results from
        /// a ping pong behaviour is modified by some degree (this specification of maximum allows you to control 
        /// just a bit how "nervous" the enemy will look). This value is in degrees
        /// </summary>
        [Description("The maximum angle the enemy can turn when rebounding against a wall (in degrees)")]
        [Category("PingPong Movement")]
        public float MaxAngleChangeOnCollision { get; set; }

        /// <summary>
        /// The force that the enemy applies to the canvas if the player is inside the 
        /// radius
        /// </summary>
        [Description("The radius where to apply the canvas force")]
        [Category("Canvas Influence")]
        public float CanvasForce { get; set; }

        /// <summary>
        /// The radius inside which the enemy will apply a force to the canvas
        /// </summary>
        [Category("Canvas Influence")]
        [Description("The radius where to apply the canvas force")]
        public float CanvasForceRadius { get; set; }


        /// <summary>
        /// The "hunter" detection distance (inside the hunter will go directly for the player)
        /// </summary>
        [Description("The radius where the hunter will accelerate and go for the player directly")]
        [Category("Hunter Attributes")]
        public float HunterDetectionRadius { get; set; }

        /// <summary>
        /// The speed for "hunter" when the player is in detection radius
        /// </summary>
        [Description("The speed to use when the player is inside the detection radius")]
        [Category("Hunter Attributes")]
        public float HunterSpeedInsideDetectionRadius { get; set; }
        

        /// <summary>
        /// The size for the wall
        /// </summary>
        [Description("The size of the 2D rectangle that represents the wall")]
        [Category("Wall Attributes")]
        public Vector2 WallSize { get; set; }

        /// <summary>
        /// The color/tint to use when rendering a kamikaze ready to explode 
        /// (also used by bomb)
        /// </summary>
        [Description("The tint to use when the enemy (kamikaze, mine...) is going to explode")]
        [Category("Explosion Attributes")]
        public Color ExplosionTint { get; set; }

        /// <summary>
        /// The force to apply to the canvas in the explosion radius (a factor to apply to the 
        /// exploson radius itself depending on the enemy type). It needs to be negative in most cases
        /// </summary>
        [Description("The factor to apply to the radius being rendered to use as the canvas force")]
        [Category("Explosion Attributes")]
        public float ExplosionCanvasForceFactor { get; set; }
        /// <summary>
        /// The color to use to render the circle (filled) where the 
        /// explosion will have effect. Its alpha component determines its 
        /// translucency
        /// </summary>
        [Description("The color to use to render the circle where the explosion will have effect")]
        [Category("Explosion Attributes")]
        public Color ExplosionCircleColor { get; set; }

        /// <summary>
        /// The distance inside which the player can get to the kamikaze and trigger the explosion
        /// </summary>
        [Category("Kamikaze Attributes")]
        [Description("The distance inside which the player will be detecetd and thus the kamikaze will stop to explode")]
        public float KamikazeDetectionRadius { get; set; }

        /// <summary>
        /// The radius to explode in (to kill the player that has entered the detection radius)
        /// </summary>
        [Description("The explosion radius that will kill all players inside")]
        [Category("Kamikaze Attributes")]
        public float KamikazeExplosionRadius { get; set; }

        /// <summary>
        /// The radius where if the player enters, the kamikaze will explode immediately (without waiting for the timer)
        /// </summary>
        [Description("The radius of the circle inside which if any player enters the explosion will trigger automatically (no timer wait)")]
        [Category("Kamikaze Attributes")]
        public float KamikazeTriggerRadius { get; set; }

        /// <summary>
        /// The timer until explosion. When the player enters the radius the combination 
        /// of this timer is what will trigger the explosion.
        /// </summary>
        [Category("Kamikaze Attributes")]
        [Description("The timer to start when the player enters the detection radius and after which the enemy will explode")]
        public float KamikazeExplosionTimer { get; set; }

        /// <summary>
        /// The radius for a bomb inside which if the player enters the bomb will 
        /// detonate
        /// </summary>
        [Description("The radius to trigger the mine when a player is inside")]
        [Category("Mine Attributes")]
        public float MineTriggerRadius { get; set; }
        
        /// <summary>
        /// The explosion radius that's gonna kill enemies
        /// </summary>
        [Description("The explosion radius (inside which enemies die) for the mine")]
        [Category("Mine Attributes")]
        public float MineExplosionRadius { get; set; }

        /// <summary>
        /// The timer that determines when to explode. If negative then 
        /// no explosion is gonna happen on timer
        /// </summary>
        [Description("The explosion timer, that is, the time after which the mine will explode. If negative the mine won't explode due to timer")]
        [Category("Mine Attributes")]
        public float MineExplosionTimer { get; set; }

        /// <summary>
        /// The maximum number of enemies that the bomber will drop
        /// </summary>
        [Description("The maximum number of mines the bomber can drop")]
        [Category("Bomber Attributes")]
        public int BomberMaxNumMines { get; set; }

        /// <summary>
        /// The mine enemy name that will be used as the mines for this bomber
        /// </summary>
        [Category("Bomber Attributes")]
        [Description("The name of the mine enemy to use as the mines for this bomber")]
        public string BomberMineName { get; set; }

        /// <summary>
        /// The time, in seconds, that has to pass between 2 bombs are dropped
        /// </summary>
        [Category("Bomber Attributes")]
        [Description("The time in seconds between 2 bombs are dropped")]
        public float BomberMineDropPeriod { get; set; }

        /// <summary>
        /// The minimum speed that will be triggered after a while after colliding with a wall
        /// </summary>
        [Category("Jellyfish Attributes")]
        [Description("The minimum speed for the enemy")]
        public float JellyfishMinSpeed { get; set; }

        /// <summary>
        /// The speed that will be triggered after a while after colliding with a wall.
        /// </summary>
        [Category("Jellyfish Attributes")]
        [Description("The maximum speed for the enemy")]
        public float JellyfishMaxSpeed { get; set; }


        /// <summary>
        /// How much to accelerate from min speed to max speed
        /// </summary>
        [Description("The time to go from the minimum speed to the maximum speed")]
        [Category("Jellyfish Attributes")]
        public float JellyfishTimeToAccelerate { get; set; }

        /// <summary>
        /// How much to decelerate the jellyfish from max speed to min speed
        /// </summary>
        [Category("Jellyfish Attributes")]
        [Description("The time to go from the maximum speed to the minimum speed")]
        public float JellyfishTimeToDecelerate { get; set; }

        /// <summary>
        /// The factor to apply to the speeds of the entities inside this slowdown area
        /// </summary>
        [Category("SlowDown Area Attributes")]
        [Description("The factor to apply to the speed of the characters (particularly the player) that enter inside the area")]
        public float SlowDownAreaFactor { get; set; }

        /// <summary>
        /// Whether to slow down player or not (must always be true?)
        /// </summary>
        [Description("Whether to apply the slow down to players (should always be true?)")]
        [Browsable(false)]
        [Category("SlowDown Area Attributes")]
        public bool SlowDownPlayers { get; set; }

        /// <summary>
        /// Whether to slow down enemies or not
        /// </summary>
        [Category("SlowDown Area Attributes")]
        [Browsable(false)]
        [Description("Whether to apply the slow down to enemies")]
        public bool SlowDownEnemies { get; set; }

        /// <summary>
        /// Response to "wall rebound" from this enemy
        /// </summary>
        [Category("Events")]
        [Description("The response to apply when the enemy rebounds against a wall")]
        public CharacterEventResponseDesc WallReboundResponse { get; set; }

        /// <summary>
        /// Response to enemy killed from this enemy
        /// </summary>
        [Category("Events")]
        [Description("The response to apply when the enemy dies")]
        public CharacterEventResponseDesc DieResponse { get; set; }

        /// <summary>
        /// Whether the monster always wander around the player's position or does it stay in its original
        /// place
        /// </summary>
        [Description("Whether the background monster will stay around the player or around the initial position")]
        [Category("Background Monster Attributes")]
        public bool BackgroundMonsterFollowPlayer { get; set; }

        /// <summary>
        /// The min angular offset to use when changing the monster target 
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The minimum angle change when changing targets (in radians)")]
        public float BackgroundMonsterMinAngleOffset { get; set; }

        /// <summary>
        /// The max angular offset to use when changing the monster target 
        /// </summary>
        [Description("The maximum angle change when changing targets (in radians)")]
        [Category("Background Monster Attributes")]
        public float BackgroundMonsterMaxAngleOffset { get; set; }

        /// <summary>
        /// The distance to the player that the monster is "free" to wander around
        /// </summary>
        [Description("The distance off the player the monster may wander freely. When outside this radius it will try to go back inside")]
        [Category("Background Monster Attributes")]
        public float BackgroundMonsterFreeWanderingPlayerDistance { get; set; }

        /// <summary>
        /// The distance to the target necessary to recalc a new target
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The distance to the target to recalc a new target")]
        public float BackgroundMonsterDistToTargetToRecalc { get; set; }

        /// <summary>
        /// The distance to use to set the new target when recalculating it
        /// </summary>
        [Description("The distance to use when calculating a new target")]
        [Category("Background Monster Attributes")]
        public float BackgroundMonsterNewTargetDistance { get; set; }

        /// <summary>
        /// The maximum angular velocity for the monster
        /// </summary>
        [Description("The maximum angular velocity for the monster (in radians)")]
        [Category("Background Monster Attributes")]
        public float BackgroundMonsterMaxAngularVelocity { get; set; }

        /// <summary>
        /// The number of fishes in the bank
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The number of fishes in a background bank fish")]
        public int BackgroundFishBankNumFishes { get; set; }

        /// <summary>
        /// The distance between the fishes in the bank
        /// </summary>
        [Category("Background Monster Attributes")]
        [Description("The distance between the different fishes in the bank")]
        public float BackgroundFishDistBetweenFishes { get; set; }

        /// <summary>
        /// The type of power-up that this entity provides
        /// </summary>
        [Description("The type of power-up")]
        [Category("Power-Up Attributes")]
        public PowerUpType PowerUpType { get; set; }

        /// <summary>
        /// The score multiplicator increase
        /// </summary>
        [Category("Power-Up Attributes")]
        [Description("Score multiplicator increase")]
        public float PowerUpScoreMultiplicatorInc { get; set; }

        /// <summary>
        /// The number of seconds that the enemies will slow down
        /// </summary>
        [Category("Power-Up Attributes")]
        [Description("Enemies slow down duration (in secs)")]
        public float PowerUpSlowDownDuration { get; set; }

        /// <summary>
        /// How many seconds, the shield will last
        /// </summary>
        [Category("Power-Up Attributes")]
        [Description("Shield duration (in secs)")]
        public float PowerUpShieldDuration { get; set; }

        /// <summary>
        /// How many extra seconds the player will get when picking this power-up
        /// </summary>
        [Description("The extra time in time trial (in secs)")]
        [Category("Power-Up Attributes")]
        public float PowerUpExtraTime { get; set; }

        


        /// <summary>
        /// Every type-specific group gets a default so any enemy type can be chosen in the editor
        /// without filling in unrelated fields.
        /// </summary>
        public EnemyDesc()
        {
            RenderDesc = new CharacterRenderDesc(); 
            Type = EnemyType.PingPong;
            Speed = 200.0f;
            CollisionCircleRadius = 4.0f;
            // Degrees; zero gives a pure ping-pong rebound with no random change of angle.
            MaxAngleChangeOnCollision = 0.0f;
            CanvasForce = 5.0f;
            CanvasForceRadius = 15.0f;

            // Byte colour components from 0 to 255, unlike the float colours used for levels.
            ExplosionTint = new Color(255, 60, 16);
            // Negative by default, since this factor usually has to be below zero; the force
            // equals the factor times the radius being drawn, so a 50 radius gives -100.
            ExplosionCanvasForceFactor = -2.0f;
            ExplosionCircleColor = new Color(100, 128, 150);

            KamikazeDetectionRadius = 20.0f;
            KamikazeExplosionRadius = 50.0f;
            // Zero disables the instant trigger, so only the detection radius and the 2 second
            // timer lead to the explosion.
            KamikazeTriggerRadius = 0.0f;
            KamikazeExplosionTimer = 2.0f;

            this.WallSize = new Vector2(25.0f, 25.0f);

            MineTriggerRadius = 25.0f;
            MineExplosionRadius = 100.0f;
            // Negative means the mine never explodes on its timer and only goes off through its
            // trigger radius.
            MineExplosionTimer = -1.0f;

            // Jellyfish speed moves between 100 and 250: the rise takes 0.5 s and the fall 1.0 s.
            JellyfishMinSpeed = 100.0f;
            JellyfishMaxSpeed = 250.0f;
            JellyfishTimeToAccelerate = 0.5f;
            JellyfishTimeToDecelerate = 1.0f;

            // Halves the speed of characters inside the area; players only by default, since both
            // flags are hidden from the grid.
            this.SlowDownAreaFactor = 0.5f;
            this.SlowDownPlayers = true;
            this.SlowDownEnemies = false;

            this.BackgroundMonsterFollowPlayer = false;
            // Radians: the offset on a target change ranges from pi/8, about 22.5 degrees, to
            // pi/2, 90 degrees; keep the minimum no greater than the maximum.
            this.BackgroundMonsterMinAngleOffset = (float)Math.PI / 8.0f;
            this.BackgroundMonsterMaxAngleOffset = (float)Math.PI / 2.0f;
            this.BackgroundMonsterFreeWanderingPlayerDistance = 200.0f;
            this.BackgroundMonsterDistToTargetToRecalc = 10.0f;
            this.BackgroundMonsterNewTargetDistance = 100.0f;
            // Radians per second, at most a quarter turn each second.
            this.BackgroundMonsterMaxAngularVelocity = (float)Math.PI / 2.0f;

            // A bank of 20 fishes at 15 units apart spans about 285 units.
            this.BackgroundFishBankNumFishes = 20;
            this.BackgroundFishDistBetweenFishes = 15.0f;
            
            this.PowerUpType = PowerUpType.ScoreMultiplicator;
            this.PowerUpScoreMultiplicatorInc = 1.0f;
            this.PowerUpShieldDuration = 10.0f;
            this.PowerUpSlowDownDuration = 5.0f;
            this.PowerUpExtraTime = 10.0f;

            // Both event responses are created here so they are always present for the property
            // grid and the serializer.
            this.WallReboundResponse = new CharacterEventResponseDesc();
            this.DieResponse = new CharacterEventResponseDesc();
        }
    }
}
