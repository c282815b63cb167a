/*
 * Keeps an observable list of RichText items and subscribes itself, through
 * RichTextBoxSelectionChangedEventManager, to selection changes of each item's SourceElement. Any
 * of those changes is re-raised as the collection's own Changed event. Subscriptions follow the
 * contents: adds register, removals unregister and replacements swap. ClearItems unregisters every
 * item before the base clears, because the Reset notification that follows carries no old items.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace Calretec.Controls
{
    public class RichTextCollection : ObservableCollection<RichText>, IWeakEventListener
    {
        public RichTextCollection()
            : base()
        {
            CollectionChanged += new NotifyCollectionChangedEventHandler(OnCollectionChanged);
        }

        public event EventHandler Changed;

        protected override void ClearItems()
        {
            // Runs while the items are still present, since Reset handling below does nothing.
            foreach (var text in this)
            {
                RichTextBoxSelectionChangedEventManager.RemoveListener(text.SourceElement!, this);
            }

            base.ClearItems();
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Only the first entry of NewItems or OldItems is read, which matches the
                // single-item notifications ObservableCollection raises.
                case NotifyCollectionChangedAction.Add:
                    RichTextBoxSelectionChangedEventManager.AddListener((e.NewItems![0] as RichText)!.SourceElement!, this);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RichTextBoxSelectionChangedEventManager.RemoveListener((e.OldItems![0] as RichText)!.SourceElement!, this);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    RichTextBoxSelectionChangedEventManager.RemoveListener((e.OldItems![0] as RichText)!.SourceElement!, this);
                    RichTextBoxSelectionChangedEventManager.AddListener((e.NewItems![0] as RichText)!.SourceElement!, this);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    // Move reaches this branch and throws.
                    throw new NotImplementedException();
            }
        }

        private void OnSourceListChanged(object? sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        #region IWeakEventListener メンバ

        /// <summary>
        /// Reports false for events from any other manager; each selection change reaches
        /// subscribers as a plain Changed with no sign of which source fired.
        /// </summary>
        public Boolean ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType != typeof(RichTextBoxSelectionChangedEventManager))
            {
                return false;
            }

            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }

            return true;
        }

        #endregion
    }
}
