/*
 * Extension methods that turn a coroutine, a pair of yieldables or an event into the worker's wait
 * objects with fluent calls. Each one only forwards to the matching Jobs factory, so the behaviour
 * lives there.
 */
using System.Collections.Generic;
using CALTAVIA.Common;
using CALTAVIA.Worker;
using CALTAVIA.Worker.Yield;

public static class FFWorkderExtensions
{
    public static Job AsJob(this IEnumerator<Yieldable> itor)
    {
        return Job.Create(itor);
    }
    
    /// <summary>
    /// a.And(b) yields a WaitAll over both, which finishes once both targets are finished.
    /// </summary>
    public static Yieldable And(this Yieldable self, Yieldable target)
    {
        return Jobs.WaitAll(self, target);
    }

    /// <summary>
    /// a.Or(b) builds a WaitOne over both targets.
    /// </summary>
    public static Yieldable Or(this Yieldable self, Yieldable target)
    {
        return Jobs.WaitOne(self, target);
    }

    /// <summary>
    /// The Wait overloads subscribe to the event at once, because the WaitEvent constructor adds
    /// its handler.
    /// </summary>
    public static WaitEvent Wait(this CALTAVIA.Event.Event e)
    {
        return Jobs.WaitEvent(e);
    }

    public static WaitEvent<TA1> Wait<TA1>(this CALTAVIA.Event.Event<TA1> e)
    {
        return Jobs.WaitEvent(e);
    }

    public static WaitEvent<TA1, TA2> Wait<TA1, TA2>(this CALTAVIA.Event.Event<TA1, TA2> e)
    {
        return Jobs.WaitEvent(e);
    }

    public static WaitEvent<TA1, TA2, TA3> Wait<TA1, TA2, TA3>(this CALTAVIA.Event.Event<TA1, TA2, TA3> e)
    {
        return Jobs.WaitEvent(e);
    }

    public static WaitEvent<TA1, TA2, TA3, TA4> Wait<TA1, TA2, TA3, TA4>(this CALTAVIA.Event.Event<TA1, TA2, TA3, TA4> e)
    {
        return Jobs.WaitEvent(e);
    }

    public static WaitEvent<TA1, TA2, TA3, TA4, TA5> Wait<TA1, TA2, TA3, TA4, TA5>(this CALTAVIA.Event.Event<TA1, TA2, TA3, TA4, TA5> e)
    {
        return Jobs.WaitEvent(e);
    }
}
