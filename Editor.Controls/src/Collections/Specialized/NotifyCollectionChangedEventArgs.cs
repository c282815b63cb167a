using System.Collections;

namespace Calretec.Collections.Specialized
{
    /// <summary>
    /// Describes a change of a collection that raises CollectionChanged: the action, the items
    /// concerned and where they were.
    /// </summary>
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action)
        {
            if (action != NotifyCollectionChangedAction.Reset)
                throw new ArgumentException(null, nameof(action));
            this.Action = action;
        }

        /// <summary>
        /// An Add or a Remove of one item at the given index.
        /// </summary>
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem, int index)
        {
            this.Action = action;
            if (action == NotifyCollectionChangedAction.Add)
            {
                this.NewItems = new object[] { changedItem };
                this.NewStartingIndex = index;
            }
            else if (action == NotifyCollectionChangedAction.Remove)
            {
                this.OldItems = new object[] { changedItem };
                this.OldStartingIndex = index;
            }
            else
            {
                throw new ArgumentException(null, nameof(action));
            }
        }

        /// <summary>
        /// A Replace of one item at the given index.
        /// </summary>
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem, int index)
        {
            if (action != NotifyCollectionChangedAction.Replace)
                throw new ArgumentException(null, nameof(action));
            this.Action = action;
            this.NewItems = new object[] { newItem };
            this.OldItems = new object[] { oldItem };
            this.NewStartingIndex = index;
            this.OldStartingIndex = index;
        }

        public NotifyCollectionChangedAction Action { get; }

        public IList NewItems { get; }

        public IList OldItems { get; }

        public int NewStartingIndex { get; } = -1;

        public int OldStartingIndex { get; } = -1;
    }
}
