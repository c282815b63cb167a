/*
 * Internal contracts used only inside the controls assembly. They cover a flag for intermediate
 * views, a draggable thumb that exposes WPF's drag started, delta and completed events plus
 * cancel, a state-passing callback, and a refresh hook. They also define a scroll viewer surface
 * with offsets, scroll bars, snap points and zoom, and a minimal non-generic enumerator pair.
 * Because they are internal, code outside the assembly cannot implement or call them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Calretec.Controls
{
    internal interface IIntermediateView
    {
        bool IsIntermediate { get; }
    }

    internal interface IThumb
    {
        /// <summary>
        /// Drag events use WPF's Primitives delegates, so handlers receive the standard
        /// DragStarted, DragDelta and DragCompleted event args.
        /// </summary>
        bool IsDragging { get; }

        event DragCompletedEventHandler DragCompleted;

        event DragDeltaEventHandler DragDelta;

        event DragStartedEventHandler DragStarted;

        void CancelDrag();
    }

    internal delegate void ObjectCallback(object state);

    internal interface IRefreshable
    {
        void Refresh();
    }

    /// <summary>
    /// Offsets, extents, viewport sizes and ZoomFactor are read-only here. Position and zoom change
    /// only through ScrollToHorizontalOffset, ScrollToVerticalOffset and ZoomToFactor.
    /// ZoomSnapPoints is get-only, so its entries are edited in place.
    /// </summary>
    internal interface IScrollViewer
    {
        bool BringIntoViewOnFocusChange { get; set; }

        Visibility ComputedHorizontalScrollBarVisibility { get; }

        Visibility ComputedVerticalScrollBarVisibility { get; }

        double ExtentHeight { get; }

        double ExtentWidth { get; }

        double HorizontalOffset { get; }

        ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        ScrollMode HorizontalScrollMode { get; set; }

        SnapPointsAlignment HorizontalSnapPointsAlignment { get; set; }

        SnapPointsType HorizontalSnapPointsType { get; set; }

        bool IsDeferredScrollingEnabled { get; set; }

        bool IsHorizontalRailEnabled { get; set; }

        bool IsHorizontalScrollChainingEnabled { get; set; }

        bool IsScrollInertiaEnabled { get; set; }

        bool IsVerticalRailEnabled { get; set; }

        bool IsVerticalScrollChainingEnabled { get; set; }

        bool IsZoomChainingEnabled { get; set; }

        bool IsZoomInertiaEnabled { get; set; }

        double MaxZoomFactor { get; set; }

        double MinZoomFactor { get; set; }

        double ScrollableHeight { get; }

        double ScrollableWidth { get; }

        double VerticalOffset { get; }

        ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        ScrollMode VerticalScrollMode { get; set; }

        SnapPointsAlignment VerticalSnapPointsAlignment { get; set; }

        SnapPointsType VerticalSnapPointsType { get; set; }

        double ViewportHeight { get; }

        double ViewportWidth { get; }

        double ZoomFactor { get; }

        ZoomMode ZoomMode { get; set; }

        IList<double> ZoomSnapPoints { get; }

        SnapPointsType ZoomSnapPointsType { get; set; }

        event EventHandler<ScrollViewerViewChangedEventArgs> ViewChanged;

        void ScrollToHorizontalOffset(double offset);

        void ScrollToVerticalOffset(double offset);

        void ZoomToFactor(double factor);

        void InvalidateScrollInfo();
    }

    /// <summary>
    /// Mirrors the non-generic IEnumerator members, but it is a separate type, so APIs that require
    /// IEnumerable, such as LINQ, cannot take it directly.
    /// </summary>
    internal interface ISimpleEnumerator
    {
        bool MoveNext();

        object Current { get; }

        void Reset();
    }

    internal interface ISimpleEnumerable
    {
        ISimpleEnumerator GetEnumerator();
    }
}
