/*
 * Holds a value and raises OnChanged with the old and new value when the setter sees a real
 * change. AddBinding gives each binding its own ObsVal copy whose mPrototype points to the
 * original. Setting Value on the original or on any copy goes through OnChange on the original,
 * which updates every copy and raises OnChanged on each. Bindings added through a copy are
 * forwarded to the original, so all copies sit in one flat list under it.
 */
using System;
using System.Collections.Generic;
namespace CALTAVIA.Event.Observable
{
    public class ObsVal<TValue> : Observable
    {
        /// <summary>
        /// Created on the first read of OnChanged; Trigger skips raising while it is unset.
        /// </summary>
        private Event<ObsVal<TValue>, TValue, TValue> mOnChanged;
        public Event<ObsVal<TValue>, TValue, TValue> OnChanged
        {
            get
            {
                if (mOnChanged.IsNull())
                {
                    mOnChanged = new Event<ObsVal<TValue>, TValue, TValue>();
                }
                return mOnChanged;
            }
        }

        private List<KeyValuePair<ObsVal<TValue>, ObsValBinding<TValue>>> mBindings;
        private TValue mValue;
        public TValue Value
        {
            get { return mValue; }
            set
            {
                // A non-null current value is compared with Equals, so 3 set to 3 does nothing and
                // 3 set to 4 goes on; a null current value only changes when the new value is
                // non-null.
                if ((mValue.IsNotNull() && !mValue.Equals(value)) || (mValue.IsNull() && value.IsNotNull()))
                {
                    TValue oldValue = mValue;
                    mValue = value;
                    OnChange(mValue, oldValue, this);
                }
            }
        }

        /// <summary>
        /// binding之后、本身也成为一个ObsVal
        /// 此ObsVal使用的是prototype的mValue
        /// 这保证了作为prototype的ObsVal存在期间的一致性
        /// 当prototype被移除，选择保持使用当前未知的mValue
        /// </summary>
        private ObsVal<TValue> mPrototype;

        /// <summary>
        /// Construction raises no event; only later assignments through Value do.
        /// </summary>
        public ObsVal(TValue value)
        {
            mValue = value;
        }

        /// <summary>
        /// On the prototype this stores the value and raises its own OnChanged. It then copies the
        /// value into every bound copy except source and raises theirs, source's too. Source is
        /// skipped in the copy because its setter already stored the value.
        /// </summary>
        private void OnChange(TValue newValue, TValue oldValue, ObsVal<TValue> source)
        {
            // Only the original, which has no prototype, does the fan-out, and a copy just
            // forwards. For example, a copy set from 5 to 7 stores 7 itself, and the original then
            // stores 7, raises (5, 7), writes 7 into the other copies and raises (5, 7) on every
            // copy.
            if (mPrototype.IsNull())
            {
                mValue = newValue;
                Trigger(oldValue, mValue);
                if (mBindings.IsNotBlank())
                {
                    foreach (var pair in mBindings)
                    {
                        var val = pair.Key;
                        if (val != source)
                        {
                            val.mValue = newValue;
                        }
                        val.Trigger(oldValue, mValue);
                    }
                }
            }
            else
            {
                mPrototype.OnChange(newValue, oldValue, source);
            }
        }

        /// <summary>
        /// The copy starts from the original's current value and is passed to binding.Bind before
        /// the pair is stored. Called on a copy, this registers the binding on the original
        /// instead.
        /// </summary>
        public void AddBinding(ObsValBinding<TValue> binding)
        {
            if (mPrototype.IsNull())
            {
                var val = new ObsVal<TValue>(mValue);
                val.mPrototype = this;
                binding.Bind(val);
                if (mBindings.IsNull())
                {
                    mBindings = new List<KeyValuePair<ObsVal<TValue>, ObsValBinding<TValue>>>();
                }
                mBindings.Add(new KeyValuePair<ObsVal<TValue>, ObsValBinding<TValue>>(val, binding));
            }
            else
            {
                mPrototype.AddBinding(binding);
            }
        }

        /// <summary>
        /// Besides releasing its own event, Dispose unbinds and disposes every binding and its copy
        /// on the original. It clears mPrototype, so a disposed copy stops forwarding changes.
        /// </summary>
        public void Dispose()
        {
            if (mOnChanged.IsNotNull())
            {
                mOnChanged.Dispose();
                mOnChanged = null;
            }
            if (mBindings.IsNotBlank())
            {
                foreach (var pair in mBindings)
                {
                    pair.Value.Unbind();
                    pair.Value.Dispose();
                    pair.Key.Dispose();
                }
            }
            mBindings = null;
            mPrototype = null;
        }

        private void Trigger(TValue oldValue, TValue newValue)
        {
            if (mOnChanged.IsNotNull())
            {
                mOnChanged.Trigger(this, oldValue, newValue);
            }
        }
        public override string ToString()
        {
            // A null value, which the setter allows, reads as an empty string.
            return Value.IsNull() ? string.Empty : Value.ToString();
        }

        /// <summary>
        /// Reads the current Value, so a bound copy converts to the value it shares with its
        /// original.
        /// </summary>
        public static implicit operator TValue(ObsVal<TValue> v)
        {
            return v.Value;
        }

        /// <summary>
        /// Tears down bindings the same way as Dispose, but keeps the OnChanged event object with
        /// its handlers removed.
        /// </summary>
        public void ClearUpObs()
        {
            if (mOnChanged.IsNotNull())
            {
                mOnChanged.RemoveAllHandlers();
            }

            if (mBindings.IsNotBlank())
            {
                foreach (var pair in mBindings)
                {
                    pair.Value.Unbind();
                    pair.Value.Dispose();
                    pair.Key.Dispose();
                }
            }
            mBindings = null;
            mPrototype = null;
        }
    }

    /// <summary>
    /// 基本值类型绑定ObsVal
    /// 主要用于Model
    /// </summary>
    public interface ObsValBinding<TValue> : IDisposable
    {
        /// <summary>
        /// Receives the copy created for this binding, not the original ObsVal.
        /// </summary>
        void Bind(ObsVal<TValue> val);

        void Unbind();
    }
}
