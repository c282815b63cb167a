using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;


using System.Windows.Controls.Primitives;


using Calretec.Core;
namespace Calretec.Controls.IO
{
    /// <summary>
    /// Provides an interface for management of storage abstraction used internally by a <see cref="SelectionSet{T}"/>.
    /// </summary>
    /// <typeparam name="T">The type of elements.</typeparam>
    public class SelectionSetStorageProvider<T> : SelectionSet<T, OrderedList<T>>.IStorageProvider
    {
        /// <summary>
        /// NewList and CopyList share this comparer, so fresh lists and copied lists are ordered
        /// the same way.
        /// </summary>
        private IComparer<T> comparer;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionSetStorageProvider&lt;T&gt;"/> class with specific comparer.
        /// </summary>
        /// <param name="comparer">The <see cref="IComparer&lt;T&gt;"/> used for internal utilization to determine ordering position of selected <typeparamref name="T"/> instances.</param>
        public SelectionSetStorageProvider ( IComparer<T> comparer )
        {
            this.comparer = comparer;
        }

        public OrderedList<T> NewList ( )
        {
            return new OrderedList<T> ( comparer );
        }

        /// <summary>
        /// The copy is sorted with the comparer, and duplicates in the source are kept.
        /// </summary>
        public OrderedList<T> CopyList ( ICollection<T> set )
        {
            return new OrderedList<T> ( comparer, set );
        }
    }
}
