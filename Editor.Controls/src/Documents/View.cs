/*
 * Base view with empty lifecycle hooks and neutral defaults: no active editor, empty caption and
 * tooltip, never dirty. Subclasses override only what they need.
 */
using Calretec.Core.MVVM;

namespace Calretec.Documents
{
    public class View : DisposableNotificationObject, IView
    {
        protected View()
        {
        }

        public virtual void Activated()
        {
        }

        /// <summary>
        /// Method that is called when a view is deactivated and the next view is not decided.
        /// </summary>
        public virtual void Deactivated()
        {
        }

        public virtual void Deactivating()
        {
        }

        public virtual void Initialize() { }

        public virtual void ReturnFocus()
        {
        }

        /// <summary>
        /// Null means no editor is active unless a subclass overrides this.
        /// </summary>
        public virtual object ActiveEditor
        {
            get { return null; }
        }

        public virtual string Caption
        {
            get { return string.Empty; }
        }

        public virtual bool IsDirty
        {
            get { return false; }
        }

        public virtual string TabToolTip
        {
            get { return string.Empty; }
        }
    }
}
