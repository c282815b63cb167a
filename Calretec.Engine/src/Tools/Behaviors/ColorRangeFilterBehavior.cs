/*
 * Implements the canvas tool for color range masks, each one anchored at an image point whose
 * sampled color it stores. A press on the selected point starts a move, a press on another point
 * selects it, and a press elsewhere in the image creates a point from the color sampled there.
 * Dragging moves the selected point and re-samples the color under it, grouping the edits in one
 * settings change that the release closes. Hovering sets the cursor and previews the color under
 * the pointer while it is not over a point.
 */
using Calretec.Engine.Models;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors
{
    public class ColorRangeFilterBehavior : AdjustmentsMaskBaseBehavior<ColorRangeFilterInfo, ColorRangeFilterInfoViewModel, ColorRangeFilterSettings>
    {
        public ColorRangeFilterBehavior(Editor.DesignSurface.Tools.ToolBehaviorContext toolContext) : base(toolContext)
        {
        }

        protected override void OnAttach()
        {
            base.OnAttach();
            HoverItem = null;

            ActiveView.IsColorRangeFilterAdornerVisible = true;
        }

        protected override void OnDetach()
        {
            base.OnDetach();
            ActiveView.IsColorRangeFilterAdornerVisible = false;
        }

        /// <summary>
        /// Create and Select turn into Move once a drag starts with a selection.
        /// </summary>
        public enum Action { None, Create, Move, Select }

        double _smoothness = 10;
        /// <summary>
        /// Position and color of the pressed point at button down, kept as the drag baseline.
        /// </summary>
        Point _activeMaskPoint;
        Color _activeColor;
        Action _curentAction;

        public Action CurrentAction
        {
            get { return _curentAction; }
            set
            {
                if (_curentAction == value) return;
                _curentAction = value;
                RaisePropertyChanged(nameof(CurrentAction));
            }
        }

        /// <summary>
        /// Uses the same hit order as the cluster-mask tool but has no resize ring: the selected
        /// point (Move), another point (Select), inside the image (Create), else None. The
        /// tolerance is 9 screen pixels in image units.
        /// </summary>
        Action GetAction(Point p, out ColorRangeFilterInfoViewModel maskInfo)
        {
            double pickRadius = 9.0 / ActiveView.ZoomFactor;
            if (SelectedItem != null && SelectedItem.Position.Distance(p) < pickRadius)
            {
                maskInfo = SelectedItem;
                return Action.Move;
            }
            foreach (ColorRangeFilterInfoViewModel item in Masks)
            {
                if (item != SelectedItem && PointExtensions.Distance(p, item.Position) < pickRadius)
                {
                    maskInfo = item;
                    return Action.Select;
                }
            }
            maskInfo = null;
            if (new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight).Contains(p))
            {
                return Action.Create;
            }
            return Action.None;
        }

        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;
            this.CurrentAction = GetAction(pointerPosition, out ColorRangeFilterInfoViewModel maskInfo);
            if (this.CurrentAction == Action.Create)
            {

                // If no color can be sampled here, no point is created and the action stays
                // Create.
                Color? color = ActiveViewModel.GetColorAt(pointerPosition, 5, false);
                if (color != null)
                {
                    // Start Settings changes after deciding new mask should be created.
                    Point normPoint = PointToNormalizedPoint(pointerPosition);
                    ActiveViewModel.BeginSettingsChanges("Color Range Mask");
                    OnCreate(null);
                    // The new mask is taken as the last entry of Masks after OnCreate. Its color
                    // and normalized position are then written on the model directly.
                    maskInfo = Masks.Last();
                    maskInfo.Model.Color = color.Value;
                    maskInfo.Model.Position = normPoint;
                }
            }
            else if (this.CurrentAction == Action.Select)
            {
                Select(maskInfo);
            }
            if (CurrentAction == Action.Move)
            {
                Cursor = OtherCursors.Grabbing;
            }
            if (maskInfo != null)
            {
                _activeMaskPoint = maskInfo.Position;
                _activeColor = maskInfo.Color;
            }
            IsHoverMask = SelectedItem != null;
            return base.OnButtonDown(pointerPosition, clickCount);
        }
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            PointerPosition = dragCurrentPosition;
            Vector move = dragCurrentPosition - dragStartPosition;
            if (SelectedItem != null)
            {
                // A drag that began by creating or selecting a point becomes a move of the
                // selected point, so a single gesture can both place and position it.
                if (CurrentAction == Action.Create || CurrentAction == Action.Select)
                {
                    CurrentAction = Action.Move;
                    Cursor = OtherCursors.Grabbing;
                }
                if (CurrentAction == Action.Move)
                {
                    // The point moves only where a color can be sampled, which keeps the position
                    // and the color paired. The change group opens on the first such step if none
                    // is open.
                    Color? color = ActiveViewModel.GetColorAt(dragCurrentPosition, 5, true);
                    if (color != null)
                    {
                        if (!ActiveViewModel.IsInSettingsChanges)
                            ActiveViewModel.BeginSettingsChanges("Color Range Mask Move");

                        // The new position is the start position plus the total drag vector, not a
                        // sum of per-step moves.
                        SelectedItem.Position = _activeMaskPoint + move;
                        SelectedItem.Color = color.Value;
                    }
                    return true;
                }
            }
            return base.OnDrag(dragStartPosition, dragCurrentPosition);
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            PointerPosition = dragEndPosition;
            // Closes any change group opened by the press or the drag. After a move, the cursor
            // goes back from Grabbing to Grab.
            if (ActiveViewModel.IsInSettingsChanges)
            {
                ActiveViewModel.EndSettingsChanges(true, true);
            }
            if (CurrentAction == Action.Move)
            {
                Cursor = OtherCursors.Grab;
            }
            CurrentAction = Action.None;
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;
            // A plain click that created a point also closes its change group here.
            if (ActiveViewModel.IsInSettingsChanges)
            {
                ActiveViewModel.EndSettingsChanges(true, true);
            }
            if (CurrentAction == Action.Move)
            {
                Cursor = OtherCursors.Grab;
            }
            CurrentAction = Action.None;
            return base.OnClickEnd(pointerPosition, clickCount);
        }

        protected override bool OnHover(Point pointerPosition)
        {
            PointerPosition = pointerPosition;
            Action action = GetAction(pointerPosition, out ColorRangeFilterInfoViewModel item);
            HoverItem = item;
            // Over a point, the cursor shows the action and no color is previewed. Elsewhere the
            // cursor is a cross inside the image, and HoverColor is sampled with the same
            // arguments a press uses, or is null.
            if (item != null)
            {
                switch (action)
                {
                    case Action.Move:
                        Cursor = IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab;
                        break;
                    case Action.Select:
                        Cursor = Cursors.Hand;
                        break;
                }
                HoverColor = null;
            }
            else
            {
                Cursor = action == Action.Create ? Cursors.Cross : null;
                HoverColor = ActiveViewModel.GetColorAt(pointerPosition, 5, false);
            }
            
            IsHoverMask = item != null;
            return true;
        }

        protected override bool OnHoverExit()
        {
            HoverItem = null;
            HoverColor = null;
            Cursor = null;
            IsHoverMask = false;
            return base.OnHoverExit();
        }
        bool _isHoverMask = false;
        public bool IsHoverMask
        {
            get
            {
                return _isHoverMask;
            }
            set
            {
                SetAndRaisePropertyChanged(ref _isHoverMask, value);
            }
        }
        public double Smoothness
        {
            get { return _smoothness; }
            set
            {
                // SetAndRaisePropertyChanged reports whether the value changed, so an unchanged
                // value is not pushed to the selected point. A changed value is kept even with no
                // selection.
                if (!SetAndRaisePropertyChanged(ref _smoothness, value)) return;
                if (SelectedItem == null) return;

                SelectedItem.Smoothness = value;

            }
        }

        /// <summary>
        /// Copy pulls the selected point's smoothness into the tool, and Paste writes the tool's
        /// value into a point, each after the base parameters.
        /// </summary>
        protected override void CopyParameters(ColorRangeFilterInfoViewModel src)
        {
            base.CopyParameters(src);
            Smoothness = src.Smoothness;
        }
        protected override void PasteParameters(ColorRangeFilterInfoViewModel dst)
        {
            base.PasteParameters(dst);
            dst.Smoothness = Smoothness;
        }

        Color? _hoverColor;

        public Color? HoverColor
        {
            get { return _hoverColor; }
            set { SetAndRaisePropertyChanged(ref _hoverColor, value); }
        }

    }
}
