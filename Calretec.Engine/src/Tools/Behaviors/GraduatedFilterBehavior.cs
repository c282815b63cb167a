/*
 * Drives on-canvas editing of graduated filter masks. Hover and button-down run a shared hit test
 * that picks an action. Drags then apply that action to the selected mask, and the end of a drag
 * or click closes any open settings-change group and resets the action. Button-down snapshots the
 * mask's start, end and mid fraction, so each drag frame adds the total pointer offset to that
 * fixed snapshot instead of accumulating increments. Positions here are pixel coordinates; the
 * view-model converts them to the model's normalized points. The behavior also holds a mid
 * fraction and filter type that it mirrors onto the selected mask and uses for copy and paste.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors
{
    public class GraduatedFilterBehavior : AdjustmentsMaskBaseBehavior<GraduatedFilterInfo, GraduatedFilterInfoViewModel, GraduatedFilterSettings>
    {
        /// <summary>
        /// Pointer actions that the hit test and drag code switch on; the current one is chosen at
        /// button-down and held until the drag or click ends.
        /// </summary>
        public enum Action
        {
            None,
            CreateGradient,
            SelectGradient,
            MoveGradientStartPoint,
            MoveGradient,
            MoveGradientEndPoint,
            MoveGradientStartLine,
            MoveGradientEndLine,
            ModeMidLine0,
            ModeMidLine1,
            ModeMidLine2,
            RotateGradient,
        }

        /// <summary>
        /// Mid fraction used by the tool, 0.5 until set; its setter forwards the value to the
        /// selected mask.
        /// </summary>
        private double _midPoint = 0.5;
        /// <summary>
        /// Snapshot of the mask's start, end and mid fraction taken at button-down; drag handlers
        /// offset these fixed values rather than the live ones.
        /// </summary>
        private Point _startPoint;
        private Point _endPoint;
        private double _midPointL;
        private Action _action;
        private bool _isHoverGraduatedFilterInfo;
        private Imaging.GraduatedFilterType _filterType;

        public GraduatedFilterBehavior(Editor.DesignSurface.Tools.ToolBehaviorContext toolContext) : base(toolContext)
        {
        }

        /// <summary>
        /// Clears any hover left from before and shows the graduated filter adorner while the
        /// behavior is attached; OnDetach hides it again.
        /// </summary>
        protected override void OnAttach()
        {
            base.OnAttach();
            HoverItem = null;
            ActiveView.IsGraduatedFilterAdornerVisible = true;
        }

        protected override void OnDetach()
        {
            base.OnDetach();
            ActiveView.IsGraduatedFilterAdornerVisible = false;
        }

        public Action CurrentAction
        {
            get { return _action; }
            set
            {
                if (_action == value)
                {
                    return;
                }

                _action = value;
                RaisePropertyChanged(nameof(CurrentAction));
            }
        }

        /// <summary>
        /// Chooses what a press or hover at this point would do, in priority order: the selected
        /// mask's start point, center, end point, start line and end line; then the centers of the
        /// other masks; then whether the point lies inside the image, which means a new gradient;
        /// otherwise None. hitItem is the mask hit, or null for CreateGradient and None.
        /// </summary>
        private Action HitTest(Point pointerPosition, out GraduatedFilterInfoViewModel hitItem)
        {
            // The tolerance is divided by zoom so it stays about nine screen units: at zoom 2 it
            // is 4.5 pixels, at zoom 0.5 it is 18.
            var maxDistance = 9 / ActiveView.ZoomFactor;
            if (SelectedItem != null && SelectedItem != null)
            {
                var selectedFilter = SelectedItem;

                if (System.Windows.PointExtensions.Distance(pointerPosition, selectedFilter.StartPoint) < maxDistance)
                {
                    hitItem = selectedFilter;
                    return Action.MoveGradientStartPoint;
                }

                if (System.Windows.PointExtensions.Distance(pointerPosition, selectedFilter.Center) < maxDistance)
                {
                    hitItem = selectedFilter;
                    return Action.MoveGradient;
                }

                if (System.Windows.PointExtensions.Distance(pointerPosition, selectedFilter.EndPoint) < maxDistance)
                {
                    hitItem = selectedFilter;
                    return Action.MoveGradientEndPoint;
                }

                var startLine = selectedFilter.StartLine;
                if (startLine.GetDistanceFromPoint(pointerPosition) < maxDistance)
                {
                    hitItem = selectedFilter;
                    return Action.MoveGradientStartLine;
                }

                startLine = selectedFilter.EndLine;
                if (startLine.GetDistanceFromPoint(pointerPosition) < maxDistance)
                {
                    hitItem = selectedFilter;
                    return Action.MoveGradientEndLine;
                }
            }

            // Unselected masks can only be picked by their center handle; the selected one is
            // skipped because its handles were already tested above.
            foreach (var mask in Masks)
            {
                if (mask == SelectedItem) continue;
                if (System.Windows.PointExtensions.Distance(pointerPosition, mask.Center) < maxDistance)
                {
                    hitItem = mask;
                    return Action.SelectGradient;
                }
            }

            hitItem = null;
            // Image bounds in pixels; a press inside them that hit nothing else starts a new
            // gradient.
            var normalizedRect = new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight);

            if (normalizedRect.Contains(pointerPosition))
            {
                return Action.CreateGradient;
            }
            return Action.None;
        }


        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;
            CurrentAction = HitTest(pointerPosition, out var maskInfo);
            if (CurrentAction == Action.CreateGradient)
            {
                // The new mask is added inside an open change group and is taken to be the last
                // entry in Masks. It starts with start and end both at the press point, so it has
                // zero length.
                var pos = PointToNormalizedPoint(pointerPosition);
                ActiveViewModel.BeginSettingsChanges("Create graduated filter");
                OnCreate(null);
                maskInfo = Masks.Last();
                maskInfo.Model.StartPoint = pos;
                maskInfo.Model.EndPoint = pos;
            }
            else if (CurrentAction == Action.SelectGradient)
            {
                Select(maskInfo);
            }
            // Snapshot for the drag; in the create case this reads back the press position just
            // set.
            if (maskInfo != null)
            {
                _startPoint = maskInfo.StartPoint;
                _endPoint = maskInfo.EndPoint;
                _midPointL = maskInfo.MidPoint;
            }

            IsHoverGraduatedFilterInfo = SelectedItem != null;
            return base.OnButtonDown(pointerPosition, clickCount);
        }

        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            PointerPosition = dragCurrentPosition;
            // Total movement since the press, not since the previous frame, so every branch below
            // applies it to the button-down snapshot.
            var offset = dragCurrentPosition - dragStartPosition;
            if (SelectedItem != null)
            {
                if (CurrentAction == Action.CreateGradient)
                {
                    // Only the start point follows the pointer, with Shift snapping the offset;
                    // the end stays at the press position, so the arrow runs from the pointer back
                    // to where the drag began.
                    if (IsShiftDown)
                    {
                        offset = VectorExtensions.Snap(offset, 24);
                    }
                    SelectedItem.StartPoint = dragStartPosition + offset;
                    return true;
                }

                if (CurrentAction == Action.MoveGradientStartPoint)
                {
                    SelectedItem.StartPoint = _startPoint + offset;
                    return true;
                }

                if (CurrentAction == Action.MoveGradientEndPoint)
                {
                    SelectedItem.EndPoint = _endPoint + offset;
                    return true;
                }

                if (CurrentAction == Action.MoveGradient)
                {
                    // Move and rotate open their change group lazily on the first drag frame, once
                    // per drag.
                    if (!ActiveViewModel.IsInSettingsChanges)
                        ActiveViewModel.BeginSettingsChanges("Move graduated filter");

                    SelectedItem.StartPoint = _startPoint + offset;
                    SelectedItem.EndPoint = _endPoint + offset;
                    return true;
                }


                // Only motion along the gradient axis counts: the drag is the change in signed
                // distance from a plane through the end point whose normal points toward the
                // start. Example: start (0,0) and end (100,0) give normal (-1,0) and distance 100;
                // dragging from x=0 to x=-20 adds 20, so the start moves to (-20,0), and sideways
                // movement is ignored.
                if (CurrentAction == Action.MoveGradientStartLine)
                {
                    var normal = _startPoint - _endPoint;
                    normal.Normalize();
                    var plane = new Plane(normal, _endPoint);
                    var startPointDistance = plane.GetSignedDistanceFromPoint(_startPoint);
                    
                    var t0 = plane.GetSignedDistanceFromPoint(dragStartPosition);
                    var dt = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - t0;
                    var newDistance = startPointDistance + dt;

                    SelectedItem.StartPoint = _endPoint + normal * newDistance;
                    return true;
                }

                // Mirror of the start-line case with the plane through the start point, so the end
                // slides along the axis while the start stays put.
                if (CurrentAction == Action.MoveGradientEndLine)
                {
                    var normal = _endPoint - _startPoint;
                    normal.Normalize();

                    var plane = new Plane(normal, _startPoint);
                    var endPointDistance = plane.GetSignedDistanceFromPoint(_endPoint);

                    var t0 = plane.GetSignedDistanceFromPoint(dragStartPosition);
                    var dt = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - t0;
                    var newDistance = endPointDistance + dt;

                    SelectedItem.EndPoint = _startPoint + normal * newDistance;
                    return true;
                }

                // Moves the mid fraction along the full start-to-end length. With length 200 and
                // fraction 0.5 the mid sits 100 along; an axis drag of 40 gives 140 / 200 = 0.7.
                // The result is clamped to 0..1 and goes through the MidPoint setter to the
                // selected mask.
                if (CurrentAction == Action.ModeMidLine0)
                {
                    var normal = _endPoint - _startPoint;
                    normal.Normalize();

                    var plane = new Plane(normal, _startPoint);
                    var length = System.Windows.PointExtensions.Distance(_startPoint, _endPoint);
                    var oldDistance = length * _midPointL;

                    var t0 = plane.GetSignedDistanceFromPoint(dragStartPosition);
                    var t1 = plane.GetSignedDistanceFromPoint(dragCurrentPosition);
                    var dt = t1 - t0;

                    var midPoint = (oldDistance + dt) / length;
                    MidPoint = DoubleExtensions.Clamp(midPoint, 0, 1);
                    return true;
                }

                // Same as above but measured over the half from the center to the end. With
                // half-length 100, fraction 0.5 and a drag of 20 toward the end, the fraction
                // becomes 0.7.
                if (CurrentAction == Action.ModeMidLine2)
                {
                    var c = System.Windows.PointExtensions.Midpoint(_startPoint, _endPoint);
                    var normal = _endPoint - c;
                    normal.Normalize();

                    var plane = new Plane(normal, c);
                    var length = System.Windows.PointExtensions.Distance(c, _endPoint);
                    var oldDistance = length * _midPointL;

                    var t0 = plane.GetSignedDistanceFromPoint(dragStartPosition);
                    var t1 = plane.GetSignedDistanceFromPoint(dragCurrentPosition);
                    var dt = t1 - t0;

                    var midPoint = (oldDistance + dt) / length;
                    MidPoint = DoubleExtensions.Clamp(midPoint, 0, 1);
                    return true;
                }

                // Measured over the half from the center to the start; the normal points toward
                // the start, so dragging that way raises the fraction.
                if (CurrentAction == Action.ModeMidLine1)
                {
                    var c = System.Windows.PointExtensions.Midpoint(_startPoint, _endPoint);
                    var normal = _startPoint - c;
                    normal.Normalize();

                    var plane = new Plane(normal, c);
                    var length = System.Windows.PointExtensions.Distance(c, _startPoint);
                    var oldDistance = length * _midPointL;

                    var t0 = plane.GetSignedDistanceFromPoint(dragStartPosition);
                    var t1 = plane.GetSignedDistanceFromPoint(dragCurrentPosition);
                    var dt = t1 - t0;

                    var midPoint = (oldDistance + dt) / length;
                    MidPoint = DoubleExtensions.Clamp(midPoint, 0, 1);
                    return true;
                }

                // Rotates about the center while keeping the length. The new angle is the start's
                // angle plus how far the pointer swept around the center since the press, and
                // start and end are placed at equal, opposite offsets from the center. Example: a
                // start at 0 degrees and a sweep from 90 to 120 degrees gives 30 degrees; Shift
                // snaps in 15-degree steps.
                if (CurrentAction == Action.RotateGradient)
                {
                    if (!ActiveViewModel.IsInSettingsChanges)
                        ActiveViewModel.BeginSettingsChanges("Rotate graduated filter");

                    var c = System.Windows.PointExtensions.Midpoint(_startPoint, _endPoint);
                    var startAngle = (_startPoint - c).AngleInDegrees();
                    // Half-length along +x, which is rotated below to the target angle.
                    var xVector = new Vector(System.Windows.PointExtensions.Distance(_startPoint, c), 0);
                    var oldAngle = (dragStartPosition - c).AngleInDegrees();
                    var newAngle = (dragCurrentPosition - c).AngleInDegrees();

                    var diff = newAngle - oldAngle;
                    var angle = startAngle + diff;

                    if (IsShiftDown)
                    {
                        angle = MathHelper.SnapToAngle(angle, 15);
                    }

                    var rotated = xVector.Rotated(angle);

                    SelectedItem.StartPoint = c + rotated;
                    SelectedItem.EndPoint = c - rotated;
                    return true;
                }
            }

            return base.OnDrag(dragStartPosition, dragCurrentPosition);
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            PointerPosition = dragEndPosition;

            // A create drag ends its group with true only if the gradient got a nonzero length; a
            // drag that returned to the press point ends it with false.
            if (CurrentAction == Action.CreateGradient)
            {
                if (SelectedItem.StartPoint != SelectedItem.EndPoint)
                {
                    ActiveViewModel.EndSettingsChanges(true, true);
                }
                else
                {
                    ActiveViewModel.EndSettingsChanges(false, true);
                }
            }
            else
            {
                // Move and rotate open a group during the drag, so this closes one only if it is
                // open.
                if (ActiveViewModel.IsInSettingsChanges)
                {
                    ActiveViewModel.EndSettingsChanges(true, true);
                }
            }

            CurrentAction = Action.None;
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;

            // A press on empty image released without dragging still has the group opened at
            // button-down; it is closed with false, as for a zero-length drag.
            if (CurrentAction == Action.CreateGradient)
            {
                ActiveViewModel.EndSettingsChanges(false, true);
            }

            CurrentAction = Action.None;
            return base.OnClickEnd(pointerPosition, clickCount);
        }

        /// <summary>
        /// Runs the same hit test as button-down so the cursor previews what a press would do, and
        /// records the hit mask as HoverItem.
        /// </summary>
        protected override bool OnHover(Point pointerPosition)
        {
            PointerPosition = pointerPosition;
            var action = HitTest(pointerPosition, out var maskItem);

            HoverItem = maskItem;
            if (maskItem != null)
            {
                switch (action)
                {
                    case Action.SelectGradient:
                        Cursor = Cursors.Hand;
                        break;
                    case Action.MoveGradientStartPoint:
                    case Action.MoveGradient:
                    case Action.MoveGradientEndPoint:
                        Cursor = IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab;
                        break;
                    case Action.MoveGradientStartLine:
                    case Action.MoveGradientEndLine:
                    case Action.ModeMidLine0:
                    case Action.ModeMidLine1:
                    case Action.ModeMidLine2:
                        {
                            var dir = maskItem.EndPoint - maskItem.StartPoint;
                            // Sorts the gradient axis into one of eight direction sectors.
                            // Opposite sectors share a resize cursor, and any other id falls back
                            // to SizeAll.
                            dir.Snap(8, out int id);
                            switch (id)
                            {
                                case 0:
                                case 4:
                                    Cursor = Cursors.SizeWE;
                                    break;
                                case 1:
                                case 5:
                                    Cursor = Cursors.SizeNWSE;
                                    break;
                                case 2:
                                case 6:
                                    Cursor = Cursors.SizeNS;
                                    break;
                                case 3:
                                case 7:
                                    Cursor = Cursors.SizeNESW;
                                    break;
                                default:
                                    Cursor = Cursors.SizeAll;
                                    break;
                            }

                            break;
                        }
                    case Action.RotateGradient:
                        // Uses a rotation cursor for the pointer's direction from the center,
                        // falling back to the grab cursors when none is returned.
                        Cursor = OtherCursors.GetRotation(pointerPosition - maskItem.Center) ?? (IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab);
                        break;
                }
            }
            else
            {
                // Crosshair only where a press would create a gradient; outside the image the
                // cursor is cleared.
                Cursor = action == Action.CreateGradient ? Cursors.Cross : null;
            }

            IsHoverGraduatedFilterInfo = maskItem != null;
            return true;
        }

        protected override bool OnHoverExit()
        {
            HoverItem = null;
            Cursor = null;
            IsHoverGraduatedFilterInfo = false;
            return base.OnHoverExit();
        }


        public bool IsHoverGraduatedFilterInfo
        {
            get { return _isHoverGraduatedFilterInfo; }
            set
            {
                if (_isHoverGraduatedFilterInfo == value) return;
                _isHoverGraduatedFilterInfo = value;
                RaisePropertyChanged(nameof(IsHoverGraduatedFilterInfo));
            }
        }

        /// <summary>
        /// The change is raised even with no selection, so the tool's value can be set before a
        /// mask is selected; when a mask is selected, it receives the value too.
        /// </summary>
        public double MidPoint
        {
            get { return _midPoint; }
            set
            {
                if (_midPoint == value) return;
                _midPoint = value;
                RaisePropertyChanged(nameof(MidPoint));
                if (SelectedItem == null) return;
                SelectedItem.MidPoint = value;
            }
        }

        public Imaging.GraduatedFilterType FilterType
        {
            get { return _filterType; }
            set
            {
                if (_filterType == value) return;
                _filterType = value;
                RaisePropertyChanged(nameof(FilterType));
                if (SelectedItem == null) return;
                SelectedItem.FilterType = value;
            }
        }

        /// <summary>
        /// Because the FilterType and MidPoint setters forward to the selected mask, copying from
        /// src also applies its values to the current selection when there is one.
        /// </summary>
        protected override void CopyParameters(GraduatedFilterInfoViewModel src)
        {
            base.CopyParameters(src);
            FilterType = src.FilterType;
            MidPoint = src.MidPoint;
        }

        /// <summary>
        /// Writes the tool's filter type and mid fraction onto dst after the base class pastes its
        /// own parameters.
        /// </summary>
        protected override void PasteParameters(GraduatedFilterInfoViewModel dst)
        {
            base.PasteParameters(dst);
            dst.FilterType = FilterType;
            dst.MidPoint = MidPoint;
        }
    }
}
