/*
 * A survival chapter's record: whether it is unlocked and its top score, starting locked at 0.
 */
namespace EcoFishSetupInfo
{
    public class SurvivalChapterInfo
    {
        public bool Unlocked { get; set; }
        public int TopScore { get; set; }

        public SurvivalChapterInfo()
        {
            Unlocked = false;
            TopScore = 0;
        }
    }
}
