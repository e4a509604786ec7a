/*
 * Records the start of a game at time zero: the first player's position, the game type and the
 * level name. These go into a semicolon-separated line that LoadFromString reads back in the same
 * order.
 */
using System;
using Microsoft.Xna.Framework;
using EcoFishSetupInfo;

namespace Logic.Metrics
{
    /// <summary>
    /// A game starts: the level, the game type and where the first player begins.
    /// </summary>
    public class StartGameEvent : IMetricsEvent
    {
        private float time;
        private Vector2 pos;
        private GameType gameType;
        private string levelName;

        public MetricsEventType Type { get { return MetricsEventType.StartGame; } }
        public float Time { get { return time; } }
        public Vector2 Pos { get { return pos; } }

        public StartGameEvent(GameSetupInfo setupInfo, Player player)
        {
            // A start event always sits at time zero, the beginning of the game's timeline.
            time = 0;
            pos = player.ActorPos;
            gameType = setupInfo.GameType;
            levelName = setupInfo.LevelName;
        }

        public string SaveToString()
        {
            // The game type is written as its enum name, which Enum.TryParse turns back into the
            // value.
            return MetricsManager.Join(Type, time, pos.X, pos.Y, gameType, levelName);
        }

        public bool LoadFromString(string line)
        {
            // Only six parts are split off, so a level name containing semicolons stays in one
            // piece.
            string[] parts = line.Split(new char[] { ';' }, 6);
            if (parts.Length != 6 || parts[0] != Type.ToString())
            {
                return false;
            }
            levelName = parts[5];
            return MetricsManager.TryParse(parts[1], out time) && MetricsManager.TryParse(parts[2], out pos.X) &&
                   MetricsManager.TryParse(parts[3], out pos.Y) && Enum.TryParse(parts[4], out gameType);
        }
    }
}
