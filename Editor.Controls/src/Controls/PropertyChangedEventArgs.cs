/*
 * Routed event arguments carrying a property name and its new value of type T. Both are set only
 * through the constructor and are read-only from outside.
 */
using System.Windows;

namespace Calretec.Controls
{
    public class PropertyChangedEventArgs<T> : RoutedEventArgs
    {
        private T newValue;
        private string propertyName;

        public PropertyChangedEventArgs(string propertyName, T newValue)
        {
            PropertyName = propertyName;
            NewValue = newValue;
        }

        public T NewValue
        {
            get => newValue;
            private set => newValue = value;
        }

        public string PropertyName
        {
            get => propertyName;
            private set => propertyName = value;
        }
    }
}
