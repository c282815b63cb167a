/*
 * Keeps a document's path, read-only flag and dirty flag, and raises events and property changes
 * when they change. Save runs a cancellable Saving event, then clears the dirty flag and raises
 * Saved; SourceChanged sets the flag. Dirty changes go out both as the IsDirtyChanged event and as
 * an IsDirty property change. Renames go out as Path and Caption property changes, followed by
 * Renamed. The event args types carry the document, or the old and new documents, to listeners of
 * the document service.
 */
using System.ComponentModel;
using Calretec.Core.MVVM;

namespace Calretec.Documents
{
    /// <summary>
    /// A document kept at a path: dirty tracking, rename and save events, and the container told
    /// about saves.
    /// </summary>
    public abstract class DocumentBase : DisposableNotificationObject, IDocument
    {
        private string path;
        private bool isReadOnly;
        private bool sourceIsDirty;

        protected DocumentBase(string path, bool isReadOnly)
        {
            this.path = path;
            this.isReadOnly = isReadOnly;
        }

        public event EventHandler IsDirtyChanged;
        public event EventHandler Renamed;
        public event EventHandler Saved;
        public event CancelEventHandler Saving;

        public IDocumentContainer Container { get; set; }

        public string Path
        {
            get { return this.path; }
            set
            {
                // Setting the same path raises nothing; otherwise Caption is announced too,
                // because it is derived from the path.
                if (this.path == value)
                    return;
                this.path = value;
                this.RaisePropertyChanged("Path");
                this.RaisePropertyChanged("Caption");
                this.OnRenamed(EventArgs.Empty);
            }
        }

        public virtual string Caption
        {
            // A null or empty path gives an empty caption; otherwise the caption is the last
            // segment, e.g. folder/page.xaml gives page.xaml.
            get { return string.IsNullOrEmpty(this.path) ? string.Empty : System.IO.Path.GetFileName(this.path); }
        }

        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
        }

        /// <summary>
        /// Set when the content changed outside the undo history (see SourceChanged).
        /// </summary>
        public bool SourceIsDirty
        {
            get { return this.sourceIsDirty; }
            set
            {
                // Only a real change notifies, so setting the flag to its current value raises no
                // IsDirtyChanged.
                if (this.sourceIsDirty == value)
                    return;
                this.sourceIsDirty = value;
                this.OnIsDirtyChanged(EventArgs.Empty);
            }
        }

        public virtual bool IsDirty
        {
            // Virtual so that a derived document can add other sources of dirtiness; here it is
            // just SourceIsDirty.
            get { return this.sourceIsDirty; }
        }

        public abstract IDocumentView CreateDefaultView();

        public virtual bool Save()
        {
            CancelEventArgs e = new CancelEventArgs(false);
            this.OnSaving(e);
            // A Saving handler that sets Cancel stops the save: the method returns false and the
            // dirty flag stays as it was.
            if (e.Cancel)
                return false;
            // Cleared before Saved is raised, so Saved handlers already see a clean document.
            this.SourceIsDirty = false;
            this.OnSaved(EventArgs.Empty);
            return true;
        }

        public virtual void SourceChanged()
        {
            this.SourceIsDirty = true;
        }

        protected virtual void OnIsDirtyChanged(EventArgs e)
        {
            this.IsDirtyChanged?.Invoke(this, e);
            // The event fires before the property change, so event listeners run first.
            this.RaisePropertyChanged("IsDirty");
        }

        protected virtual void OnRenamed(EventArgs e)
        {
            this.Renamed?.Invoke(this, e);
        }

        protected virtual void OnSaving(CancelEventArgs e)
        {
            this.Saving?.Invoke(this, e);
        }

        protected virtual void OnSaved(EventArgs e)
        {
            this.Saved?.Invoke(this, e);
        }
    }

    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(IDocument document)
        {
            this.Document = document;
        }

        public IDocument Document { get; private set; }
    }

    public sealed class DocumentChangedEventArgs : EventArgs
    {
        public DocumentChangedEventArgs(IDocument oldDocument, IDocument newDocument)
        {
            this.OldDocument = oldDocument;
            this.NewDocument = newDocument;
        }

        public IDocument OldDocument { get; private set; }

        public IDocument NewDocument { get; private set; }
    }

    /// <summary>
    /// The open documents, in the order they were opened.
    /// </summary>
    public interface IDocumentCollection : IReadOnlyList<IDocument>
    {
        bool Contains(IDocument document);
    }

    /// <summary>
    /// The open views, in the order they were opened.
    /// </summary>
    public interface IViewCollection : IReadOnlyList<IView>
    {
        bool Contains(IView view);
    }
}
