using System;

namespace Calretec.Documents
{
    /// <summary>
    /// ViewChanged event data.
    /// </summary>
    public sealed class ViewChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The setters are private, so the data is fixed once it is built.
        /// </summary>
        private IView _newView;
        private IView _oldView;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewChangedEventArgs"/> class with the specified old view and new view.
        /// </summary>
        /// <param name="oldView">The old view.</param>
        /// <param name="newView">The new view.</param>
        public ViewChangedEventArgs(IView oldView, IView newView)
        {
            // Either view may be null, for example when there is no view before or after the
            // change.
            this.OldView = oldView;
            this.NewView = newView;
        }

        /// <summary>
        /// Gets the value that represent a new view.
        /// </summary>
        /// <value>The new view.</value>
        public IView NewView
        {
            // This is the view that is current after the change.
            get { return _newView; }
            private set { _newView = value; }
        }

        /// <summary>
        /// Gets the value that represent a old view.
        /// </summary>
        /// <value>The old view.</value>
        public IView OldView
        {
            // This is the view that was current before the change.
            get { return _oldView; }
            private set { _oldView = value; }
        }
    }
}
