/*
 * Holds tuning multipliers for three difficulty levels as parallel static arrays with one entry
 * per level, so all arrays are read with the same index; the score multiplier rises from 1.0 to
 * 2.0 across them.
 */
using Microsoft.Xna.Framework;

namespace Logic
{
    public class GameDifficultySettings
    {
        public GameDifficultySettings() { }

        public static float[] EnemiesSpeedFactor = new float[]
        {
            0.75f, 
            0.90f,
            1f,
        };

        public static float[] RewindSpeedFactor = new float[]
        {
            1.25f, 
            1f,
            1f,
        };

        public static float[] RespawnTimeFactor = new float[]
        {
            -1f,
            1.5f, 
            1f, 
        };

        public static float[] ScoreMultiplier = new float[]
        {
            1.0f,
            1.5f,
            2.0f
        };
    }
}
