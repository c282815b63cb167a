/*
 * Keeps a private list copy of ItemsSource and follows the bound collection's change notifications
 * to keep that copy in step. Adds, removes and replaces are applied to the copy by index, and
 * removed or replaced items are also dropped from the adapter items. A Reset copies the source
 * again and empties the adapter items. Every other change ends in _RecollectSuggestions, which
 * empties the adapter items when there is no source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Calretec.Helpers;


namespace Calretec.Controls
{
    public class AutoCompleteBox : WatermarkTextBox
    {
        static AutoCompleteBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));           
        }

        public AutoCompleteBox()
        {
            
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), new PropertyMetadata(null, ItemsSourcePropertyChanged));
        /// <summary>
        /// This is a snapshot of ItemsSource that the change handler updates in place; it is null
        /// while no source is set.
        /// </summary>
        private List<object> _objectSource;
        /// <summary>
        /// Stays null until _adapterItemsRest first creates it.
        /// </summary>
        private ObservableCollection<object> _adapterItems;

        /// <summary>
        /// Each field has a pair of overloads: the one without an argument reads the field, and the
        /// one with an argument replaces the reference.
        /// </summary>
        private List<object> ObjectSource()
        {
            return _objectSource;
        }

        private void ObjectSource(List<object> objectSource)
        {
            this._objectSource = objectSource;
        }

        private ObservableCollection<object> AdapterItems()
        {
            return _adapterItems;
        }

        private void AdapterItems(ObservableCollection<object> adapterItems)
        {
            this._adapterItems = adapterItems;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set{SetValue(ItemsSourceProperty, value);}
        }

        private static void ItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((AutoCompleteBox)sender).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue);
        }

        /// <summary>
        /// Unsubscribes from the old collection first, so a collection that has been swapped out
        /// stops editing the copy. Cast lets any non-generic IEnumerable be copied.
        /// </summary>
        protected virtual void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged)
                (oldValue as INotifyCollectionChanged).CollectionChanged -= ItemsSource_CollectionChanged;

            if (newValue is INotifyCollectionChanged)
                (newValue as INotifyCollectionChanged).CollectionChanged += ItemsSource_CollectionChanged;

            ObjectSource(newValue == null ? null : new List<object>(newValue.Cast<object>()));
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removes at the same index once per old item, because each removal shifts the
            // following items down. For example, removing 2 items at index 3 takes out the
            // original items 3 and 4.
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                    ObjectSource().RemoveAt(e.OldStartingIndex);
            }
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                // The insert is applied only when the start index lies between 0 and Count
                // inclusive, where Count means append. For example, 2 items at index 5 land at 5
                // and 6.
                if(e.NewStartingIndex >= 0 && ObjectSource().Count >= e.NewStartingIndex)
                    for (int i = 0; i < e.NewItems.Count; i++)
                        ObjectSource().Insert(e.NewStartingIndex + i , e.NewItems[i]);
            }

            if (e.Action == NotifyCollectionChangedAction.Replace && e.NewItems != null && e.OldItems != null)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                    ObjectSource()[e.NewStartingIndex] = e.NewItems[i];
            }

            // Adapter items are removed by value, taking the first match for each old item.
            if ((e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace) && AdapterItems() != null)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                    AdapterItems().Remove(e.OldItems[i]);
            }
            // A Reset carries no item lists, so the adapter items are emptied and the source
            // copy is taken again from the bound collection.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ObjectSource(ItemsSource == null ? null : new List<object>(ItemsSource.Cast<object>()));
                _adapterItemsRest();
                return;
            }
            _RecollectSuggestions();
        }

        /// <summary>
        /// Creates the collection on first use and clears it afterwards, so observers of one
        /// instance see the change.
        /// </summary>
        private void _adapterItemsRest()
        {
            if (AdapterItems() == null)
            {
                AdapterItems(new ObservableCollection<object>());
            }
            else
            {
                AdapterItems().Clear();
            }
        }

        /// <summary>
        /// Without a source, the suggestions are emptied; with null Text, it returns at once.
        /// </summary>
        private void _RecollectSuggestions()
        {
            if (ObjectSource() == null)
            {
                _adapterItemsRest();
                return;
            }

            if (Text == null)
                return;
        }
    }
}
