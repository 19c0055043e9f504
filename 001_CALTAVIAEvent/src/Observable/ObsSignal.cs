/*
 * Passes each value given to Trigger on to OnTrigger listeners along with the signal itself,
 * keeping no value of its own.
 */
namespace CALTAVIA.Event.Observable
{
    /// <summary>
    /// 单向的监测，不会对外造成改变
    /// </summary>
    public class ObsSignal<T> : Observable
    {
        private Event<ObsSignal<T>, T> mOnTrigger = new Event<ObsSignal<T>, T>();
        public Event<ObsSignal<T>, T> OnTrigger { get { return mOnTrigger; } }

        public void Trigger(T value)
        {
            mOnTrigger.Trigger(this, value);
        }

        /// <summary>
        /// Dispose nulls the event, so it has to be the last call on the signal.
        /// </summary>
        public void Dispose()
        {
            mOnTrigger.Dispose();
            mOnTrigger = null;
        }
        public void ClearUpObs()
        {
            mOnTrigger.RemoveAllHandlers();
        }
    }
}
