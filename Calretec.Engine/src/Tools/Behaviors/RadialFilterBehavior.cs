/*
 * Handles mouse editing of elliptical radial filter masks on the design surface. On each press,
 * HitTest picks an Action: move, resize along one axis, rotate, select another mask, or create a
 * new one. The pressed mask's center, radii and angle are stored in fields, and each drag step is
 * computed from those start values plus the whole drag vector. Creating a mask opens a
 * settings-change batch on the view model, and the drag or click end closes it. Hover runs the
 * same HitTest to choose the cursor, and the Angle and Feather properties copy their values to the
 * selected mask and to and from masks through CopyParameters and PasteParameters.
 */
using Calretec.Engine.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Editor.DesignSurface.Tools;
using w = Calretec.Core.GibberishString;

namespace Calretec.Engine.Tools.Behaviors
{
    public class RadialFilterBehavior : AdjustmentsMaskBaseBehavior<RadialFilterInfo, RadialFilterInfoViewModel, RadialFilterSettings>
    {
        /// <summary>
        /// Gesture chosen by HitTest on a press, kept in CurrentAction through the drag, and reset
        /// to None when the drag or click ends.
        /// </summary>
        public enum Action
        {
            None,
            CreateGradient,
            SelectGradient,
            MoveGradientStartPoint,
            MoveGradientLeftPoint,
            MoveGradientRightPoint,
            MoveGradientTopPoint,
            MoveGradientBottomPoint,
            MoveGradient,
            MoveGradientEndPoint,
            RotateGradient,
            ResizeOuter,
            ResizeInner,
        }
        HandleHelper handle;
        /// <summary>
        /// Backing value for Feather; it stays 0.5 until the setter or CopyParameters changes it.
        /// </summary>
        double feather = 0.5;
        public RadialFilterBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
            handle = new HandleHelper();
        }

        protected override void OnAttach()
        {
            base.OnAttach();

            // Clears any hover state carried over from before attach, so no mask counts as hovered
            // until the first OnHover.
            this.HoverItem = null;
            // The radial filter adorner is shown only while this behavior is attached; OnDetach
            // turns it off again.
            this.ActiveView.IsRadialFilterAdornerVisible = true;
        }

        protected override void OnDetach()
        {
            base.OnDetach();

            this.ActiveView.IsRadialFilterAdornerVisible = false;
        }

        Action currentAction;
        public Action CurrentAction
        {
            get { return currentAction; }
            set
            {
                // Notifies only on a real change, so setting the same action again raises nothing.
                if (currentAction == value)
                    return;
                currentAction = value;
                RaisePropertyChanged(nameof(CurrentAction));
            }
        }

        /// <summary>
        /// Checks in priority order: the selected mask's center, then its left, top, right and
        /// bottom handles, then its rim for rotation. After that it checks the centers of the other
        /// masks, and last any point inside the image bounds means create. item is the mask hit, or
        /// null for create and None.
        /// </summary>
        Action HitTest(System.Windows.Point absPoint, out RadialFilterInfoViewModel item)
        {
            // The handle radius is 9 screen pixels converted to image units; at ZoomFactor 2 a
            // press must land within 4.5 units of a handle.
            double handleSize = 9.0 / this.ActiveView.ZoomFactor;
            if (SelectedItem != null)
            {
                var radialFilter = SelectedItem;
                if (absPoint.Distance(radialFilter.Center) < handleSize)
                {
                    item = radialFilter;
                    return Action.MoveGradient;
                }
                if (absPoint.Distance(radialFilter.LeftPoint) < handleSize)
                {
                    item = radialFilter;
                    return Action.MoveGradientLeftPoint;
                }
                if (absPoint.Distance(radialFilter.TopPoint) < handleSize)
                {
                    item = radialFilter;
                    return Action.MoveGradientTopPoint;
                }
                if (absPoint.Distance(radialFilter.RightPoint) < handleSize)
                {
                    item = radialFilter;
                    return Action.MoveGradientRightPoint;
                }
                if (absPoint.Distance(radialFilter.BottomPoint) < handleSize)
                {
                    item = radialFilter;
                    return Action.MoveGradientBottomPoint;
                }
                // GetRelativeDistance is 1 exactly on the ellipse, so this band counts as the rim.
                // With RadiusX 100 and angle 0, points on the x axis strictly between 95 and 105
                // units from the center start a rotation.
                if (Math.Abs(radialFilter.GetRelativeDistance(absPoint) - 1) < 0.05)
                {
                    item = radialFilter;
                    return Action.RotateGradient;
                }
            }
            // Only the centers of unselected masks are tested, so their handles and rims can't be
            // grabbed in this press.
            foreach (var potentialItemToSelect in Masks)
            {
                if (potentialItemToSelect != SelectedItem)
                    if (absPoint.Distance(potentialItemToSelect.Center) < handleSize)
                    {
                        item = potentialItemToSelect;
                        return Action.SelectGradient;
                    }
            }
            item = null;
            // A point that hits no handle but lies inside the image's pixel rectangle, edges
            // included, creates a mask; points outside it give None.
            var imageBoundsRect = new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight);
            if (imageBoundsRect.Contains(absPoint))
                return Action.CreateGradient;

            return Action.None;
        }

        protected override bool OnButtonDown(System.Windows.Point pointerPosition, int clickCount)
        {
            this.PointerPosition = pointerPosition;

            CurrentAction = HitTest(pointerPosition, out RadialFilterInfoViewModel item);
            if (CurrentAction == Action.CreateGradient)
            {
                // create a new gradient
                var normalizedPoint = PointToNormalizedPoint(pointerPosition);
                // Opens a settings batch before the mask is added; OnDragEnd or OnClickEnd closes
                // it.
                ActiveViewModel.BeginSettingsChanges(w.hb(-533191508));
                OnCreate(null);
                // The new mask is taken as the last entry of Masks after OnCreate.
                item = this.Masks.Last();
                item.Model.Center = normalizedPoint;
                // Radii start close to zero; the CreateGradient branch of OnDrag then sets them
                // from the drag offset.
                item.Model.RadiusX = 0.000001;
                item.Model.RadiusY = 0.000001;
            }
            else if (CurrentAction == Action.SelectGradient)
            {
                // Hands the clicked mask to Select; OnDrag has no SelectGradient branch, so
                // dragging in this same press edits nothing.
                Select(item);
            }
            else if (CurrentAction == Action.ResizeOuter)
            {
                ActiveViewModel.BeginSettingsChanges(w.hb(-533184965));
            }

            // item is null for None, so the stored start values keep their previous contents. For
            // CreateGradient they hold the new mask's near-zero radii.
            if (item != null)
            {
                gradientCenter = item.Center;
                gradientRadiusX = item.RadiusX;
                gradientRadiusY = item.RadiusY;
                gradientAngle = item.Angle;
            }
            // OnHover sets this too; after a press it reports whether any mask is selected.
            this.IsHoverRadialFilterInfo = SelectedItem != null;
            return base.OnButtonDown(pointerPosition, clickCount);
        }
        /// <summary>
        /// Start geometry captured in OnButtonDown; OnDrag reads these instead of the live mask
        /// values.
        /// </summary>
        Point gradientCenter;
        double gradientRadiusX;
        double gradientRadiusY;
        double gradientAngle;
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            this.PointerPosition = dragCurrentPosition;

            // Total offset from the drag start, not the step since the last event; each branch
            // applies it to the stored start values.
            Vector vec = dragCurrentPosition - dragStartPosition;
            if (CurrentAction == Action.CreateGradient)
            {
                if (SelectedItem != null)
                {
                    // The radii equal the absolute drag offsets, so the press point stays the
                    // center: dragging 40 right and 30 up gives RadiusX 40 and RadiusY 30.
                    SelectedItem.RadiusX = Math.Abs(vec.X);
                    SelectedItem.RadiusY = Math.Abs(vec.Y);
                    CommitEditTransaction();
                    return true;
                }
            }
            else if (CurrentAction == Action.MoveGradient)
            {
                if (SelectedItem != null)
                {
                    SelectedItem.Center = gradientCenter + vec;
                    return true;
                }
            }
            else if (CurrentAction == Action.MoveGradientLeftPoint || CurrentAction == Action.MoveGradientRightPoint)
            {
                if (SelectedItem != null)
                {
                    // Unit vector along the mask's rotated x axis, pointing toward the dragged
                    // handle. It is negative for the left handle, so pulling either handle outward
                    // increases the radius.
                    var xVec = new Vector(CurrentAction == Action.MoveGradientLeftPoint ? -gradientRadiusX : gradientRadiusX, 0)
                        .Rotated(gradientAngle);
                    xVec.Normalize();

                    // Projects the start and current pointer onto that axis and changes the radius
                    // by the difference. Example: center x=100, RadiusX 50, angle 0, right handle
                    // dragged from x=150 to x=170 gives 50 + (70 − 50) = 70. Math.Abs keeps the
                    // radius positive past the center.
                    double offsetStart = (dragStartPosition - gradientCenter).Dot(xVec);
                    SelectedItem.RadiusX = Math.Abs(gradientRadiusX + ((dragCurrentPosition - gradientCenter).Dot(xVec) - offsetStart));
                    return true;
                }
            }
            else if (CurrentAction == Action.MoveGradientTopPoint || CurrentAction == Action.MoveGradientBottomPoint)
            {
                if (SelectedItem != null)
                {
                    // The same projection on the y axis; WPF y grows downward, so the bottom
                    // handle uses +RadiusY and the top handle −RadiusY.
                    var yVec = new Vector(0, CurrentAction == Action.MoveGradientBottomPoint ? gradientRadiusY : -gradientRadiusY)
                        .Rotated(gradientAngle);
                    yVec.Normalize();

                    double offsetStart = (dragStartPosition - gradientCenter).Dot(yVec);
                    SelectedItem.RadiusY = Math.Abs(gradientRadiusY + ((dragCurrentPosition - gradientCenter).Dot(yVec) - offsetStart));
                    return true;
                }
            }
            else if (CurrentAction == Action.ResizeOuter)
            {
                if (SelectedItem != null)
                {
                    // Both radii scale by the ratio of the current to the start distance from the
                    // center, so dragging from 50 to 75 units out scales by 1.5. A scale of 0.001
                    // or less leaves the radii unchanged.
                    double distanceToCenterStart = dragStartPosition.Distance(gradientCenter);
                    double scale = dragCurrentPosition.Distance(gradientCenter) / distanceToCenterStart;
                    if (scale > 0.001)
                    {
                        SelectedItem.RadiusX = Math.Abs(gradientRadiusX * scale);
                        SelectedItem.RadiusY = Math.Abs(gradientRadiusY * scale);
                    }
                    CommitEditTransaction();
                    return true;
                }
            }
            else if (CurrentAction == Action.ResizeInner)
            {
                if (SelectedItem != null)
                {
                    // Same ratio scaling as ResizeOuter, applied to the same two radii.
                    double distanceToCenterStart = dragStartPosition.Distance(gradientCenter);
                    double scale = dragCurrentPosition.Distance(gradientCenter) / distanceToCenterStart;
                    if (scale > 0.001)
                    {
                        SelectedItem.RadiusX = Math.Abs(gradientRadiusX * scale);
                        SelectedItem.RadiusY = Math.Abs(gradientRadiusY * scale);
                    }
                    CommitEditTransaction();
                    return true;
                }
            }
            else if (CurrentAction == Action.RotateGradient)
            {
                if (SelectedItem != null)
                {
                    // Adds the angle the pointer swept around the center since the press to the
                    // start angle, so a sweep from 0° to 30° turns a 10° mask to 40°.
                    double angleToCenter = (dragStartPosition - gradientCenter).AngleInDegrees();
                    double angle = gradientAngle + ((dragCurrentPosition - gradientCenter).AngleInDegrees() - angleToCenter);
                    if (IsShiftDown)
                    {
                        angle = MathHelper.SnapToAngle(angle, 15);
                    }

                    SelectedItem.Angle = angle;
                    return true;
                }
            }

            // Actions with no branch here, and every branch when no mask is selected, fall through
            // to the base drag handling.
            return base.OnDrag(dragStartPosition, dragCurrentPosition);
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            this.PointerPosition = dragEndPosition;

            // Only the two actions that opened a batch in OnButtonDown close it here. The first
            // argument is true only when both radii exceed 0.001, so a create that was never sized
            // ends with false.
            if (CurrentAction == Action.CreateGradient || CurrentAction == Action.ResizeOuter)
            {
                if (SelectedItem.RadiusX > 0.001 && SelectedItem.RadiusY > 0.001)
                {
                    ActiveViewModel.EndSettingsChanges(true, true);
                }
                else
                {
                    ActiveViewModel.EndSettingsChanges(false, true);
                }
            }
            // Reset so the next hover or press starts with no active gesture.
            CurrentAction = Action.None;
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            this.PointerPosition = pointerPosition;

            // Ends the settings batch with false for every action, including presses that never
            // opened one.
            ActiveViewModel.EndSettingsChanges(false, true);
            CurrentAction = Action.None;
            return base.OnClickEnd(pointerPosition, clickCount);
        }

        protected override bool OnHover(Point pointerPosition)
        {
            this.PointerPosition = pointerPosition;

            // Hover runs the same HitTest as a press, so the cursor matches what a press at this
            // point would do.
            Action action = HitTest(pointerPosition, out RadialFilterInfoViewModel item);
            this.HoverItem = item;
            if (item != null)
            {
                switch (action)
                {
                    case Action.MoveGradientBottomPoint:
                    case Action.MoveGradientLeftPoint:
                    case Action.MoveGradientRightPoint:
                    case Action.MoveGradientTopPoint:
                    case Action.ResizeInner:
                    case Action.ResizeOuter:
                        {
                            var vec = pointerPosition - item.Center;
                            // The offset from the center is snapped to one of 8 direction indices,
                            // and opposite indices share a two-headed cursor: 0 and 4 left-right,
                            // 2 and 6 up-down. Any other index falls back to SizeAll.
                            vec.Snap(8, out int direction);
                            switch (direction)
                            {
                                case 0:
                                case 4:
                                    this.Cursor = System.Windows.Input.Cursors.SizeWE;
                                    break;
                                case 1:
                                case 5:
                                    this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                                    break;
                                case 2:
                                case 6:
                                    this.Cursor = System.Windows.Input.Cursors.SizeNS;
                                    break;
                                case 3:
                                case 7:
                                    this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                                    break;
                                default:
                                    this.Cursor = System.Windows.Input.Cursors.SizeAll;
                                    break;
                            }
                        }
                        break;
                    case Action.MoveGradient:
                        this.Cursor = OtherCursors.Grab;
                        break;
                    case Action.RotateGradient:
                        // Prefers the rotation cursor for the pointer's direction from the center;
                        // if GetRotation returns null, it uses Grabbing while dragging and Grab
                        // otherwise.
                        this.Cursor = OtherCursors.GetRotation(pointerPosition - item.Center) ?? (IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab);
                        break;
                }
            }
            else
            {
                // With no mask under the pointer, shows a crosshair where a press would create a
                // mask and the default cursor elsewhere.
                this.Cursor = action == Action.CreateGradient ? System.Windows.Input.Cursors.Cross : null;
            }
            this.IsHoverRadialFilterInfo = item != null;
            return true;
        }

        /// <summary>
        /// Clears all hover state when the pointer leaves, so no stale cursor or hovered mask
        /// remains.
        /// </summary>
        protected override bool OnHoverExit()
        {
            this.HoverItem = null;
            this.Cursor = null;
            this.IsHoverRadialFilterInfo = false;
            return base.OnHoverExit();
        }
        bool boolIsHoverRadialFilterInfo;
        public bool IsHoverRadialFilterInfo
        {
            get
            {
                return boolIsHoverRadialFilterInfo;
            }
            set
            {
                if (boolIsHoverRadialFilterInfo == value)
                    return;
                boolIsHoverRadialFilterInfo = value;
                this.RaisePropertyChanged(w.hb(-533184930));
            }
        }
        double angle;
        public double Angle
        {
            get
            {
                return angle;
            }
            set
            {
                if (angle == value)
                    return;
                angle = value;
                this.RaisePropertyChanged(w.hb(-533157057));
                // With nothing selected the value is still stored and notified, and
                // PasteParameters later applies it to masks.
                if (SelectedItem == null)
                    return;
                SelectedItem.Angle = value;
            }
        }
        public double Feather
        {
            get
            {
                return feather;
            }
            set
            {
                if (feather == value)
                    return;
                feather = value;
                this.RaisePropertyChanged(w.hb(-533157348));
                if (SelectedItem == null)
                    return;
                SelectedItem.Feather = value;
            }
        }
        /// <summary>
        /// Loads Feather and Angle from src. Those setters also write to SelectedItem, so when a
        /// mask is selected and the values differ, copying changes that mask as well.
        /// </summary>
        protected override void CopyParameters(RadialFilterInfoViewModel src)
        {
            base.CopyParameters(src);

            this.Feather = src.Feather;
            this.Angle = src.Angle;
        }
        /// <summary>
        /// Writes the behavior's stored Feather and Angle onto dst after the base parameters.
        /// </summary>
        protected override void PasteParameters(RadialFilterInfoViewModel dst)
        {
            base.PasteParameters(dst);

            dst.Feather = Feather;
            dst.Angle = Angle;
        }
    }
}
