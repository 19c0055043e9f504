/*
 * A yield that finishes once every target is finished, or at once when it is canceled. Its OnFrame
 * ticks each target, and Cancel cancels only the targets still running before dropping the list.
 */
using System.Collections.Generic;
using CALTAVIA.Common;

namespace CALTAVIA.Worker.Yield
{
    public sealed class WaitAll : Yieldable
    {
        private bool mCanceled;
        private IList<Yieldable> mTargets;

        public WaitAll(params Yieldable[] targets)
        {
            mTargets = new COWList<Yieldable>(targets);
        }

        public WaitAll(IList<Yieldable> targets)
        {
            mTargets = new COWList<Yieldable>(targets);
        }

        bool Cancelable.Canceled { get { return mCanceled; } }

        bool Waitable.Finished
        {
            get
            {
                // Cancel sets mCanceled before it clears mTargets, and the short circuit keeps the
                // null list from being read.
                return mCanceled || mTargets.Stream().MatchAll(i => i.Finished);
            }
        }

        bool Yieldable.FinishJob { get { return false; } }

        void Cancelable.Cancel()
        {
            if (!mCanceled)
            {
                // Finished targets are skipped, so their own state is left as it is.
                mTargets.Stream().Filter(i => !(i.Finished)).ForEach(i =>
                {
                    i.Cancel();
                });
                mCanceled = true;
                mTargets = null;
            }
        }

        void Yieldable.OnFrame()
        {
            // The tick is passed on to every target, so per-frame targets such as WaitFrames
            // advance; after Cancel there are no targets left to tick.
            if (!mCanceled)
            {
                mTargets.Stream().ForEach(i => i.OnFrame());
            }
        }

        /// <summary>
        /// Combining two WaitAll instances nests them: a &amp; b is a new WaitAll whose two targets
        /// are a and b.
        /// </summary>
        public static WaitAll operator &(WaitAll a, WaitAll b)
        {
            return Jobs.WaitAll(a, b);
        }

        public static WaitOne operator |(WaitAll a, WaitAll b)
        {
            return Jobs.WaitOne(a, b);
        }

        public static WaitAll operator &(WaitAll a, Yieldable b)
        {
            return Jobs.WaitAll(a, b);
        }

        public static WaitOne operator |(WaitAll a, Yieldable b)
        {
            return Jobs.WaitOne(a, b);
        }
    }
}
