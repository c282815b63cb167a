/*
 * Lets the user place, pick, move and resize circular red-eye marks on the image with the pointer,
 * and exposes the tool's settings as bindable properties. On button-down, GetActionAndSelect sorts
 * the pointer position into create, select, move or resize. OnDrag then edits the chosen mark from
 * the _oldCenter and _oldRadius captured at button-down, and drag-end or click-end resets
 * CurrentAction to None. Creating a mark opens a settings-change span on button-down, and
 * OnDragEnd or OnClickEnd closes it. RedEyeCorrectionInfoViewModel converts each mark's normalized
 * model values to pixels through the behavior. OptimizeEyeBox fits a square box around the reddest
 * pixels of a region.
 */
using Calretec.Engine.Models;
using Calretec.Imaging;
using Calretec.Controls;
using Calretec.Controls.Commands;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Calretec.Engine.Tools.Behaviors
{
    public class RedEyeCorrectionBehavior : MaskBaseBehavior<RedEyeCorrectionInfo, RedEyeCorrectionInfoViewModel, RedEyeCorrectionSettings>
    {
        public RedEyeCorrectionBehavior(Editor.DesignSurface.Tools.ToolBehaviorContext toolContext)
            : base(toolContext)
        {
            DetectEyesCommand = new RelayCommandOld(OnDetectEyesCommand, CanDetectEyesCommand);
        }

        public RelayCommandOld DetectEyesCommand { get; private set; }

        private bool CanDetectEyesCommand(object a)
        {
            return false;
        }

        private async void OnDetectEyesCommand(object a)
        {
        }

        /// <summary>
        /// Scores the redness of each pixel of the last pyramid image, cropped to eyeBox and read
        /// as RGBA floats, into dst, and returns null when no pixel scores above 0.1. Otherwise it
        /// returns a square centred on the redness-weighted centroid. The square's side is the
        /// larger of the red pixels' bounding width and height, it is shifted by eyeBox's origin
        /// and it is rounded outward.
        /// </summary>
        public unsafe Int32Rect? OptimizeEyeBox(Int32Rect eyeBox)
        {
            var src = new IppImage(ActiveViewModel.RenderingEngine.ImagePyramid.Last(), eyeBox, 0, IppFormat.RgbAFloat, true);

            int i, j;
            var dst = new IppImage(src.Width, src.Height, IppFormat.Gray32F, new Int32Thickness(0, 0, 0, 0), true);
            var centroid = new Point(0, 0);
            float redness, weight = 0;
            // The bounds start inverted (left edge at the width, right edge at 0) so that the
            // first red pixel sets all four of them; they mean something only when found is true.
            int lx = src.Width, rx = 0, ty = src.Height, by = 0;
            bool found = false;
            for (i = 0; i < src.Height; ++i)
            {
                float* buf_src = (float*)src.GetBuffer(0, i);
                float* buf_dst = (float*)dst.GetBuffer(0, i);
                for (j = 0; j < src.Width; ++j)
                {
                    // Each pixel is read as four consecutive floats, R, G, B and A in that order;
                    // alpha is skipped.
                    var r = *buf_src++;
                    var g = *buf_src++;
                    var b = *buf_src++;
                    buf_src++;
                    // Examples: r=0.8, g=0.2, b=0.2 gives (1.2-0.4)/0.8 = 1.0, and r=0.5, g=0.4,
                    // b=0.3 gives 0.05/0.5 = 0.1. The r==0 test avoids dividing by zero, and
                    // Math.Max turns a negative result into 0.
                    var v = (r == 0) ? 0.0f : Math.Max(0, (1.500f * r - g - b)) / r;
                    redness = v * v;
                    // The squared score must pass 0.1, which means v must exceed about 0.316: the
                    // first example above (1.0) counts, the second (0.01) does not.
                    if (redness > 0.1f)
                    {
                        found = true;
                        // Coordinates are local to the cropped box and weighted by redness; the
                        // sum is divided by the total weight after the loop.
                        centroid += new Vector(j, i) * redness;
                        weight += redness;
                        lx = Math.Min(lx, j);
                        ty = Math.Min(ty, i);
                        rx = Math.Max(rx, j);
                        by = Math.Max(by, i);
                    }
                    *buf_dst++ = redness;
                }
            }

            if (!found) return null;

            var src_center = eyeBox.AsRect().Center();
            var mask_center = new Rect(lx, ty, rx - lx + 1, by - ty + 1).Center();
            // weight is positive here, because found means at least one redness above 0.1 was
            // added.
            centroid.X /= weight;
            centroid.Y /= weight;
            var centroidAbs = centroid + new Vector(eyeBox.X, eyeBox.Y);
            var mask_center_abs = mask_center + new Vector(eyeBox.X, eyeBox.Y);

            // Half of the larger side: red pixels spanning x 3..10 and y 4..9 give sides of 8 and
            // 6, so r2 = 4 and the result is an 8 by 8 box around the centroid.
            double r2 = Math.Max(rx - lx + 1, by - ty + 1) * 0.5f;
            src.Dispose();
            dst.Dispose();
            return new Rect(centroidAbs.X - r2, centroidAbs.Y - r2, r2 * 2f, r2 * 2f).AsInt32RectRoundOut();
        }

        protected override void OnAttach()
        {
            base.OnAttach();
            // The adorner is shown after the base attach here, and OnDetach hides it before the
            // base detach.
            ActiveView.IsRedEyeCorrectionAdornerVisible = true;
        }

        protected override void OnDetach()
        {
            ActiveView.IsRedEyeCorrectionAdornerVisible = false;
            base.OnDetach();
        }

        public enum Action
        {
            None,
            Create,
            Select,
            Move,
            Resize,
        }

        public Action CurrentAction
        {
            get { return _currentAction; }
            set
            {
                if (_currentAction == value)
                    return;

                _currentAction = value;
                RaisePropertyChanged(nameof(CurrentAction));
            }
        }

        /// <summary>
        /// The hit tolerance is 9 divided by the zoom, so at zoom 2 a point within 4.5 units of a
        /// circle's edge counts as a resize. The selected mark is tested first, so it wins where
        /// marks overlap. The edge test comes before the inside test, so a point just inside the
        /// edge resizes rather than moves. Inside the selected mark gives Move and inside another
        /// mark gives Select. Outside all marks the result is Create within the image's pixel
        /// bounds and None elsewhere.
        /// </summary>
        Action GetActionAndSelect(Point pos, out RedEyeCorrectionInfoViewModel overItem)
        {
            const double penRadius = 9;

            var delta = penRadius / ActiveView.ZoomFactor;

            if (SelectedItem != null)
            {
                var x = SelectedItem;
                if (Math.Abs(pos.Distance(x.Center) - x.Radius) < delta)
                {
                    overItem = SelectedItem;
                    return Action.Resize;
                }
                
                if (pos.Distance(x.Center) < x.Radius)
                {
                    overItem = SelectedItem;
                    return Action.Move;
                }
            }
            
            foreach (var x in Masks)
            {
                if (x == SelectedItem)
                    continue;
                
                if (Math.Abs(pos.Distance(x.Center) - x.Radius) < delta)
                {
                    overItem = x;
                    return Action.Resize;
                }

                if (pos.Distance(x.Center) < x.Radius)
                {
                    overItem = x;
                    return Action.Select;
                }
            }

            overItem = null;
            return new Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight).Contains(pos) ? Action.Create : Action.None;
        }

        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;
            RedEyeCorrectionInfoViewModel newEye;
            CurrentAction = GetActionAndSelect(pointerPosition, out newEye);

            if (CurrentAction == Action.Create)
            {
                var normalizedPosition = PointToNormalizedPoint(pointerPosition);

                // Opens a settings-change span that OnDragEnd or OnClickEnd closes.
                ActiveViewModel.BeginSettingsChanges(@"Add eye");
                OnCreate(null);
                // The new eye is taken as the last entry of Masks after OnCreate. Its tiny nonzero
                // radius gives it a size until the first drag sets one.
                newEye = Masks.Last();
                newEye.Model.Center = normalizedPosition;
                newEye.Model.Radius = 0.000001;
            }
            else if (CurrentAction == Action.Select)
            {
                Select(newEye);
            }

            if (newEye != null)
            {
                // These values are the baseline for the drag. Move and Resize compute from them
                // rather than from the current values, so repeated drag events don't add up.
                _oldCenter = newEye.Center;
                _oldRadius = newEye.Radius;
            }
            IsHoverRedEyeCorrectionInfo = SelectedItem != null;
            return base.OnButtonDown(pointerPosition, clickCount);
        }

        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            PointerPosition = dragCurrentPosition;
            var delta = dragCurrentPosition - dragStartPosition;

            // A drag that starts on an unselected mark turns into a move; OnButtonDown has already
            // selected that mark.
            if (CurrentAction == Action.Select)
                CurrentAction = Action.Move;

            if (CurrentAction == Action.Create)
            {
                // The limit is the absolute radius for the relative value 0.5, and the drag length
                // is clamped to the range from 1 to that limit.
                var maxRadius = RadiusMaxRelativeToAbsolute(0.5);

                SelectedItem.Radius = delta.Length.Clamp(1, maxRadius);
                CommitEditTransaction();
                return true;
            }
            else if (CurrentAction == Action.Move)
            {
                // The new centre is the start centre plus the total drag offset, not an increment
                // on the previous event.
                SelectedItem.Center = _oldCenter + delta;
                return true;
            }
            else if (CurrentAction == Action.Resize)
            {
                // Example: old radius 20, the drag starts 22 from the centre and is now 30 from
                // it, giving 20 + (30 - 22) = 28 before the clamp. Grabbing anywhere in the edge
                // band therefore keeps the grab offset.
                var distanceFromCenter0 = dragStartPosition.Distance(_oldCenter);
                var radiusMax = RadiusMaxRelativeToAbsolute(0.5);

                SelectedItem.Radius = (_oldRadius + (dragCurrentPosition.Distance(_oldCenter) - distanceFromCenter0))
                    .Clamp(1, radiusMax);
            }

            // Create and Move return true above; Resize and every other action fall through to the
            // base.
            return base.OnDrag(dragStartPosition, dragCurrentPosition);
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            PointerPosition = dragEndPosition;
            if (CurrentAction == Action.Create)
            {
                // The first argument is true only when the dragged radius exceeds 0.001.
                ActiveViewModel.EndSettingsChanges(SelectedItem.Radius > 0.001, true);
            }
            CurrentAction = Action.None;
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;

            // A click without a drag ends the settings changes with a false first argument,
            // whatever the action was.
            ActiveViewModel.EndSettingsChanges(false, true);

            CurrentAction = Action.None;
            return base.OnClickEnd(pointerPosition, clickCount);
        }

        protected override bool OnHover(Point pointerPosition)
        {
            PointerPosition = pointerPosition;
            RedEyeCorrectionInfoViewModel item;
            var action = GetActionAndSelect(pointerPosition, out item);
            HoverItem = item;

            if (item != null)
            {
                // A non-null item can also come with Select, which has no case here, so the cursor
                // keeps its previous value.
                switch (action)
                {
                    case Action.Move:
                        Cursor = OtherCursors.Grab;
                        break;
                    case Action.Resize:
                        // The size cursor follows the direction from the mark's centre to the
                        // pointer.
                        Cursor = OtherCursors.GetSize(pointerPosition - item.Center);
                        break;
                }
            }
            else
            {
                Cursor = action == Action.Create ? Cursors.Cross : null;
            }

            IsHoverRedEyeCorrectionInfo = item != null;

            return true;
        }

        protected override bool OnHoverExit()
        {
            HoverItem = null;
            Cursor = null;
            IsHoverRedEyeCorrectionInfo = false;
            return base.OnHoverExit();
        }

        public bool IsHoverRedEyeCorrectionInfo
        {
            get => _isHoverRedEyeCorrectionInfo;
            set
            {
                if (_isHoverRedEyeCorrectionInfo == value)
                    return;

                _isHoverRedEyeCorrectionInfo = value;
                RaisePropertyChanged(nameof(IsHoverRedEyeCorrectionInfo));
            }
        }

        public double Darken
        {
            get => _darken;
            set
            {
                // Returns early when SetAndRaisePropertyChanged reports false. Otherwise it copies
                // the value to the selected mark and also raises DarkenVisibility.
                if (!SetAndRaisePropertyChanged(ref _darken, value, nameof(Darken)))
                    return;

                if (SelectedItem != null)
                {
                    SelectedItem.Darken = value;
                }
                RaisePropertyChanged("DarkenVisibility");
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

                if (SelectedItem == null)
                    return;
                // The value is stored and announced even when no mark is selected, and is then
                // copied only to a selected mark.
                SelectedItem.Feather = value;
            }
        }

        public RedEyeAlgo Algo
        {
            get => ToolSettings.Algo;
            set
            {
                if (ToolSettings.Algo == value)
                    return;

                ToolSettings.Algo = value;
                RaisePropertyChanged(nameof(Algo));
            }
        }

        public double MedianRadius
        {
            get => ToolSettings.MedianRadius;
            set
            {
                // The value is stored as an int: setting 2.7 stores 2, and setting 2.7 again while
                // 2 is stored raises nothing. CloseRadius below works the same way.
                if (ToolSettings.MedianRadius == (int)value)
                    return;

                ToolSettings.MedianRadius = (int)value;
                RaisePropertyChanged(nameof(MedianRadius));
            }
        }

        public double CloseRadius
        {
            get => ToolSettings.CloseRadius;
            set
            {
                if (ToolSettings.CloseRadius == (int)value)
                    return;

                ToolSettings.CloseRadius = (int)value;
                RaisePropertyChanged(nameof(CloseRadius));
            }
        }

        public double Threshold
        {
            get => ToolSettings.Threshold;
            set
            {
                if (ToolSettings.Threshold == value)
                    return;

                ToolSettings.Threshold = value;
                RaisePropertyChanged(nameof(Threshold));
            }
        }

        public double ThresholdRB
        {
            get => ToolSettings.ThresholdRB;
            set
            {
                if (ToolSettings.ThresholdRB == value)
                    return;

                ToolSettings.ThresholdRB = value;
                RaisePropertyChanged(nameof(ThresholdRB));
            }
        }

        public double ThresholdBG
        {
            get => ToolSettings.ThresholdBG;
            set
            {
                if (ToolSettings.ThresholdBG == value)
                    return;

                ToolSettings.ThresholdBG = value;
                RaisePropertyChanged(nameof(ThresholdBG));
            }
        }

        public double ThresholdR
        {
            get => ToolSettings.ThresholdR;
            set
            {
                if (ToolSettings.ThresholdR == value)
                    return;

                ToolSettings.ThresholdR = value;
                RaisePropertyChanged(nameof(ThresholdR));
            }
        }

        public bool ShowRedness
        {
            get => ToolSettings.ShowRedness;
            set
            {
                if (ToolSettings.ShowRedness == value)
                    return;

                ToolSettings.ShowRedness = value;
                RaisePropertyChanged(nameof(ShowRedness));
            }
        }

        /// <summary>
        /// The pixel-space centre and radius of the grabbed mark, captured in OnButtonDown and read
        /// by OnDrag.
        /// </summary>
        Point _oldCenter;
        double _oldRadius;
        Action _currentAction;
        bool _isHoverRedEyeCorrectionInfo;
        double _darken;
        double _feather;
    }

    /// <summary>
    /// Maps the normalized values of one model to pixel values through the conversion methods of
    /// the owning behavior; Darken and Feather pass through unchanged.
    /// </summary>
    public class RedEyeCorrectionInfoViewModel : LayerInfoViewModel<RedEyeCorrectionInfo>
    {
        readonly RedEyeCorrectionBehavior _behavior;

        public RedEyeCorrectionInfoViewModel(RedEyeCorrectionBehavior behavior, RedEyeCorrectionInfo model)
            : base(model)
        {
            _behavior = behavior;
        }

        public double Darken
        {
            get { return Model.Darken; }
            set
            {
                if (Model.Darken == value)
                    return;
                Model.Darken = value;
            }
        }

        public Point Center
        {
            get { return _behavior.NormalizedPointToPoint(Model.Center); }
            set
            {
                // The comparison is done in pixel space before converting, so an equal value
                // leaves the model untouched.
                if (Center == value)
                    return;
                Model.Center = _behavior.PointToNormalizedPoint(value);
            }
        }

        public double Radius
        {
            get { return _behavior.RadiusMaxRelativeToAbsolute(Model.Radius); }
            set
            {
                if (Radius == value)
                    return;
                Model.Radius = _behavior.RadiusMaxAbsoluteToRelative(value);
            }
        }

        public double Feather
        {
            get { return Model.Feather; }
            set
            {
                if (Model.Feather == value)
                    return;
                Model.Feather = value;
            }
        }
    }
}
