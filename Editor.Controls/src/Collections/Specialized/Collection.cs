namespace Calretec.Collections.Specialized
{
    /// <summary>
    /// Notifies listeners of changes to a collection.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        /// <summary>
        /// Raised after the collection has changed.
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }

    /// <summary>
    /// Describes the action that caused a collection change.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        /// <summary>
        /// Values mirror the standard collection change actions; keep the numbers stable.
        /// </summary>
        Add = 0,
        Remove = 1,
        Replace = 2,
        Move = 3,
        Reset = 4
    }

    /// <summary>
    /// Handles the event raised when a collection changes.
    /// </summary>
    public delegate void NotifyCollectionChangedEventHandler(
        object sender, NotifyCollectionChangedEventArgs e);
}
