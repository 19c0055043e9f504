using System;
using System.Collections.Generic;
using System.Linq;

namespace CALTAVIA.Common
{
    /// <summary>
    /// A chain of operations over the items of a sequence; Filter is lazy and chains, MatchAll and
    /// ForEach walk the items.
    /// </summary>
    public sealed class Stream<T>
    {
        private IEnumerable<T> mItems;

        public Stream(IEnumerable<T> items)
        {
            mItems = items;
        }

        /// <summary>
        /// True when every item passes, so true for no items.
        /// </summary>
        public bool MatchAll(Func<T, bool> predicate)
        {
            return mItems.All(predicate);
        }

        /// <summary>
        /// Keeps only the items that pass.
        /// </summary>
        public Stream<T> Filter(Func<T, bool> predicate)
        {
            return new Stream<T>(mItems.Where(predicate));
        }

        public void ForEach(Action<T> action)
        {
            foreach (T item in mItems)
            {
                action(item);
            }
        }
    }
}
