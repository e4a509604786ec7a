namespace Shared.GameStateMachine
{
    /// <summary>
    /// Receives how far a load has got.
    /// </summary>
    public interface ILoadingProgressMgr
    {
        /// <summary>
        /// Percentage done, 0..100.
        /// </summary>
        float FinishPercentage { get; set; }
    }
}
