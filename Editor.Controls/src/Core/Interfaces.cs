/*
 * Core editor contracts for disposal tracking and for edit transactions that collect undo units
 * and end in Commit or Cancel. A factory opens these transactions from a description and,
 * optionally, hidden and document-change flags and a transaction type. The file also declares
 * selection sets and result codes for opening a URL.
 */
using System;
using System.Collections.ObjectModel;
using Calretec.Core.Undo;

namespace Calretec.Core
{
    /// <summary>
    /// Same contract as the one in Calretec.Controls.IO but declared as a separate type, so the two
    /// cannot be used in place of each other.
    /// </summary>
    public interface IDisposableEx : IDisposable
    {
        event EventHandler Disposed;

        bool IsDisposing { get; }
        bool IsDisposed { get; }
    }

    public interface ISceneEditTransaction : IDisposable
    {
        /// <summary>
        /// Commit and Cancel both default notifyDocument to true, so a caller that omits the
        /// argument gets the notifying form.
        /// </summary>
        void Commit(bool notifyDocument = true);
        void Cancel(bool notifyDocument = true);
        void Update();
        void AddUndoUnit(IUndoUnit undoUnit);
    }

    public interface ISceneEditTransactionFactory
    {
        bool IsUndoTargetReadOnly { get; }
        bool IsUndoingOrRedoing { get; }

        ISceneEditTransaction CreateEditTransaction(string description);
        /// <summary>
        /// The shorter overloads leave hidden, documentChange and the transaction type for the
        /// implementation to choose.
        /// </summary>
        ISceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange);
        ISceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange, SceneEditTransactionType transactionType);
    }

    /// <summary>
    /// These selection interfaces are separate types from their namesakes in Calretec.Controls.IO
    /// and Calretec.Documents.Selection, even where the members match.
    /// </summary>
    public interface ISelectionSet
    {
        bool IsExclusive { get; }
    }

    public interface ISelectionSet<T>
    {
        int Count { get; }
        bool IsEmpty { get; }
        T PrimarySelection { get; }
        ReadOnlyCollection<T> Selection { get; }
    }

    public enum OpenUrlResult
    {
        Success = 0,
        Win32NoBrowser = 1,
        Win32Other = 2,
        ForceIExplore = 3,
    }

    public enum SceneEditTransactionType
    {
        Normal = 0,
        AutoCommitting = 1,
        AutoCancelling = 2,
        NestedInAutoClosing = 3,
        AssetAdd = 4,
        DesignSurfaceUndoUnit = 5,
        Full = 6,
        PhotomontageUndoTransaction = 7,
        Promoted = 8,
        UserDocumentChange = 9,
    }
}
