using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SyrovioSetupInfo;
using SyrovioGame.iOS;

namespace SyrovioGame.Tutorial
{
        /// <summary>
    /// This denotes what kind of tutorial the subject is in right now.
    /// </summary>
    public enum TutorialStage
    {
        TapToMove,
        DrawNewLine,            // Player needs to draw a new line
        PauseLine,
        CancelLine,
        GetPowerUp
    }

    /// <summary>
    /// Holds which tutorial stage the player is in. The stage starts at TapToMove and only code in
    /// this assembly can change it.
    /// </summary>
    public class TutorialManager
    {
        /// <summary>
        /// The amount of time in seconds that a message can stay up and visisble in the player's tutorial.
        /// </summary>
        public const float MaxTimeInStage = 30.0f;

        /// <summary>
        /// TapToMove is the first value of TutorialStage, so it is also what a default stage would
        /// be.
        /// </summary>
        TutorialStage   currentStage = TutorialStage.TapToMove;
        float           timeInStage = 0.0f;

        public TutorialStage CurrentStage
        {
            get { return currentStage; }
            internal set { currentStage = value; }
        }
    }
}
