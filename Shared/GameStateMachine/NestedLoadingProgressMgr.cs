using System;

namespace Shared.GameStateMachine
{
    /// <summary>
    /// A loading progress that can be split into ranges: a child made by StartRange(parent, from,
    /// to) takes its own 0..100 and reports it as from..to of its parent, so a nested load needs
    /// to know nothing of the whole.
    /// </summary>
    public class NestedLoadingProgressMgr : ILoadingProgressMgr
    {
        private ILoadingProgressMgr parent;
        private float from;
        private float to;
        private float finishPercentage;

        /// <summary>
        /// A top-level progress, from 0 to 100.
        /// </summary>
        public NestedLoadingProgressMgr()
            : this(null, 0.0f, 100.0f)
        {
        }

        private NestedLoadingProgressMgr(ILoadingProgressMgr parent, float from, float to)
        {
            this.parent = parent;
            this.from = from;
            this.to = to;
        }

        public float FinishPercentage
        {
            get { return finishPercentage; }
            set
            {
                finishPercentage = value;
                if (parent != null)
                {
                    parent.FinishPercentage = from + (to - from) * value / 100.0f;
                }
            }
        }

        /// <summary>
        /// A child progress whose 0..100 is from..to of the parent's. No parent gives no child.
        /// </summary>
        public static ILoadingProgressMgr StartRange(ILoadingProgressMgr parent, float from, float to)
        {
            if (parent == null)
            {
                return null;
            }
            return new NestedLoadingProgressMgr(parent, from, to);
        }

        /// <summary>
        /// Sets the progress; does nothing when there is no progress manager.
        /// </summary>
        public static void ReportPercentage(ILoadingProgressMgr mgr, float percentage)
        {
            if (mgr != null)
            {
                mgr.FinishPercentage = percentage;
            }
        }
    }
}
