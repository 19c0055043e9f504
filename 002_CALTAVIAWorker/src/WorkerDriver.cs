using System;
using CALTAVIA.Common;

namespace CALTAVIA.Worker
{
    /// <summary>
    /// Base for drivers that own a worker and tick it; subclasses decide where the frames come
    /// from.
    /// </summary>
    public abstract class WorkerDriver : IDisposable
    {
        private Worker mWorker;
        private volatile bool mInited;
        private readonly object mLock = new object();

        public bool Inited { get { return mInited; } }

        public Worker Worker { get { return mWorker; } }

        public void Init(Worker worker)
        {
            if (worker.IsNull())
            {
                throw new ArgumentNullException("worker");
            }
            mWorker = worker;
            // SubInit runs before Inited is set, so frames that a started thread triggers early
            // are skipped until then.
            SubInit();
            mInited = true;
        }

        protected void OnFrame()
        {
            // Held for the whole frame, so a Dispose on another thread waits until it ends.
            lock (mLock)
            {
                if (mInited)
                {
                    mWorker.OnFrame(this);
                }
            }
        }

        public abstract void AssignJob(Job job);

        /// <summary>
        /// Disposes the worker only if Init finished; the driver cannot be used again afterwards
        /// without a new Init. Called from another thread, it waits for a running frame to end.
        /// </summary>
        public virtual void Dispose()
        {
            lock (mLock)
            {
                if (mInited)
                {
                    mWorker.Dispose();
                    mWorker = null;
                    mInited = false;
                }
            }
        }

        protected virtual void SubInit()
        {
        }
    }
}
