using Calretec.Engine.Models;
using Calretec.Imaging.BitmapSources;
using Calretec.Controls;
using Editor.DesignSurface.Tools;
using System.Windows.Input;

namespace Calretec.Engine.Tools.Behaviors;

/// <summary>
/// Tool that places circular clone patches, each copying pixels from a Source circle onto a Center
/// circle of the same radius.
/// </summary>
public class DustBehavior : MaskBaseBehavior<DustInfo, DustInfoViewModel, DustSettings>
{
    public enum Action
    {
        None,
        Create,
        MoveCenter,
        MoveSource,
        ResizeCenter,
        ResizeSource,
    }

    private double _radius = 0.5;
    private double _feather = 0.25;
    private CloneMode _mode;
    private double _opacity = 1;
    private Point _dragStartCenter;
    private double _dragStartRadius;
    private Point _dragStartSource;
    private Action _currentAction;

    public DustBehavior(ToolBehaviorContext toolContext)
        : base(toolContext)
    {
    }

    protected override void OnAttach()
    {
        base.OnAttach();

        ActiveView.Artboard.PanAndZoomChanged += HandlePanAndZoomChanged;
        ActiveView.IsDustAdornerVisible = true;
    }

    protected override void OnDetach()
    {
        // Disable the dust adorner
        ActiveView.IsDustAdornerVisible = false;

        ActiveView.Artboard.PanAndZoomChanged -= HandlePanAndZoomChanged;

        base.OnDetach();
    }

    private void HandlePanAndZoomChanged(object? sender, PanAndZoomChangedEventArgs e)
    {
        PointerPosition = Mouse.GetPosition(ActiveView.Artboard.Content as IInputElement);
        RaisePropertyChanged(nameof(ScaledBrushSize));
    }

    public Action CurrentAction
    {
        get => _currentAction;
        set
        {
            if (_currentAction == value)
                return;

            _currentAction = value;
            RaisePropertyChanged(nameof(CurrentAction));
        }
    }

    private Action HitTestDustInfo(Point point, out DustInfoViewModel? dustInfo)
    {
        // Grab tolerance of 9 screen pixels converted to image pixels, so rims stay equally easy
        // to hit at any zoom; at zoom 3 it is 3 image pixels.
        double delta = 9 / ActiveView.ZoomFactor;

        // The selected patch is tested first, and its source circle before its center, so it wins
        // over any overlapping patch.
        if (SelectedItem is not null)
        {
            double distanceToSource = point.Distance(SelectedItem.Source);
            // Rim checks come before the inside checks, so a point near the edge resizes rather
            // than moves.
            if (Math.Abs(distanceToSource - SelectedItem.Radius) < delta)
            {
                dustInfo = SelectedItem;
                return Action.ResizeSource;
            }

            if (distanceToSource < SelectedItem.Radius)
            {
                dustInfo = SelectedItem;
                return Action.MoveSource;
            }

            double distanceToCenter = point.Distance(SelectedItem.Center);
            if (Math.Abs(distanceToCenter - SelectedItem.Radius) < delta)
            {
                dustInfo = SelectedItem;
                return Action.ResizeCenter;
            }

            if (distanceToCenter < SelectedItem.Radius)
            {
                dustInfo = SelectedItem;
                return Action.MoveCenter;
            }
        }

        // Unselected patches expose only their center circle, so their source can never be grabbed
        // until they are selected.
        foreach (DustInfoViewModel dust in Masks)
        {
            if (dust == SelectedItem)
                continue;

            double distanceToCenter = point.Distance(dust.Center);
            if (Math.Abs(distanceToCenter - dust.Radius) < delta)
            {
                dustInfo = dust;
                return Action.ResizeCenter;
            }
            if (distanceToCenter < dust.Radius)
            {
                dustInfo = dust;
                return Action.MoveCenter;
            }
        }

        // Clicks that miss every patch create a new one, but only inside the image bounds;
        // anywhere else yields None.
        dustInfo = null;

        // Create new dust info
        if (new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight).Contains(point))
        {
            return Action.Create;
        }

        return Action.None;
    }

    private Point FindRandomPoint(Point center, double radius, double outerGap)
    {
        // Floor of 2 pixels keeps the trial square from collapsing for tiny radii.
        radius = Math.Max(2, radius);

        Int32Rect bounds = new(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight);
        Random random = new();
        Point point = center;
        bool intersects = false;
        int attempts = 0;
        // Loops until a candidate's bounding square lies fully inside the image, giving up after a
        // bounded number of tries if no such spot exists, e.g. a patch wider than the image.
        while (!intersects && attempts++ < 1000)
        {
            // Random direction scaled to two radii plus the gap, so the source circle sits just
            // clear of the center circle; radius 10 and gap 5 give distance 25.
            Vector vector = new((random.NextDouble() - 0.5) * 2, (random.NextDouble() - 0.5) * 2);
            vector.Normalize();
            vector *= radius * 2 + outerGap;
            point = center + vector;

            Int32Rect rect = new Rect(point.X - radius, point.Y - radius, radius * 2, radius * 2).AsInt32RectRoundOut();
            // The intersection equals the rounded square only when the square lies wholly within
            // the bounds.
            intersects = rect.Intersect(bounds) == rect;
        }
        return intersects ? point : center;
    }

    protected override bool OnButtonDown(Point pointerPosition, int clickCount)
    {
        PointerPosition = pointerPosition;

        CurrentAction = HitTestDustInfo(pointerPosition, out var dustInfo);

        if (CurrentAction == Action.Create)
        {
            Point source = FindRandomPoint(pointerPosition, DustRadiusRelativeToAbsolute(Radius), 5);

            // The new patch is assumed to be appended last in Masks.
            OnCreate(null);
            dustInfo = Masks.Last();
            dustInfo.Model.Opacity = Opacity;
            dustInfo.Model.Mode = Mode;
            dustInfo.Model.Feather = Feather;
            dustInfo.Model.Radius = Radius;
            // Model stores normalized positions, so the pixel positions are converted before
            // storing.
            dustInfo.Model.Center = PointToNormalizedPoint(pointerPosition);
            dustInfo.Model.Source = PointToNormalizedPoint(source);
        }
        else if (CurrentAction == Action.MoveCenter || CurrentAction == Action.ResizeCenter)
        {
            // Only center actions change the selection; source actions already act on the
            // selected item.
            Select(dustInfo);
        }

        // Drag offsets are applied to these start values rather than accumulated per event, so
        // rounding does not drift.
        if (dustInfo is not null)
        {
            _dragStartCenter = dustInfo.Center;
            _dragStartRadius = dustInfo.Radius;
            _dragStartSource = dustInfo.Source;
        }

        IsHoverDustInfo = SelectedItem != null;

        return base.OnButtonDown(pointerPosition, clickCount);
    }

    protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
    {
        PointerPosition = dragCurrentPosition;

        // With nothing selected, a drag falls back to the base behavior.
        if (SelectedItem is null)
            return base.OnDrag(dragStartPosition, dragCurrentPosition);

        bool isSourceAction = CurrentAction == Action.MoveSource || CurrentAction == Action.ResizeSource;
        if (CurrentAction == Action.MoveSource || CurrentAction == Action.MoveCenter)
        {
            Vector delta = dragCurrentPosition - dragStartPosition;
            if (isSourceAction)
                SelectedItem.Source = _dragStartSource + delta;
            else
                SelectedItem.Center = _dragStartCenter + delta;
        }
        else if (CurrentAction == Action.ResizeSource || CurrentAction == Action.ResizeCenter)
        {
            Point position = isSourceAction ? _dragStartSource : _dragStartCenter;
            double startDistance = dragStartPosition.Distance(position);
            // Radius follows the change in pointer distance from the circle's anchor, clamped
            // between 1 pixel and the absolute value of relative radius 1.
            SelectedItem.Radius = (_dragStartRadius + (dragCurrentPosition.Distance(position) - startDistance)).Clamp(1, DustRadiusRelativeToAbsolute(1));
        }

        return true;
    }

    protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        CurrentAction = Action.None;
        return base.OnDragEnd(dragStartPosition, dragEndPosition);
    }

    protected override bool OnClickEnd(Point pointerPosition, int clickCount)
    {
        CurrentAction = Action.None;
        return base.OnClickEnd(pointerPosition, clickCount);
    }

    protected override bool OnMouseWheel(Point pointerPosition, int delta)
    {
        PointerPosition = pointerPosition;
        // Ctrl+wheel steps the relative radius by 0.01 within 0.01 to 1; at a limit the event goes
        // to the base handler.
        if (IsControlDown)
        {
            if (delta > 0 && Radius < 1)
            {
                Radius = Math.Min(Radius + 0.01, 1);
                return true;
            }
            if (delta < 0 && Radius > 0.01)
            {
                Radius = Math.Max(Radius - 0.01, 0.01);
                return true;
            }
        }
        return base.OnMouseWheel(pointerPosition, delta);
    }

    protected override bool OnHover(Point pointerPosition)
    {
        PointerPosition = pointerPosition;

        Action action = HitTestDustInfo(pointerPosition, out var dustInfo);
        // Hovering an unselected patch reports at most MoveCenter or ResizeCenter, matching the
        // hit test.
        HoverItem = dustInfo;

        if (dustInfo is not null)
        {
            switch (action)
            {
                case Action.MoveCenter:
                case Action.MoveSource:
                    Cursor = IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab;
                    break;
                case Action.ResizeCenter:
                    // Resize cursor is oriented along the vector from the circle's center to the
                    // pointer.
                    Cursor = OtherCursors.GetSize(pointerPosition - dustInfo.Center);
                    break;
                case Action.ResizeSource:
                    Cursor = OtherCursors.GetSize(pointerPosition - dustInfo.Source);
                    break;
            }
        }
        else
        {
            // Cross cursor only where a click would create a patch; outside the image the cursor
            // is cleared.
            Cursor = action == Action.Create ? Cursors.Cross : null;
        }

        IsHoverDustInfo = dustInfo != null;

        return true;
    }

    protected override bool OnHoverExit()
    {
        PointerPosition = null;
        HoverItem = null;
        Cursor = null;

        IsHoverDustInfo = false;
        return base.OnHoverExit();
    }

    /// <summary>
    /// Backing field for IsHoverDustInfo despite its name.
    /// </summary>
    private bool _isToolbarTooltipOpen;

    public bool IsHoverDustInfo
    {
        get => _isToolbarTooltipOpen;
        set
        {
            if (_isToolbarTooltipOpen == value)
                return;

            _isToolbarTooltipOpen = value;
            RaisePropertyChanged(nameof(IsHoverDustInfo));
        }
    }

    /// <summary>
    /// Relative radius shared with the selected patch's model; setting it also resizes that patch.
    /// </summary>
    public double Radius
    {
        get => _radius;
        set
        {
            if (_radius == value)
                return;

            _radius = value;
            RaisePropertyChanged(nameof(Radius));
            RaisePropertyChanged(nameof(ScaledBrushSize));

            if (SelectedItem is null)
                return;

            SelectedItem.Model.Radius = value;
        }
    }

    /// <summary>
    /// Brush diameter in screen pixels, used for the pointer preview; refreshed on pan or zoom.
    /// </summary>
    public double ScaledBrushSize => DustRadiusRelativeToAbsolute(Radius) * 2 * ActiveView.ZoomFactor;

    public CloneMode Mode
    {
        get => _mode;
        set
        {
            if (_mode == value)
                return;

            _mode = value;
            RaisePropertyChanged(nameof(Mode));

            if (SelectedItem is null)
                return;

            SelectedItem.Mode = value;
        }
    }

    public double Opacity
    {
        get => _opacity;
        set
        {
            if (_opacity == value)
                return;

            _opacity = value;
            RaisePropertyChanged(nameof(Opacity));

            if (SelectedItem is null)
                return;

            SelectedItem.Opacity = value;
        }
    }

    public double Feather
    {
        get => _feather;
        set
        {
            if (_feather == value)
                return;

            _feather = value;
            RaisePropertyChanged(nameof(Feather));

            if (SelectedItem is null)
                return;

            SelectedItem.Feather = value;
        }
    }
}

/// <summary>
/// Exposes a DustInfo in image pixels while the model keeps normalized values, converting through
/// the owning behavior.
/// </summary>
public class DustInfoViewModel : LayerInfoViewModel<DustInfo>
{
    private readonly DustBehavior _behavior;

    public DustInfoViewModel(DustBehavior behavior, DustInfo model) : base(model)
    {
        _behavior = behavior;
    }

    public Point Center
    {
        get => _behavior.NormalizedPointToPoint(Model.Center);
        set
        {
            // Comparison is made in pixel space, so a value that converts to the same point skips
            // the model write.
            if (Center == value)
                return;

            Model.Center = _behavior.PointToNormalizedPoint(value);
        }
    }

    public Point Source
    {
        get => _behavior.NormalizedPointToPoint(Model.Source);
        set
        {
            if (Source == value)
                return;

            Model.Source = _behavior.PointToNormalizedPoint(value);
        }
    }

    public double Radius
    {
        get => _behavior.DustRadiusRelativeToAbsolute(Model.Radius);
        set
        {
            if (Radius == value)
                return;

            Model.Radius = _behavior.DustRadiusAbsoluteToRelative(value);
        }
    }

    public double Opacity
    {
        get => Model.Opacity;
        set
        {
            if (Opacity == value)
                return;

            Model.Opacity = value;
        }
    }

    public CloneMode Mode
    {
        get => Model.Mode;
        set
        {
            if (Mode == value)
                return;

            Model.Mode = value;
        }
    }

    public double Feather
    {
        get => Model.Feather;
        set
        {
            if (Feather == value)
                return;

            Model.Feather = value;
        }
    }
}
