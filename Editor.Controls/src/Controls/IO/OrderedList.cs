using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;


using System.Windows.Controls.Primitives;


using Calretec.Core;
namespace Calretec.Controls.IO
{
    /// <summary>
    /// Represents a strongly typed ordered list of objects that can be accessed by index.
    /// </summary>
    /// <typeparam name="T">The type of elements in the list.</typeparam>
    public class OrderedList<T> : List<T>, IOrderedList<T>
    {
        /// <summary>
        /// The <see cref="IComparer{T}"/> used to compare objects hold by an instance of this type.
        /// </summary>
        private IComparer<T> itemComparer;

        /// <summary>
        /// The list stays sorted only when items come in through ICollection&lt;T&gt;.Add or the
        /// copying constructor. Calling List&lt;T&gt; members directly skips the ordering.
        /// </summary>
        public OrderedList ( IComparer<T> comparer )
        {
            itemComparer = comparer;
        }

        public OrderedList ( IComparer<T> comparer, ICollection<T> copyFrom )
        : this ( comparer )
        {
            // Sort keeps any duplicates found in copyFrom.
            AddRange ( copyFrom );

            Sort ( itemComparer );
        }

        #region IList<T> Members

        int IList<T>.IndexOf ( T item )
        {
            // For a value that is missing, BinarySearch returns the complement of its insertion
            // point. For example, searching 6 in [2,5,9] returns ~2 = -3, which becomes -1 here.
            int index = BinarySearch ( item, itemComparer );

            // BinarySearch returns the index of the element or the OPPOSITE of the index, the element would be expected to be in.
            if ( index >= 0 )
                return index;

            return -1;
        }

        void IList<T>.Insert ( int index, T item )
        {
            Insert ( index, item );
        }

        #endregion

        #region ICollection<T> Members

        void ICollection<T>.Add ( T item )
        {
            // An item the comparer finds equal to one already in the list is rejected. For
            // example, adding 6 to [2,5,9] inserts it at ~(-3) = 2, giving [2,5,6,9].
            int index = BinarySearch ( item, itemComparer );

            if ( index >= 0 )
                throw new ArgumentException ( ResourceStrings.mb ( 411679723 ) );

            // BinarySearch returns the index of the element or the OPPOSITE of the index, the element would be expected to be in.
            Insert ( ~index, item );
        }

        bool ICollection<T>.Contains ( T item )
        {
            // A null item returns false without searching.
            return item != null && BinarySearch ( item, itemComparer ) >= 0;
        }

        bool ICollection<T>.Remove ( T item )
        {
            int index = BinarySearch ( item, itemComparer );

            if ( index < 0 )
                return false;

            // Only the first match BinarySearch finds is removed.
            RemoveAt ( index );

            return true;
        }

        #endregion

        #region IOrderedList<T> Members

        int IOrderedList<T>.BinarySearch ( T item )
        {
            return BinarySearch ( item, itemComparer );
        }

        #endregion
    }
}
