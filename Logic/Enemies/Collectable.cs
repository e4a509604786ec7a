using System;
using Microsoft.Xna.Framework;

using EcoFishSetupInfo;

namespace Logic.Enemies
{
    /// <summary>
    /// A coin that stays where it was placed. A playing player touching it collects it and gets
    /// its KillScore, as when it is enclosed by a line.
    /// </summary>
    public class Collectable : BaseEnemy
    {
        public override EnemyType Type { get { return EnemyType.Collectable; } }

        public Collectable(EnemiesManager manager, EnemyInstance instanceInfo)
            : base(manager, instanceInfo)
        {
            // Not brought in by the manager as active enemies are: alive from the start of play.
            state = State.Playing;
        }

        public override void Update(float deltaTime)
        {
            if (!Dead && state == State.Playing)
            {
                PlayerManager players = Canvas.PlayerManager;
                for (int i = 0; i < players.NumPlayers && !Dead; ++i)
                {
                    Player player = players.GetPlayer(i);
                    bool touching = Vector2.Distance(player.ActorPos, pos) <= CollisionCircleRadius + player.CollisionCircleRadius;
                    if (touching && player.CurrentState == Player.State.Playing)
                    {
                        player.AddKillScore(true, KillEnemy());
                    }
                }
            }

            base.Update(deltaTime);
        }
    }
}
