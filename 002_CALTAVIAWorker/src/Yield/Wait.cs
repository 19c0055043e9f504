/*
 * A yield that finishes when its predicate returns true or when it is canceled. The predicate is
 * called again on every read of Finished, and not at all after Cancel.
 */
using System;
using CALTAVIA.Common;

namespace CALTAVIA.Worker.Yield
{
    public class Wait : Yieldable
    {
        private bool mCanceled;
        private Func<bool> mFunc;

        public Wait(Func<bool> func)
        {
            mFunc = func;
        }

        bool Cancelable.Canceled { get { return mCanceled; } }
        bool Waitable.Finished { get { return mCanceled || mFunc(); } }
        bool Yieldable.FinishJob { get { return false; } }

        void Cancelable.Cancel()
        {
            mCanceled = true;
        }

        void Yieldable.OnFrame()
        {
            // intentionally empty
        }
    }
}
