/*
 * Routed event data for a change to one entry of a collection. It records the property name, the
 * index and the old and new values, all fixed at construction and read-only. The base
 * RoutedEventArgs constructor without arguments is used, so the RoutedEvent has to be set before
 * raising.
 */
using System.Windows;

namespace Calretec.Controls
{
    public class CollectionChangedEventArgs<T> : RoutedEventArgs
    {
        public CollectionChangedEventArgs(string propertyName, int index, T oldValue, T newValue)
        {
            this.propertyName = propertyName;
            this.index = index;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        string propertyName;
        int index;
        T oldValue;
        T newValue;

        public T OldValue { get { return oldValue; } }
        public T NewValue { get { return newValue; } }
        public int Index { get { return index; } }
        public string PropertyName { get { return propertyName; } }
    }
}
