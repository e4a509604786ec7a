/*
 * Records the end of a game as a seven-part semicolon-separated line: the type name, time, X, Y,
 * won, score and livesLeft. LoadFromString reads the line back in the same order.
 */
using System;
using Microsoft.Xna.Framework;

namespace Logic.Metrics
{
    /// <summary>
    /// A game ends, won or lost, with the final score and the lives left.
    /// </summary>
    public class FinishGameEvent : IMetricsEvent
    {
        private float time;
        private Vector2 pos;
        private bool won;
        private int score;
        private int livesLeft;

        public MetricsEventType Type { get { return MetricsEventType.FinishGame; } }
        public float Time { get { return time; } }
        public Vector2 Pos { get { return pos; } }

        public FinishGameEvent(float time, Vector2 pos, bool won, int score, int livesLeft)
        {
            this.time = time;
            this.pos = pos;
            this.won = won;
            this.score = score;
            this.livesLeft = livesLeft;
        }

        public string SaveToString()
        {
            // Convert.ToString writes the flag as "True" or "False", which bool.TryParse accepts
            // when the line is read back.
            return MetricsManager.Join(Type, time, pos.X, pos.Y, won, score, livesLeft);
        }

        public bool LoadFromString(string line)
        {
            string[] parts = line.Split(';');
            // A line with more or fewer than seven parts, or another event's name first, is
            // refused before any field changes.
            if (parts.Length != 7 || parts[0] != Type.ToString())
            {
                return false;
            }
            return MetricsManager.TryParse(parts[1], out time) && MetricsManager.TryParse(parts[2], out pos.X) &&
                   MetricsManager.TryParse(parts[3], out pos.Y) && bool.TryParse(parts[4], out won) &&
                   int.TryParse(parts[5], out score) && int.TryParse(parts[6], out livesLeft);
        }
    }
}
