using System;
using System.Collections;
using System.Collections.Generic;

namespace CALTAVIA.Common
{
    /// <summary>
    /// Copy-on-write list: every write replaces the backing array with a changed copy, so an
    /// enumeration already under way keeps the items it started with.
    /// </summary>
    public sealed class COWList<T> : IList<T>
    {
        private volatile T[] mItems;

        /// <summary>
        /// The items are copied, so later changes to items do not reach this list.
        /// </summary>
        public COWList(IList<T> items)
        {
            var copy = new T[items.Count];
            items.CopyTo(copy, 0);
            mItems = copy;
        }

        public T this[int index]
        {
            get { return mItems[index]; }
            set
            {
                lock (this)
                {
                    var copy = (T[])mItems.Clone();
                    copy[index] = value;
                    mItems = copy;
                }
            }
        }

        public int Count { get { return mItems.Length; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(T item)
        {
            lock (this)
            {
                Insert(mItems.Length, item);
            }
        }

        public void Clear()
        {
            mItems = new T[0];
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            mItems.CopyTo(array, arrayIndex);
        }

        public int IndexOf(T item)
        {
            return Array.IndexOf(mItems, item);
        }

        public void Insert(int index, T item)
        {
            lock (this)
            {
                var old = mItems;
                var copy = new T[old.Length + 1];
                Array.Copy(old, 0, copy, 0, index);
                copy[index] = item;
                Array.Copy(old, index, copy, index + 1, old.Length - index);
                mItems = copy;
            }
        }

        public bool Remove(T item)
        {
            lock (this)
            {
                int index = IndexOf(item);
                if (index < 0)
                {
                    return false;
                }
                RemoveAt(index);
                return true;
            }
        }

        public void RemoveAt(int index)
        {
            lock (this)
            {
                var old = mItems;
                var copy = new T[old.Length - 1];
                Array.Copy(old, 0, copy, 0, index);
                Array.Copy(old, index + 1, copy, index, old.Length - index - 1);
                mItems = copy;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)mItems).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }
}
