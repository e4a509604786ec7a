/*
 * Records an enemy being enclosed, with its position, type and name, as a semicolon-separated text
 * line that can be read back into the same fields.
 */
using System;
using Microsoft.Xna.Framework;
using EcoFishSetupInfo;

namespace Logic.Metrics
{
    /// <summary>
    /// An enemy is enclosed by a player's line: where it was and which enemy it was.
    /// </summary>
    public class EnemyKilledEvent : IMetricsEvent
    {
        private float time;
        private Vector2 pos;
        private EnemyType enemyType;
        private string enemyName;

        public MetricsEventType Type { get { return MetricsEventType.EnemyKilled; } }
        public float Time { get { return time; } }
        public Vector2 Pos { get { return pos; } }
        public EnemyType EnemyType { get { return enemyType; } }

        public EnemyKilledEvent(float time, Player player, BaseEnemy enemy)
        {
            this.time = time;
            // The position is the enemy's at the moment of the kill, not the player's.
            this.pos = enemy.Pos;
            this.enemyType = enemy.Type;
            this.enemyName = enemy.Name;
        }

        public string SaveToString()
        {
            return MetricsManager.Join(Type, time, pos.X, pos.Y, enemyType, enemyName);
        }

        public bool LoadFromString(string line)
        {
            // The split is limited to six parts, so the name, written last, reads back whole even
            // if it holds semicolons.
            string[] parts = line.Split(new char[] { ';' }, 6);
            if (parts.Length != 6 || parts[0] != Type.ToString())
            {
                return false;
            }
            // The name is set before the numbers are checked, so it stays set even when the result
            // is false.
            enemyName = parts[5];
            return MetricsManager.TryParse(parts[1], out time) && MetricsManager.TryParse(parts[2], out pos.X) &&
                   MetricsManager.TryParse(parts[3], out pos.Y) && Enum.TryParse(parts[4], out enemyType);
        }
    }
}
