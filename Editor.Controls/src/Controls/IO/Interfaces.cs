/*
 * Contracts for objects that report disposal through a Disposed event and two state flags, for
 * selection sets exposing count, emptiness, a primary item and a read-only list, and for helpers
 * that supply a name and undo text.
 */
using System;
using System.Collections.ObjectModel;

namespace Calretec.Controls.IO
{
    public interface IDisposableEx : IDisposable
    {
        event EventHandler Disposed;

        bool IsDisposing { get; }
        bool IsDisposed { get; }
    }

    public interface ISelectionSet
    {
        bool IsExclusive { get; }
    }

    public interface ISelectionSetNamingHelper
    {
        string GetUndoString(object obj);

        string Name { get; }
    }

    public interface ISelectionSet<T>
    {
        int Count { get; }
        bool IsEmpty { get; }
        T PrimarySelection { get; }
        ReadOnlyCollection<T> Selection { get; }
    }
}
