using System;
using System.Collections.ObjectModel;



namespace Calretec.Controls.IO
{
    /// <summary>
    /// Provides data for the <see cref="SelectionSet{T, TStorage}.SelectionChanging"/> event.
    /// </summary>
    /// <typeparam name="T">The type of objects held by this <see cref="SelectionSet{T}"/>.</typeparam>
    public class SelectionSetChangingEventArgs<T> : EventArgs
    {
        private ReadOnlyCollection<T> newSelection;

        /// <summary>
        /// Carries the selection that is about to apply. Handlers can read it but cannot change it
        /// through this read-only wrapper.
        /// </summary>
        public SelectionSetChangingEventArgs ( ReadOnlyCollection<T> newSelection )
        {
            SetNewSelection ( newSelection );
        }

        public ReadOnlyCollection<T> NewSelection
        {
            get { return newSelection; }
        }

        private void SetNewSelection ( ReadOnlyCollection<T> value )
        {
            newSelection = value;
        }
    }
}
