/*
 * Two enumerations for level background elements; NumElementTypes equals 5, the number of types
 * before it.
 */
using Shared.GameStateMachine;

namespace EcoFishSetupInfo
{
    public enum LevelBackgroundElementType
    {
        Static,
        Godray,
        FishBank,
        Algae,
        FairiesLayer,
        NumElementTypes
    }

    public enum LevelBackgroundAlgaeFixedPart
    {
        Bottom,
        Left,
        Top,
        Right
    }
}
