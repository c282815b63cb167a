/*
 * Draws the editing overlay for the watermark tool: a frame around each watermark text box, resize
 * squares and three round action buttons on the selected box, and snap guides with their offset
 * bands. The adorner follows the active tool's WatermarkBehavior through the WatermarkBehavior
 * property. Assigning that property subscribes to the behavior's settings and text-box collection,
 * and assigning it again or to null drops those subscriptions. Collection changes, item property
 * changes, watched behavior properties and UpdateSnapLines all call InvalidateVisual. OnRender
 * then reads the behavior's SelectedItem, HoverItem and CurrentAction fresh on each pass, so the
 * adorner stores no selection state of its own.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calretec.Engine.Tools;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;
using Calretec.Core.MVVM;

namespace Calretec.Engine.Adorners;

public partial class WatermarkAdorner : AdornerBase
{
    /// <summary>
    /// Reads the current ActiveToolBehavior once so the overlay appears at once when the watermark
    /// tool is already active; later tool switches arrive through OnActiveToolBehaviorChanged. If
    /// the active behavior is not a WatermarkBehavior, the cast gives null and nothing subscribes.
    /// </summary>
    public WatermarkAdorner(EngineView view, UIElement adornedElement)
        : base(view, adornedElement)
    {
        IsHitTestVisible = true;
        this.WatermarkBehavior = ActiveToolBehavior as WatermarkBehavior;

        // The three handle icons are parsed from path-markup strings once here and reused on every
        // render, so drawing never parses them again.
        PathFigureCollectionConverter converter = new PathFigureCollectionConverter();

        foreach (PathFigure item in converter.ConvertFromInvariantString(PathData_RotateHandle) as PathFigureCollection)
        {
            _rotateHandleGeometry.Figures.Add(item);
        }

        foreach (PathFigure item in converter.ConvertFromInvariantString(PathData_ResizeHandle) as PathFigureCollection)
        {
            _resizeHandleGeometry.Figures.Add(item);
        }

        // Turns the resize icon 90 degrees about the centre of its own bounds, so it turns in
        // place and does not move. The bounds are read before the transform is set, so they are
        // the unrotated bounds.
        _resizeHandleGeometry.Transform = new RotateTransform(90d, _resizeHandleGeometry.Bounds.Center().X,
            _resizeHandleGeometry.Bounds.Center().Y);

        foreach (PathFigure item in converter.ConvertFromInvariantString(PathData_DeleteHandle) as PathFigureCollection)
        {
            _deleteHandleGeometry.Figures.Add(item);
        }
    }

    /// <summary>
    /// Icon shapes in their own untransformed coordinates; OnRender fits each into a 16 by 16 box
    /// and moves it to a button centre.
    /// </summary>
    private PathGeometry _rotateHandleGeometry = new PathGeometry();
    private PathGeometry _resizeHandleGeometry = new PathGeometry();
    private PathGeometry _deleteHandleGeometry = new PathGeometry();

    #region 事件处理

    /// <summary>
    /// Backing field for WatermarkBehavior; null while the watermark tool is not active.
    /// </summary>
    WatermarkBehavior _watermarkBehavior;

    public WatermarkBehavior WatermarkBehavior
    {
        get => _watermarkBehavior;
        set
        {
            // Unsubscribes before the field changes, because OnWatermarkBehaviorUnloaded reads
            // this.WatermarkBehavior and must still find the old instance.
            if (_watermarkBehavior is not null)
            {
                OnWatermarkBehaviorUnloaded();
            }

            _watermarkBehavior = value;

            // Subscribes only after the new value is stored, since OnWatermarkBehaviorLoaded reads
            // it through the property; assigning null just clears the old subscriptions and
            // redraws.
            if (_watermarkBehavior is not null)
            {
                OnWatermarkBehaviorLoaded();
            }
            InvalidateVisual();
        }
    }

    /// <summary>
    /// Text boxes being drawn. The same collection the behavior owns is stored here, not a copy.
    /// </summary>
    ObservableCollection<TextBoxInfoViewModel> _textBoxes;

    public ObservableCollection<TextBoxInfoViewModel> TextBoxes
    {
        get => _textBoxes;
        set
        {
            // Returns early on the same reference, so items are not unsubscribed and then
            // subscribed again, which would add nothing but could drop a handler if the order
            // changed.
            if (_textBoxes == value)
            {
                return;
            }

            // Detaches from the old collection and every item in it, so boxes that are no longer
            // shown stop causing redraws.
            if (_textBoxes is not null)
            {
                _textBoxes.CollectionChanged -= OnTextBoxes_CollectionChanged;

                foreach (var item in _textBoxes)
                {
                    item.PropertyChanged -= OnTextBox_PropertyChanged;
                }
            }

            _textBoxes = value;
            RaisePropertyChanged(nameof(TextBoxes));

            if (_textBoxes is null)
            {
                return;
            }

            // Each item needs its own handler because the CollectionChanged event reports only
            // adds, removes and moves, not edits to a box's properties.
            foreach (var item in _textBoxes)
            {
                item.PropertyChanged += OnTextBox_PropertyChanged;
            }

            _textBoxes.CollectionChanged += OnTextBoxes_CollectionChanged;
        }
    }

    /// <summary>
    /// Keeps the per-item subscriptions in step with the collection. Add subscribes the new items,
    /// Remove unsubscribes the old ones, and Move unsubscribes then subscribes the same items, so
    /// the count of handlers per item stays at one.
    /// </summary>
    private void OnTextBoxes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                {
                    foreach (NotificationObject item in e.NewItems)
                    {
                        item.PropertyChanged += OnTextBox_PropertyChanged;
                    }

                    break;
                }

            case NotifyCollectionChangedAction.Remove:
                {
                    foreach (NotificationObject item in e.OldItems)
                    {
                        item.PropertyChanged -= OnTextBox_PropertyChanged;
                    }

                    break;
                }

            case NotifyCollectionChangedAction.Move:
                {
                    foreach (NotificationObject item in e.OldItems)
                    {
                        item.PropertyChanged -= OnTextBox_PropertyChanged;
                    }

                    foreach (NotificationObject item in e.NewItems)
                    {
                        item.PropertyChanged += OnTextBox_PropertyChanged;
                    }

                    break;
                }
        }

        // The adorner redraws after every collection change, whatever its action.
        InvalidateVisual();
    }

    /// <summary>
    /// Any property of any watched text box causes a full redraw; the adorner does not filter by
    /// property name.
    /// </summary>
    private void OnTextBox_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        InvalidateVisual();
    }

    /// <summary>
    /// Called from the WatermarkBehavior setter once the new behavior is stored. It binds the
    /// text-box collection and registers for the named properties that change the drawing.
    /// </summary>
    private void OnWatermarkBehaviorLoaded()
    {
        // The collection is taken through the TextBoxes setter so each item gets its
        // PropertyChanged handler.
        TextBoxes = this.WatermarkBehavior.TextBoxes;

        // PropertyChangedEventManager holds the listener weakly, so the behavior does not keep
        // this adorner alive. Each registered property name later reaches
        // OnReceivePropertyChanged.
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior.Settings, this, nameof(this.WatermarkBehavior.Settings.IsActive));
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, nameof(this.WatermarkBehavior.Angle));
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, nameof(this.WatermarkBehavior.Width));
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, nameof(this.WatermarkBehavior.Height));
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "CropRect");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "CropAngle");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "CanvasSize");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "FontBoldItalicStyle");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "FontFamily");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "FontSize");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "FontStretch");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "FontStyle");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "FontWeight");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "TextFillId");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "TextOutlineId");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "TextBackgroundId");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "TextOutlineThickness");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "TextPadding");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "TextOpacity");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "TextAlignment");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "TextWrapping");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "MaxWidth");
        PropertyChangedEventManager.AddListener(this.WatermarkBehavior, this, "MaxHeight");
        InvalidateVisual();
    }

    /// <summary>
    /// Mirror of OnWatermarkBehaviorLoaded; it must run while this.WatermarkBehavior is still the
    /// old instance, because every RemoveListener call names that instance as the source.
    /// </summary>
    private void OnWatermarkBehaviorUnloaded()
    {
        // Setting TextBoxes to null detaches the collection and every item's handler before the
        // behavior is released.
        TextBoxes = null;

        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior.Settings, this, nameof(this.WatermarkBehavior.Settings.IsActive));
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, nameof(this.WatermarkBehavior.Angle));
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, nameof(this.WatermarkBehavior.Width));
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, nameof(this.WatermarkBehavior.Height));
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "CropRect");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "CropAngle");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "CanvasSize");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "FontBoldItalicStyle");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, nameof(this.WatermarkBehavior.TextBoxes));
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "FontFamily");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "FontSize");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "FontStretch");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "FontStyle");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "FontWeight");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "TextFillId");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "TextOutlineId");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "TextBackgroundId");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "TextOutlineThickness");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "TextPadding");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "TextOpacity");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "TextAlignment");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "TextWrapping");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "MaxHeight");
        PropertyChangedEventManager.RemoveListener(this.WatermarkBehavior, this, "MaxWidth");
    }

    /// <summary>
    /// Called by the base class when the tool changes; a tool that is not the watermark tool gives
    /// null, which unsubscribes and clears the overlay.
    /// </summary>
    protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
    {
        this.WatermarkBehavior = toolBehavior as WatermarkBehavior;
    }

    /// <summary>
    /// Entry point for the weak property-change events registered above. The base class gets the
    /// first chance to handle the event; otherwise a TextBoxes change re-binds the collection, and
    /// every other watched name just redraws.
    /// </summary>
    protected override bool OnReceivePropertyChanged(object sender, string propertyName)
    {
        if (base.OnReceivePropertyChanged(sender, propertyName))
        {
            return true;
        }

        switch (propertyName)
        {
            // When the behavior swaps in a new collection object, the setter moves every
            // subscription from the old collection to the new one.
            case nameof(this.WatermarkBehavior.TextBoxes):
                this.TextBoxes = this.WatermarkBehavior.TextBoxes;
                break;
        }

        // The method always returns true after a redraw, so every event that reaches here counts
        // as handled.
        InvalidateVisual();

        return true;
    }

    /// <summary>
    /// Area whose edges the snap guides are stretched to reach; set together with _snapLines.
    /// </summary>
    private Rect _snapLineViewRect;
    /// <summary>
    /// The list is kept by reference as given; null or an empty list means no guides are drawn.
    /// </summary>
    private List<SnapLine> _snapLines;

    /// <summary>
    /// Stores the guides for the next render and asks for one. Passing an empty list or null
    /// removes the guides on that render.
    /// </summary>
    public void UpdateSnapLines(Rect rect, List<SnapLine> snapLines)
    {
        _snapLineViewRect = rect;
        _snapLines = snapLines;

        InvalidateVisual();
    }

    #endregion

    /// <summary>
    /// Draws in adorner coordinates: snap guides first, then one frame per text box under that
    /// box's own transform.
    /// </summary>
    protected override void OnRender(DrawingContext dc)
    {
        // With no behavior or with the watermark setting off, nothing is drawn, and that includes
        // the snap guides.
        if (this.WatermarkBehavior is null || !this.WatermarkBehavior.Settings.IsActive)
        {
            return;
        }

        // All guides go into one StreamGeometry and all offset bands into another, so each set
        // costs a single DrawGeometry call.
        if (_snapLines is not null && _snapLines.Count > 0)
        {
            StreamGeometry snapLineStreamGeometry = new StreamGeometry();
            StreamGeometry snapLineSideStreamGeometry = new StreamGeometry();

            using (StreamGeometryContext ctx = snapLineStreamGeometry.Open())
            using (StreamGeometryContext sideCtx = snapLineSideStreamGeometry.Open())
            {
                foreach (SnapLine snapLine in _snapLines)
                {
                    Point start = snapLine.LineStart;
                    Point end = snapLine.LineEnd;

                    // Stretches each guide along its axis to cover at least the view rect.
                    // Example: a horizontal guide from x 40 to 90 with a view rect from 0 to 500
                    // is drawn from 0 to 500.
                    if (snapLine.Orientation == SnapLineOrientation.Horizontal)
                    {
                        start.X = Math.Min(start.X, _snapLineViewRect.Left);
                        end.X = Math.Max(end.X, _snapLineViewRect.Right);
                    }
                    else
                    {
                        start.Y = Math.Min(start.Y, _snapLineViewRect.Top);
                        end.Y = Math.Max(end.Y, _snapLineViewRect.Bottom);
                    }

                    // The figure is neither filled nor closed, and the segment is stroked, so only
                    // a line appears.
                    ctx.BeginFigure(start, false, false);
                    ctx.LineTo(end, true, false);

                    // A nonzero offset adds a band between the guide and a parallel line offset by
                    // that many units. For a horizontal guide at y 100, an offset of -8 gives a
                    // band from y 92 to 100, and +8 gives one from 100 to 108.
                    if (snapLine.OffsetRelativeToTarget != 0)
                    {
                        if (snapLine.Orientation == SnapLineOrientation.Horizontal)
                        {
                            var rect = new Rect(Math.Min(start.X, end.X), start.Y + Math.Min(0, snapLine.OffsetRelativeToTarget),
                                Math.Abs(end.X - start.X), Math.Abs(snapLine.OffsetRelativeToTarget));
                            sideCtx.AddRectangle(rect, true);
                        }
                        else
                        {
                            var rect = new Rect(start.X + Math.Min(0, snapLine.OffsetRelativeToTarget), Math.Min(start.Y, end.Y),
                                Math.Abs(snapLine.OffsetRelativeToTarget), Math.Abs(end.Y - start.Y));
                            sideCtx.AddRectangle(rect, true);
                        }
                    }
                }
            }

            // Guides are stroked with SnappingPen. Bands are filled with the same colour at alpha
            // 63 of 255, about a quarter opacity, and have no outline.
            dc.DrawGeometry(null, SnappingPen, snapLineStreamGeometry);
            var color = ((SolidColorBrush)SnappingPen.Brush).Color;
            dc.DrawGeometry(new SolidColorBrush(Color.FromArgb(63, color.R, color.G, color.B)), null, snapLineSideStreamGeometry);
        }

        double _invZoomFactor = InvZoomFactor;

        // Handle sizes scale by InvZoomFactor. With InvZoomFactor 0.5, d01 is 11, d02 is 15, d03
        // and d05 are 4.5, and d06 is 6.
        var d01 = 22d * _invZoomFactor;
        var d02 = 30d * _invZoomFactor;
        var d03 = 9d * _invZoomFactor;
        var d05 = 9d * _invZoomFactor;
        var d06 = 12d * _invZoomFactor;

        TextBoxInfoViewModel selectedItem = this.WatermarkBehavior.SelectedItem;
        TextBoxInfoViewModel hoverItem = this.WatermarkBehavior.HoverItem;

        WatermarkBehavior.Action currentAction = this.WatermarkBehavior.CurrentAction;

        // Filled by GetStretchedRectAndMatrix for the selected box; they stay default for other
        // items because they are only used in that branch.
        Matrix m1 = default;
        Matrix m2 = default;
        Matrix m3 = default;

        // Offsets from the frame to the three button centres: v01 sits d02 right of the middle of
        // the right edge, v02 sits d01 right of and above the top-right corner, and v03 sits d01
        // right of and below the bottom-right corner.
        Vector v01 = new Vector(d02, 0d);
        Vector v02 = new Vector(d01, -d01);
        Vector v03 = new Vector(d01, d01);
        Size size03 = new Size(d03, d03);

        // Iterates the bound collection directly, so TextBoxes holds the behavior's collection
        // whenever the behavior is active.
        foreach (var item in TextBoxes)
        {
            var rect = item.Bounds;
            var matrix = item.GetEffectiveRenderTransform();

            // Bounds are in the box's local space, and pushing its effective transform draws the
            // frame rotated and placed like the box itself.
            dc.PushTransform(new MatrixTransform(matrix));

            // The selected box takes precedence over hover and create states; each box gets
            // exactly one of the four frame styles.
            if (selectedItem == item)
            {
                dc.DrawRectangle(null, YellowPen, rect);

                // During creation the selected box shows only its outline, with no handles or
                // buttons.
                if (currentAction == WatermarkBehavior.Action.Create)
                {
                    dc.DrawRectangle(null, YellowPen, rect);
                }
                else
                {
                    // A box in edit mode gets an extra white frame 3 units thick, set 3 units
                    // outside the bounds; both sizes are scaled by zoom.
                    if (item.IsEditing)
                    {
                        dc.DrawRectangle(null, new Pen(Brushes.White, 3d * _invZoomFactor), rect.Inflate(new Thickness(3d * _invZoomFactor)));
                    }

                    // While moving or rotating, the frame stays a plain yellow rectangle. For
                    // every other action each edge is drawn white, and the edges being resized are
                    // bold.
                    switch (currentAction)
                    {
                        case WatermarkBehavior.Action.MoveHandle:
                        case WatermarkBehavior.Action.Rotate:
                            {
                                dc.DrawRectangle(null, YellowPen, rect);
                            }
                            break;

                        default:
                            {
                                // Each edge is bold when the action resizes it directly or through
                                // an adjacent corner. Example: MoveTopLeft sets showTopLine and
                                // showLeftLine and leaves the right and bottom edges thin.
                                bool showTopLine = currentAction == WatermarkBehavior.Action.MoveTop ||
                                    currentAction == WatermarkBehavior.Action.MoveTopLeft ||
                                    currentAction == WatermarkBehavior.Action.MoveTopRight;
                                bool showBottomLine = currentAction == WatermarkBehavior.Action.MoveBottom ||
                                    currentAction == WatermarkBehavior.Action.MoveBottomLeft ||
                                    currentAction == WatermarkBehavior.Action.MoveBottomRight;
                                bool showLeftLine = currentAction == WatermarkBehavior.Action.MoveLeft ||
                                    currentAction == WatermarkBehavior.Action.MoveTopLeft ||
                                    currentAction == WatermarkBehavior.Action.MoveBottomLeft;
                                bool showRightLine = currentAction == WatermarkBehavior.Action.MoveRight ||
                                    currentAction == WatermarkBehavior.Action.MoveTopRight ||
                                    currentAction == WatermarkBehavior.Action.MoveBottomRight;

                                dc.DrawLine(showTopLine ? BoldWhitePen : WhitePen, rect.TopLeft, rect.TopRight);
                                dc.DrawLine(showRightLine ? BoldWhitePen : WhitePen, rect.TopRight, rect.BottomRight);
                                dc.DrawLine(showBottomLine ? BoldWhitePen : WhitePen, rect.BottomRight, rect.BottomLeft);
                                dc.DrawLine(showLeftLine ? BoldWhitePen : WhitePen, rect.TopLeft, rect.BottomLeft);
                            }
                            break;
                    }

                    // The eight resize squares, each d03 wide, are offset so they sit just outside
                    // the frame. The top-left square is shifted by -d05 on both axes, the
                    // right-side squares start at the edge, and the edge-middle squares are
                    // centred with half of d05.
                    dc.DrawRectangle(ShadowBrush, YellowPen, new Rect(rect.TopLeft + new Vector(-d05, -d05), size03));
                    dc.DrawRectangle(ShadowBrush, YellowPen, new Rect(rect.TopRight + new Vector(0d, -d05), size03));
                    dc.DrawRectangle(ShadowBrush, YellowPen, new Rect(rect.BottomLeft + new Vector(-d05, 0d), size03));
                    dc.DrawRectangle(ShadowBrush, YellowPen, new Rect(rect.BottomRight, size03));

                    dc.DrawRectangle(ShadowBrush, YellowPen, new Rect(rect.TopCenter() + new Vector(-d05 * 0.5, -d05), size03));
                    dc.DrawRectangle(ShadowBrush, YellowPen, new Rect(rect.BottomCenter() + new Vector(-d05 * 0.5, 0d), size03));
                    dc.DrawRectangle(ShadowBrush, YellowPen, new Rect(rect.MiddleLeft() + new Vector(-d05, -d05 * 0.5), size03));
                    dc.DrawRectangle(ShadowBrush, YellowPen, new Rect(rect.MiddleRight() + new Vector(0d, -d05 * 0.5), size03));

                    // Shadow-filled yellow circles give each button a backing; the white rings and
                    // icons drawn later sit on top of them.
                    dc.DrawEllipse(ShadowBrush, YellowPen, rect.MiddleRight() + v01, d06, d06);
                    dc.DrawEllipse(ShadowBrush, YellowPen, RectExtensions.TopRight(rect) + v02, d06, d06);
                    dc.DrawEllipse(ShadowBrush, YellowPen, RectExtensions.BottomRight(rect) + v03, d06, d06);

                    // White outlines are drawn over the same squares as above; the square matching
                    // the current resize action uses the bold pen.
                    dc.DrawRectangle(null, currentAction == WatermarkBehavior.Action.MoveTopLeft ? BoldWhitePen : WhitePen, new Rect(rect.TopLeft + new Vector(-d05, -d05), size03));
                    dc.DrawRectangle(null, currentAction == WatermarkBehavior.Action.MoveTopRight ? BoldWhitePen : WhitePen, new Rect(rect.TopRight + new Vector(0d, -d05), size03));
                    dc.DrawRectangle(null, currentAction == WatermarkBehavior.Action.MoveBottomLeft ? BoldWhitePen : WhitePen, new Rect(rect.BottomLeft + new Vector(-d05, 0d), size03));
                    dc.DrawRectangle(null, currentAction == WatermarkBehavior.Action.MoveBottomRight ? BoldWhitePen : WhitePen, new Rect(rect.BottomRight, size03));

                    dc.DrawRectangle(null, currentAction == WatermarkBehavior.Action.MoveTop ? BoldWhitePen : WhitePen, new Rect(rect.TopCenter() + new Vector(-d05 * 0.5, -d05), size03));
                    dc.DrawRectangle(null, currentAction == WatermarkBehavior.Action.MoveBottom ? BoldWhitePen : WhitePen, new Rect(rect.BottomCenter() + new Vector(-d05 * 0.5, 0d), size03));
                    dc.DrawRectangle(null, currentAction == WatermarkBehavior.Action.MoveLeft ? BoldWhitePen : WhitePen, new Rect(rect.MiddleLeft() + new Vector(-d05, -d05 * 0.5), size03));
                    dc.DrawRectangle(null, currentAction == WatermarkBehavior.Action.MoveRight ? BoldWhitePen : WhitePen, new Rect(rect.MiddleRight() + new Vector(0d, -d05 * 0.5), size03));

                    // Each icon's bounds are fitted into a 16 by 16 box, shifted by half the
                    // fitted size so the icon is centred on the origin, and then scaled by
                    // InvZoomFactor. The shift is made before the scale, so both the offset and
                    // the shape scale together.
                    var r0 = _rotateHandleGeometry.Bounds.GetStretchedRectAndMatrix(new Rect(0, 0, 16d, 16d), Stretch.Uniform, out m1);
                    m1.Translate(-r0.Width * 0.5, -r0.Height * 0.5);
                    m1.Scale(_invZoomFactor, _invZoomFactor);

                    var r1 = _deleteHandleGeometry.Bounds.GetStretchedRectAndMatrix(new Rect(0, 0, 16d, 16d), Stretch.Uniform, out m2);
                    m2.Translate(-r1.Width * 0.5, -r1.Height * 0.5);
                    m2.Scale(_invZoomFactor, _invZoomFactor);

                    var r2 = _resizeHandleGeometry.Bounds.GetStretchedRectAndMatrix(new Rect(0, 0, 16d, 16d), Stretch.Uniform, out m3);
                    m3.Translate(-r2.Width * 0.5, -r2.Height * 0.5);
                    m3.Scale(_invZoomFactor, _invZoomFactor);

                    // Translations to the three button centres, built from the same rect and
                    // offsets as the circles. In m1 * m10 the fitting and centring are applied
                    // first and this move last.
                    Matrix m10 = Matrix.Identity;
                    m10.Translate(rect.Right + v02.X, rect.Top + v02.Y);

                    Matrix m11 = Matrix.Identity;
                    m11.Translate(rect.Right + v03.X, rect.Bottom + v03.Y);

                    Matrix m12 = Matrix.Identity;
                    m12.Translate(rect.Right + v01.X, rect.MiddleRight().Y + v01.Y);

                    // The button matching the current action is filled white with a bold ring:
                    // Delete lights the top-right circle, MoveHandle the bottom-right one, and
                    // Rotate the middle-right one.
                    dc.DrawEllipse(currentAction == WatermarkBehavior.Action.Delete ? Brushes.White : null, currentAction == WatermarkBehavior.Action.Delete ? BoldWhitePen : WhitePen,
                        RectExtensions.TopRight(rect) + v02, d06, d06);
                    dc.DrawEllipse(currentAction == WatermarkBehavior.Action.MoveHandle ? Brushes.White : null, currentAction == WatermarkBehavior.Action.MoveHandle ? BoldWhitePen : WhitePen,
                        RectExtensions.BottomRight(rect) + v03, d06, d06);
                    dc.DrawEllipse(currentAction == WatermarkBehavior.Action.Rotate ? Brushes.White : null, currentAction == WatermarkBehavior.Action.Rotate ? BoldWhitePen : WhitePen,
                        rect.MiddleRight() + v01, d06, d06);

                    // Icons are drawn in black on a lit button so they stay visible on the white
                    // fill, and in white otherwise. The rotate icon goes top right, the delete
                    // icon bottom right and the resize icon middle right, following the matrices
                    // they are paired with.
                    dc.DrawGeometry(currentAction == WatermarkBehavior.Action.Delete ? Brushes.Black : Brushes.White, null, _rotateHandleGeometry.TransformGeometry(new MatrixTransform(m1 * m10)));
                    dc.DrawGeometry(currentAction == WatermarkBehavior.Action.MoveHandle ? Brushes.Black : Brushes.White, null, _deleteHandleGeometry.TransformGeometry(new MatrixTransform(m2 * m11)));
                    dc.DrawGeometry(currentAction == WatermarkBehavior.Action.Rotate ? Brushes.Black : Brushes.White, null, _resizeHandleGeometry.TransformGeometry(new MatrixTransform(m3 * m12)));
                }
            }
            else if (hoverItem == item)
            {
                // A hovered box that is not selected gets a solid yellow outline.
                dc.DrawRectangle(null, YellowPen, rect);
            }

            else if (currentAction == WatermarkBehavior.Action.Create && item == TextBoxes.Last() && this.WatermarkBehavior.m_CreatedTextBoxInfoViewModel is not null)
            {
                // During creation, the last box in the collection also gets a solid outline, but
                // only while the behavior's m_CreatedTextBoxInfoViewModel is set.
                dc.DrawRectangle(null, YellowPen, rect);
            }

            else
            {
                // Every other box shows a dashed yellow outline, so all watermark boxes stay
                // visible while the tool is active.
                dc.DrawRectangle(null, YellowDashedPen, rect);
            }

            // Pops the per-item transform pushed at the start of the loop body; every branch above
            // reaches this, so pushes and pops stay balanced.
            dc.Pop();
        }
    }
}
