/*
 * Paints soft brush strokes into paint-filter masks and selects a mask by clicking near where it
 * begins. On button down, DetermineAction chooses one of four outcomes: select another mask,
 * append to the selected mask, create a new mask, or do nothing. Append and CreateGradient open a
 * settings-change session and start a BrushStroke that OnDrag feeds, and OnDragEnd or OnClickEnd
 * close that session. Brush size, hardness, opacity, flow and mask live on the behavior and are
 * copied into each new stroke, while Value follows Mode. Hover updates HoverItem and
 * IsHoverPaintFilterInfo without painting.
 */
using Editor.DesignSurface.Tools;
using Calretec.Controls;
using Calretec.Controls.Commands;
using Calretec.Engine.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Calretec.Engine.Tools.Behaviors;

public class PaintFilterBehavior : AdjustmentsMaskBaseBehavior<PaintFilterInfo, PaintFilterInfoViewModel, PaintFilterSettings>
{
    public enum Action
    {
        None,
        CreateGradient,
        SelectGradient,
        Append,
    }

    private Action _CurrentAction;
    /// <summary>
    /// Spaces dabs along the current drag; created in OnButtonDown for Append and CreateGradient
    /// and read only while those actions are active.
    /// </summary>
    private BrushStroke _BrushOverlapStroker;

    public PaintFilterBehavior(ToolBehaviorContext toolContext)
        : base(toolContext)
    {
    }

    protected override void OnAttach()
    {
        base.OnAttach();
        HoverItem = null;
        ActiveView.IsPaintFilterAdornerVisible = true;
    }

    protected override void OnDetach()
    {
        base.OnDetach();
        ActiveView.IsPaintFilterAdornerVisible = false;
    }

    #region CurrentAction

    public Action CurrentAction
    {
        get { return _CurrentAction; }
        set
        {
            if (_CurrentAction == value)
                return;
            _CurrentAction = value;
            RaisePropertyChanged(_HB(655));
        }
    }

    private Action DetermineAction(Point p, out PaintFilterInfoViewModel item)
    {
        // Tolerance shrinks as DpiAwareZoomFactor grows: at 3, a press within 3 units of a mask's
        // start point counts.
        double tolerance = 9 / ActiveView.DpiAwareZoomFactor;

        foreach (var paintFilterInfo in Masks)
        {
            // Only unselected masks are hit-tested, against the first point of their first stroke,
            // so the selected mask is never reselected this way.
            if (!ReferenceEquals(paintFilterInfo, SelectedItem) && p.Distance(paintFilterInfo.Strokes[0].Points[0]) < tolerance)
            {
                item = paintFilterInfo;

                return Action.SelectGradient;
            }
        }

        // With a mask selected, any press away from other masks' start points appends to it, even
        // outside the image bounds.
        if (SelectedItem is not null)
        {
            item = SelectedItem;

            return Action.Append;
        }

        item = null;

        // A new mask can start only inside the image's pixel bounds; outside them the press does
        // nothing.
        var rect = new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight);

        if (rect.Contains(p))
            return Action.CreateGradient;

        return Action.None;
    }

    #endregion

    public double ScaledBrushSize
    {
        // Same conversion as GetBrushSize, but divided by the artboard DPI scale instead of the
        // zoom factor.
        get { return BrushSizeRelativeToViewportMin(BrushSize) / ActiveView.Artboard.DpiScale; }
    }

    internal double GetBrushSize()
    {
        return BrushSizeRelativeToViewportMin(BrushSize) / ActiveView.ZoomFactor;
    }

    internal double GetBrushRadius()
    {
        // Half the brush size, converted and divided by zoom; it is passed to the BrushStroke and,
        // after RadiusMaxAbsoluteToRelative, into the stroke model.
        return BrushSizeRelativeToViewportMin(BrushSize * 0.5) / ActiveView.ZoomFactor;
    }

    protected override bool OnButtonDown(Point pointerPosition, int clickCount)
    {
        PointerPosition = pointerPosition;

        CurrentAction = DetermineAction(pointerPosition, out PaintFilterInfoViewModel item);

        var dabPoint = PointToNormalizedPoint(pointerPosition);

        double brushRadius = GetBrushRadius();
        double radius = RadiusMaxAbsoluteToRelative(brushRadius);

        // Captures the current brush parameters; the dab point is normalized and the radius is
        // converted to relative form.
        StrokeInfo stroke = new(dabPoint, radius, Hardness, Opacity, Flow, Value, Mask);

        if (CurrentAction == Action.Append)
        {
            ActiveViewModel.BeginSettingsChanges(_HB(528));

            var lastStroke = SelectedItem.Strokes.Last();

            // A press continues the last stroke only if every brush parameter matches it and both
            // Opacity and Flow are exactly full; otherwise a new stroke is added, so any parameter
            // change or any partial opacity or flow begins a separate stroke.
            if (lastStroke.Hardness.IsClose(Hardness)
                && lastStroke.Model.Radius.IsClose(radius)
                && lastStroke.Opacity.IsClose(Opacity)
                && lastStroke.Flow.IsClose(Flow)
                && lastStroke.Value.IsClose(Value)
                && lastStroke.Mask.IsClose(Mask)

                && Opacity.IsOne()

                && Flow.IsOne())
            {
                // Builds a new array instead of changing the old one, so the Points setter runs
                // and receives a new value.
                lastStroke.Points = new List<Point>(lastStroke.Points) { pointerPosition }.ToArray();
            }
            else
            {
                SelectedItem.Strokes.Add(new(this, stroke));
            }

            // Softness is 1 - Hardness, so the default Hardness of 0.5 gives 0.5; dab spacing is
            // 0.25.
            _BrushOverlapStroker = new(brushRadius, 1.0 - Hardness, spacing: 0.25);
            _BrushOverlapStroker.Begin(pointerPosition);
        }
        else if (CurrentAction == Action.SelectGradient)
        {
            // Selecting opens no settings-change session, so the end handlers skip
            // EndSettingsChanges for this action.
            Select(item);

            if (Mode == default)
                Mode = PaintFilterMode.Paint;
        }
        else if (CurrentAction == Action.CreateGradient)
        {
            var p = PointToNormalizedPoint(pointerPosition);

            ActiveViewModel.BeginSettingsChanges(_HB(528));

            // Relies on OnCreate adding the new mask at the end of Masks, which the next line
            // reads back.
            OnCreate(null);

            var newMask = Masks.Last();

            newMask.Strokes.Add(new(this, stroke));
            _BrushOverlapStroker = new(brushRadius, 1.0 - Hardness, spacing: 0.25);
            _BrushOverlapStroker.Begin(pointerPosition);

            if (Mode == default)
                Mode = PaintFilterMode.Paint;
        }

        IsHoverPaintFilterInfo = SelectedItem is not null;

        return base.OnButtonDown(pointerPosition, clickCount);
    }

    protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
    {
        PointerPosition = dragCurrentPosition;

        var delta = dragCurrentPosition - dragStartPosition;

        if (SelectedItem is not null
            && (CurrentAction == Action.CreateGradient || CurrentAction == Action.Append))
        {
            var lastStroke = SelectedItem.Strokes.Last();
            // Copies the last stroke's points and appends the dabs the stroker emits for this
            // move.
            List<Point> points = new(lastStroke.Points);

            foreach (var p1 in _BrushOverlapStroker.Append(dragCurrentPosition))
            {
                points.Add(p1);
            }

            // Assigns only when the stroker yielded new dabs, so a move that produces none causes
            // no update.
            if (lastStroke.Points.Length < points.Count)
                lastStroke.Points = points.ToArray();

            return true;
        }

        return base.OnDrag(dragStartPosition, dragCurrentPosition);
    }

    protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        PointerPosition = dragEndPosition;

        // Closes the session that OnButtonDown opened for these two actions only.
        if (CurrentAction == Action.CreateGradient || CurrentAction == Action.Append)
            ActiveViewModel.EndSettingsChanges(true, callThrottleChangeProperty: true);

        CurrentAction = Action.None;
        return base.OnDragEnd(dragStartPosition, dragEndPosition);
    }

    protected override bool OnClickEnd(Point pointerPosition, int clickCount)
    {
        PointerPosition = pointerPosition;

        if (CurrentAction == Action.CreateGradient || CurrentAction == Action.Append)
            ActiveViewModel.EndSettingsChanges(true, callThrottleChangeProperty: true);

        CurrentAction = Action.None;
        return base.OnClickEnd(pointerPosition, clickCount);
    }

    protected override bool OnMouseWheel(Point pointerPosition, int delta)
    {
        if (IsControlDown)
        {
            // Ctrl+wheel steps the square root of BrushSize by 0.01, so steps grow with size: 0.01
            // becomes 0.0121, while 0.81 becomes 0.8281. The size is capped at 1, and its root is
            // floored at 0.001.
            if (delta > 0 && BrushSize < 1.0)
            {
                double c = Math.Min(Math.Sqrt(BrushSize) + 0.01, 1.0);
                BrushSize = c * c;

                return true;
            }
            else if (delta < 0 && BrushSize > 0.001)
            {
                double c = Math.Max(Math.Sqrt(BrushSize) - 0.01, 0.001);
                BrushSize = c * c;

                return true;
            }
        }

        return base.OnMouseWheel(pointerPosition, delta);
    }

    protected override bool OnHover(Point pointerPosition)
    {
        PointerPosition = pointerPosition;

        var action = DetermineAction(pointerPosition, out PaintFilterInfoViewModel item);

        // HoverItem marks a mask that a press would select; while appending to the selected mask
        // it stays null, yet IsHoverPaintFilterInfo is still true.
        if (item is not null && action != Action.Append)
            HoverItem = item;
        else
            HoverItem = null;

        IsHoverPaintFilterInfo = item is not null;

        return true;
    }

    protected override bool OnHoverExit()
    {
        HoverItem = null;
        Cursor = null;
        IsHoverPaintFilterInfo = false;
        PointerPosition = null;

        return base.OnHoverExit();
    }

    #region IsHoverPaintFilterInfo
    private bool _IsHoverPaintFilterInfo;

    public bool IsHoverPaintFilterInfo
    {
        get { return _IsHoverPaintFilterInfo; }
        set
        {
            if (_IsHoverPaintFilterInfo == value)
                return;
            _IsHoverPaintFilterInfo = value;
            RaisePropertyChanged(_HB(555));
        }
    }
    #endregion

    #region BrushSize

    /// <summary>
    /// Static, so one brush size is shared by every instance of this behavior.
    /// </summary>
    private static double _BrushSize = 0.15;

    public double BrushSize
    {
        get { return _BrushSize; }
        set
        {
            // The second notification is raised only when SetAndRaisePropertyChanged reports that
            // the value changed.
            if (!SetAndRaisePropertyChanged(ref _BrushSize, value, _HB(397)))
                return;

            RaisePropertyChanged(_HB(557));
        }
    }
    #endregion

    #region Opacity
    private double _Opacity = 1.0;

    public double Opacity
    {
        get { return _Opacity; }
        set
        {
            if (_Opacity == value)
                return;
            _Opacity = value;
            RaisePropertyChanged(_HB(499));
        }
    }
    #endregion

    #region Mask
    private double _Mask = 1.0;

    public double Mask
    {
        get { return _Mask; }
        set
        {
            if (_Mask == value)
                return;
            _Mask = value;
            RaisePropertyChanged(_HB(497));
        }
    }
    #endregion

    #region Hardness
    private double _Hardness = 0.5;

    public double Hardness
    {
        get { return _Hardness; }
        set
        {
            if (_Hardness == value)
                return;
            _Hardness = value;
            RaisePropertyChanged(_HB(404));
        }
    }
    #endregion

    #region Value

    public double Value
    {
        get
        {
            // Erase mode paints value 0 and every other mode paints 1; each stroke stores the
            // value in force when it was created.
            return Mode == PaintFilterMode.Erase ? 0.0 : 1.0;
        }
    }

    #endregion

    #region Flow

    private double _Flow = 1.0;

    public double Flow
    {
        get { return _Flow; }
        set
        {
            if (_Flow == value)
                return;

            _Flow = value;
            RaisePropertyChanged(_HB(391));
        }
    }
    #endregion

    protected override void OnSelectedItemChanged(PaintFilterInfoViewModel oldValue, PaintFilterInfoViewModel newValue)
    {
        base.OnSelectedItemChanged(oldValue, newValue);

        // Clearing the selection returns the tool to New mode.
        if (SelectedItem is not null)
            return;

        Mode = PaintFilterMode.New;
    }

    #region Mode
    private PaintFilterMode _Mode;

    public PaintFilterMode Mode
    {
        get { return _Mode; }
        set
        {
            // When Mode changes to its default value, the selection is cleared through OnUnselect.
            if (SetAndRaisePropertyChanged(ref _Mode, value, _HB(518))
                && _Mode == default)
            {
                OnUnselect(null);
            }
        }
    }
    #endregion
}
