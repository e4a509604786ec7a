/*
 * Steers a bouncing enemy towards players before BasicEnemy.Update moves it. While playing, it
 * looks for the nearest playing player within the detection radius, aims straight at that player
 * and switches to the chase speed. If no such player is found, it returns to the setup's normal
 * speed. The base update then moves it, bounces it and kills players as it would the basic enemy.
 */
using System;
using Microsoft.Xna.Framework;

using EcoFishSetupInfo;

namespace Logic.Enemies
{
    /// <summary>
    /// Bounces like the basic enemy, but once a playing player comes within HunterDetectionRadius
    /// it heads straight for the nearest one at HunterSpeedInsideDetectionRadius.
    /// </summary>
    public class HunterEnemy : BasicEnemy
    {
        public override EnemyType Type { get { return EnemyType.Hunter; } }

        public float DetectionRadius { get { return setupInfo.HunterDetectionRadius; } }

        public HunterEnemy(EnemiesManager manager, EnemyInstance instanceInfo)
            : base(manager, instanceInfo)
        {
        }

        public override void Update(float deltaTime)
        {
            if (!Dead && state == State.Playing)
            {
                Player target = null;
                // Starting at the radius rather than infinity keeps out every player farther than
                // it; on equal distances the later player wins, since the test is <=.
                float bestDist = DetectionRadius;
                PlayerManager players = Canvas.PlayerManager;
                for (int i = 0; i < players.NumPlayers; ++i)
                {
                    Player player = players.GetPlayer(i);
                    float dist = Vector2.Distance(player.ActorPos, pos);
                    if (player.CurrentState == Player.State.Playing && dist <= bestDist)
                    {
                        bestDist = dist;
                        target = player;
                    }
                }

                // A target closer than 0.0001 would leave a near-zero vector to normalize, so the
                // enemy keeps its direction and normal speed.
                if (target != null && bestDist > 0.0001f)
                {
                    dir = Vector2.Normalize(target.ActorPos - pos);
                    speed = setupInfo.HunterSpeedInsideDetectionRadius;
                }
                else
                {
                    speed = setupInfo.Speed;
                }
            }

            // Runs even when dead or not playing, so the base class still does its own handling.
            base.Update(deltaTime);
        }
    }
}
