/*
 * Turns pointer, wheel and key input into GrabCut masks drawn over the active image: lasso and
 * rectangle regions, and foreground, background or clear brush strokes. OnButtonDown hit-tests the
 * point to pick an Action and opens a settings change. OnDrag then grows the shape or moves the
 * selected mask. OnDragEnd or OnClickEnd commits or discards the change and resets CurrentAction
 * to None. GrabCutShapeInfoViewModel is the per-mask companion; it converts between the masks'
 * normalized points and the behavior's coordinates. Most view settings are pass-through properties
 * over ActiveViewModel that raise their own change notification only when the value really
 * changes.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;
using Calretec.Engine.ViewModels;
using Calretec.Imaging.BitmapSources;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Key = System.Windows.Input.Key;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors;

public class GrabCutBehavior(ToolBehaviorContext toolContext) :

    MaskBaseBehavior<GrabCutShapeInfo, GrabCutShapeInfoViewModel, GrabCutSettings>(toolContext)
{
    public static readonly double CloseDistance = 3;

    /// <summary>
    /// Precomputed as 3 × 3 = 9, so squared distances can be compared against it without taking a
    /// square root.
    /// </summary>
    public static readonly double CloseDistanceSquared = CloseDistance * CloseDistance;

    /// <summary>
    /// Divided by ActiveView.ZoomFactor in OnDragEnd before simplifying a lasso, so at zoom 2 the
    /// tolerance is 5 units.
    /// </summary>
    public static readonly double FittingDistanceTolerance = 10;
    /// <summary>
    /// Snapshot of the hit item's points, taken in OnButtonDown; a Move drag offsets this snapshot,
    /// not the live points.
    /// </summary>
    private Point[]? mCurrentPoints;
    private bool mIsHover;
    private Action mCurrentAction;

    /// <summary>
    /// Lasso mode stores the sampled pointer positions here. Rectangle mode stores exactly two
    /// points: the start corner and the current corner.
    /// </summary>
    internal PointCollection? mLasso;

    /// <summary>
    /// These are static, so the brush size and draw mode are shared by every instance and carry
    /// over when the tool is attached again.
    /// </summary>
    private static double mBrushSize = 0.15;
    private static GrabCutDrawMode mDrawMode = GrabCutDrawMode.BackgroundBrush;

    /// <summary>
    /// Created in OnButtonDown for brush modes; during a drag it turns pointer positions into
    /// segments that are appended to the new stroke.
    /// </summary>
    private BrushStroke? mBrushStroke;
    private bool mIsHoverGrabCutStrokeInfo;
    private bool mIsMasking;
    private bool mCanEdit;

    protected override void CopyParameters(GrabCutShapeInfoViewModel src)
    {
        base.CopyParameters(src);
    }

    protected override void PasteParameters(GrabCutShapeInfoViewModel dst)
    {
        base.PasteParameters(dst);
    }

    public override bool IsIdentity => base.IsIdentity;

    protected override void OnAttach()
    {
        base.OnAttach();

        ActiveView.IsGrabCutAdornerVisible = true;
        ActiveViewModel.IsInTool = true;
    }

    /// <summary>
    /// Undoes OnAttach in reverse order, with the base detach called last.
    /// </summary>
    protected override void OnDetach()
    {
        ActiveViewModel.IsInTool = false;
        ActiveView.IsGrabCutAdornerVisible = false;

        base.OnDetach();
    }

    public bool IsHover
    {
        get => mIsHover;
        set => SetAndRaisePropertyChanged(ref mIsHover, value);
    }

    public enum Action { None, Create, Append, Select, Move }

    public Action CurrentAction
    {
        get => mCurrentAction;
        set
        {
            if (mCurrentAction == value)
                return;

            mCurrentAction = value;

            RaisePropertyChanged(nameof(CurrentAction));
        }
    }

    /// <summary>
    /// Without CanEdit, no existing mask can be hit, and only Create or None is returned. With it,
    /// the selected item wins (Move), then the other masks (Select). Create is returned when the
    /// point lies in the image bounds grown by half the brush size. For example, on a 100×50 image
    /// with a half size of 5, the test rectangle is (-5, -5, 110, 60).
    /// </summary>
    private Action HitTest(Point point, out GrabCutShapeInfoViewModel? item)
    {
        if (CanEdit)
        {
            // Check for selected item
            if (SelectedItem != null &&
                SelectedItem.HitTest(point))
            {
                item = SelectedItem;

                return Action.Move;
            }

            // Check for item under point
            foreach (var i in Masks.Reverse())
            {
                if (i != SelectedItem &&
                    i.HitTest(point))
                {
                    item = i;

                    return Action.Select;
                }
            }
        }

        item = null;

        double half = BrushSizeHalf();
        Rect rect = new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight);

        rect.Inflate(half, half);

        if (rect.Contains(point))
            return Action.Create;

        return Action.None;
    }

    /// <summary>
    /// Same relative-to-viewport conversion as BrushRadiusRelativeToViewport, but divided by the
    /// artboard DPI scale instead of the zoom factor.
    /// </summary>
    public double ScaledBrushSize => BrushSizeRelativeToViewportMin(BrushSize) / ActiveView.Artboard.DpiScale;

    internal double BrushRadiusRelativeToViewport()
    {
        return BrushSizeRelativeToViewportMin(BrushSize) / ActiveView.ZoomFactor;
    }

    /// <summary>
    /// Half the brush size in the same zoom-divided units. It is used for hit and hover bounds and
    /// as the stroke half-width.
    /// </summary>
    internal double BrushSizeHalf()
    {
        return BrushSizeRelativeToViewportMin(BrushSize * 0.5) / ActiveView.ZoomFactor;
    }

    /// <summary>
    /// Sets CurrentAction for the whole gesture. Lasso and rectangle only collect points here and
    /// create their mask at drag end. Brush modes create the stroke mask right away, so it can grow
    /// while dragging.
    /// </summary>
    protected override bool OnButtonDown(Point pointerPosition, int clickCount)
    {
        PointerPosition = pointerPosition;

        CurrentAction = HitTest(pointerPosition, out var item);

        if (CurrentAction == Action.Create)
        {
            Point normalizedPoint = PointToNormalizedPoint(pointerPosition);

            // Every Create opens a settings change here. It is closed by EndSettingsChanges in
            // OnDragEnd or OnClickEnd.
            ActiveViewModel.BeginSettingsChanges("Create Mask");

            if (DrawMode == GrabCutDrawMode.Lasso ||
                DrawMode == GrabCutDrawMode.Rectangle)
            {
                OnClear(null);

                if (DrawMode == GrabCutDrawMode.Lasso)
                {
                    mLasso = new PointCollection();
                    mLasso.Add(pointerPosition);
                }
                else
                {
                    // Rectangle
                    mLasso = new PointCollection();
                    // Two identical points, so OnDrag can overwrite index 1 with the moving
                    // corner.
                    mLasso.Add(pointerPosition);
                    mLasso.Add(pointerPosition);
                }
            }
            else
            {
                // The code treats the last entry of Masks as the mask OnCreate just added.
                OnCreate(null);

                item = Masks.Last();

                item.Model.Shape = GrabCutShapeType.Stroke;
                // The brush's draw mode is stored as its integer value, so the mask records which
                // brush painted it.
                item.Model.Value = (int)DrawMode;
                item.Model.Points = [normalizedPoint];
                item.BrushSize = BrushRadiusRelativeToViewport();

                double halfBrushWidth = BrushSizeHalf();

                // Initiate stroke
                mBrushStroke = new BrushStroke(halfBrushWidth, 0, 0.25);
                mBrushStroke.Begin(pointerPosition);
            }
        }
        else if (CurrentAction == Action.Select)
        {
            Select(item!);
        }

        // Taken for every hit item, so a later Move drag has a fixed base to offset from.
        if (item != null)
            mCurrentPoints = item.Points;

        // After a click, the stroke info stays shown whenever something is selected.
        IsHoverGrabCutStrokeInfo = SelectedItem != null;

        return base.OnButtonDown(pointerPosition, clickCount);
    }

    private Rect MaskBounds()
    {
        return new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight);
    }

    /// <summary>
    /// In brush modes, the bounds grow by half the brush size. Hover then stays true while any part
    /// of the brush circle still overlaps the image.
    /// </summary>
    private Rect AddHoverThicknessOffset()
    {
        return IsBrushMode() ? MaskBounds().Inflate(new Thickness(BrushSizeHalf())) : MaskBounds();
    }

    private bool IsBrushMode()
    {
        return DrawMode == GrabCutDrawMode.BackgroundBrush
            || DrawMode == GrabCutDrawMode.ForegroundBrush
            || DrawMode == GrabCutDrawMode.ClearBrush;
    }

    /// <summary>
    /// During Create with a selected mask, the drag reshapes it: a rectangle spans from the drag
    /// start to the current point, and any other shape gets the newest stroke segment. Without a
    /// selection, the drag only updates mLasso.
    /// </summary>
    protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
    {
        IsHover = AddHoverThicknessOffset().Contains(dragCurrentPosition);

        PointerPosition = dragCurrentPosition;

        if (CurrentAction == Action.Create)
        {
            if (SelectedItem != null)
            {
                if (SelectedItem.Shape == GrabCutShapeType.Rectangle)
                {
                    // RectShape
                    SelectedItem.Rect(new Rect(dragStartPosition, dragCurrentPosition));
                }
                else
                {
                    // LineShape
                    var segments = mBrushStroke!.Append(dragCurrentPosition);

                    // Only the last segment returned by Append is added; when none is returned,
                    // the stroke is left as it is.
                    if (segments.Count > 0)
                        SelectedItem.Append(segments.Last());
                }

                return true;
            }

            if (DrawMode == GrabCutDrawMode.Rectangle)
                mLasso![1] = dragCurrentPosition;
            else if (mLasso!.Last().Distance(dragCurrentPosition) > 1)
                mLasso!.Add(dragCurrentPosition);

            return true;
        }
        else if (CurrentAction == Action.Move)
        {
            if (SelectedItem != null)
            {
                // The total offset from the drag start is applied to the snapshot each time, so
                // repeated drag events do not accumulate error.
                var delta = dragCurrentPosition - dragStartPosition;

                var points = new Point[mCurrentPoints!.Length];

                for (int i = 0; i < points.Length; ++i)
                    points[i] = mCurrentPoints[i] + delta;

                SelectedItem.Points = points;

                return true;
            }
        }

        return base.OnDrag(dragStartPosition, dragCurrentPosition);
    }

    /// <summary>
    /// Lasso and rectangle masks are created only now, and are committed only if they are not
    /// degenerate. Brush strokes already exist and are simply committed. Every Create path ends by
    /// deselecting.
    /// </summary>
    protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        PointerPosition = dragEndPosition;

        if (CurrentAction == Action.Create)
        {
            if (DrawMode == GrabCutDrawMode.Lasso ||
                DrawMode == GrabCutDrawMode.Rectangle)
            {
                OnCreate(null);

                var model = Masks.Last();

                if (DrawMode == GrabCutDrawMode.Lasso)
                {
                    // Example: the tolerance of 10 at zoom 2.5 gives a threshold of 4. The
                    // simplified points are passed along with 10 as the point-count argument.
                    double simplificationThreshold = FittingDistanceTolerance / ActiveView.ZoomFactor;

                    var lassoPointCountLimit = 10;
                    var simplified = mLasso!.Simplify(simplificationThreshold, lassoPointCountLimit);

                    // The spline is built only to test that the simplified lasso encloses
                    // something. Empty bounds lead to EndSettingsChanges(false, true) instead of a
                    // commit.
                    var path = GeometryHelper.GetPathGeometryFromCatmullRomSpline(simplified, 1.0 / 6.0, true);

                    if (path.Bounds.IsEmpty == false)
                    {
                        model.Model.Shape = GrabCutShapeType.Lasso;
                        model.Model.Value = 0;
                        model.Points = simplified.ToArray();

                        // The lasso buffer is cleared only on success; a rejected lasso keeps its
                        // points until the next OnButtonDown replaces them.
                        mLasso = null;

                        ActiveViewModel.EndSettingsChanges(true, true);
                    }
                    else
                    {
                        ActiveViewModel.EndSettingsChanges(false, true);
                    }
                }
                else
                {
                    // A rectangle whose corners are 1 unit apart or less is treated as a click and
                    // is not committed.
                    if (dragStartPosition.Distance(dragEndPosition) > 1)
                    {
                        model.Model.Shape = GrabCutShapeType.Rectangle;
                        model.Model.Value = 0;

                        model.Rect(new Rect(dragStartPosition, dragEndPosition));

                        ActiveViewModel.EndSettingsChanges(true, true);
                    }
                    else
                        ActiveViewModel.EndSettingsChanges(false, true);
                }
            }
            else if (SelectedItem!.Shape == GrabCutShapeType.Stroke)
            {
                ActiveViewModel.EndSettingsChanges(SelectedItem != null, false);
            }

            // Cleanup
            // Deselect
            OnUnselect(null);
        }

        CurrentAction = Action.None;

        return base.OnDragEnd(dragStartPosition, dragEndPosition);
    }

    /// <summary>
    /// Handles a press without a drag. A brush click leaves a one-point stroke, which is committed
    /// only when the selected item is a Stroke; other Create clicks end the change without
    /// committing.
    /// </summary>
    protected override bool OnClickEnd(Point pointerPosition, int clickCount)
    {
        PointerPosition = pointerPosition;

        if (CurrentAction == Action.Create)
        {
            ActiveViewModel.EndSettingsChanges(SelectedItem != null && SelectedItem.Shape == GrabCutShapeType.Stroke,
                false);

            // Cleanup
            // Deselect
            OnUnselect(null);
        }

        CurrentAction = Action.None;

        return base.OnClickEnd(pointerPosition, clickCount);
    }

    /// <summary>
    /// Every shortcut acts on key release. Keys that are not handled return false.
    /// </summary>
    protected override bool OnKey(Key key, bool isDown)
    {
        if (key == Key.X && isDown == false)
        {
            // X swaps only between the background and foreground brushes; any other draw mode is
            // left unchanged.
            switch (DrawMode)
            {
                case GrabCutDrawMode.BackgroundBrush:
                    DrawMode = GrabCutDrawMode.ForegroundBrush;
                    break;
                case GrabCutDrawMode.ForegroundBrush:
                    DrawMode = GrabCutDrawMode.BackgroundBrush;
                    break;
            }

            return true;
        }

        if (key == Key.F && isDown == false)
        {
            // F cycles Natural → CutOut → BlackMask → WhiteMask → Overlay → back to Natural.
            switch (ViewMode)
            {
                case SelectionView.Natural:
                    ViewMode = SelectionView.CutOut;
                    break;
                case SelectionView.CutOut:
                    ViewMode = SelectionView.BlackMask;
                    break;
                case SelectionView.BlackMask:
                    ViewMode = SelectionView.WhiteMask;
                    break;
                case SelectionView.WhiteMask:
                    ViewMode = SelectionView.Overlay;
                    break;
                case SelectionView.Overlay:
                    ViewMode = SelectionView.Natural;
                    break;
            }
            return true;
        }

        if (key == Key.V && isDown == false)
        {
            ViewMode = SelectionView.CutOut;
            return true;
        }

        if (key == Key.A && isDown == false)
        {
            ViewMode = SelectionView.BlackMask;
            return true;
        }

        if (key == Key.T && isDown == false)
        {
            ViewMode = SelectionView.WhiteMask;
            return true;
        }

        if (key == Key.K && isDown == false)
        {
            ViewMode = SelectionView.Overlay;
            return true;
        }

        if (key == Key.Y && isDown == false)
        {
            ViewMode = SelectionView.Natural;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ctrl+wheel steps the brush size in square-root space, so the steps are finer at small sizes.
    /// For example, 0.25 has a root of 0.5, which goes up to 0.51, giving 0.2601. Growth is capped
    /// at a size of 1, and shrinking stops once the size is at or below 0.001.
    /// </summary>
    protected override bool OnMouseWheel(Point pointerPosition, int delta)
    {
        IsHover = AddHoverThicknessOffset().Contains(pointerPosition);

        if (IsControlDown)
        {
            if (delta > 0 &&
                BrushSize < 1)
            {
                double root = Math.Min(Math.Sqrt(BrushSize) + 0.01, 1);
                BrushSize = root * root;
                return true;
            }

            if (delta < 0 &&
                BrushSize > 0.001)
            {
                double root = Math.Max(Math.Sqrt(BrushSize) - 0.01, 0.001);
                BrushSize = root * root;
                return true;
            }
        }

        return base.OnMouseWheel(pointerPosition, delta);
    }

    /// <summary>
    /// Updates the cursor from the hit test: Cross where a mask can be created, Grab over the
    /// selected item. It is cleared over empty space and left unchanged over another mask.
    /// </summary>
    protected override bool OnHover(Point pointerPosition)
    {
        IsHover = AddHoverThicknessOffset().Contains(pointerPosition);

        PointerPosition = pointerPosition;

        var action = HitTest(pointerPosition, out var item);

        HoverItem = item;

        if (item == null)
            Cursor = action == Action.Create ? Cursors.Cross : null;
        else if (action == Action.Move)
            Cursor = OtherCursors.Grab;

        IsHoverGrabCutStrokeInfo = item != null;

        return true;
    }

    protected override bool OnHoverExit()
    {
        HoverItem = null;
        Cursor = null;
        IsHover = false;

        IsHoverGrabCutStrokeInfo = false;

        PointerPosition = null;

        return base.OnHoverExit();
    }

    public bool IsHoverGrabCutStrokeInfo
    {
        get => mIsHoverGrabCutStrokeInfo;
        set
        {
            if (mIsHoverGrabCutStrokeInfo == value)
                return;

            mIsHoverGrabCutStrokeInfo = value;

            RaisePropertyChanged(nameof(IsHoverGrabCutStrokeInfo));
        }
    }

    public double BrushSize
    {
        get => mBrushSize;
        set
        {
            // Returns early when the value did not change. Otherwise a second notification for
            // BrushSize follows the one raised by the setter helper.
            if (!SetAndRaisePropertyChanged(ref mBrushSize, value))
                return;

            RaisePropertyChanged(nameof(BrushSize));
        }
    }

    /// <summary>
    /// When the last mask is removed, the clear brush falls back to the background brush.
    /// </summary>
    protected override void OnMasksChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        base.OnMasksChanged(sender, e);

        if (Masks.Count == 0 &&
            DrawMode == GrabCutDrawMode.ClearBrush)
        {
            DrawMode = GrabCutDrawMode.BackgroundBrush;
        }
    }

    public GrabCutDrawMode DrawMode
    {
        get => mDrawMode;
        set => SetAndRaisePropertyChanged(ref mDrawMode, value);
    }

    public SelectionView ViewMode
    {
        get => ActiveViewModel.ViewMode;
        set
        {
            if (ActiveViewModel.ViewMode == value)
                return;

            ActiveViewModel.ViewMode = value;

            RaisePropertyChanged(nameof(ViewMode));
        }
    }

    /// <summary>
    /// The value is truncated to an int before comparing, so 3.2 → 3.7 counts as no change.
    /// HairFeather works the same way.
    /// </summary>
    public double GuidedFilterRadius
    {
        get => ActiveViewModel.GuidedFilterRadius;
        set
        {
            if (ActiveViewModel.GuidedFilterRadius == (int)value)
                return;

            ActiveViewModel.GuidedFilterRadius = (int)value;

            RaisePropertyChanged(nameof(GuidedFilterRadius));
        }
    }

    public double HairFeather
    {
        get => ActiveViewModel.HairFeather;
        set
        {
            if (ActiveViewModel.HairFeather == (int)value)
                return;

            ActiveViewModel.HairFeather = (int)value;

            RaisePropertyChanged(nameof(HairFeather));
        }
    }

    public bool IsMasking
    {
        get => mIsMasking;
        set => SetAndRaisePropertyChanged(ref mIsMasking, value);
    }

    public bool MorePrecise
    {
        get => ActiveViewModel.MorePrecise;
        set
        {
            if (ActiveViewModel.MorePrecise == value)
                return;

            ActiveViewModel.MorePrecise = value;

            RaisePropertyChanged(nameof(MorePrecise));
        }
    }

    public double EdgeContrast
    {
        get => ActiveViewModel.EdgeContrast;
        set
        {
            if (ActiveViewModel.EdgeContrast == value)
                return;

            ActiveViewModel.EdgeContrast = value;

            RaisePropertyChanged(nameof(EdgeContrast));
        }
    }

    public double EdgeShift
    {
        get => ActiveViewModel.EdgeShift;
        set
        {
            if (ActiveViewModel.EdgeShift == value)
                return;

            ActiveViewModel.EdgeShift = value;

            RaisePropertyChanged(nameof(EdgeShift));
        }
    }

    public bool CanEdit
    {
        get => mCanEdit;
        set => SetAndRaisePropertyChanged(ref mCanEdit, value);
    }

    public Color OverlayColor
    {
        get => ActiveViewModel.OverlayColor;
        set
        {
            if (ActiveViewModel.OverlayColor == value)
                return;

            ActiveViewModel.OverlayColor = value;

            RaisePropertyChanged(nameof(OverlayColor));
        }
    }

    public double OverlayOpacity
    {
        get => ActiveViewModel.OverlayOpacity;
        set
        {
            if (ActiveViewModel.OverlayOpacity == value)
                return;

            ActiveViewModel.OverlayOpacity = value;

            RaisePropertyChanged(nameof(OverlayOpacity));
        }
    }

    /// <summary>
    /// Returns false when either the view model or its rendering engine is null.
    /// </summary>
    public bool HasTransparency => ActiveViewModel?.RenderingEngine?.HasTransparency == true;
}
