/*
 * A Job wraps a coroutine enumerator of Yieldable steps and advances it once per frame on the
 * worker that received it. OnFrame ticks the current yield and returns while that yield is
 * unfinished; otherwise it pulls the next step in the same call, so finished yields chain without
 * losing frames. Cancel and exceptions both end in FinishJob, which runs the finished callback,
 * disposes the enumerator and sets Finished. A Job is itself a yield: a parent that yields it
 * hands it to the driver and then only polls its Finished flag.
 */
using System;
using System.Collections.Generic;
using CALTAVIA.Common;
using CALTAVIA.Worker.Yield;

namespace CALTAVIA.Worker
{
    public sealed class Job : YieldableInternal, Cancelable
    {
        private volatile IEnumerator<Yieldable> mNativeJob;
        private volatile Yieldable mCurrYield;
        private volatile bool mFinished;
        private volatile bool mCanceled;
        /// <summary>
        /// Set by Worker.AssignJob; OnYield checks it so that a job already on a worker is not
        /// assigned a second time.
        /// </summary>
        private volatile bool mReceived;
        private Action<Job, Exception> mOnException;
        private Action<Job> mOnFinished;
        
        public bool Received { get { return mReceived; } }
        public bool Finished { get { return mFinished; } }
        bool Waitable.Finished { get { return mFinished; } }
        public IEnumerator<Yieldable> NativeJob { get { return mNativeJob; } }
        bool Yieldable.FinishJob { get { return false; } }
        bool Cancelable.Canceled { get { return mCanceled; } }

        private Job()
        {
        }

        public static Job Create(IEnumerator<Yieldable> job)
        {
            Job _job = new Job();
            _job.mNativeJob = job;
            return _job;
        }

        public Job OnException(Action<Job, Exception> func)
        {
            mOnException = func;
            return this;
        }

        public Job OnFinished(Action<Job> func)
        {
            mOnFinished = func;
            return this;
        }
        
        internal void OnReceived(Worker worker)
        {
            mReceived = true;
        }

        /// <summary>
        /// Loops until a step must wait. Example: a coroutine yields Jobs.Finished and then a Wait
        /// whose predicate is false; the first is finished at once and cleared, MoveNext runs again
        /// in the same call, and the call returns only at the unfinished Wait.
        /// </summary>
        public void OnFrame(WorkerDriver driver)
        {
            while (true)
            {
                if (mCanceled)
                {
                    FinishJob();
                    return;
                }
                if (mCurrYield.IsNotNull())
                {
                    try
                    {
                        mCurrYield.OnFrame();
                    }
                    catch (Exception e)
                    {
                        InnerOnException(e);
                        FinishJob();
                        return;
                    }
                    if (!mCurrYield.Finished)
                    {
                        return;
                    }
                    // A yield whose FinishJob is true ends the whole job instead of resuming the
                    // coroutine.
                    if (mCurrYield.FinishJob)
                    {
                        FinishJob();
                        return;
                    }
                    mCurrYield = null;
                }
                // 这里需要检查下 因为可能在更新mCurrYield的时候 他被调用了Cancel
                if (mCanceled)
                {
                    FinishJob();
                    return;
                }
                bool rst = false;
                try
                {
                    rst = mNativeJob.MoveNext();
                }
                catch (Exception e)
                {
                    InnerOnException(e);
                    FinishJob();
                    return;
                }
                if (rst)
                {
                    mCurrYield = mNativeJob.Current;
                    // A null step pauses the coroutine until the next frame, when the null
                    // mCurrYield is skipped and MoveNext runs.
                    if (mCurrYield.IsNull())
                    {
                        return;
                    }
                    // A nested Job yielded here is handed to the driver so it runs alongside; the
                    // loop then ticks it at once.
                    if (mCurrYield is YieldableInternal)
                    {
                        ((YieldableInternal)mCurrYield).OnYield(driver);
                    }
                    continue;
                }
                FinishJob();
                return;
            }
        }

        /// <summary>
        /// Cancels the current unfinished yield right away, but the job itself only finishes on its
        /// next OnFrame, which sees mCanceled.
        /// </summary>
        public void Cancel()
        {
            if (!mCanceled)
            {
                DoCancel();
                mCanceled = true;
            }
        }

        /// <summary>
        /// As a yield, a Job needs no tick: its own worker advances it, and the parent only reads
        /// Finished.
        /// </summary>
        void Yieldable.OnFrame()
        {
            // intentionally empty
        }

        void YieldableInternal.OnYield(WorkerDriver driver)
        {
            if (!mReceived)
            {
                driver.AssignJob(this);
            }
        }

        void Cancelable.Cancel()
        {
            Cancel();
        }

        private void DoCancel()
        {
            // Read once, because OnFrame on the worker thread may clear the field meanwhile.
            Yieldable currYield = mCurrYield;
            if (currYield.IsNotNull() && !currYield.Finished)
            {
                currYield.Cancel();
            }
        }

        /// <summary>
        /// Runs the finished callback before mFinished is set, so the callback still sees Finished
        /// as false. It runs on a normal end, a cancel and an exception alike.
        /// </summary>
        private void FinishJob()
        {
            if (mOnFinished.IsNotNull())
            {
                mOnFinished(this);
            }
            // 清空当前正在执行的协程 有可能这个posJob还没有运行完.例如性能原因等
            // 我们需要切断对这个协程的引用,否则协程一旦跑起来了将没法停下来
            mCurrYield = null;
            if (mNativeJob.IsNotNull())
            {
                mNativeJob.Dispose();
                mNativeJob = null;
            }
            mFinished = true;
            mOnException = null;
            mOnFinished = null;
        }

        /// <summary>
        /// The callback sees the exception before it is logged; OnFrame calls FinishJob right after
        /// each use of this method.
        /// </summary>
        private void InnerOnException(Exception e)
        {
            if (mOnException.IsNotNull())
            {
                mOnException(this, e);
            }
            this.Error(e);
        }

        /// <summary>
        /// Combinators: &amp; waits for both operands, and | builds a WaitOne over them.
        /// </summary>
        public static WaitAll operator &(Job a, Job b)
        {
            return Jobs.WaitAll(a, b);
        }

        public static WaitOne operator |(Job a, Job b)
        {
            return Jobs.WaitOne(a, b);
        }

        public static WaitAll operator &(Job a, Yieldable b)
        {
            return Jobs.WaitAll(a, b);
        }

        public static WaitOne operator |(Job a, Yieldable b)
        {
            return Jobs.WaitOne(a, b);
        }
    }
}
