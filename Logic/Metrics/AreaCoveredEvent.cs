/*
 * Records one closed line as a metrics event, and converts it to and from a semicolon-separated
 * text line. MetricsManager.Join writes the line and LoadFromString splits it. Both use the field
 * order Type, time, X, Y, cleanedArea, cleanedFraction, coveredFraction, score.
 */
using System;
using Microsoft.Xna.Framework;

namespace Logic.Metrics
{
    /// <summary>
    /// A player closes a line: the area it cleaned, that area and the whole covered area as
    /// fractions of the level, and the score it gave.
    /// </summary>
    public class AreaCoveredEvent : IMetricsEvent
    {
        private float time;
        /// <summary>
        /// Taken from the player's ActorPos when the event is built, not from where the line was
        /// closed.
        /// </summary>
        private Vector2 pos;
        private int cleanedArea;
        private float cleanedFraction;
        private float coveredFraction;
        private int score;

        public MetricsEventType Type { get { return MetricsEventType.AreaCovered; } }
        public float Time { get { return time; } }
        public Vector2 Pos { get { return pos; } }
        public int CleanedArea { get { return cleanedArea; } }
        public float CoveredFraction { get { return coveredFraction; } }

        public AreaCoveredEvent(float time, Player player, int cleanedArea, float cleanedFraction, float coveredFraction, int score)
        {
            this.time = time;
            this.pos = player.ActorPos;
            this.cleanedArea = cleanedArea;
            this.cleanedFraction = cleanedFraction;
            this.coveredFraction = coveredFraction;
            this.score = score;
        }

        /// <summary>
        /// Eight values; the fractions are written with the invariant culture, so "0.25" stays
        /// "0.25" whatever the machine's locale.
        /// </summary>
        public string SaveToString()
        {
            return MetricsManager.Join(Type, time, pos.X, pos.Y, cleanedArea, cleanedFraction, coveredFraction, score);
        }

        public bool LoadFromString(string line)
        {
            string[] parts = line.Split(';');
            // The first part must be the enum name exactly as ToString gives it, here
            // "AreaCovered".
            if (parts.Length != 8 || parts[0] != Type.ToString())
            {
                return false;
            }
            // Parsing stops at the first field that fails, so a false result can leave the fields
            // before it already overwritten.
            return MetricsManager.TryParse(parts[1], out time) && MetricsManager.TryParse(parts[2], out pos.X) &&
                   MetricsManager.TryParse(parts[3], out pos.Y) && int.TryParse(parts[4], out cleanedArea) &&
                   MetricsManager.TryParse(parts[5], out cleanedFraction) && MetricsManager.TryParse(parts[6], out coveredFraction) &&
                   int.TryParse(parts[7], out score);
        }
    }
}
