using System;

namespace Calretec.Documents
{
    /// <summary>
    /// Document view event data.
    /// </summary>
    public class ViewEventArgs : EventArgs
    {
        /// <summary>
        /// Set only through the constructor.
        /// </summary>
        private IView _view;

        /// <summary>
        /// Initializes the Calretec.Documents.ViewEventArgs class with the specified view.
        /// </summary>
        /// <param name="view">The view.</param>
        public ViewEventArgs(IView view)
        {
            // The view is stored as given; null is not rejected.
            this.View = view;
        }

        /// <summary>
        /// Gets the view which event data is referring to.
        /// </summary>
        /// <value>The view.</value>
        public IView View
        {
            get { return _view; }
            private set { _view = value; }
        }
    }
}
