/*
 * Tracks the open documents and views and which of each is active, raising events as they open,
 * close and change. ViewService drives DocumentService: activating a document view opens its
 * document if needed and makes it the active document, and closing a view can close its document
 * too. Closing clears the active item first, so the changing and changed events fire while the
 * item is still listed; the item is then removed, announced and disposed. Both collections are
 * lists in opening order, and opening an item that is already listed does nothing.
 */
namespace Calretec.Documents
{
    internal sealed class DocumentCollection : List<IDocument>, IDocumentCollection
    {
    }

    internal sealed class ViewCollection : List<IView>, IViewCollection
    {
    }

    /// <summary>
    /// The open documents and the active one. Closing a document disposes it.
    /// </summary>
    public class DocumentService : IDocumentService
    {
        private readonly DocumentCollection documents = new DocumentCollection();
        private IDocument activeDocument;

        public event DocumentChangedEventHandler ActiveDocumentChanged;
        public event DocumentChangedEventHandler ActiveDocumentChanging;
        public event DocumentEventHandler DocumentClosed;
        public event DocumentEventHandler DocumentOpened;

        public IDocumentCollection Documents => this.documents;

        public IDocument ActiveDocument
        {
            get { return this.activeDocument; }
            set
            {
                // Reassigning the current document is a no-op; null is allowed and clears the
                // active document.
                if (ReferenceEquals(this.activeDocument, value))
                    return;
                // Only open documents can become active.
                if (value != null && !this.documents.Contains(value))
                    throw new ArgumentException(null, nameof(value));
                IDocument old = this.activeDocument;
                DocumentChangedEventArgs e = new DocumentChangedEventArgs(old, value);
                // Changing fires before the field is set and Changed after, both with the same
                // args object, so Changing handlers still read the old active document.
                this.ActiveDocumentChanging?.Invoke(this, e);
                this.activeDocument = value;
                this.ActiveDocumentChanged?.Invoke(this, e);
            }
        }

        public void OpenDocument(IDocument document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            // A document that is already open is not added twice and raises no second
            // DocumentOpened.
            if (this.documents.Contains(document))
                return;
            this.documents.Add(document);
            this.DocumentOpened?.Invoke(this, new DocumentEventArgs(document));
        }

        public void CloseDocument(IDocument document)
        {
            if (document == null || !this.documents.Contains(document))
                return;
            // Cleared first, so the active-document events fire while the document is still in the
            // collection.
            if (ReferenceEquals(this.activeDocument, document))
                this.ActiveDocument = null;
            this.documents.Remove(document);
            this.DocumentClosed?.Invoke(this, new DocumentEventArgs(document));
            // The service disposes the document last, after the DocumentClosed handlers have run
            // on it.
            document.Dispose();
        }
    }

    /// <summary>
    /// The open views and the active one. A view is initialized when opened and told when it gains
    /// and loses focus; activating a document view makes its document the active one.
    /// </summary>
    public class ViewService : IViewService
    {
        private readonly ViewCollection views = new ViewCollection();
        private readonly IDocumentService documentService;
        private IView activeView;
        private IView activeView2;

        public ViewService(IDocumentService documentService)
        {
            this.documentService = documentService;
        }

        public event ViewChangedEventHandler ActiveViewChanged;
        public event ViewChangedEventHandler ActiveViewChanging;
        public event ViewEventHandler ViewClosed;
        public event ViewEventHandler ViewOpened;

        public IViewCollection Views => this.views;

        public IView ActiveView
        {
            get { return this.activeView; }
            set
            {
                if (ReferenceEquals(this.activeView, value))
                    return;
                // A view not yet listed is opened, and so initialized, before it is activated.
                if (value != null && !this.views.Contains(value))
                    this.OpenView(value);
                IView old = this.activeView;
                ViewChangedEventArgs e = new ViewChangedEventArgs(old, value);
                this.ActiveViewChanging?.Invoke(this, e);
                // Order: Changing, old view Deactivating, field set, old view Deactivated,
                // document activation, new view Activated, then Changed.
                if (old != null)
                    old.Deactivating();
                this.activeView = value;
                if (old != null)
                    old.Deactivated();
                if (value is IDocumentView documentView && this.documentService != null && documentView.Document != null)
                {
                    // The view's document is opened if needed, since ActiveDocument throws for a
                    // document that is not open.
                    if (!this.documentService.Documents.Contains(documentView.Document))
                        this.documentService.OpenDocument(documentView.Document);
                    this.documentService.ActiveDocument = documentView.Document;
                }
                if (value != null)
                    value.Activated();
                this.ActiveViewChanged?.Invoke(this, e);
            }
        }

        public IView ActiveView2
        {
            get { return this.activeView2; }
            set { this.activeView2 = value; }
        }

        public void OpenView(IView view)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            if (this.views.Contains(view))
                return;
            this.views.Add(view);
            view.Initialize();
            this.ViewOpened?.Invoke(this, new ViewEventArgs(view));
        }

        public void CloseView(IView view, bool closeDocument)
        {
            if (view == null || !this.views.Contains(view))
                return;
            // Deactivating through the property gives the view its Deactivating and Deactivated
            // calls before it is removed.
            if (ReferenceEquals(this.activeView, view))
                this.ActiveView = null;
            if (ReferenceEquals(this.activeView2, view))
                this.activeView2 = null;
            this.views.Remove(view);
            this.ViewClosed?.Invoke(this, new ViewEventArgs(view));
            // The document is read before the view is disposed and closed only afterwards, and
            // only when closeDocument is true and the view is a document view.
            IDocument document = closeDocument ? (view as IDocumentView)?.Document : null;
            view.Dispose();
            if (document != null && this.documentService != null)
                this.documentService.CloseDocument(document);
        }
    }
}
