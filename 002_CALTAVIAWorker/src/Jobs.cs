/*
 * A static factory for jobs and for the yieldable wait objects a coroutine can return. Each method
 * only constructs the named type and passes its arguments through. The combinator operators on
 * Job, AsyncFeedbackImpl and WaitAll, and the extension methods, all go through it.
 */
using System;
using System.Collections.Generic;
using CALTAVIA.Common;
using CALTAVIA.Worker.Yield;

namespace CALTAVIA.Worker
{
    public static class Jobs
    {
        /// <summary>
        /// One shared instance is enough because it holds no state: it is always finished, never
        /// canceled and never ends the job.
        /// </summary>
        private static readonly YieldableFinished FINISHED = new YieldableFinished();

        /// <summary>
        /// Yielding this lets a coroutine step again within the same frame, since Job.OnFrame
        /// clears a finished yield and calls MoveNext at once.
        /// </summary>
        public static Yieldable Finished { get { return FINISHED; } }

        public static Job NewJob(IEnumerator<Yieldable> job)
        {
            return Job.Create(job);
        }

        public static WaitFrames WaitFrames(uint frames)
        {
            return new WaitFrames(frames);
        }

        public static WaitSecond WaitSecond(float second, bool useTimeScale = true)
        {
            return new WaitSecond(second, useTimeScale);
        }

        /// <summary>
        /// The result starts as the given value, or as the type's default when none is given.
        /// </summary>
        public static AsyncResultImpl<T> AsyncResult<T>(T result = default(T))
        {
            return new AsyncResultImpl<T>(result);
        }

        public static AsyncFeedbackImpl AsyncFeedback()
        {
            return new AsyncFeedbackImpl();
        }

        public static WaitOne WaitOne(params Yieldable[] targets)
        {
            return new WaitOne(targets);
        }

        public static WaitOne WaitOne(IList<Yieldable> targets)
        {
            return new WaitOne(targets);
        }

        public static WaitAll WaitAll(params Yieldable[] targets)
        {
            return new WaitAll(targets);
        }
        
        /// <summary>
        /// The predicate is evaluated each time the wait's Finished is read, which Job.OnFrame does
        /// once per frame.
        /// </summary>
        public static Wait Wait(Func<bool> func)
        {
            return new Wait(func);
        }

        /// <summary>
        /// Unlike the params overload, this one returns the plain Yieldable type, so callers cannot
        /// reach the WaitAll operators without a cast.
        /// </summary>
        public static Yieldable WaitAll(IList<Yieldable> targets)
        {
            return new WaitAll(targets);
        }

        public static WaitEvent WaitEvent(CALTAVIA.Event.Event e)
        {
            return new WaitEvent(e);
        }

        public static WaitEvent<TA1> WaitEvent<TA1>(CALTAVIA.Event.Event<TA1> e)
        {
            return new WaitEvent<TA1>(e);
        }

        public static WaitEvent<TA1, TA2> WaitEvent<TA1, TA2>(CALTAVIA.Event.Event<TA1, TA2> e)
        {
            return new WaitEvent<TA1, TA2>(e);
        }

        public static WaitEvent<TA1, TA2, TA3> WaitEvent<TA1, TA2, TA3>(CALTAVIA.Event.Event<TA1, TA2, TA3> e)
        {
            return new WaitEvent<TA1, TA2, TA3>(e);
        }

        public static WaitEvent<TA1, TA2, TA3, TA4> WaitEvent<TA1, TA2, TA3, TA4>(CALTAVIA.Event.Event<TA1, TA2, TA3, TA4> e)
        {
            return new WaitEvent<TA1, TA2, TA3, TA4>(e);
        }

        public static WaitEvent<TA1, TA2, TA3, TA4, TA5> WaitEvent<TA1, TA2, TA3, TA4, TA5>(CALTAVIA.Event.Event<TA1, TA2, TA3, TA4, TA5> e)
        {
            return new WaitEvent<TA1, TA2, TA3, TA4, TA5>(e);
        }

        /// <summary>
        /// Backs the Finished property; Cancel and OnFrame do nothing.
        /// </summary>
        private class YieldableFinished : Yieldable
        {
            bool Cancelable.Canceled { get { return false; } }
            bool Waitable.Finished { get { return true; } }
            bool Yieldable.FinishJob { get { return false; } }
            void Cancelable.Cancel() { }
            void Yieldable.OnFrame() { }
        }
    }
}
