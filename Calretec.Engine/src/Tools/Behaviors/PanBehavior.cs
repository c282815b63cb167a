/*
 * Pans the artboard by dragging and changes zoom on a plain click. Artboard button down records
 * the starting state. Each drag scrolls by the distance moved since the previous drag event, and
 * drag end clears the artboard's in-scroll flag and refreshes its scroll info. The cursor shows an
 * open hand while the tool is attached and a closed hand while the button is held.
 */
using System.Windows;
using System.Windows.Input;
using Calretec.Controls;
using Editor.DesignSurface.Tools;

namespace Calretec.Engine.Tools.Behaviors;

public class PanBehavior : ToolBehavior
{
    private double _HorizontalOffset;
    private double _VerticalOffset;
    private double _Delta;
    private Point _DragStart;
    private Point _Drag;

    public PanBehavior(ToolBehaviorContext toolContext)
        : base(toolContext)
    {
    }

    protected override bool OnArtboardButtonDown(Point pointerPosition, int clickCount)
    {
        _HorizontalOffset = ActiveView.Artboard.HorizontalOffset;
        _VerticalOffset = ActiveView.Artboard.VerticalOffset;
        // Scale applied to each drag step; 1.0 makes the content follow the pointer one to one.
        _Delta = 1.0;

        _DragStart = pointerPosition;
        _Drag = pointerPosition;

        return base.OnButtonDown(pointerPosition, clickCount);
    }

    protected override void OnAttach()
    {
        base.OnAttach();
        Cursor = OtherCursors.Grab;
    }

    protected override void OnDetach()
    {
        Cursor = null;
        base.OnDetach();
    }

    protected override bool OnButtonDown(Point pointerPosition, int clickCount)
    {
        Cursor = OtherCursors.Grabbing;

        return base.OnButtonDown(pointerPosition, clickCount);
    }

    protected override bool OnArtboardDrag(Point dragStartPosition, Point dragCurrentPosition)
    {
        ActiveView.Artboard.InScroll = true;

        // Step since the last drag event, not since the press; _Drag is advanced below.
        var delta = dragCurrentPosition - _Drag;

        // Offsets move opposite to the pointer: dragging 10 units right lowers HorizontalOffset by
        // 10, so the content moves with the pointer.
        ActiveView.Artboard.ScrollToHorizontalOffset(ActiveView.Artboard.HorizontalOffset - delta.X * _Delta);
        ActiveView.Artboard.ScrollToVerticalOffset(ActiveView.Artboard.VerticalOffset - delta.Y * _Delta);

        _HorizontalOffset -= -delta.X * _Delta;
        _VerticalOffset -= -delta.Y * _Delta;

        _Drag = dragCurrentPosition;

        return true;
    }

    protected override bool OnClickEnd(Point pointerPosition, int clickCount)
    {
        Cursor = OtherCursors.Grab;

        // A click with no drag fits the view when fitting is possible; otherwise it zooms to the
        // desired factor around the pointer, or else shows actual size.
        if (PanAndZoomViewer.FitCommand.CanExecute(null, ActiveView.Artboard))
        {
            ActiveView.Artboard.Fit();
        }
        else if (ActiveView.Artboard.IsDesiredZoom)
        {
            double maxX = ActiveView.Artboard.ExtentWidth / 1.0;
            double maxY = ActiveView.Artboard.ExtentHeight / 1.0;

            // The pointer is clamped into the extent so the fixed point stays on the content.
            ActiveView.Artboard.ZoomAroundFixedPoint(
                ActiveView.Artboard.DesiredZoomFactor,
                new Point(
                    pointerPosition.X.Clamp(0, maxX),
                    pointerPosition.Y.Clamp(0, maxY)),
                true);
        }
        else
        {
            ActiveView.Artboard.ActualSize();
        }

        return base.OnClickEnd(pointerPosition, clickCount);
    }

    protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        Cursor = OtherCursors.Grab;

        ActiveView.Artboard.InScroll = false;
        ActiveView.Artboard.InvalidateScrollInfo();

        return base.OnDragEnd(dragStartPosition, dragEndPosition);
    }
}
