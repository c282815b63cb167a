/*
 * Replaces the whole content at once and raises one Reset notice instead of one notice per item.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace uPhoto
{
    /// <summary>An observable collection whose whole content can be replaced with one Reset notice.</summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public void SetContent(IEnumerable<T> items)
        {
            // Copying first lets a null source empty the collection, and it reads a sequence over
            // this collection before Clear runs.
            List<T> list = items?.ToList() ?? new List<T>();
            // Going through Items skips per-item notices.
            Items.Clear();
            foreach (T item in list)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
