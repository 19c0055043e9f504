/*
 * Declares how trigger conditions attach to an event. Each interface inherits the previous one and
 * adds a Filter overload that takes one more argument, so the five-argument interface accepts
 * conditions of every shape from zero to five arguments. FilterGeneral instead takes a condition
 * over a single EventRelated value.
 */
namespace CALTAVIA.Event
{
    public interface EventFilter
    {
        /**<summary>添加触发器的触发条件</summary>*/
        void Filter(Filter filter);
        /**<summary>添加触发器的全局触发条件，所有Handler都通用</summary>*/
        void FilterGeneral(Filter<EventRelated> filter);

    }
    public interface EventFilter<TArg1> : EventFilter
    {
        /**<summary>添加触发器的触发条件</summary>*/
        void Filter(Filter<TArg1> filter);
    }

    public interface EventFilter<TArg1, TArg2> : EventFilter<TArg1>
    {
        /**<summary>添加触发器的触发条件</summary>*/
        void Filter(Filter<TArg1, TArg2> filter);
    }

    public interface EventFilter<TArg1, TArg2, TArg3> : EventFilter<TArg1, TArg2>
    {
        /**<summary>添加触发器的触发条件</summary>*/
        void Filter(Filter<TArg1, TArg2, TArg3> filter);
    }

    public interface EventFilter<TArg1, TArg2, TArg3, TArg4> : EventFilter<TArg1, TArg2, TArg3>
    {
        /**<summary>添加触发器的触发条件</summary>*/
        void Filter(Filter<TArg1, TArg2, TArg3, TArg4> filter);
    }

    public interface EventFilter<TArg1, TArg2, TArg3, TArg4, TArg5> : EventFilter<TArg1, TArg2, TArg3, TArg4>
    {
        /**<summary>添加触发器的触发条件</summary>*/
        void Filter(Filter<TArg1, TArg2, TArg3, TArg4, TArg5> filter);
    }

    /// <summary>
    /// Predicate counterparts of the Handler delegates, with the same shapes of zero to five
    /// arguments, each returning a bool.
    /// </summary>
    public delegate bool Filter();
    public delegate bool Filter<TArg1>(TArg1 arg1);
    public delegate bool Filter<TArg1, TArg2>(TArg1 arg1, TArg2 arg2);
    public delegate bool Filter<TArg1, TArg2, TArg3>(TArg1 arg1, TArg2 arg2, TArg3 arg3);
    public delegate bool Filter<TArg1, TArg2, TArg3, TArg4>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4);
    public delegate bool Filter<TArg1, TArg2, TArg3, TArg4, TArg5>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5);
}
