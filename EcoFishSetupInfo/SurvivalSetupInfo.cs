using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Survival mode information
    /// </summary>
    public class SurvivalSetupInfo
    {
        /// <summary>
        /// Current num of lives
        /// </summary>
        public int NumLivesLeft { get; set; }

        /// <summary>
        /// Total score
        /// </summary>
        public int TotalScore { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public SurvivalSetupInfo()
        {
            // Each survival run starts with 3 lives and a zero score.
            NumLivesLeft = 3;
            TotalScore = 0;
        }
    }
}
