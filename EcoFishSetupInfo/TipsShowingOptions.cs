/*
 * Three tip display settings with explicit values 0, 1 and 2.
 */
namespace EcoFishSetupInfo
{
    public enum TipsShowingOptions
    {
        Never = 0,
        WhileRelevant = 1,
        Always = 2
    }
}
