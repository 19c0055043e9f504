using System;
using System.Collections.Generic;
using System.Threading;
using CALTAVIA.Common;
using CALTAVIA.Worker.Yield;

namespace CALTAVIA.Worker
{
    /// <summary>
    /// Runs delegates on the thread pool and reports the outcome through an AsyncFeedback that a
    /// job can yield on.
    /// </summary>
    public static class AsyncRunner
    {
        /// <summary>
        /// The feedback is returned before the work starts, so it may already be finished by the
        /// time the caller yields on it.
        /// </summary>
        public static AsyncFeedback Run(Action func)
        {
            AsyncFeedbackImpl feedback = Jobs.AsyncFeedback();
            ThreadPool.QueueUserWorkItem(new ThreadStart(func, feedback).Start);
            return feedback;
        }

        /// <summary>
        /// The state is passed boxed through the thread pool and cast back to T on the worker
        /// thread, so a value type gets boxed once per call.
        /// </summary>
        public static AsyncFeedback Run<T>(Action<T> func, T state)
        {
            AsyncFeedbackImpl feedback = Jobs.AsyncFeedback();
            ThreadPool.QueueUserWorkItem(new ThreadStart<T>(func, feedback).Start, state);
            return feedback;
        }

        /// <summary>
        /// Counts only pool threads that are running a delegate right now, not work items still
        /// queued.
        /// </summary>
        public static int ActiveThreadsCount
        {
            get
            {
                lock (threadSet)
                {
                    return threadSet.Count;
                }
            }
        }

        /// <summary>
        /// Aborts every thread currently inside a delegate; queued items that have not started are
        /// untouched. An aborted delegate leaves its feedback erring with code EXCEPTION, because
        /// the catch block turns the ThreadAbortException into an ErrorMsg before the abort goes on.
        /// </summary>
        public static void KillAll()
        {
            lock (threadSet)
            {
                foreach (Thread thread in threadSet)
                {
                    thread.Abort();
                }
            }
        }

        private class ThreadStart
        {
            private Action mFunc;
            private AsyncFeedbackImpl mFeedback;

            public ThreadStart(Action func, AsyncFeedbackImpl feedback)
            {
                mFunc = func;
                mFeedback = feedback;
            }

            /// <summary>
            /// The thread is registered before the delegate runs so that KillAll can reach it while
            /// it works.
            /// </summary>
            public void Start(object state)
            {
                lock (threadSet)
                {
                    threadSet.Add(Thread.CurrentThread);
                }
                try
                {
                    mFunc();
                    mFeedback.Succeed();
                }
                catch (Exception e)
                {
                    // The exception is logged and also turned into an ErrorMsg on the feedback, so
                    // the failure never escapes to the thread pool.
                    this.Error(e);
                    mFeedback.Error(ErrorMsg.ForException(e));
                }
                finally
                {
                    // Removal happens after the feedback is set, so a waiting job may see the
                    // result while the thread still counts as active. It is in a finally so that
                    // an aborted thread is removed too.
                    lock (threadSet)
                    {
                        threadSet.Remove(Thread.CurrentThread);
                    }
                }
                // Dropping the references lets the delegate and feedback be collected even if this
                // wrapper stays alive.
                mFunc = null;
                mFeedback = null;
            }
        }

        private class ThreadStart<T>
        {
            private Action<T> mFunc;
            private AsyncFeedbackImpl mFeedback;

            public ThreadStart(Action<T> func, AsyncFeedbackImpl feedback)
            {
                mFunc = func;
                mFeedback = feedback;
            }

            public void Start(Object state)
            {
                lock (threadSet)
                {
                    threadSet.Add(Thread.CurrentThread);
                }
                try
                {
                    // A state whose type does not match T throws here and is reported as an error
                    // through the feedback.
                    mFunc((T)state);
                    mFeedback.Succeed();
                }
                catch (Exception e)
                {
                    this.Error(e);
                    mFeedback.Error(ErrorMsg.ForException(e));
                }
                finally
                {
                    lock (threadSet)
                    {
                        threadSet.Remove(Thread.CurrentThread);
                    }
                }
                mFunc = null;
                mFeedback = null;
            }
        }

        /// <summary>
        /// Shared by all runs; every access is made under a lock on this set.
        /// </summary>
        private static HashSet<Thread> threadSet = new HashSet<Thread>();
    }
}
