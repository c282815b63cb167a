/*
 * Scrolls and zooms a single child by giving it a render transform, while the child keeps its own
 * layout at natural size. When its templated parent is a PanAndZoomViewer, SyncWithTemplatedParent
 * picks the scroll provider: the content or an ItemsPresenter's first child if CanContentScroll is
 * set and they implement IPanAndZoomInfo, otherwise this presenter, which then keeps its numbers
 * in a lazily created ScrollState. Offset and zoom requests are stored and arrange is invalidated;
 * layout then records viewport and extent, coerces them into the reported offset and applied zoom,
 * and calls the owner's InvalidateScrollInfo on change. The fit, fill and center flags record the
 * last chosen mode, and any direct offset or zoom change clears them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls;

public sealed partial class PanAndZoomContentPresenter : ContentPresenter, IPanAndZoomInfo
{
    /// <summary>
    /// Shares the viewer's property; a change re-runs SyncWithTemplatedParent, because this flag
    /// decides whether the content may act as its own scroll provider.
    /// </summary>
    public static readonly DependencyProperty CanContentScrollProperty = PanAndZoomViewer.CanContentScrollProperty.AddOwner(
        typeof(PanAndZoomContentPresenter), new FrameworkPropertyMetadata(OnInvalidateMeasure));
    
    /// <summary>
    /// Ascending preset zoom steps. The first and last entries are the minimum and maximum used by
    /// ClampZoom, limited fit, ZoomToRect and wheel zoom, and ZoomIn/ZoomOut walk the array
    /// assuming this order.
    /// </summary>
    public static double[] ZoomFactors = [0.0625, 0.125, 0.25, 0.3333333333333333, 0.5, 0.6666666666666666, 1.0, 1.5, 2.0, 3.0, 4.0];
    
    /// <summary>
    /// Remembers the argument of the last ZoomToFit so ArrangeOverride can repeat it with the same
    /// limit.
    /// </summary>
    private bool fitLimitedness;
    /// <summary>
    /// Set by ZoomToFill; while true, CoerceOffset clamps offsets into the extent, otherwise
    /// negative offsets survive and are used for centering.
    /// </summary>
    private bool fillness;
    private IPanAndZoomInfo? scrollInfo;
    /// <summary>
    /// Null until this presenter is its own scroll provider; dropped when another provider takes
    /// over or the templated parent goes away.
    /// </summary>
    internal ScrollState? state;
    private Thickness viewportMargin;
    /// <summary>
    /// Starts true, so the first scrolling arrange zooms the content to fit; while true, ClampZoom
    /// leaves the zoom unbounded.
    /// </summary>
    private bool fitness = true;
    private bool centerness = true;
    
    public PanAndZoomContentPresenter() => this.SnapsToDevicePixels = true;
    
    /// <summary>
    /// Uses the full visual transform, which includes the child's zoom and pan, so a viewport point
    /// maps back to unscaled content coordinates; yields the origin when the content is not a
    /// FrameworkElement.
    /// </summary>
    internal Point TransformToContent(Point point) =>
        this.Content is FrameworkElement content ? this.TransformToVisual(content).Transform(point) : new Point(0, 0);
    
    public bool CanContentScroll
    {
        get => (bool)this.GetValue(CanContentScrollProperty);
        set => this.SetValue(CanContentScrollProperty, value);
    }

    public bool CanHorizontallyScroll
    {
        get => IsScrolling && GetState().canHorizontallyScroll;
        // Only acts when this presenter is the provider; a change remeasures because
        // MeasureOverride gives the child infinite width on scrollable axes.
        set
        {
            if (!IsScrolling || GetState().canHorizontallyScroll == value) return;
            this.state!.canHorizontallyScroll = value;
            this.InvalidateMeasure();
        }
    }

    public bool CanVerticallyScroll
    {
        get => IsScrolling && GetState().canVerticallyScroll;
        set
        {
            if (!IsScrolling || GetState().canVerticallyScroll == value) return;
            this.state!.canVerticallyScroll = value;
            this.InvalidateMeasure();
        }
    }

    /// <summary>
    /// Read by ArrangeOverride only when neither fit nor center mode is active; ScrollState makes
    /// it true by default.
    /// </summary>
    public bool CenterIfFitting
    {
        get => IsScrolling && GetState().centerIfFitting;
        set
        {
            if (!IsScrolling || GetState().centerIfFitting == value) return;
            this.state!.centerIfFitting = value;
            this.InvalidateMeasure();
        }
    }

    /// <summary>
    /// Extent is the child's unscaled desired size from MeasureOverride, so it does not change with
    /// zoom.
    /// </summary>
    public double ExtentWidth => IsScrolling ? GetState().extentSize.Width : 0.0;

    public double ExtentHeight => IsScrolling ? GetState().extentSize.Height : 0.0;

    public double ViewportWidth => IsScrolling ? GetState().viewportSize.Width : 0.0;

    public double ViewportHeight => IsScrolling ? GetState().viewportSize.Height : 0.0;

    /// <summary>
    /// Reports the coerced offset, not the requested one, and ArrangeOverride translates by this
    /// value, so it is in scaled viewport units rather than content units.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double HorizontalOffset => IsScrolling ? GetState().reportedOffset.X : 0.0;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double VerticalOffset => IsScrolling ? GetState().reportedOffset.Y : 0.0;

    /// <summary>
    /// The clamped applied zoom, which can differ from the last requested zoom.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double ZoomFactor => IsScrolling ? GetState().appliedZoom : 1.0;

    /// <summary>
    /// True once the applied zoom exceeds the fit factor, meaning the content no longer fits inside
    /// the viewport minus its margin.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool NeedsNavigator => IsScrolling && GetState().appliedZoom > GetFitFactor();

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PanAndZoomViewer? ScrollOwner
    {
        get => IsScrolling ? this.state!.scrollOwner : null;
        set
        {
            if (!IsScrolling) return;
            this.state!.scrollOwner = value;
        }
    }
    
    /// <summary>
    /// True only when SyncWithTemplatedParent chose this presenter itself; every scrolling member
    /// below does nothing or returns a neutral value otherwise.
    /// </summary>
    private bool IsScrolling => this.scrollInfo == this;
    
    /// <summary>
    /// Line steps move 16 units, page steps one viewport, and wheel steps 48; all are in scaled
    /// viewport units and go through the offset setters, so they also leave any fit, fill or center
    /// mode.
    /// </summary>
    public void LineUp()
    {
        if (!IsScrolling) return;
        this.SetVerticalOffset(this.VerticalOffset - 16);
    }

    public void LineDown()
    {
        if (!IsScrolling) return;
        this.SetVerticalOffset(this.VerticalOffset + 16);
    }

    public void LineLeft(){ if (IsScrolling) this.SetHorizontalOffset(this.HorizontalOffset - 16);}

    public void LineRight(){ if (IsScrolling) this.SetHorizontalOffset(this.HorizontalOffset + 16);}

    public void PageUp()
    {
        if (!IsScrolling) return;
        this.SetVerticalOffset(this.VerticalOffset - this.ViewportHeight);
    }

    public void PageDown()
    {
        if (!IsScrolling) return;
        this.SetVerticalOffset(this.VerticalOffset + this.ViewportHeight);
    }

    public void PageLeft()
    {
        if (!IsScrolling) return;
        this.SetHorizontalOffset(this.HorizontalOffset - this.ViewportWidth);
    }

    public void PageRight()
    {
        if (!IsScrolling) return;
        this.SetHorizontalOffset(this.HorizontalOffset + this.ViewportWidth);
    }

    public void MouseWheelUp()
    {
        if (!IsScrolling) return;
        this.SetVerticalOffset(this.VerticalOffset - 48);
    }

    public void MouseWheelDown()
    {
        if (!IsScrolling) return;
        this.SetVerticalOffset(this.VerticalOffset + 48);
    }

    public void MouseWheelLeft(){ if (IsScrolling) this.SetHorizontalOffset(this.HorizontalOffset - 48);}

    public void MouseWheelRight(){ if (IsScrolling) this.SetHorizontalOffset(this.HorizontalOffset + 48);}

    /// <summary>
    /// Only NaN is rejected and the value is not clamped here; clamping happens later in
    /// CoerceOffset and only in fill mode. Clearing the mode flags stops the next arrange from
    /// re-fitting or re-centering over this scroll.
    /// </summary>
    public void SetHorizontalOffset(double offset)
    {
        if (!IsScrolling) return;
        offset = ValidateOffset(offset, StringDecoder.mb(411684654));
        if (MathHelper.AreClose(GetState().scrollOffset.X, offset)) return;
        this.state!.scrollOffset.X = offset;
        this.fitness = false;
        this.fillness = false;
        this.centerness = false;
        this.InvalidateArrange();
    }

    public void SetVerticalOffset(double offset)
    {
        if (!IsScrolling) return;
        offset = ValidateOffset(offset, StringDecoder.mb(411684693));
        if (MathHelper.AreClose(GetState().scrollOffset.Y, offset)) return;
        this.state!.scrollOffset.Y = offset;
        this.fitness = false;
        this.fillness = false;
        this.centerness = false;
        this.InvalidateArrange();
    }

    /// <summary>
    /// Changes only the requested zoom and keeps the offset, so with the scale-then-translate
    /// transform the content origin stays at the same screen position while everything else scales
    /// around it.
    /// </summary>
    public void SetZoomFactor(double factor)
    {
        if (!IsScrolling) return;
        factor = ValidateZoom(factor, StringDecoder.mb(411684669));
        if (MathHelper.AreClose(GetState().zoomTarget, factor)) return;
        this.state!.zoomTarget = factor;
        this.fitness = false;
        this.fillness = false;
        this.centerness = false;
        this.InvalidateArrange();
    }

    public Rect MakeVisible(Visual visual, Rect rectangle) => this.ComputeVisibleRect(visual, rectangle, true);
    
    /// <summary>
    /// When scrolling, scrollable axes get infinite space so the child reports its natural size,
    /// which becomes the extent; the returned size is then capped to the constraint so the
    /// presenter never asks for more than it was offered.
    /// </summary>
    protected override Size MeasureOverride(Size constraint)
    {
        Size desiredSize = default;

        if (this.VisualChildrenCount > 0)
        {
            if (!IsScrolling)
            {
                desiredSize = base.MeasureOverride(constraint);
            }
            else
            {
                Size availableSize = constraint;
                if (this.state!.canHorizontallyScroll)
                    availableSize.Width = double.PositiveInfinity;
                if (this.state.canVerticallyScroll)
                    availableSize.Height = double.PositiveInfinity;
                desiredSize = base.MeasureOverride(availableSize);
            }
        }

        // Called with the uncapped child size so the extent covers the whole content; with no
        // child the extent becomes zero.
        if (IsScrolling) this.SetViewportAndExtent(constraint, desiredSize);
        desiredSize.Width = Math.Min(constraint.Width, desiredSize.Width);
        desiredSize.Height = Math.Min(constraint.Height, desiredSize.Height);
        return desiredSize;
    }
    
    protected override Size ArrangeOverride(Size arrangeSize)
    {
        int childCount = this.VisualChildrenCount;
        
        if (IsScrolling)
        {
            // Fit and center are re-applied on every arrange, so resizing keeps the content fitted
            // or centered; they read the viewport recorded during measure, and
            // SetViewportAndExtent below then records the arrange size.
            if (fitness == true)
            {
                this.ZoomToFit(fitLimitedness);
            }
            else if (centerness == true)
            {
                this.ZoomToCenter();
            }
            
            else if (this.state!.centerIfFitting)
            {
                // Centers an axis whose scaled extent is smaller than the slot by using a negative
                // offset. Example: width 800, extent 400, zoom 1 gives offset -200, so the content
                // is drawn at 200 to 600.
                if (state.extentSize.Width * state.zoomTarget < arrangeSize.Width)
                    state.scrollOffset.X = -(arrangeSize.Width * 0.5 - state.extentSize.Width * 0.5 * state.zoomTarget);
                if (state.extentSize.Height * state.zoomTarget < arrangeSize.Height)
                    state.scrollOffset.Y = -(arrangeSize.Height * 0.5 - state.extentSize.Height * 0.5 * state.zoomTarget);
            }

            // Records the arrange size as viewport and keeps the measured extent; this also
            // coerces the reported offset and applied zoom that the transform below reads.
            this.SetViewportAndExtent(arrangeSize, this.state!.extentSize);
        }
    
        if (childCount > 0)
        {
            UIElement? child = this.GetVisualChild(0) as UIElement;
            if (child != null)
            {
                // The child is arranged unscaled at its desired size; all panning and zooming is
                // done by the render transform, so zoom changes never re-lay out the child.
                // Offsets are rounded to whole units, and without scrolling the matrix is the
                // identity.
                Rect finalRect = new Rect(child.DesiredSize);
                child.Arrange(finalRect);
                Matrix identity = Matrix.Identity;
                identity.Scale(this.ZoomFactor, this.ZoomFactor);
                identity.Translate(-Math.Round(this.HorizontalOffset), -Math.Round(this.VerticalOffset));
                child.RenderTransform = new MatrixTransform(identity);
            }
        }
    
        return arrangeSize;
    }
    
    /// <summary>
    /// Clips to the presenter's own bounds so a zoomed-in child does not draw outside it.
    /// </summary>
    protected override Geometry GetLayoutClip(Size layoutSlotSize) =>
        new RectangleGeometry(new Rect(this.RenderSize));
    
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        this.SyncWithTemplatedParent();
    }
    
    /// <summary>
    /// Empty input, a null visual, the presenter itself or a non-descendant all give Rect.Empty.
    /// The rectangle is moved into offset space, new offsets are chosen per axis and set, and the
    /// part inside the new viewport is returned relative to it. Example: viewport 0 to 500, target
    /// 600 to 700 gives offset 200, and the target then shows at 400 to 500.
    /// </summary>
    internal Rect ComputeVisibleRect(Visual visual, Rect rectangle, bool forceVisible)
    {
        if (rectangle.IsEmpty || visual == null || visual == this || !this.IsAncestorOf(visual))
            return Rect.Empty;
        rectangle = visual.TransformToAncestor(this).TransformBounds(rectangle);
        if (!IsScrolling || !forceVisible && rectangle.IsEmpty)
            return rectangle;
        Rect viewport = new Rect(this.HorizontalOffset, this.VerticalOffset, this.ViewportWidth, this.ViewportHeight);
        rectangle.X += viewport.X;
        rectangle.Y += viewport.Y;
        double offsetX = ComputeScrollOffset(viewport.Left, viewport.Right, rectangle.Left, rectangle.Right);
        double offsetY = ComputeScrollOffset(viewport.Top, viewport.Bottom, rectangle.Top, rectangle.Bottom);
        this.SetHorizontalOffset(offsetX);
        this.SetVerticalOffset(offsetY);
        viewport.X = offsetX;
        viewport.Y = offsetY;
        rectangle.Intersect(viewport);
        if (forceVisible)
        {
            rectangle.X -= viewport.X;
            rectangle.Y -= viewport.Y;
        }
        else
        {
            if (rectangle.IsEmpty)
                return rectangle;
            rectangle.X -= viewport.X;
            rectangle.Y -= viewport.Y;
        }

        return rectangle;
    }

    /// <summary>
    /// Starts with both alignment flags cleared, so the choice rests only on the positions.
    /// </summary>
    internal static double ComputeScrollOffset(double viewStart, double viewEnd, double targetStart, double targetEnd)
    {
        bool alignedToStart = false;
        bool alignedToEnd = false;
        return ComputeClampedOffset(viewStart, viewEnd, targetStart, targetEnd, ref alignedToStart, ref alignedToEnd);
    }

    /// <summary>
    /// A target that starts before the view and fits aligns to its start, and one running past the
    /// end but larger than the view also aligns to its start. A target inside or covering the view
    /// keeps viewStart, and otherwise the end aligns. Example with view 0 to 500: -100 to 50 gives
    /// -100, 600 to 700 gives 200, and 100 to 200 gives 0. Flags set on entry force that alignment.
    /// </summary>
    internal static double ComputeClampedOffset(
        double viewStart,
        double viewEnd,
        double targetStart,
        double targetEnd,
        ref bool alignedToStart,
        ref bool alignedToEnd)
    {
        bool beforeView = MathHelper.LessThan(targetStart, viewStart) && MathHelper.LessThan(targetEnd, viewEnd);
        bool afterView = MathHelper.GreaterThan(targetEnd, viewEnd) && MathHelper.GreaterThan(targetStart, viewStart);
        bool targetLarger = targetEnd - targetStart > viewEnd - viewStart;
        if ((beforeView && !targetLarger) || (afterView && targetLarger) || alignedToStart)
        {
            alignedToStart = true;
            return targetStart;
        }
        if (!(beforeView | afterView | alignedToEnd))
            return viewStart;
        alignedToEnd = true;
        return targetEnd - (viewEnd - viewStart);
    }

    /// <summary>
    /// Only NaN throws; infinities and negative values are returned unchanged.
    /// </summary>
    internal static double ValidateOffset(double value, string parameterName)
    {
        if (double.IsNaN(value))
            throw new ArgumentOutOfRangeException(parameterName, string.Format(StringDecoder.mb(411683432), parameterName));
        return value;
    }

    /// <summary>
    /// Like ValidateOffset, only NaN is rejected, and zero or negative zooms pass through.
    /// </summary>
    internal static double ValidateZoom(double value, string parameterName)
    {
        if (double.IsNaN(value))
            throw new ArgumentOutOfRangeException(parameterName, string.Format(StringDecoder.mb(411683432), parameterName));
        return value;
    }

    /// <summary>
    /// The ItemsPresenter template is applied first so its panel exists and can be checked as the
    /// provider.
    /// </summary>
    internal void SyncWithTemplatedParent()
    {
        if (this.TemplatedParent is PanAndZoomViewer templatedParent)
        {
            IPanAndZoomInfo? panAndZoomInfo = null;
            if (CanContentScroll)
            {
                panAndZoomInfo = this.Content as IPanAndZoomInfo;
                if (panAndZoomInfo == null && this.Content is Visual content && content is ItemsPresenter itemsPresenter)
                {
                    itemsPresenter.ApplyTemplate();
                    if (VisualTreeHelper.GetChildrenCount(itemsPresenter) > 0)
                        panAndZoomInfo = VisualTreeHelper.GetChild(itemsPresenter, 0) as IPanAndZoomInfo;
                }
            }

            // GetState runs before scrollInfo is assigned so the state exists when the ScrollOwner
            // setter below dereferences it.
            if (panAndZoomInfo == null)
            {
                panAndZoomInfo = this;
                this.GetState();
            }

            if (panAndZoomInfo != scrollInfo)
            {
                // IsScrolling still tests the old provider here: if it was this presenter its
                // state is dropped, otherwise the old provider is detached from the viewer.
                if (scrollInfo != null)
                {
                    if (IsScrolling)
                        state = null;
                    else
                        scrollInfo.ScrollOwner = null;
                }
            }

            // Links provider and viewer in both directions.
            scrollInfo = panAndZoomInfo;
            panAndZoomInfo.ScrollOwner = templatedParent;
            templatedParent.ScrollInfo = panAndZoomInfo;
        }
        else
        {
            // Outside a PanAndZoomViewer template, both links are cut and the state is discarded.
            if (scrollInfo == null)
                return;
            if (scrollInfo.ScrollOwner != null)
                scrollInfo.ScrollOwner.ScrollInfo = null!;
            scrollInfo.ScrollOwner = null;
            scrollInfo = null;
            state = null;
        }
    }

    /// <summary>
    /// The upper bound is applied first so an extent smaller than the viewport ends at 0. Example:
    /// extent 300, viewport 500, offset 50 becomes -200 and then 0. Without clamp the offset passes
    /// through as is.
    /// </summary>
    internal static double ClampOffset(double offset, double extent, double viewport, bool clamp)
    {
        if (clamp)
        {
            if (offset > extent - viewport)
                offset = extent - viewport;
            if (offset < 0.0)
                offset = 0.0;
        }

        return offset;
    }

    /// <summary>
    /// Lazy creation; every getter above guards with IsScrolling first, so reading them without
    /// scrolling creates no state.
    /// </summary>
    private ScrollState GetState()
    {
        if (state == null)
            state = new ScrollState();
        return state;
    }

    /// <summary>
    /// An infinite viewport, as from an unbounded measure, is replaced by the extent. The
    /// non-short-circuit &amp; makes CoerceZoom run even when sizes changed, so the applied zoom is
    /// always refreshed before the owner is told.
    /// </summary>
    private void SetViewportAndExtent(Size viewport, Size extent)
    {
        if (double.IsInfinity(viewport.Width))
            viewport.Width = extent.Width;
        if (double.IsInfinity(viewport.Height))
            viewport.Height = extent.Height;
        bool sizesUnchanged = MathHelper.AreClose(viewport, this.state!.viewportSize) && MathHelper.AreClose(extent, this.state.extentSize);
        this.state.viewportSize = viewport;
        this.state.extentSize = extent;
        bool offsetUnchanged = this.CoerceOffset();
        if (sizesUnchanged & offsetUnchanged & this.CoerceZoom())
            return;
        this.ScrollOwner!.InvalidateScrollInfo();
    }

    /// <summary>
    /// Outside fit mode the zoom is held between the first and last preset; in fit mode a fit
    /// factor such as 0.03 is kept, and it becomes 0.0625 once any direct change leaves fit mode.
    /// </summary>
    internal double ClampZoom(double zoom)
    {
        if (!fitness)
        {
            if (zoom > ZoomFactors[ZoomFactors.Length - 1])
                zoom = ZoomFactors[ZoomFactors.Length - 1];
            if (zoom < ZoomFactors[0])
                zoom = ZoomFactors[0];
        }

        return zoom;
    }

    // Returns true when the reported offset did not change.
    private bool CoerceOffset()
    {
        Vector vector = new Vector(
            ClampOffset(this.state!.scrollOffset.X, this.state.extentSize.Width, this.state.viewportSize.Width, this.fillness),
            ClampOffset(this.state.scrollOffset.Y, this.state.extentSize.Height, this.state.viewportSize.Height, this.fillness));

        bool unchanged = MathHelper.AreClose(this.state.reportedOffset, vector);
        this.state.reportedOffset = vector;
        return unchanged;
    }

    // Returns true when the applied zoom did not change.
    private bool CoerceZoom()
    {
        double zoom = ClampZoom(this.state!.zoomTarget);
        bool unchanged = MathHelper.AreClose(this.state.appliedZoom, zoom);
        this.state.appliedZoom = zoom;
        return unchanged;
    }

    private static void OnInvalidateMeasure(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Ignored until the first sync has attached a provider, since no viewer link exists yet.
        PanAndZoomContentPresenter andZoomContentPresenter = (PanAndZoomContentPresenter) d;
        if (andZoomContentPresenter.scrollInfo == null)
            return;
        andZoomContentPresenter.SyncWithTemplatedParent();
        andZoomContentPresenter.InvalidateMeasure();
    }
    
    /// <summary>
    /// The mode flags change only through the Zoom methods and are cleared by SetHorizontalOffset,
    /// SetVerticalOffset, SetZoomFactor, SetView and any other real offset or zoom change.
    /// </summary>
    public bool Fit => this.fitness;

    public bool FitLimited => this.fitLimitedness;

    public bool Fill => this.fillness;

    public bool Center => this.centerness;

    /// <summary>
    /// A plain field that does not invalidate layout; it narrows the space used by the fit
    /// computations, but ZoomToFill ignores it.
    /// </summary>
    public Thickness ViewportMargin { get => viewportMargin; set => viewportMargin = value; }

    /// <summary>
    /// Example: viewport 800x600, no margin, extent 1600x900 gives min(0.5, 0.667) = 0.5; before
    /// the viewport has a size it returns 1.
    /// </summary>
    public double GetFitFactor()
    {
        return this.ViewportWidth > 0 && this.ViewportHeight > 0
            ? Math.Min((this.ViewportWidth - this.ViewportMargin.Left - this.ViewportMargin.Right) / this.ExtentWidth, (this.ViewportHeight - this.ViewportMargin.Top - this.ViewportMargin.Bottom) / this.ExtentHeight)
            : 1;
    }
    
    /// <summary>
    /// Computes the same factor as GetFitFactor, optionally held to the preset range, uses 1 for a
    /// zero-size extent, and centers the extent. Example: viewport 800x600 and extent 1600x900 give
    /// zoom 0.5 and offset (0, -75). The flags are set after the inner call because that call
    /// clears them; if the viewport has no size yet, only the mode is set and the next arrange
    /// applies it.
    /// </summary>
    public void ZoomToFit(bool limited = false)
    {
        double factor;
        bool changed = false;
        if (this.ViewportWidth > 0 && this.ViewportHeight > 0)
        {
            double availableWidth = this.ViewportWidth - this.ViewportMargin.Left - this.ViewportMargin.Right;
            double extentWidth = this.ExtentWidth;
            double zoomX = availableWidth / extentWidth;
            double availableHeight = this.ViewportHeight - this.ViewportMargin.Top - this.ViewportMargin.Bottom;
            double extentHeight = this.ExtentHeight;
            double zoomY = availableHeight / extentHeight;
            factor = Math.Min(zoomX, zoomY);
            if (limited)
                factor = Math.Max(ZoomFactors[0], Math.Min(ZoomFactors[ZoomFactors.Length - 1], factor));
            if (this.ExtentWidth == 0.0 || this.ExtentHeight == 0.0)
                factor = 1.0;
            changed = this.ZoomToCenter(new Point(this.ExtentWidth * 0.5, this.ExtentHeight * 0.5), factor, RelativeCoordinates.Content, changed);
        }

        this.fillness = false;
        this.fitness = true;
        this.fitLimitedness = limited;
        this.centerness = false;
        if (!changed)
            return;
        this.InvalidateArrange();
    }
    
    /// <summary>
    /// Takes the larger axis ratio so the content covers the whole viewport, centered on the
    /// extent. Example: 800x600 over 1600x900 gives 0.667. Fill is not re-applied by
    /// ArrangeOverride on resize, but it makes later layouts clamp offsets.
    /// </summary>
    public void ZoomToFill(Point center, RelativeCoordinates relativeTo)
    {
        bool changed = false;
        double zoom = 1;
        if (ViewportWidth > 0 && ViewportHeight > 0)
        {
            double zoomX = ViewportWidth / ExtentWidth;
            double zoomY = ViewportHeight / ExtentHeight;
            zoom = Math.Max(zoomX, zoomY);
            if (ExtentWidth == 0 || ExtentHeight == 0)
                zoom = 1;
            center = new Point(ExtentWidth * 0.5, ExtentHeight * 0.5);
            changed = ZoomToCenter(center, zoom, RelativeCoordinates.Content, changed);
        }

        this.fillness = true;
        this.fitness = false;
        this.centerness = false;
        if (!changed)
            return;
        this.InvalidateArrange();
    }
    
    /// <summary>
    /// Keeps the current zoom and only re-centers; ArrangeOverride calls this on each pass while
    /// center mode is set.
    /// </summary>
    public void ZoomToCenter()
    {
        bool changed = false;
        if (this.ViewportWidth > 0 && this.ViewportHeight > 0)
            changed = ZoomToCenter(new Point(this.ExtentWidth * 0.5, this.ExtentHeight * 0.5), ZoomFactor, RelativeCoordinates.Content, changed);
        this.fillness = false;
        this.centerness = true;
        this.fitness = false;
        if (!changed)
            return;
        this.InvalidateArrange();
    }

    /// <summary>
    /// Fits a given size instead of the extent, held to the preset range, and centers the extent.
    /// Example: viewport 800x600 and maxSize 400x300 give zoom 2.
    /// </summary>
    public void ZoomToCenter(Size maxSize)
    {
        bool changed = false;
        if (ViewportWidth > 0 && ViewportHeight > 0)
        {
            double zoomX = (ViewportWidth - ViewportMargin.Left - ViewportMargin.Right) / maxSize.Width;
            double zoomY = (ViewportHeight - ViewportMargin.Top - ViewportMargin.Bottom) / maxSize.Height;
            double zoom = Math.Min(zoomX, zoomY);
            changed = ZoomToCenter(new Point(ExtentWidth * 0.5, ExtentHeight * 0.5), Math.Max(ZoomFactors[0], Math.Min(ZoomFactors[ZoomFactors.Length - 1], zoom)), RelativeCoordinates.Content, changed);
        }

        this.fillness = false;
        this.centerness = true;
        this.fitness = false;
        if (!changed)
            return;
        this.InvalidateArrange();
    }

    /// <summary>
    /// The zoom is not clamped here; since center mode clears fitness, ClampZoom limits it during
    /// layout.
    /// </summary>
    public void ZoomToCenter(double zoom, RelativeCoordinates relativeTo)
    {
        bool changed = false;
        if (ViewportWidth > 0 && ViewportHeight > 0)
            changed = ZoomToCenter(new Point(ExtentWidth * 0.5, ExtentHeight * 0.5), zoom, RelativeCoordinates.Content, changed);
        this.fillness = false;
        this.centerness = true;
        this.fitness = false;
        if (!changed)
            return;
        this.InvalidateArrange();
    }

    /// <summary>
    /// Invalidates arrange at once; any real change clears all three mode flags through
    /// SetZoomFactor.
    /// </summary>
    public void ZoomToCenter(Point center, double zoom, RelativeCoordinates relativeTo) =>
        this.ZoomToCenter(center, zoom, relativeTo, true);

    /// <summary>
    /// A viewport point is first mapped to content coordinates. The offset center*zoom -
    /// viewportCenter puts that content point in the middle of the viewport. Example: center
    /// (100,50), zoom 2, viewport 800x600 gives offset (-200,-200). Returns false without a
    /// UIElement child, otherwise whether anything changed.
    /// </summary>
    private bool ZoomToCenter(Point center, double zoom, RelativeCoordinates relativeTo, bool invalidate)
    {
        if (relativeTo == RelativeCoordinates.Viewport)
            center = this.TransformToContent(center);
        if (this.VisualChildrenCount <= 0 || !(this.GetVisualChild(0) is UIElement))
            return false;
        Point viewportCenter = new Point(this.ViewportWidth * 0.5, this.ViewportHeight * 0.5);
        return this.SetZoomFactor(new Point(-(viewportCenter.X - center.X * zoom), -(viewportCenter.Y - center.Y * zoom)), zoom, invalidate);
    }

    public void DoMouseWheel(MouseWheelEventArgs e)
    {
        if (!IsScrolling)
            return;
        // A negative or zero delta zooms out by 0.8 and a positive one in by 1.25, each capped so
        // the result stops at the first or last preset. Example: zoom 3.5 gives min(1.25, 4/3.5) =
        // 1.143 and lands on 4.
        double step = e.Delta <= 0 ? Math.Max(0.8, ZoomFactors.First() / this.ZoomFactor) : Math.Min(1.25, ZoomFactors.Last() / this.ZoomFactor);
        FrameworkElement? content = this.Content as FrameworkElement;
        Point mousePosition = e.GetPosition(this);
        Point contentPosition = e.GetPosition(content);
        // When the content has explicit Width and Height, the point under the pointer is clamped
        // into the content and the pointer position recomputed from it, so zooming from outside
        // pivots about the nearest content edge.
        if (content != null && !double.IsNaN(content.Width) && !double.IsNaN(content.Height))
        {
            contentPosition.X = Math.Max(0.0, Math.Min(contentPosition.X, content.Width));
            contentPosition.Y = Math.Max(0.0, Math.Min(contentPosition.Y, content.Height));
            mousePosition = content.TransformToVisual(this).Transform(contentPosition);
        }
        double zoom = this.ZoomFactor * step;
        // Offset contentPoint*zoom - pointerPosition keeps the same content point under the
        // pointer after zooming.
        this.SetZoomFactor(new Point(contentPosition.X * zoom - mousePosition.X, contentPosition.Y * zoom - mousePosition.Y), zoom, true);
    }

    /// <summary>
    /// Finds the largest preset not above the current zoom and moves to the next one. Example: zoom
    /// 1.2 stops at 1.0 and goes to 1.5, and zoom 1.0 also goes to 1.5.
    /// </summary>
    public void ZoomIn(Point center, RelativeCoordinates relativeTo)
    {
        if (PanAndZoomContentPresenter.ZoomFactors.Length == 1 || this.ZoomFactor >= PanAndZoomContentPresenter.ZoomFactors[PanAndZoomContentPresenter.ZoomFactors.Length - 1])
            return;
        int index = 0;
        while (index + 1 < PanAndZoomContentPresenter.ZoomFactors.Length && this.ZoomFactor >= PanAndZoomContentPresenter.ZoomFactors[index + 1])
            ++index;
        this.ZoomToCenter(center, PanAndZoomContentPresenter.ZoomFactors[index + 1], relativeTo);
    }

    /// <summary>
    /// Moves to the largest preset strictly below the current zoom. Example: 1.0 goes to 0.667, 1.2
    /// goes to 1.0, and anything above 4 goes to 4.
    /// </summary>
    public void ZoomOut(Point center, RelativeCoordinates relativeTo)
    {
        if (PanAndZoomContentPresenter.ZoomFactors.Length == 1 || this.ZoomFactor <= PanAndZoomContentPresenter.ZoomFactors[0])
            return;
        int index = 0;
        while (index + 1 < PanAndZoomContentPresenter.ZoomFactors.Length && this.ZoomFactor > PanAndZoomContentPresenter.ZoomFactors[index + 1])
            ++index;
        this.ZoomToCenter(center, PanAndZoomContentPresenter.ZoomFactors[index], relativeTo);
    }
    
    /// <summary>
    /// The rectangle is in content coordinates; fitting uses the smaller ratio and enlarging the
    /// larger, then the preset range applies. Example: viewport 800x600, rect 200x100 gives 4
    /// either way, since 6 is clamped to 4.
    /// </summary>
    public void ZoomToRect(Rect rect, bool enlargeToFit)
    {
        double zoomX = ViewportWidth / rect.Width;
        double zoomY = ViewportHeight / rect.Height;
        double zoom = enlargeToFit ? Math.Max(zoomX, zoomY) : Math.Min(zoomX, zoomY);
        double clampedZoom = Math.Max(PanAndZoomContentPresenter.ZoomFactors[0], Math.Min(PanAndZoomContentPresenter.ZoomFactors[PanAndZoomContentPresenter.ZoomFactors.Length - 1], zoom));
        this.ZoomToCenter(new Point(rect.X + rect.Width * 0.5, rect.Y + rect.Height * 0.5), clampedZoom, RelativeCoordinates.Content);
    }

    /// <summary>
    /// Sets offset and zoom together in one step and invalidates arrange immediately.
    /// </summary>
    public void SetView(double offsetX, double offsetY, double zoom) =>
        this.SetZoomFactor(new Point(offsetX, offsetY), zoom, true);

    /// <summary>
    /// Each part is compared and stored on its own, and mode flags are cleared only when something
    /// really changed. With invalidate false the caller decides whether to invalidate arrange, and
    /// without scrolling nothing is stored and false is returned.
    /// </summary>
    private bool SetZoomFactor(Point offset, double zoom, bool invalidate)
    {
        if (IsScrolling)
        {
            bool changed = false;
            double newOffsetX = PanAndZoomContentPresenter.ValidateOffset(offset.X, StringDecoder.mb(411684654));
            if (!MathHelper.AreClose(this.GetState().scrollOffset.X, newOffsetX))
            {
                this.state!.scrollOffset.X = newOffsetX;
                changed = true;
            }

            double newOffsetY = PanAndZoomContentPresenter.ValidateOffset(offset.Y, StringDecoder.mb(411684693));
            if (!MathHelper.AreClose(this.GetState().scrollOffset.Y, newOffsetY))
            {
                this.state!.scrollOffset.Y = newOffsetY;
                changed = true;
            }

            double newZoom = PanAndZoomContentPresenter.ValidateZoom(zoom, StringDecoder.mb(411684669));
            if (!MathHelper.AreClose(this.GetState().zoomTarget, newZoom))
            {
                this.state!.zoomTarget = newZoom;
                changed = true;
            }

            if (changed)
            {
                this.fitness = false;
                this.fillness = false;
                this.centerness = false;
                if (invalidate)
                    this.InvalidateArrange();
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Holds the requested values (scrollOffset, zoomTarget) next to their coerced forms
    /// (reportedOffset, appliedZoom), plus the viewport and extent last recorded by layout.
    /// </summary>
    internal sealed class ScrollState
    {
        internal PanAndZoomViewer? scrollOwner;
        internal bool canHorizontallyScroll;
        internal bool canVerticallyScroll;
        /// <summary>
        /// Requested offset in scaled viewport units; CoerceOffset copies it into reportedOffset,
        /// clamped only in fill mode.
        /// </summary>
        internal Vector scrollOffset;
        internal Vector reportedOffset;
        internal Size viewportSize;
        internal Size extentSize;
        internal bool centerIfFitting = true;
        internal double zoomTarget = 1.0;
        internal double appliedZoom = 1.0;
    }
}
