/*
 * Enumerates tutorial steps, numbered zero to four in declaration order, with the finished state
 * last.
 */
namespace EcoFishGame.Tutorial
{
    public enum TutorialStage
    {
        TapToMove,
        DrawNewLine,
        PauseLine,
        CancelLine,
        TutorialFinished
    }
}
