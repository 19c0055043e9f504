/*
 * Wraps a Dictionary and raises events on every change. OnAdded fires for a new key,
 * OnValueChanged fires with the old and new value when an existing key is assigned, and OnRemoved
 * fires with the removed value. Each event receives the dictionary itself as its first argument.
 * Reads, lookups, copying and enumeration go straight to the inner dictionary and raise nothing.
 * ClearUpObs detaches listeners but keeps the data, while Dispose releases the events and the
 * storage.
 */
using System.Collections;
using System.Collections.Generic;

namespace CALTAVIA.Event.Observable
{
    public class ObsDictionary<TKey, TValue> : IDictionary<TKey, TValue>, Observable
    {
        private Dictionary<TKey, TValue> mDic = new Dictionary<TKey, TValue>();
        /// <summary>
        /// The inner dictionary seen through the interface, which Contains and CopyTo of key/value
        /// pairs need because Dictionary implements those members explicitly.
        /// </summary>
        private IDictionary<TKey, TValue> Dic { get { return mDic; } }

        private Event<ObsDictionary<TKey, TValue>, TKey, TValue> mOnAdded = new Event<ObsDictionary<TKey, TValue>, TKey, TValue>();
        public Event<ObsDictionary<TKey, TValue>, TKey, TValue> OnAdded { get { return mOnAdded; } }

        private Event<ObsDictionary<TKey, TValue>, TKey, TValue, TValue> mOnValueChanged = new Event<ObsDictionary<TKey, TValue>, TKey, TValue, TValue>();
        public Event<ObsDictionary<TKey, TValue>, TKey, TValue, TValue> OnValueChanged { get { return mOnValueChanged; } }

        private Event<ObsDictionary<TKey, TValue>, TKey, TValue> mOnRemoved = new Event<ObsDictionary<TKey, TValue>, TKey, TValue>();
        public Event<ObsDictionary<TKey, TValue>, TKey, TValue> OnRemoved { get { return mOnRemoved; } }

        #region IDictionary Implementation
        /// <summary>
        /// 1、增加触发OnAdded
        /// 2、修改 触发OnValueChanged
        /// </summary>
        public TValue this[TKey key]
        {
            get { return mDic[key]; }
            // The event fires after the store, so listeners already read the new value. Assigning
            // an equal value to an existing key still raises OnValueChanged, since the setter
            // makes no equality check.
            set
            {
                if (mDic.ContainsKey(key))
                {
                    var oldValue = mDic[key];
                    mDic[key] = value;
                    mOnValueChanged.Trigger(this, key, oldValue, value);
                }
                else
                {
                    mDic[key] = value;
                    mOnAdded.Trigger(this, key, value);
                }
            }
        }

        public int Count { get { return mDic.Count; } }
        public bool IsReadOnly { get { return false; } }
        public ICollection<TKey> Keys { get { return mDic.Keys; } }
        public ICollection<TValue> Values { get { return mDic.Values; } }

        public ObsDictionary()
        {
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key before OnAdded fires, so a failed add raises no
        /// event.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            mDic.Add(key, value);
            mOnAdded.Trigger(this, key, value);
        }

        /// <summary>
        /// 触发一系列修改
        /// </summary>
        public void Clear()
        {
            // The keys are copied first because Remove changes the dictionary during the loop.
            // Each key raises its own OnRemoved, so clearing three entries gives three events.
            foreach (var key in new List<TKey>(mDic.Keys))
            {
                Remove(key);
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return Dic.Contains(item);
        }

        public bool ContainsKey(TKey key)
        {
            return Dic.ContainsKey(key);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            Dic.CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return Dic.GetEnumerator();
        }

        /// <summary>
        /// Removes by key only. The value in item is not compared, so a pair with a different value
        /// still removes the entry.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Remove(item.Key);
        }

        /// <summary>
        /// 存在这个key会触发OnRemoved
        /// </summary>
        public bool Remove(TKey key)
        {
            // The value is read before removal so that OnRemoved can report it; a missing key
            // returns false and raises no event.
            if (mDic.ContainsKey(key))
            {
                var value = mDic[key];
                mDic.Remove(key);
                mOnRemoved.Trigger(this, key, value);
                return true;
            }
            return false;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return Dic.TryGetValue(key, out value);
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return mDic.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// The events are disposed and nulled before the storage is cleared, so this clearing
        /// raises no OnRemoved. With every field null afterwards, Dispose is meant as the final
        /// call on the dictionary.
        /// </summary>
        public void Dispose()
        {
            mOnAdded.Dispose();
            mOnAdded = null;
            mOnValueChanged.Dispose();
            mOnValueChanged = null;
            mOnRemoved.Dispose();
            mOnRemoved = null;

            mDic.Clear();
            mDic = null;
        }

        public void ClearUpObs()
        {
            mOnAdded.RemoveAllHandlers();
            mOnValueChanged.RemoveAllHandlers();
            mOnRemoved.RemoveAllHandlers();
        }
    }
}
