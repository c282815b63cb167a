/*
 * Document and view contracts. A document tracks dirty and read-only state, saves itself and
 * creates its default view. A document service and a view service each open and close items, hold
 * an active item and raise events around changes. A container is told when a save begins and
 * whether it succeeded.
 */
using System;
using System.ComponentModel;

namespace Calretec.Documents
{
    /// <summary>
    /// This delegate is distinct from System.ComponentModel.CancelEventHandler even though it takes
    /// the same CancelEventArgs, so the two cannot be used in place of each other.
    /// </summary>
    public delegate void CancelEventHandler(object sender, CancelEventArgs e);

    public delegate void DocumentChangedEventHandler(object sender, DocumentChangedEventArgs e);

    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

    public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

    public delegate void ViewEventHandler(object sender, ViewEventArgs e);

    public interface IDocument : INotifyPropertyChanged, IDisposable
    {
        event EventHandler IsDirtyChanged;
        event EventHandler Renamed;
        event EventHandler Saved;
        /// <summary>
        /// Subscribers receive a CancelEventArgs whose Cancel flag they can set.
        /// </summary>
        event CancelEventHandler Saving;

        IDocumentView CreateDefaultView();
        bool Save();
        void SourceChanged();

        string Caption { get; }
        string Path { get; }
        bool IsDirty { get; }
        bool IsReadOnly { get; }
    }

    public interface IDocumentContainer
    {
        void BeginDocumentSave(IDocument document);
        void DocumentSaveCompleted(IDocument document, bool saveSucceeded);
    }

    public interface IDocumentService
    {
        event DocumentChangedEventHandler ActiveDocumentChanged;
        event DocumentChangedEventHandler ActiveDocumentChanging;
        event DocumentEventHandler DocumentClosed;
        event DocumentEventHandler DocumentOpened;

        void CloseDocument(IDocument document);
        void OpenDocument(IDocument document);

        IDocument ActiveDocument { get; set; }
        IDocumentCollection Documents { get; }
    }

    /// <summary>
    /// Adds only the owning Document to IView, and restates INotifyPropertyChanged and IDisposable,
    /// which IView already declares.
    /// </summary>
    public interface IDocumentView : IView, INotifyPropertyChanged, IDisposable
    {
        IDocument Document { get; }
    }

    public interface IView : INotifyPropertyChanged, IDisposable
    {
        void Activated();
        void Deactivated();
        void Deactivating();
        void Initialize();
        void ReturnFocus();

        object ActiveEditor { get; }
        string Caption { get; }
        bool IsDirty { get; }
        string TabToolTip { get; }
    }

    public interface IViewService
    {
        event ViewChangedEventHandler ActiveViewChanged;
        event ViewChangedEventHandler ActiveViewChanging;
        event ViewEventHandler ViewClosed;
        event ViewEventHandler ViewOpened;

        void CloseView(IView view, bool closeDocument);
        void OpenView(IView view);

        IView ActiveView { get; set; }
        IView ActiveView2 { get; set; }
        IViewCollection Views { get; }
    }
}
