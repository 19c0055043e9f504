/*
 * Yields that finish when an event is raised and keep the raised arguments for the coroutine to
 * read afterwards. BasicWaitEvent subscribes in its constructor, so listening starts as soon as
 * the wait is created, not when it is yielded, and an event raised in between still completes it.
 * Completion is one-shot: the first raise or a cancel removes the handler and drops the event and
 * filter references. Each subclass only adapts one event arity, storing the arguments and then
 * calling OnEvent.
 */
using System;
using CALTAVIA.Common;
using CALTAVIA.Event;

namespace CALTAVIA.Worker.Yield
{
    /// <summary>
    /// TSub is the concrete subclass, which lets Filter return it for chained calls such as
    /// e.Wait().Filter(...).
    /// </summary>
    public abstract class BasicWaitEvent<TEvent, TEventFilter, TSub> : Yieldable
        where TEvent : IEvent
        where TEventFilter : EventFilter
        where TSub : BasicWaitEvent<TEvent, TEventFilter, TSub>
    {
        private TEvent mEvent;
        private TEventFilter mFilter;
        private bool mCanceled;
        private bool mFinish;
        
        public BasicWaitEvent(TEvent e)
        {
            mEvent = e;
            // The filter comes from the event's AddHandler and is what Filter passes to its
            // callback.
            mFilter = AddHandler(e);
        }
        
        protected abstract TEventFilter AddHandler(TEvent e);
        protected abstract void RemoveHandler(TEvent e);
        
        /// <summary>
        /// Use Filter right after construction: once the wait has finished, mFilter is default and
        /// func receives that.
        /// </summary>
        public TSub Filter(Action<TEventFilter> func)
        {
            func(mFilter);
            return (TSub)this;
        }

        public bool Canceled { get { return mCanceled; } }
        /// <summary>
        /// True both after the event and after a cancel; Canceled tells the two apart.
        /// </summary>
        public bool Finished { get { return (mFinish || mCanceled); } }
        public bool FinishJob { get { return false; } }

        public void Cancel()
        {
            // Cancel after the event has fired does nothing, so Canceled stays false and the
            // handler is not removed twice.
            if (!Finished)
            {
                RemoveHandler(mEvent);
                mCanceled = true;
                mEvent = default(TEvent);
                mFilter = default(TEventFilter);
            }
        }

        /// <summary>
        /// There is no per-frame work: completion comes from the event callback, and the job only
        /// reads Finished.
        /// </summary>
        public void OnFrame()
        {
        }

        /// <summary>
        /// Subclasses store their arguments before calling this, so once Finished is true the Arg
        /// properties hold the values of the raise that completed the wait.
        /// </summary>
        protected void OnEvent()
        {
            mFinish = true;
            RemoveHandler(mEvent);
            mEvent = default(TEvent);
            mFilter = default(TEventFilter);
        }
    }
    
    /// <summary>
    /// Parameterless event: there is nothing to store, so the callback only completes the wait.
    /// </summary>
    public class WaitEvent : BasicWaitEvent<CALTAVIA.Event.Event, EventFilter, WaitEvent>
    {
        public WaitEvent(CALTAVIA.Event.Event e)
            : base(e)
        {
        }

        /// <summary>
        /// The handler is an instance method, so RemoveHandler can pass the same method to detach
        /// it.
        /// </summary>
        protected override EventFilter AddHandler(CALTAVIA.Event.Event e)
        {
            return e.AddHandler(_OnEvent, 0, false);
        }
        
        protected override void RemoveHandler(CALTAVIA.Event.Event e)
        {
            e.RemoveHandler(_OnEvent);
        }

        private void _OnEvent()
        {
            OnEvent();
        }
    }
    
    public class WaitEvent<TA1> : BasicWaitEvent<CALTAVIA.Event.Event<TA1>, EventFilter<TA1>, WaitEvent<TA1>>
    {
        /// <summary>
        /// Holds default(TA1) until the event is raised.
        /// </summary>
        private TA1 mArg1;
        public TA1 Arg1 { get { return mArg1; } }

        public WaitEvent(CALTAVIA.Event.Event<TA1> e)
            : base(e)
        {
        }

        protected override EventFilter<TA1> AddHandler(CALTAVIA.Event.Event<TA1> e)
        {
            return e.AddHandler(_OnEvent, 0, false);
        }
        
        protected override void RemoveHandler(CALTAVIA.Event.Event<TA1> e)
        {
            e.RemoveHandler(_OnEvent);
        }

        /// <summary>
        /// Records the argument, then completes the wait and unsubscribes.
        /// </summary>
        private void _OnEvent(TA1 a1)
        {
            mArg1 = a1;
            OnEvent();
        }
    }
    
    /// <summary>
    /// Two-argument form with the same pattern; Arg1 and Arg2 are only set when Finished comes from
    /// the event, not from Cancel.
    /// </summary>
    public class WaitEvent<TA1, TA2> : BasicWaitEvent<CALTAVIA.Event.Event<TA1, TA2>, EventFilter<TA1, TA2>, WaitEvent<TA1, TA2>>
    {
        private TA1 mArg1;
        private TA2 mArg2;
        public TA1 Arg1 { get { return mArg1; } }
        public TA2 Arg2 { get { return mArg2; } }

        public WaitEvent(CALTAVIA.Event.Event<TA1, TA2> e)
            : base(e)
        {
        }

        protected override EventFilter<TA1, TA2> AddHandler(CALTAVIA.Event.Event<TA1, TA2> e)
        {
            return e.AddHandler(_OnEvent, 0, false);
        }
        
        protected override void RemoveHandler(CALTAVIA.Event.Event<TA1, TA2> e)
        {
            e.RemoveHandler(_OnEvent);
        }

        private void _OnEvent(TA1 a1, TA2 a2)
        {
            mArg1 = a1;
            mArg2 = a2;
            OnEvent();
        }
    }
    
    /// <summary>
    /// Three-argument form; a cancel leaves all three Arg properties at their defaults.
    /// </summary>
    public class WaitEvent<TA1, TA2, TA3> : BasicWaitEvent<CALTAVIA.Event.Event<TA1, TA2, TA3>, EventFilter<TA1, TA2, TA3>, WaitEvent<TA1, TA2, TA3>>
    {
        private TA1 mArg1;
        private TA2 mArg2;
        private TA3 mArg3;
        public TA1 Arg1 { get { return mArg1; } }
        public TA2 Arg2 { get { return mArg2; } }
        public TA3 Arg3 { get { return mArg3; } }

        public WaitEvent(CALTAVIA.Event.Event<TA1, TA2, TA3> e)
            : base(e)
        {
        }

        protected override EventFilter<TA1, TA2, TA3> AddHandler(CALTAVIA.Event.Event<TA1, TA2, TA3> e)
        {
            return e.AddHandler(_OnEvent, 0, false);
        }
        
        protected override void RemoveHandler(CALTAVIA.Event.Event<TA1, TA2, TA3> e)
        {
            e.RemoveHandler(_OnEvent);
        }

        private void _OnEvent(TA1 a1, TA2 a2, TA3 a3)
        {
            mArg1 = a1;
            mArg2 = a2;
            mArg3 = a3;
            OnEvent();
        }
    }
    
    /// <summary>
    /// Four-argument form; only the first raise after construction is recorded, since OnEvent
    /// removes the handler.
    /// </summary>
    public class WaitEvent<TA1, TA2, TA3, TA4> : BasicWaitEvent<CALTAVIA.Event.Event<TA1, TA2, TA3, TA4>, EventFilter<TA1, TA2, TA3, TA4>, WaitEvent<TA1, TA2, TA3, TA4>>
    {
        private TA1 mArg1;
        private TA2 mArg2;
        private TA3 mArg3;
        private TA4 mArg4;
        public TA1 Arg1 { get { return mArg1; } }
        public TA2 Arg2 { get { return mArg2; } }
        public TA3 Arg3 { get { return mArg3; } }
        public TA4 Arg4 { get { return mArg4; } }

        public WaitEvent(CALTAVIA.Event.Event<TA1, TA2, TA3, TA4> e)
            : base(e)
        {
        }

        protected override EventFilter<TA1, TA2, TA3, TA4> AddHandler(CALTAVIA.Event.Event<TA1, TA2, TA3, TA4> e)
        {
            return e.AddHandler(_OnEvent, 0, false);
        }
        
        protected override void RemoveHandler(CALTAVIA.Event.Event<TA1, TA2, TA3, TA4> e)
        {
            e.RemoveHandler(_OnEvent);
        }

        private void _OnEvent(TA1 a1, TA2 a2, TA3 a3, TA4 a4)
        {
            mArg1 = a1;
            mArg2 = a2;
            mArg3 = a3;
            mArg4 = a4;
            OnEvent();
        }
    }
    
    /// <summary>
    /// Five-argument form, the widest arity matched by the Jobs.WaitEvent factories and the Wait
    /// extension methods.
    /// </summary>
    public class WaitEvent<TA1, TA2, TA3, TA4, TA5> : BasicWaitEvent<CALTAVIA.Event.Event<TA1, TA2, TA3, TA4, TA5>, EventFilter<TA1, TA2, TA3, TA4, TA5>, WaitEvent<TA1, TA2, TA3, TA4, TA5>>
    {
        private TA1 mArg1;
        private TA2 mArg2;
        private TA3 mArg3;
        private TA4 mArg4;
        private TA5 mArg5;
        public TA1 Arg1 { get { return mArg1; } }
        public TA2 Arg2 { get { return mArg2; } }
        public TA3 Arg3 { get { return mArg3; } }
        public TA4 Arg4 { get { return mArg4; } }
        public TA5 Arg5 { get { return mArg5; } }

        public WaitEvent(CALTAVIA.Event.Event<TA1, TA2, TA3, TA4, TA5> e)
            : base(e)
        {
        }

        protected override EventFilter<TA1, TA2, TA3, TA4, TA5> AddHandler(CALTAVIA.Event.Event<TA1, TA2, TA3, TA4, TA5> e)
        {
            return e.AddHandler(_OnEvent, 0, false);
        }
        
        protected override void RemoveHandler(CALTAVIA.Event.Event<TA1, TA2, TA3, TA4, TA5> e)
        {
            e.RemoveHandler(_OnEvent);
        }

        /// <summary>
        /// All five arguments are stored before OnEvent marks the wait finished.
        /// </summary>
        private void _OnEvent(TA1 a1, TA2 a2, TA3 a3, TA4 a4, TA5 a5)
        {
            mArg1 = a1;
            mArg2 = a2;
            mArg3 = a3;
            mArg4 = a4;
            mArg5 = a5;
            OnEvent();
        }
    }
}
