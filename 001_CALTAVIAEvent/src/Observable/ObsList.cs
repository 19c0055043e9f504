/*
 * Wraps a List and reports changes through three events, each given the list and the affected
 * index: OnAdded, OnItemChanged with the old and new item, and OnRemoved. Each event is created
 * only when its property is first read, and the private trigger helpers check the field first, so
 * a list with no subscribers raises nothing and allocates no events. Every mutation changes the
 * inner list first and then calls the matching helper, so listeners see the list already updated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

//暂时不提供与Unity关联的编写方式
//https://www.assetstore.unity3d.com/cn/#!/content/7880
namespace CALTAVIA.Event.Observable
{
    /// <summary>
    /// http://archive.msdn.microsoft.com/ObservableCollection
    /// https://msdn.microsoft.com/en-us/library/ms668604(v=vs.110).aspx
    /// http://msdn.microsoft.com/en-us/library/wetezt8d(v=VS.80).aspx
    /// </summary>
    public class ObsList<T> : IList<T>, Observable
    {
        private List<T> mList;
        /// <summary>
        /// With a null collection the list starts empty; otherwise the items are copied into a new
        /// list, and no events fire for these initial items.
        /// </summary>
        public ObsList(IEnumerable<T> collection = null)
        {
            if (collection.IsNotNull())
            {
                mList = new List<T>(collection);
            }
            else
            {
                mList = new List<T>();
            }
        }

        /// <summary>
        /// Left unset until OnAdded is first read; OnItemChanged and OnRemoved follow the same lazy
        /// pattern.
        /// </summary>
        private Event<ObsList<T>, int, T> mOnAdded;
        public Event<ObsList<T>, int, T> OnAdded
        {
            get
            {
                if (mOnAdded.IsNull())
                {
                    mOnAdded = new Event<ObsList<T>, int, T>();
                }
                return mOnAdded;
            }
        }

        private Event<ObsList<T>, int, T, T> mOnItemChanged;
        public Event<ObsList<T>, int, T, T> OnItemChanged
        {
            get
            {
                if (mOnItemChanged.IsNull())
                {
                    mOnItemChanged = new Event<ObsList<T>, int, T, T>();
                }
                return mOnItemChanged;
            }
        }

        private Event<ObsList<T>, int, T> mOnRemoved;
        public Event<ObsList<T>, int, T> OnRemoved
        {
            get
            {
                if (mOnRemoved.IsNull())
                {
                    mOnRemoved = new Event<ObsList<T>, int, T>();
                }
                return mOnRemoved;
            }
        }

        /// <summary>
        /// 修改 触发OnItemChanged
        /// </summary>
        public T this[int index]
        {
            get { return mList[index]; }
            set
            {
                var oldValue = mList[index];
                // Assigning an item that object.Equals treats as equal to the current one changes
                // nothing and raises no event.
                if (!object.Equals(oldValue, value))
                {
                    mList[index] = value;
                    TriggerOnItemChanged(index, oldValue, value);
                }
            }
        }

        public int Count { get { return mList.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(T item)
        {
            mList.Add(item);
            // Add appends, so the reported index is Count - 1 after the append; on a list that was
            // empty this is 0.
            TriggerOnAdded(mList.Count - 1, item);
        }

        public void Clear()
        {
            // Removes from the end so the remaining indices stay valid while looping, with one
            // OnRemoved per item; a list of three reports indices 2, 1 and then 0.
            for (int i = mList.Count - 1; i >= 0; i--)
            {
                RemoveAt(i);
            }
        }

        public bool Contains(T item)
        {
            return mList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            mList.CopyTo(array, arrayIndex);
        }

        public int IndexOf(T item)
        {
            return mList.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            mList.Insert(index, item);
            TriggerOnAdded(index, item);
        }

        public bool Remove(T item)
        {
            // The index is looked up before removal because the item can no longer be found
            // afterwards; List.Remove drops the first match, the same element IndexOf found.
            int index = mList.IndexOf(item);
            if (mList.Remove(item))
            {
                TriggerOnRemoved(index, item);
                return true;
            }
            return false;
        }

        public void RemoveAt(int index)
        {
            // An out-of-range index is ignored instead of throwing as List.RemoveAt would.
            if (index >= 0 && index < Count)
            {
                T item = mList[index];
                mList.RemoveAt(index);
                TriggerOnRemoved(index, item);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        /// <summary>
        /// Only events that were already created are cleared; the items and the event objects are
        /// kept.
        /// </summary>
        public void ClearUpObs()
        {
            if (mOnAdded.IsNotNull())
            {
                mOnAdded.RemoveAllHandlers();
            }
            if (mOnItemChanged.IsNotNull())
            {
                mOnItemChanged.RemoveAllHandlers();
            }
            if (mOnRemoved.IsNotNull())
            {
                mOnRemoved.RemoveAllHandlers();
            }
        }

        /// <summary>
        /// Disposes and nulls whichever events exist, then empties the list without raising
        /// OnRemoved. The list object stays usable, and reading an event property afterwards
        /// creates a fresh event.
        /// </summary>
        public void Dispose()
        {
            if (mOnAdded.IsNotNull())
            {
                mOnAdded.Dispose();
                mOnAdded = null;
            }

            if (mOnItemChanged.IsNotNull())
            {
                mOnItemChanged.Dispose();
                mOnItemChanged = null;
            }

            if (mOnRemoved.IsNotNull())
            {
                mOnRemoved.Dispose();
                mOnRemoved = null;
            }

            mList.Clear();
        }

        /// <summary>
        /// Each trigger helper does nothing when its event was never created.
        /// </summary>
        private void TriggerOnAdded(int index, T item)
        {
            if (mOnAdded.IsNotNull())
            {
                mOnAdded.Trigger(this, index, item);
            }
        }
        private void TriggerOnItemChanged(int index, T oldItem, T item)
        {
            if (mOnItemChanged.IsNotNull())
            {
                mOnItemChanged.Trigger(this, index, oldItem, item);
            }
        }
        private void TriggerOnRemoved(int index, T item)
        {
            if (mOnRemoved.IsNotNull())
            {
                mOnRemoved.Trigger(this, index, item);
            }
        }
    }
}
