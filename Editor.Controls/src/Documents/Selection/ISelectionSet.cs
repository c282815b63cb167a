/*
 * Generic selection set that, unlike its namesakes in other namespaces, also raises events before
 * and after the whole selection or the primary item changes.
 */
using System;
using System.Collections.ObjectModel;

namespace Calretec.Documents.Selection
{
    public interface ISelectionSet<T>
    {
        event EventHandler SelectionChanging;
        event EventHandler SelectionChanged;
        event EventHandler PrimarySelectionChanging;
        event EventHandler PrimarySelectionChanged;

        int Count { get; }
        bool IsEmpty { get; }
        T PrimarySelection { get; }
        ReadOnlyCollection<T> Selection { get; }
    }
}
