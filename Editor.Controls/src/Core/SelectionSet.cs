/*
 * Event arguments carrying a proposed selection, and a storage provider that builds selection-set
 * lists as OrderedList instances sharing one comparer.
 */
namespace Calretec.Core
{
    using Calretec.Core.MVVM;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class SelectionSetChangingEventArgs<T> : EventArgs
    {
        public SelectionSetChangingEventArgs(ReadOnlyCollection<T> newSelection)
        {
            this.NewSelection = newSelection;
        }

        public ReadOnlyCollection<T> NewSelection { get; }
    }

    public class SelectionSetStorageProvider<T> : SelectionSet<T, OrderedList<T>>.IStorageProvider
    {
        private IComparer<T> comparer;

        public SelectionSetStorageProvider(IComparer<T> comparer)
        {
            this.comparer = comparer;
        }

        public OrderedList<T> NewList()
        {
            return new OrderedList<T>(this.comparer);
        }

        public OrderedList<T> CopyList(ICollection<T> set)
        {
            // Copies go through the sorting constructor, so the new list is ordered whatever the
            // order of the input set.
            return new OrderedList<T>(this.comparer, set);
        }
    }
}
