/*
 * A List<T> kept sorted by a supplied comparer. Its IList and ICollection members, called through
 * those interfaces, use binary search to find, add and remove items. Calls made on the List<T>
 * type directly bypass these and must keep the order themselves.
 */
namespace Calretec.Core
{
    using System;
    using System.Collections.Generic;

    public class OrderedList<T> : List<T>, IOrderedList<T>
    {
        private IComparer<T> comparer;

        public OrderedList(IComparer<T> comparer)
        {
            this.comparer = comparer;
        }

        public OrderedList(IComparer<T> comparer, ICollection<T> copyFrom)
            : this(comparer)
        {
            base.AddRange(copyFrom);
            // Sorting after the copy establishes the order; duplicates in copyFrom are kept,
            // unlike Add through ICollection.
            base.Sort(this.comparer);
        }

        int IList<T>.IndexOf(T item)
        {
            int index = base.BinarySearch(item, this.comparer);
            if (index >= 0)
            {
                return index;
            }

            return -1;
        }

        void IList<T>.Insert(int index, T item)
        {
            // No check is made, so the caller must choose an index that keeps the order.
            base.Insert(index, item);
        }

        void ICollection<T>.Add(T item)
        {
            int index = base.BinarySearch(item, this.comparer);
            if (index >= 0)
            {
                // Exception for attempting to add an existing entry.
                throw new ArgumentException("An equal item already exists in the ordered list.");
            }

            // A miss returns the complement of the insertion point, e.g. -3 for position 2, so
            // ~index places the item where the order holds.
            base.Insert(~index, item);
        }

        bool ICollection<T>.Contains(T item)
        {
            // Null items report false without searching.
            return !((item == null) || (base.BinarySearch(item, this.comparer) < 0));
        }

        bool ICollection<T>.Remove(T item)
        {
            int index = base.BinarySearch(item, this.comparer);
            if (index < 0)
            {
                return false;
            }

            this.RemoveAt(index);
            return true;
        }

        int IOrderedList<T>.BinarySearch(T item)
        {
            return base.BinarySearch(item, this.comparer);
        }
    }
}
