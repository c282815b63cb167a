/*
 * Lets the user draw and edit polyline mask shapes on the active view with the pointer. Each press
 * is classified by BehaviorAction into an Action, and the drag and release handlers act on that
 * Action. The press also snapshots the hit item's points, start point and radius, so drags are
 * applied as offsets from that snapshot instead of adding up. Creating a shape opens a
 * settings-change batch on the view model, and the drag-end or click-end handler closes it.
 * Feather, IsFilled and IsClosed are stored on the tool and pushed to the selected item.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors;

public class GeometryFilterBehavior(ToolBehaviorContext toolContext) : AdjustmentsMaskBaseBehavior<GeometryFilterInfo, GeometryFilterInfoViewModel, GeometryFilterSettings>(toolContext)
{
    private double feather = 0.5;
    private bool isFilled = true;
    private HandleHelper? handleHelper = new();
    private Point initialStartPoint;
    /// <summary>
    /// Snapshot of the item's points taken at button down; Move and MovePoint drags rebuild the
    /// points from it plus the total drag delta.
    /// </summary>
    private Point[]? initialPoints;
    private double initialRadius;
    /// <summary>
    /// Index of the vertex being dragged in MovePoint; it is -1 when the press hit no vertex.
    /// </summary>
    private int pointIndex = default;
    private GeometryFilterBehavior.Action currentAction = default;
    private bool isHoverGeometryFilterInfo = default;
    private bool isClosed = default;

    public enum Action
    {
        None,
        Create,
        Select,
        Move,
        MovePoint,
        Append,
        Close,
    }

    protected override void OnAttach()
    {
        base.OnAttach();
        HoverItem = null;
        // The geometry filter adorner is shown only while this behavior is attached, and OnDetach
        // hides it again.
        ActiveView.IsGeometryFilterAdornerVisible = true;
    }

    protected override void OnDetach()
    {
        base.OnDetach();
        ActiveView.IsGeometryFilterAdornerVisible = false;
    }

    public Action CurrentAction
    {
        get => currentAction;
        set
        {
            if (currentAction == value)
            {
                return;
            }
            currentAction = value;
            RaisePropertyChanged(nameof(CurrentAction));
        }
    }

    /// <summary>
    /// Hit-tests a point and picks an action by priority: a vertex of the selected item, then its
    /// body, then another mask's start point, then appending to the selected open shape, and last
    /// creating a new shape inside the image. item receives the mask involved, and index receives
    /// the nearest vertex within tolerance or -1.
    /// </summary>
    private Action BehaviorAction(Point point, out GeometryFilterInfoViewModel? item, out int index)
    {
        const int TOLERANCE = 9;

        // Converts 9 screen pixels to view units, for example 4.5 at zoom factor 2, so hit areas
        // keep the same on-screen size at any zoom.
        double tolerance = TOLERANCE / ActiveView.ZoomFactor;

        index = -1;
        if (SelectedItem is not null)
        {
            item = SelectedItem;
            var points = item.Points;
            // Starts at the tolerance so only vertices closer than it qualify; the strict
            // comparison keeps the first of several equally near vertices.
            double distance = tolerance;
            for (int i = 0; i < points.Length; i++)
            {
                var dist = point.Distance(points[i]);
                if (dist < distance)
                {
                    distance = dist;
                    index = i;
                }
            }
            // Hitting the first vertex of an open shape closes the shape instead of dragging that
            // vertex.
            if (index == 0 && !item.IsClosed)
            {
                return Action.Close;
            }
            if (index is not -1)
            {
                return Action.MovePoint;
            }

            if (item.Contains(point, tolerance))
            {
                return Action.Move;
            }
        }

        // Other masks can be picked only by their start point.
        foreach (var candidate in Masks)
        {
            if (candidate != SelectedItem && candidate.StartPoint.Distance(point) < tolerance)
            {
                item = candidate;
                return Action.Select;
            }
        }

        // A press anywhere else while an open shape is selected extends that shape.
        if (SelectedItem is not null && !SelectedItem.IsClosed)
        {
            item = SelectedItem;
            return Action.Append;
        }

        item = null;
        // New shapes start only inside the image's pixel bounds; a press outside them does
        // nothing.
        Rect bounds = new(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight);
        if (bounds.Contains(point))
        {
            return Action.Create;
        }
        return Action.None;
    }

    protected override bool OnButtonDown(Point pointerPosition, int clickCount)
    {
        PointerPosition = pointerPosition;

        // pointIndex receives the hit vertex here, and OnDrag reads it later.
        CurrentAction = BehaviorAction(pointerPosition, out var item, out pointIndex);

        if (CurrentAction is Action.Create)
        {
            Point normalized = PointToNormalizedPoint(pointerPosition);

            // The batch opened here stays open through the drag and is closed by OnDragEnd or
            // OnClickEnd.
            ActiveViewModel.BeginSettingsChanges(nameof(OnButtonDown));

            OnCreate(null);

            // The new mask is taken as the last entry in Masks and reset to a single point with
            // radius 10, which the Create drag then resizes.
            item = Masks.Last();
            item.Model.Points = [normalized];
            item.Radius = 10;
        }
        else if (CurrentAction is Action.Append)
        {
            SelectedItem!.Model.LineTo(PointToNormalizedPoint(pointerPosition));
            // The new vertex becomes the drag target, so the same press can also position it.
            pointIndex = SelectedItem.Model.Points.Length - 1;
            CurrentAction = Action.MovePoint;
        }
        else if (CurrentAction is Action.Close)
        {
            SelectedItem!.IsClosed = true;
        }
        else if (CurrentAction is Action.Select)
        {
            Select(item);
        }

        if (item is not null)
        {
            // The points are copied so that drags work from the state at press time.
            initialPoints = [.. item.Points];
            initialStartPoint = item.StartPoint;
            initialRadius = item.Radius;
        }

        IsHoverGeometryFilterInfo = SelectedItem is not null;

        return base.OnButtonDown(pointerPosition, clickCount);
    }

    protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
    {
        PointerPosition = dragCurrentPosition;

        Vector delta = dragCurrentPosition - dragStartPosition;
        if (CurrentAction is Action.Create)
        {
            if (SelectedItem is not null)
            {
                // The radius follows the larger axis of the drag; a delta of (30, -45) gives 45.
                SelectedItem.Radius = Math.Max(Math.Abs(delta.X), Math.Abs(delta.Y));
                return true;
            }
        }
        else if (CurrentAction is Action.Move)
        {
            // Each point is offset from its snapshot by the total delta, so repeated drag events
            // don't accumulate.
            Point[] pts = [.. initialPoints!];
            for (int i = 0; i < pts.Length; i++)
            {
                pts[i] += delta;
            }
            SelectedItem!.Points = pts;
            return true;
        }
        else if (CurrentAction is Action.MovePoint)
        {
            Point[] pts = [.. initialPoints!];
            pts[pointIndex] += delta;
            SelectedItem!.Points = pts;
            return true;
        }

        return base.OnDrag(dragStartPosition, dragCurrentPosition);
    }

    protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        PointerPosition = dragEndPosition;

        // In this class only a Create press opens a batch, so the check avoids ending a batch that
        // was never begun.
        if (ActiveViewModel.IsInSettingsChanges)
        {
            ActiveViewModel.EndSettingsChanges();
        }
        CurrentAction = Action.None;

        return base.OnDragEnd(dragStartPosition, dragEndPosition);
    }

    protected override bool OnClickEnd(Point pointerPosition, int clickCount)
    {
        PointerPosition = pointerPosition;

        if (ActiveViewModel.IsInSettingsChanges)
        {
            ActiveViewModel.EndSettingsChanges();
        }
        CurrentAction = Action.None;

        return base.OnClickEnd(pointerPosition, clickCount);
    }

    protected override bool OnHover(Point pointerPosition)
    {
        PointerPosition = pointerPosition;

        // Hover uses the same classification as a press, so the cursor previews what a click would
        // do.
        var action = BehaviorAction(pointerPosition, out var item, out var _);
        HoverItem = item;

        if (item is not null)
        {
            // For Select, Close or Append on an item, the cursor is left unchanged.
            if (action is Action.Move or Action.MovePoint)
            {
                Cursor = OtherCursors.Grab;
            }
        }
        else
        {
            Cursor = action is Action.Create ? Cursors.Cross : null;
        }
        IsHoverGeometryFilterInfo = item is not null;

        return true;
    }

    protected override bool OnHoverExit()
    {
        HoverItem = null;
        Cursor = null;
        IsHoverGeometryFilterInfo = false;
        return base.OnHoverExit();
    }

    public bool IsHoverGeometryFilterInfo
    {
        get => isHoverGeometryFilterInfo;
        set
        {
            if (isHoverGeometryFilterInfo == value)
            {
                return;
            }
            isHoverGeometryFilterInfo = value;
            RaisePropertyChanged(nameof(IsHoverGeometryFilterInfo));
        }
    }

    public double Feather
    {
        get => feather;
        set
        {
            if (feather == value)
            {
                return;
            }
            feather = value;

            RaisePropertyChanged(nameof(Feather));

            // The value stays on the tool even with no selection, and PasteParameters later writes
            // it into items.
            if (SelectedItem is null)
            {
                return;
            }
            SelectedItem.Feather = value;
        }
    }

    public bool IsFilled
    {
        get => isFilled;
        set
        {
            if (isFilled == value)
            {
                return;
            }
            isFilled = value;

            RaisePropertyChanged(nameof(IsFilled));

            if (SelectedItem is null)
            {
                return;
            }
            SelectedItem.IsFilled = value;
        }
    }

    public bool IsClosed
    {
        get => isClosed;
        set
        {
            if (isClosed == value)
            {
                return;
            }
            isClosed = value;

            RaisePropertyChanged(nameof(IsClosed));

            if (SelectedItem is null)
            {
                return;
            }
            SelectedItem.IsClosed = value;
        }
    }

    /// <summary>
    /// Reads the item's shape options into the tool. Because these setters forward to SelectedItem,
    /// the values also reach the selected item when one is set.
    /// </summary>
    protected override void CopyParameters(GeometryFilterInfoViewModel src)
    {
        base.CopyParameters(src);

        Feather = src.Feather;
        IsClosed = src.IsClosed;
        IsFilled = src.IsFilled;
    }

    /// <summary>
    /// Writes the tool's stored options into the item, the reverse of CopyParameters.
    /// </summary>
    protected override void PasteParameters(GeometryFilterInfoViewModel dst)
    {
        base.PasteParameters(dst);

        dst.Feather = Feather;
        dst.IsClosed = IsClosed;
        dst.IsFilled = IsFilled;
    }
}
