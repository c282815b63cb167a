/*
 * Event argument types that carry a change's old and new values with the property name, plus the
 * affected index for collections.
 */
namespace Calretec.Core.MVVM
{
    using System;
    using System.ComponentModel;

    public class DetailedCollectionChangedEventArgs : EventArgs
    {
        public DetailedCollectionChangedEventArgs(string propertyName, int index, object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
            PropertyName = propertyName;
            Index = index;
        }

        public int Index { get; set; }

        public string PropertyName { get; set; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    /// <summary>
    /// Deriving from PropertyChangedEventArgs lets it travel through an ordinary PropertyChanged
    /// event, where handlers can cast to reach the values.
    /// </summary>
    public class DetailedPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public DetailedPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
            : base(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
        public object OldValue { get; }

        public object NewValue { get; }
    }
}
