using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;

namespace Calretec.Boost.Models
{
    /// <summary>
    /// The shell's list of recently opened files (newest first, at most 8, existing files only),
    /// built from the stored recent documents. The shell view model adds the jump list on top.
    /// </summary>
    public class RecentItemList
    {
        private ObservableCollection<string> _recentItems;
        private readonly Func<StringCollection> _recentDocuments;
        private readonly NotifyCollectionChangedEventHandler _onRecentItemsCollectionChanged;

        /// <param name="recentDocuments">Reads the stored recent documents (may give null).</param>
        /// <param name="onRecentItemsCollectionChanged">Told of every change to the list.</param>
        public RecentItemList(Func<StringCollection> recentDocuments, NotifyCollectionChangedEventHandler onRecentItemsCollectionChanged)
        {
            _recentDocuments = recentDocuments;
            _onRecentItemsCollectionChanged = onRecentItemsCollectionChanged;
        }

        /// <summary>
        /// Built lazily on first use from RecentDocuments, keeping only files that still exist and
        /// dropping duplicates. Later changes to RecentDocuments do not rebuild it.
        /// </summary>
        private void EnsureRecentItems()
        {
            if (_recentItems != null)
                return;
            var recentItems = new List<string>();
            var recentDocuments = _recentDocuments();
            if (recentDocuments != null)
            {
                foreach (var item in recentDocuments)
                {
                    if (File.Exists(item) && !recentItems.Contains(item))
                        recentItems.Add(item);
                }
            }

            _recentItems = new ObservableCollection<string>(recentItems);

            if (_onRecentItemsCollectionChanged != null)
                _recentItems.CollectionChanged += _onRecentItemsCollectionChanged;
        }

        /// <summary>
        /// Gets a list of recently opened items
        /// </summary>
        public ReadOnlyObservableCollection<string> RecentItems
        {
            get
            {
                EnsureRecentItems();
                // A new read-only wrapper is returned on each call, but every wrapper is over the
                // same list, so all of them see later changes.
                return new ReadOnlyObservableCollection<string>(_recentItems);
            }
        }

        /// <summary>
        /// Clears the recent items list
        /// </summary>
        public void ClearRecentItems()
        {
            EnsureRecentItems();
            _recentItems.Clear();
        }

        /// <summary>
        /// Removes all recent items that do not exist anymore
        /// </summary>
        public void CheckRecentItems()
        {
            EnsureRecentItems();
            var i = _recentItems.Count;
            // The loop walks backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            while (i-- > 0)
            {
                if (!File.Exists(_recentItems[i]))
                    _recentItems.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes a specific path from the recent items
        /// </summary>
        /// <param name="path">The path to remove</param>
        public void RemoveRecentItem(string path)
        {
            EnsureRecentItems();
            if (!_recentItems.Contains(path))
                return;
            _recentItems.Remove(path);
        }

        /// <summary>
        /// Puts a path at the top of the list. Returns true when the list changed, which is when
        /// the caller adds the path to the jump list as well.
        /// </summary>
        /// <param name="path">The path to add</param>
        public bool AddToRecentItems(string path)
        {
            EnsureRecentItems();
            // Paths whose files no longer exist are pruned first, so the index and size limit
            // below only count files that exist.
            CheckRecentItems();
            if (!File.Exists(path))
                return false;
            if (_recentItems.Contains(path))
            {
                var index = _recentItems.IndexOf(path);
                // A path already at the top is left alone and is not added to the jump list again.
                if (index <= 0) return false;
                _recentItems.Move(index, 0);
                return true;
            }
            _recentItems.Insert(0, path);
            // The list is capped at 8 entries. After inserting at the front, the ninth entry
            // (index 8) is the oldest one, and it is dropped.
            if (_recentItems.Count > 8)
            {
                _recentItems.RemoveAt(8);
            }
            return true;
        }
    }
}
