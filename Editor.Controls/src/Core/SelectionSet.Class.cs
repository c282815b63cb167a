/*
 * Holds a selection as an ordered list made by a storage provider and replaces that list whole on
 * every change. Each public change builds a new list, either fresh or copied from the current one,
 * works out the primary item and passes both to Apply. Apply does nothing when the list and
 * primary match the current ones. Otherwise it raises Changing, swaps in the new state and raises
 * Changed. The read-only Selection is a cached copy that is rebuilt after each change.
 */
using System.Collections.ObjectModel;

namespace Calretec.Core
{
    /// <summary>
    /// A list kept sorted by its comparer; BinarySearch finds an item or its insertion point.
    /// </summary>
    public interface IOrderedList<T> : IList<T>
    {
        /// <summary>
        /// A result of zero or more is the index of a match. The set treats any negative result as
        /// not present.
        /// </summary>
        int BinarySearch(T item);
    }

    /// <summary>
    /// An ordered set of selected items with a primary item. Changing is raised with the new
    /// selection before it is applied, Changed after.
    /// </summary>
    public class SelectionSet<T, TList> : ISelectionSet<T>
        where TList : IOrderedList<T>
    {
        /// <summary>
        /// Makes the ordered lists the set keeps its selection in.
        /// </summary>
        public interface IStorageProvider
        {
            TList NewList();
            /// <summary>
            /// CopyList must return a new list, because the set edits the copies it gets and relies
            /// on the current selection staying untouched until Apply replaces it.
            /// </summary>
            TList CopyList(ICollection<T> set);
        }

        /// <summary>
        /// Names the selection and its items for undo descriptions.
        /// </summary>
        public interface ISelectionSetNamingHelper : Calretec.DesignSurface.ViewModels.ISelectionSetNamingHelper
        {
        }

        private readonly ISceneEditTransactionFactory transactionFactory;
        private readonly Calretec.DesignSurface.ViewModels.ISelectionSetNamingHelper namingHelper;
        private readonly IStorageProvider storageProvider;
        private TList selection;
        private T primarySelection;
        /// <summary>
        /// Built from a copy of the current list on the first read of Selection, and set back to
        /// null in Apply, so each change gives readers a new collection.
        /// </summary>
        private ReadOnlyCollection<T> readOnlySelection;

        public SelectionSet(Calretec.DesignSurface.ViewModels.ISelectionSetNamingHelper namingHelper, IStorageProvider storageProvider)
            : this(null, namingHelper, storageProvider)
        {
        }

        public SelectionSet(ISceneEditTransactionFactory transactionFactory, Calretec.DesignSurface.ViewModels.ISelectionSetNamingHelper namingHelper, IStorageProvider storageProvider)
        {
            this.transactionFactory = transactionFactory;
            this.namingHelper = namingHelper;
            // Only the storage provider is required. The transaction factory and naming helper may
            // be null, and the first constructor passes null for the factory.
            this.storageProvider = storageProvider ?? throw new ArgumentNullException(nameof(storageProvider));
            this.selection = storageProvider.NewList();
        }

        public event EventHandler<SelectionSetChangingEventArgs<T>> Changing;

        public event EventHandler Changed;

        public ISceneEditTransactionFactory TransactionFactory => this.transactionFactory;

        public Calretec.DesignSurface.ViewModels.ISelectionSetNamingHelper NamingHelper => this.namingHelper;

        public int Count => this.selection.Count;

        public bool IsEmpty => this.selection.Count == 0;

        public T PrimarySelection => this.primarySelection;

        public ReadOnlyCollection<T> Selection
        {
            get
            {
                if (this.readOnlySelection == null)
                    this.readOnlySelection = new ReadOnlyCollection<T>(this.storageProvider.CopyList(this.selection));
                return this.readOnlySelection;
            }
        }

        public bool IsSelected(T item)
        {
            // A null item is never selected.
            return item != null && this.selection.BinarySearch(item) >= 0;
        }

        public void SetSelection(T item)
        {
            TList list = this.storageProvider.NewList();
            if (item != null)
                list.Add(item);
            this.Apply(list, item);
        }

        public void SetSelection(ICollection<T> items, T primary)
        {
            TList list = this.storageProvider.CopyList(items ?? Array.Empty<T>());
            // A missing or unselected primary falls back to the list's first item, or to default
            // for an empty list. Example: items {B, A} with primary C, in a list ordered A before
            // B, give primary A.
            if (primary == null || list.BinarySearch(primary) < 0)
                primary = list.Count > 0 ? list[0] : default(T);
            this.Apply(list, primary);
        }

        /// <summary>
        /// Adds the item; it becomes the primary selection.
        /// </summary>
        public void ExtendSelection(T item)
        {
            if (item == null)
                return;
            TList list = this.storageProvider.CopyList(this.selection);
            // An item already present is not added twice, but it still becomes the primary.
            if (list.BinarySearch(item) < 0)
                list.Add(item);
            this.Apply(list, item);
        }

        public void RemoveSelection(T item)
        {
            if (!this.IsSelected(item))
                return;
            TList list = this.storageProvider.CopyList(this.selection);
            list.Remove(item);
            T primary = this.primarySelection;
            // Removing the primary passes that role to the first remaining item.
            if (Equals(primary, item))
                primary = list.Count > 0 ? list[0] : default(T);
            this.Apply(list, primary);
        }

        public void Clear()
        {
            if (this.IsEmpty)
                return;
            this.Apply(this.storageProvider.NewList(), default(T));
        }

        private void Apply(TList newSelection, T primary)
        {
            // Equal counts, an equal primary and equal items at every position mean no change, so
            // no events fire.
            bool same = newSelection.Count == this.selection.Count && Equals(primary, this.primarySelection);
            for (int i = 0; same && i < newSelection.Count; i++)
                same = Equals(newSelection[i], this.selection[i]);
            if (same)
                return;
            // Changing sees the new list while the set still holds the old state. The event args
            // wrap the same list that is installed next.
            this.Changing?.Invoke(this, new SelectionSetChangingEventArgs<T>(new ReadOnlyCollection<T>(newSelection)));
            this.selection = newSelection;
            this.primarySelection = primary;
            this.readOnlySelection = null;
            this.Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
