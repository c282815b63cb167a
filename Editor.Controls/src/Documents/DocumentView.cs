/*
 * Wraps a document as a view: the constructor subscribes to the document's PropertyChanged, and
 * the handler re-raises matching changes under the view's own property names so anything bound to
 * the view refreshes. Caption, IsDirty and TabToolTip read straight through to the document.
 */
using System.ComponentModel;

namespace Calretec.Documents
{
    public abstract class DocumentView : View, IDocumentView
    {
        private IDocument _document;

        protected DocumentView(IDocument document)
        {
            _document = document;
            // The document's event keeps a reference to this view until DisposeManagedResources
            // removes the handler.
            _document.PropertyChanged += new PropertyChangedEventHandler(Document_PropertyChanged);
        }

        protected override void DisposeManagedResources()
        {
            // A new delegate instance still removes the handler, because delegates compare equal
            // by target and method.
            _document.PropertyChanged -= new PropertyChangedEventHandler(Document_PropertyChanged);
            base.DisposeManagedResources();
        }

        void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsDirty":
                    this.RaisePropertyChanged("IsDirty");
                    break;
                case "Caption":
                    this.RaisePropertyChanged("Caption");
                    break;
                // A Path change is reported as TabToolTip, since that property returns the
                // document path.
                case "Path":
                    this.RaisePropertyChanged("TabToolTip");
                    break;
            }
        }

        #region IDocumentView Members

        public override string Caption
        {
            get { return _document == null ? string.Empty : _document.Caption; }
        }

        public virtual IDocument Document
        {
            get { return _document; }
        }

        public override bool IsDirty
        {
            get { return _document == null ? false : _document.IsDirty; }
        }

        public override string TabToolTip
        {
            get { return _document == null ? string.Empty : _document.Path; }
        }

        #endregion
    }
}
