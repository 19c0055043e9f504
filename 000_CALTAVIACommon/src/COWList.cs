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
            set { Write(list => list[index] = value); }
        }

        public int Count { get { return mItems.Length; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(T item)
        {
            Write(list => list.Add(item));
        }

        public void Clear()
        {
            Write(list => list.Clear());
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
            Write(list => list.Insert(index, item));
        }

        public bool Remove(T item)
        {
            bool removed = false;
            Write(list => removed = list.Remove(item));
            return removed;
        }

        public void RemoveAt(int index)
        {
            Write(list => list.RemoveAt(index));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)mItems).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        /// <summary>
        /// Writers take turns; each changes a copy and then puts it in place of the old array.
        /// </summary>
        private void Write(Action<List<T>> change)
        {
            lock (this)
            {
                var copy = new List<T>(mItems);
                change(copy);
                mItems = copy.ToArray();
            }
        }
    }
}
