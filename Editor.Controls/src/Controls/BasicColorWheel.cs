/*
 * A WPF control that shows a hue wheel split into segments by the handle angles in Values, and
 * lets the user pick a segment or drag a handle. Any change to Values or SelectedIndex flows
 * through UpdateValues, which rebuilds SelectedColor, Color1 to Color6 and the three gradient
 * brushes. It also flows through UpdateRenderCachedData, which rebuilds Falloff. OnRender draws
 * nothing on the DrawingContext; it builds handle lines, the ring and an optional hover dot into
 * HandleGeometry. Mouse input is counted and captured in the OnMouse* overrides and reaches
 * OnButtonDown, OnDrag, OnDragEnd, OnClickEnd or OnHover; the drag works from a snapshot of Values
 * taken at button-down. The isUpdatingValues flag is shared by UpdateValues and
 * OnSelectedColorChanged so that each does not set off the other.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class BasicColorWheel : Control
    {
        /// <summary>
        /// The registered default is null; OnRenderSizeChanged writes MaxSideLength into whatever
        /// instance is assigned here, so the property must not be null by the time the control is
        /// sized.
        /// </summary>
        public static readonly DependencyProperty TemplateSettingsProperty = DependencyProperty.Register(
            nameof(TemplateSettings),
            typeof(ColorWheelTemplateSettings),
            typeof(BasicColorWheel),
            new PropertyMetadata(null, TemplateSettings_PropertyChanged)
        );
        public ColorWheelTemplateSettings TemplateSettings
        {
            get => (ColorWheelTemplateSettings)GetValue(TemplateSettingsProperty);
            set => SetValue(TemplateSettingsProperty, value);
        }
        private static void TemplateSettings_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((BasicColorWheel)d).OnTemplateSettingsChanged((ColorWheelTemplateSettings)e.OldValue, (ColorWheelTemplateSettings)e.NewValue);
        protected virtual void OnTemplateSettingsChanged(ColorWheelTemplateSettings oldValue, ColorWheelTemplateSettings newValue) { }


        /// <summary>
        /// Each instance gets its own settings object, since the registered default is null.
        /// Colors, brushes and Falloff are computed here because the change callbacks do not run for default Values.
        /// </summary>
        public BasicColorWheel()
        {
            TemplateSettings = new ColorWheelTemplateSettings();
            UpdateValues();
            UpdateRenderCachedData();
        }


        /// <summary>
        /// Template part found in OnApplyTemplate; every mouse position in this control is measured
        /// relative to it.
        /// </summary>
        Grid grid;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            grid = GetTemplateChild("PART_Grid") as Grid;
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The smaller of the two sides is passed on, so a non-square control is treated as a
            // square of that side.
            TemplateSettings.MaxSideLength = Math.Min(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
        }


        /// <summary>
        /// Segment i runs from Values[i] to Values[(i + 1) % Length], in degrees. The code that
        /// reads it by index expects six entries: UpdateValues reads indices 0 to 5 and
        /// GetHitResult loops over six handles. A new array must be assigned for change callbacks
        /// to fire; OnDrag does this by building a copy.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            nameof(Values), typeof(double[]), typeof(BasicColorWheel),
            new FrameworkPropertyMetadata(
                new double[] { -30, +30, +90, +150, +210, +270 },
                FrameworkPropertyMetadataOptions.AffectsRender,
                Values_PropertyChanged,
                Values_Coerce
            )
        );
        public event RoutedPropertyChangedEventHandler<double[]> ValuesChanged;
        public double[] Values
        {
            get => (double[])GetValue(ValuesProperty);
            set => SetValue(ValuesProperty, value);
        }
        private static void Values_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((BasicColorWheel)d).OnValuesChanged((double[])e.OldValue, (double[])e.NewValue);
        protected virtual void OnValuesChanged(double[] oldValue, double[] newValue)
        {
            ValuesChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double[]>(oldValue, newValue));
            UpdateValues();
            UpdateRenderCachedData();
        }
        /// <summary>
        /// Makes the array non-decreasing by moving earlier entries down by whole turns, working
        /// from the end toward the start. The passed array itself is changed and returned. For
        /// example, {10, 350, 20} first compares 350 with 20 and becomes {10, -10, 20}, then
        /// compares 10 with -10 and becomes {-350, -10, 20}.
        /// </summary>
        private static object Values_Coerce(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
                var values = (double[])baseValue;
                int i = values.Length - 1;
                // The post-decrement makes the first pass compare the entries at Length-2 and
                // Length-1, and the last pass compare the entries at 0 and 1.
                while (i-- > 0)
                {
                    while (values[i] > values[i + 1]) values[i] -= 360.0;
                }
            }
            return baseValue;
        }

        /// <summary>
        /// Set by OnButtonDown from GetHitResult and set back to None by OnDragEnd and OnClickEnd.
        /// OnDrag acts only on MoveHandle.
        /// </summary>
        public enum Action { None, MoveStart, MoveEnd, MoveHandle, Select }
        public static readonly DependencyProperty CurrentActionProperty = DependencyProperty.Register(
            nameof(CurrentAction), typeof(Action), typeof(BasicColorWheel),
            new PropertyMetadata(
                Action.None,
                CurrentAction_PropertyChanged
            )
        );
        public event RoutedPropertyChangedEventHandler<Action> CurrentActionChanged;
        public Action CurrentAction
        {
            get => (Action)GetValue(CurrentActionProperty);
            set => SetValue(CurrentActionProperty, value);
        }
        private static void CurrentAction_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((BasicColorWheel)d).OnCurrentActionChanged((Action)e.OldValue, (Action)e.NewValue);
        protected virtual void OnCurrentActionChanged(Action oldValue, Action newValue)
        {
            CurrentActionChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Action>(oldValue, newValue));
        }

        /// <summary>
        /// Index of the selected segment, that is, the one starting at Values[SelectedIndex]. No
        /// coercion is registered, so the value must lie within 0 to Values.Length - 1 before
        /// UpdateValues or OnRender reads Values with it.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            nameof(SelectedIndex), typeof(int), typeof(BasicColorWheel),
            new FrameworkPropertyMetadata(
                0,
                FrameworkPropertyMetadataOptions.AffectsRender,
                SelectedIndex_PropertyChanged
            )
        );
        public event RoutedPropertyChangedEventHandler<int> SelectedIndexChanged;
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }
        private static void SelectedIndex_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((BasicColorWheel)d).OnSelectedIndexChanged((int)e.OldValue, (int)e.NewValue);
        protected virtual void OnSelectedIndexChanged(int oldValue, int newValue)
        {
            SelectedIndexChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<int>(oldValue, newValue));
            UpdateValues();
            UpdateRenderCachedData();
        }

        //Hue 0 based
        Color HSLColor(double hue, double saturation, double luminance)
        {
            // Hue arrives in degrees and is scaled to 0..1. Adding 360 before % only brings hues
            // from -360 upward into [0, 360); a lower hue stays negative here and is then clamped
            // to 0 inside RGBFromHSL.
            var hslColor = new HslColor((float)(((hue + 360f) % 360f) / 360.0f), (float)saturation, (float)luminance);
            var c = default(RgbColor);
            RGBFromHSL(hslColor, ref c);
            // The components are clamped to 0..1 by RGBFromHSL, so adding 0.5 before the byte cast
            // rounds to the nearest of 0..255 without overflow.
            return Color.FromRgb((byte)(c.red * 255.0 + 0.5), (byte)(c.green * 255.0 + 0.5), (byte)(c.blue * 255.0 + 0.5));
        }
        /// <summary>
        /// Same degree handling and rounding as HSLColor, but converted through RGBFromHSV.
        /// </summary>
        Color HSVColor(double hue, double saturation, double value)
        {
            var hsvColor = new HsvColor((float)(((hue + 360f) % 360f) / 360.0f), (float)saturation, (float)value);
            var c = default(RgbColor);
            RGBFromHSV(hsvColor, ref c);
            return Color.FromRgb((byte)(c.red * 255.0 + 0.5), (byte)(c.green * 255.0 + 0.5), (byte)(c.blue * 255.0 + 0.5));
        }
        /// <summary>
        /// Returns the colour at the middle of segment index, at full saturation and value. The end
        /// angle is unwrapped past the start first. For example, the defaults 270 and -30 become
        /// 270 and 330, which gives a hue of 300.
        /// </summary>
        Color GetColor(int index)
        {
            double v1 = Values[index];
            double v2 = Values[(index + 1) % Values.Length];
            while (v2 < v1) v2 += 360.0;
            return HSVColor((v1 + v2) / 2.0, 1, 1);
        }
        /// <summary>
        /// True while UpdateValues or the back-mapping in OnSelectedColorChanged runs. Either one
        /// returns or skips its work while the flag is set, so the two never recurse into each
        /// other.
        /// </summary>
        bool isUpdatingValues;
        /// <summary>
        /// Recomputes every colour that depends on Values and SelectedIndex. Setting SelectedColor
        /// here fires OnSelectedColorChanged, which skips its hue-to-segment mapping because of the
        /// flag, so the selection is not recomputed from the rounded colour.
        /// </summary>
        void UpdateValues()
        {
            if (isUpdatingValues) return;
            isUpdatingValues = true;
            // Middle angle of the selected segment, as given by ColorWheelHelper.AngleLerp at 0.5.
            // All three brushes below are built around it.
            double activeHue = ColorWheelHelper.AngleLerp(Values[SelectedIndex], Values[(SelectedIndex + 1) % Values.Length], 0.5);
            SelectedColor = HSVColor(activeHue, 1, 1);
            Color1 = GetColor(0);
            Color2 = GetColor(1);
            Color3 = GetColor(2);
            Color4 = GetColor(3);
            Color5 = GetColor(4);
            Color6 = GetColor(5);

            // A left-to-right gradient over 60 degrees of hue, 30 on each side of the active hue,
            // at HSL saturation 0.5 and lightness 0.5.
            var rainbowBrush = new GradientStopCollection();
            rainbowBrush.Add(new GradientStop(HSLColor(activeHue - 30, 0.5, 0.5), 0));
            rainbowBrush.Add(new GradientStop(HSLColor(activeHue, 0.5, 0.5), 0.5));
            rainbowBrush.Add(new GradientStop(HSLColor(activeHue + 30, 0.5, 0.5), 1));
            HueBrush = new LinearGradientBrush(rainbowBrush, new Point(0, 0.5), new Point(1, 0.5));

            // Grey (saturation 0) to fully saturated at the active hue, with lightness fixed at
            // 0.5.
            var saturationBrush = new GradientStopCollection();
            saturationBrush.Add(new GradientStop(HSLColor(activeHue, 0f, 0.5), 0));
            saturationBrush.Add(new GradientStop(HSLColor(activeHue, 1f, 0.5), 1));
            SaturationBrush = new LinearGradientBrush(saturationBrush, new Point(0, 0.5), new Point(1, 0.5));

            // Black, then mid lightness, then white, at the active hue with saturation 0.5.
            var lightnessBrush = new GradientStopCollection();
            lightnessBrush.Add(new GradientStop(HSLColor(activeHue, 0.5, 0f), 0));
            lightnessBrush.Add(new GradientStop(HSLColor(activeHue, 0.5, 0.5), 0.5));
            lightnessBrush.Add(new GradientStop(HSLColor(activeHue, 0.5, 1f), 1));
            LuminanceBrush = new LinearGradientBrush(lightnessBrush, new Point(0, 0.5), new Point(1, 0.5));
            isUpdatingValues = false;
        }

        /// <summary>
        /// Both coordinates equal HandleSize plus the radius. The wheel therefore sits in a square
        /// at the top-left, with side equal to the smaller control dimension. For example, at 200
        /// by 150 with HandleSize 10, the radius is 65 and the center is (75, 75).
        /// </summary>
        Point GetCenterPoint()
        {
            return new Point(HandleSize + GetRadius(), HandleSize + GetRadius());
        }
        /// <summary>
        /// Half the smaller side minus the HandleSize margin, never negative. The margin leaves
        /// room for the longer handle lines of the selected segment.
        /// </summary>
        double GetRadius()
        {
            return Math.Max(0.0f, Math.Min(ActualWidth, ActualHeight) / 2.0f - HandleSize);
        }
        double GetInnerRadius()
        {
            return 10.0f;
        }
        /// <summary>
        /// Returns the index of the non-selected segment that contains angle, or -1 when the angle
        /// falls only in the selected segment. For example, with the default Values, angle 100 and
        /// a SelectedIndex other than 2, segment 2 (90 to 150) gives d = 10, which is below its
        /// width of 60, so the method returns 2.
        /// </summary>
        int GetClosestHandleIndex(double angle)
        {
            for (int i = 0; i < Values.Length; i++)
            {
                if (i == SelectedIndex) continue;
                double v1 = Values[i];
                double v2 = Values[(i + 1) % Values.Length];
                if (v2 < v1) v2 += 360.0;
                double c = v2 - v1;
                // Offset of angle from the segment start, folded into [0, 360), so the comparison
                // with the width c holds across the 0/360 seam.
                double d = Range(angle - v1, 0.0, 360.0);
                if (d < 0.0f) d += 360.0f;
                if (d < c) return i;
            }
            return -1;
        }
        /// <summary>
        /// Modulo function, arbitrary range
        /// </summary>
        public double Range(double x, double min, double max)
        {
            double range = max - min;
            if (range <= 0.0) throw new ArgumentException("Max must be greater than Min.");
            // Subtracts whole multiples of the range so the result lands in [min, max). For
            // example, Range(370, 0, 360) is 10 and Range(-30, 0, 360) is 330. A range of zero or
            // less throws.
            return x - range * Math.Floor((x - min) / range);
        }
        /// <summary>
        /// Modulo function, arbitrary range
        /// </summary>
        public double Range(double x, double min, double max, out int i)
        {
            double range = max - min;
            if (range <= 0.0) throw new ArgumentException("Max must be greater than Min.");
            var newV = x - range * Math.Floor((x - min) / range);
            // Counts how many whole ranges were removed, with sign. For example, 370 gives i = 1
            // and -30 gives i = -1.
            i = (int)Math.Round((x - newV) / range);
            return newV;
        }
        /// <summary>
        /// Helper dot product function
        /// </summary>
        public double Dot(Vector vector1, Vector vector2)
        {
            return vector1.X * vector2.X + vector1.Y * vector2.Y;
        }
        /// <summary>
        /// Returns the length of the closest point of point on line segment, as a length between 0 (start) and 1 (end) fraction.
        /// </summary>
        public double ClosestPointFractionLengthOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            // The projection parameter is not clamped, so points beyond the ends give values below
            // 0 or above 1. For example, the point (5, 3) against the line (0, 0) to (10, 0) gives
            // 50 / 100 = 0.5. NaN is returned when Utils.IsZero treats the squared length as zero.
            var e1 = lineEnd - lineStart;
            var len2 = e1.LengthSquared;
            if (!Utils.IsZero(len2))
            {
                return Dot(point - lineStart, e1) / len2;
            }
            else
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// Returns the closest point of point on line segment.
        /// </summary>
        public Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            // A degenerate segment (NaN) and projections before the start both fall back to
            // lineStart; projections past the end give lineEnd. Everything in between is
            // interpolated.
            double t = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);

            if (Double.IsNaN(t) || t <= 0.0f)
            {
                return lineStart;
            }
            else if (t >= 1f)
            {
                return lineEnd;
            }
            else
            {
                return lineStart + (lineEnd - lineStart) * t;
            }
        }
        /// <summary>
        /// Handle hits are checked before segment hits, so a press near a handle line always starts
        /// MoveHandle, even inside a segment. Every line starts at the center, so a press within 9
        /// px of the center always counts as a handle hit on the nearest line. A press inside the
        /// ring that is in no non-selected segment returns None with index -1.
        /// </summary>
        Action GetHitResult(Point p, out int index)
        {
            double v1 = Values[SelectedIndex];
            double v2 = Values[(SelectedIndex + 1) % Values.Length];

            var center = GetCenterPoint();
            var radius = GetRadius();

            // Check if one of the handles was hit

            double closestDistance = double.MaxValue;
            int closestIndex = -1;
            for (int i = 0; i < 6; i += 1)
            {
                // The handles bounding the selected segment, SelectedIndex and the one after it,
                // reach HandleSize further out. This matches the line lengths OnRender draws.
                double r = radius + ((SelectedIndex == (i - 1 + Values.Length) % Values.Length || SelectedIndex == i) ? HandleSize : 0);

                var p2 = center + ColorWheelHelper.GetVector(Values[i], r);
                var closestPoint = ClosestPointOnLineSegment(p, center, p2);
                var distance = (closestPoint - p).Length;
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestIndex = i;
                }
            }
            // The threshold is in the same units as the positions measured against the grid.
            if (closestDistance < 9) // Minimum distance for clicking
            {
                index = closestIndex;
                return Action.MoveHandle;
            }

            // Check if the inside of the outer circle was hit

            if ((p - center).Length < radius)
            {
                // Each non-selected segment is tested by folding the angle into [v1_, v1_ + 360)
                // and checking whether it lies before the unwrapped end v2_.
                double a = ColorWheelHelper.GetAngle(p - GetCenterPoint());
                for (int i = 0; i < Values.Length; i++)
                {
                    if (i == SelectedIndex) continue;
                    double v1_ = Values[i];
                    double v2_ = Values[(i + 1) % Values.Length];
                    if (v2_ < v1_) v2_ += 360.0f;
                    double r2 = Range(a, v1_, v1_ + 360);
                    if (r2 < v2_)
                    {
                        index = i;
                        return Action.Select;
                    }
                }
            }
            index = -1;
            return Action.None;
        }

        /// <summary>
        /// Index returned by the last hit test: the handle for MoveHandle or the segment for
        /// Select. OnDrag uses it as the handle being moved.
        /// </summary>
        int tempIndex;
        /// <summary>
        /// Copy of Values taken at button-down. Each drag step computes from this copy rather than
        /// from the live Values, so repeated small moves do not accumulate rounding or clamping.
        /// </summary>
        double[] tempValues;
        protected bool OnButtonDown(Point position, int clickCount)
        {
            CurrentAction = GetHitResult(position, out tempIndex);
            // Selecting a segment takes effect at press time, before any drag or release.
            if (CurrentAction == Action.Select) SelectedIndex = tempIndex;
            if (CurrentAction != Action.None)
            {
                tempValues = new double[Values.Length];
                Array.Copy(Values, tempValues, Values.Length);
            }
            return true;
        }
        /// <summary>
        /// The rotation is measured as the angle between the press point and the current point,
        /// both seen from the wheel center. It is applied to the snapshot, not added on top of the
        /// previous step.
        /// </summary>
        protected bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            double a2 = ColorWheelHelper.GetAngle(dragStartPosition - GetCenterPoint());
            double delta = ColorWheelHelper.GetAngle(dragCurrentPosition - GetCenterPoint()) - a2;
            // The delta is folded into [-180, 180), so a drag can turn a handle by at most half a
            // turn either way from where it started.
            if (delta >= 180.0f) delta -= 360.0f;
            if (delta < -180.0f) delta += 360.0f;

            int i2 = ((SelectedIndex - 1) + Values.Length) % Values.Length;
            int i3 = SelectedIndex;
            int i4 = (SelectedIndex + 1) % Values.Length;

            if (this.CurrentAction == Action.MoveHandle)
            {
                this.Cursor = Cursors.Hand;
                var newValues = new double[this.tempValues.Length];
                Array.Copy(this.tempValues, newValues, this.tempValues.Length);
                // i and j are the neighbouring handles of the one being dragged, wrapping at both
                // ends of the array.
                int i = ((tempIndex - 1) + this.tempValues.Length) % this.tempValues.Length;
                int j = ((tempIndex + 1 + this.tempValues.Length) % this.tempValues.Length);
                // The handle must stay at least Smoothness degrees away from both neighbours. A
                // bound that lies on the wrong side of the handle is moved by a full turn so the
                // clamp works across the seam.
                double min = this.tempValues[i] + Smoothness;
                double max = this.tempValues[j] - Smoothness;
                if (min > this.tempValues[tempIndex]) min -= 360.0f;
                if (max < this.tempValues[tempIndex]) max += 360.0f;
                // Example with the defaults, Smoothness 5 and handle 1 at 30: min is -25 and max
                // is 85, so a delta of +70 gives 100, which is clamped to 85. The result then
                // passes through ColorWheelHelper.AngleMod, and assigning Values runs coercion and
                // OnValuesChanged.
                newValues[tempIndex] = ColorWheelHelper.AngleMod(Math.Max(min, Math.Min(max, newValues[tempIndex] + delta)));
                Values = newValues;
            }
            return true;
        }
        protected bool OnDragEnd(Point dragStartPosition, Point dragCurrentPosition)
        {
            CurrentAction = Action.None;
            return true;
        }
        protected bool OnClickEnd(Point position, int clickCount)
        {
            CurrentAction = Action.None;
            return true;
        }
        /// <summary>
        /// The hand cursor is set only for the MoveStart and MoveEnd results; every other result
        /// clears the cursor override.
        /// </summary>
        protected bool OnHover(Point position)
        {
            var hitTest = GetHitResult(position, out _);
            if (hitTest == Action.MoveStart || hitTest == Action.MoveEnd) this.Cursor = Cursors.Hand;
            else this.Cursor = null;
            return true;
        }
        /// <summary>
        /// Takes the mouse and keyboard focus through InputManager, and records in isCaptured that
        /// this control took the capture. The early return keeps an existing capture from being
        /// taken again.
        /// </summary>
        void CaptureMouse()
        {
            if (InputManager.Current.PrimaryMouseDevice.Captured == this) return;
            InputManager.Current.PrimaryMouseDevice.Capture(this);
            InputManager.Current.PrimaryKeyboardDevice.Focus(this);
            isCaptured = true;
        }
        /// <summary>
        /// Releases only a capture that CaptureMouse recorded.
        /// </summary>
        void ReleaseMouse()
        {
            if (!isCaptured) return;
            InputManager.Current.PrimaryMouseDevice.Capture(null);
            isCaptured = false;
        }

        /// <summary>
        /// mouseCount counts left-button presses not yet released. mouseDown and clickCount belong
        /// to the first of those presses. isDragging turns true once the pointer has moved 3 px
        /// from mouseDown.
        /// </summary>
        int mouseCount;
        Point mouseDown;
        int clickCount;
        bool isDragging;
        bool isCaptured;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only the first press of a sequence is handled. The count still rises, so the
            // matching releases can bring it back to zero.
            if (++mouseCount != 1) { return; } // Mouse already pushed and hasn't been released
            mouseDown = e.GetPosition(grid);
            clickCount = e.ClickCount;
            CaptureMouse();
            e.Handled = OnButtonDown(mouseDown, clickCount);
        }
        /// <summary>
        /// When capture leaves this control, any pending press and drag state is dropped. A later
        /// button-up then finds mouseCount at 0 and returns early.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            if (InputManager.Current.PrimaryMouseDevice.Captured == this) return;
            if (this.mouseCount > 0)
            {
                this.mouseCount = 0;
                if (this.isDragging) { this.isDragging = false; }
            }
            this.isCaptured = false;
        }
        /// <summary>
        /// Acts only on the release that brings the count to zero. It ends either a drag or a
        /// click, then releases capture.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (mouseCount == 0 || --mouseCount != 0) { return; } // Mouse not pushed, or others are still down
            if (isDragging)
            {
                isDragging = false;
                var mouseCurrent = e.GetPosition(grid);
                e.Handled = OnDragEnd(mouseDown, mouseCurrent);
            }
            else
            {
                e.Handled = OnClickEnd(mouseDown, clickCount);
            }
            ReleaseMouse();
        }
        /// <summary>
        /// The start value can never be a real position, so the first move is never filtered out as
        /// a repeat.
        /// </summary>
        private Point deviceMousePosition = new Point(double.MaxValue, double.MinValue);
        protected override void OnMouseMove(MouseEventArgs e)
        {
            var currentPosition = e.GetPosition(grid);
            // Moves that report the same position as the last one are ignored.
            if (currentPosition == deviceMousePosition) return;
            deviceMousePosition = currentPosition;
            if (this.mouseCount > 0)
            {
                bool wasNotDragging = !isDragging;
                // Until the pointer has moved 3 px from the press point, the press is still
                // treated as a click. After that, every move calls OnDrag with the original press
                // point.
                if (wasNotDragging && (mouseDown - currentPosition).Length < 3.0) return;
                isDragging = true;
                var mouseCurrent = currentPosition;
                e.Handled = OnDrag(mouseDown, mouseCurrent);
            }
            else
            {
                e.Handled = OnHover(currentPosition);
            }
        }

        /// <summary>
        /// Works on a hue scale of 0 to 6 and wraps it into that range once. From 0 to 1 it ramps
        /// from v1 to v2, from 1 to 3 it stays at v2, from 3 to 4 it ramps back to v1, and from 4
        /// to 6 it stays at v1.
        /// </summary>
        private float ModTransform(float v1, float v2, float hue)
        {
            if (hue < 0) hue += 6f;
            else if (hue >= 6) hue -= 6f;

            if (hue < 1) return v1 + ((v2 - v1) * hue);
            else if (hue < 3) return v2;
            else if (hue < 4) return v1 + (float)((v2 - v1) * (4 - hue));
            else return v1;
        }
        /// <summary>
        /// The struct parameter is a copy, so clamping its fields does not affect the caller. A
        /// saturation of 0 gives grey at the luminance level.
        /// </summary>
        private void RGBFromHSL(HslColor hslColor, ref RgbColor result)
        {
            hslColor.hue = Math.Min(1, Math.Max(0, hslColor.hue));
            hslColor.saturation = Math.Min(1, Math.Max(0, hslColor.saturation));
            hslColor.luminance = Math.Min(1, Math.Max(0, hslColor.luminance));

            if (hslColor.saturation == 0)
            {
                result.red = result.green = result.blue = hslColor.luminance;
            }
            else
            {
                // Hue scaled to the 0..6 scale used by ModTransform. A clamped hue of 1 folds back
                // to 0.
                float h = (float)((hslColor.hue - Math.Floor(hslColor.hue)) * 6.0);
                // Assuming everything went well above, h should now be [0,6)
                float z2 = (hslColor.luminance > 0.5f) ? (float)(hslColor.luminance + hslColor.saturation - hslColor.luminance * hslColor.saturation) : (float)(hslColor.luminance * (1 + hslColor.saturation));
                // z2 is the top of the channel range and z1 the bottom, chosen so that their
                // average equals the luminance.
                float z1 = (2 * hslColor.luminance - z2);
                // Red and blue are the green curve shifted by a third of a turn each way. For
                // example, hue 0, saturation 1 and luminance 0.5 give z2 = 1 and z1 = 0. Red reads
                // 2, which falls on the plateau and gives 1. Green reads 0 and gives 0. Blue reads
                // -2, which wraps to 4 and gives 0.
                result.red = ModTransform(z1, z2, h + 2);
                result.green = ModTransform(z1, z2, h);
                result.blue = ModTransform(z1, z2, h - 2);
            }
            result.red = Math.Min(1, Math.Max(0, result.red));
            result.green = Math.Min(1, Math.Max(0, result.green));
            result.blue = Math.Min(1, Math.Max(0, result.blue));
        }
        /// <summary>
        /// Standard sector conversion: the hue picks one of six sectors, and the fraction within
        /// the sector blends the channels. A saturation of 0 gives grey at the value level.
        /// </summary>
        private void RGBFromHSV(HsvColor hsvColor, ref RgbColor result)
        {
            hsvColor.hue = Math.Min(1, Math.Max(0, hsvColor.hue));
            hsvColor.saturation = Math.Min(1, Math.Max(0, hsvColor.saturation));
            hsvColor.value = Math.Min(1, Math.Max(0, hsvColor.value));

            if (hsvColor.saturation == 0)
            {
                result.red = result.green = result.blue = hsvColor.value;
            }
            else
            {
                // A clamped hue of 1 folds back to 0 here, so i stays within 0..5.
                float h = (float)((hsvColor.hue - Math.Floor(hsvColor.hue)) * 6.0);
                int i = (int)h;
                float diff = h - i;
                float w = (float)(hsvColor.value * (1.0 - hsvColor.saturation));
                float q = (float)(hsvColor.value * (1.0 - hsvColor.saturation * diff));
                float t = (float)(hsvColor.value * (1.0 - hsvColor.saturation * (1 - diff)));

                // w is the lowest channel, q falls and t rises across the sector. For example, hue
                // 60/360 gives h = 1, i = 1 and diff = 0, so red = q = 1, green = 1 and blue = w =
                // 0.
                switch (i % 6)
                {
                    case 0: result.red = hsvColor.value; result.green = t; result.blue = w; break;
                    case 1: result.red = q; result.green = hsvColor.value; result.blue = w; break;
                    case 2: result.red = w; result.green = hsvColor.value; result.blue = t; break;
                    case 3: result.red = w; result.green = q; result.blue = hsvColor.value; break;
                    case 4: result.red = t; result.green = w; result.blue = hsvColor.value; break;
                    case 5: default: result.red = hsvColor.value; result.green = w; result.blue = q; break;
                }
            }

            result.red = Math.Min(1, Math.Max(0, result.red));
            result.green = Math.Min(1, Math.Max(0, result.green));
            result.blue = Math.Min(1, Math.Max(0, result.blue));
        }
        /// <summary>
        /// Inverse of RGBFromHSV. Value is the largest channel, saturation is the spread divided by
        /// that maximum, and hue comes from which channel is largest.
        /// </summary>
        private void HSVFromRGB(RgbColor rgbColor, ref HsvColor result)
        {
            rgbColor.red = Math.Min(1, Math.Max(0, rgbColor.red));
            rgbColor.green = Math.Min(1, Math.Max(0, rgbColor.green));
            rgbColor.blue = Math.Min(1, Math.Max(0, rgbColor.blue));

            var min = Math.Min(rgbColor.red, Math.Min(rgbColor.green, rgbColor.blue));
            var cmax = Math.Max(rgbColor.red, Math.Max(rgbColor.green, rgbColor.blue));
            result.value = cmax;

            // For greys, the hue and (for black) the saturation stay as they were in result. The
            // callers pass a default struct, so those fields read 0.
            if (min == cmax)
            {
                if (result.value > 0) result.saturation = 0;
            }
            else
            {
                float d = cmax - min;
                result.saturation = (d / cmax);
                // Offset 0, 2 or 4 picks the sector centered on red, green or blue. For example,
                // (1, 0.5, 0) gives d = 1 and hue 0.5, which is 0.5/6 of a turn, or 30 degrees.
                result.hue = (rgbColor.red == cmax) ? (rgbColor.green - rgbColor.blue) / d : (rgbColor.green == cmax) ? 2.0f + (rgbColor.blue - rgbColor.red) / d : 4.0f + (rgbColor.red - rgbColor.green) / d;
                if (result.hue < 0) result.hue += 6;
                result.hue /= 6f;
            }

            result.hue = Math.Min(1, Math.Max(0, result.hue));
            result.saturation = Math.Min(1, Math.Max(0, result.saturation));
            result.value = Math.Min(1, Math.Max(0, result.value));
        }

        /// <summary>
        /// Working colour structs. Each channel is a float in 0..1, and the conversion methods
        /// clamp to that range.
        /// </summary>
        private struct RgbColor
        {
            public float red;
            public float green;
            public float blue;

            public RgbColor(float red, float green, float blue)
            {
                this.red = red;
                this.green = green;
                this.blue = blue;
            }
        }
        private struct HslColor
        {
            public float hue;
            public float saturation;
            public float luminance;

            public HslColor(float hue, float saturation, float luminance)
            {
                this.hue = hue;
                this.saturation = saturation;
                this.luminance = luminance;
            }
        }

        private struct HsvColor
        {
            public float hue;
            public float saturation;
            public float value;

            public HsvColor(float hue, float saturation, float value)
            {
                this.hue = hue;
                this.saturation = saturation;
                this.value = value;
            }
        }


        /// <summary>
        /// Stored only. Its change hook is empty, and no shown code reads it.
        /// </summary>
        public static readonly DependencyProperty MaxSmoothnessProperty = DependencyProperty.Register(
            nameof(MaxSmoothness), typeof(double), typeof(BasicColorWheel),
            new PropertyMetadata(
                0.0,
                MaxSmoothness_PropertyChanged
            )
        );
        public double MaxSmoothness {
            get => (double)GetValue(MaxSmoothnessProperty);
            set => SetValue(MaxSmoothnessProperty, value);
        }
        private static void MaxSmoothness_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((BasicColorWheel)d).OnMaxSmoothnessChanged((double)e.OldValue, (double)e.NewValue);
        protected virtual void OnMaxSmoothnessChanged(double oldValue, double newValue) { }

        public static readonly DependencyProperty MinSmoothnessProperty = DependencyProperty.Register(
            nameof(MinSmoothness), typeof(double), typeof(BasicColorWheel),
            new PropertyMetadata(
                0.0,
                MinSmoothness_PropertyChanged
            )
        );
        public double MinSmoothness {
            get => (double)GetValue(MinSmoothnessProperty);
            set => SetValue(MinSmoothnessProperty, value);
        }
        private static void MinSmoothness_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((BasicColorWheel)d).OnMinSmoothnessChanged((double)e.OldValue, (double)e.NewValue);
        protected virtual void OnMinSmoothnessChanged(double oldValue, double newValue) { }

        /// <summary>
        /// Minimum gap in degrees that OnDrag keeps between handles. It also caps the soft edge in
        /// Falloff.
        /// </summary>
        public static readonly DependencyProperty SmoothnessProperty = DependencyProperty.Register(
            nameof(Smoothness), typeof(double), typeof(BasicColorWheel),
            new PropertyMetadata(
                5.0,
                Smoothness_PropertyChanged
            )
        );
        public event RoutedPropertyChangedEventHandler<double> SmoothnessChanged;
        public double Smoothness {
            get => (double)GetValue(SmoothnessProperty);
            set => SetValue(SmoothnessProperty, value);
        }
        private static void Smoothness_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((BasicColorWheel)d).OnSmoothnessChanged((double)e.OldValue, (double)e.NewValue);
        /// <summary>
        /// The gap only affects Falloff, so the colours are not rebuilt here.
        /// </summary>
        protected virtual void OnSmoothnessChanged(double oldValue, double newValue)
        {
            SmoothnessChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            UpdateRenderCachedData();
        }

        /// <summary>
        /// Written by UpdateValues from the selected segment. A value set from outside is mapped
        /// back to a segment in OnSelectedColorChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color), typeof(BasicColorWheel),
            new PropertyMetadata(
                default(Color),
                SelectedColor_PropertyChanged
            )
        );
        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged;
        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }
        private static void SelectedColor_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((BasicColorWheel)d).OnSelectedColorChanged((Color)e.OldValue, (Color)e.NewValue);
        /// <summary>
        /// A colour set from outside selects the segment that contains its HSV hue. The
        /// SelectedIndex change then reaches UpdateValues, which returns at once because the flag
        /// is set, so the caller's colour is kept rather than replaced by the segment midpoint.
        /// UpdateRenderCachedData still runs and updates Falloff.
        /// </summary>
        protected virtual void OnSelectedColorChanged(Color oldValue, Color newValue)
        {
            if (!isUpdatingValues)
            {
                isUpdatingValues = true;
                var rgb = new RgbColor(newValue.R / 255.0f, newValue.G / 255.0f, newValue.B / 255.0f);
                var hsv = default(HsvColor);
                HSVFromRGB(rgb, ref hsv);
                int index = GetClosestHandleIndex(hsv.hue * 360);
                // -1 means the hue lies in the current segment or in none, so the selection is
                // left unchanged.
                if (index >= 0) SelectedIndex = index;
                isUpdatingValues = false;
            }
            SelectedColorChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue));
        }

        /// <summary>
        /// The brushes are read-only to users of the control and are written by UpdateValues
        /// through the protected setter.
        /// </summary>
        private static readonly DependencyPropertyKey HueBrushPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(HueBrush), typeof(Brush), typeof(BasicColorWheel), new FrameworkPropertyMetadata(
                null, FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty HueBrushProperty = HueBrushPropertyKey.DependencyProperty;
        public Brush HueBrush {
            get => (Brush)GetValue(HueBrushProperty);
            protected set => SetValue(HueBrushPropertyKey, value);
        }

        private static readonly DependencyPropertyKey SaturationBrushPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(SaturationBrush), typeof(Brush), typeof(BasicColorWheel), new FrameworkPropertyMetadata(
                null, FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty SaturationBrushProperty = SaturationBrushPropertyKey.DependencyProperty;
        public Brush SaturationBrush {
            get => (Brush)GetValue(SaturationBrushProperty);
            protected set => SetValue(SaturationBrushPropertyKey, value);
        }

        private static readonly DependencyPropertyKey LuminanceBrushPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(LuminanceBrush), typeof(Brush), typeof(BasicColorWheel), new FrameworkPropertyMetadata(
                null, FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty LuminanceBrushProperty = LuminanceBrushPropertyKey.DependencyProperty;
        public Brush LuminanceBrush {
            get => (Brush)GetValue(LuminanceBrushProperty);
            protected set => SetValue(LuminanceBrushPropertyKey, value);
        }

        /// <summary>
        /// When set, OnRender adds a dot for this colour at its hue angle and at a distance from
        /// the center proportional to its saturation.
        /// </summary>
        public static readonly DependencyProperty HoverColorProperty = DependencyProperty.Register(
            nameof(HoverColor), typeof(Color?), typeof(BasicColorWheel),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );
        public event RoutedPropertyChangedEventHandler<Color?> HoverColorChanged;
        public Color? HoverColor {
            get => (Color?)GetValue(HoverColorProperty);
            set => SetValue(HoverColorProperty, value);
        }

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            nameof(StrokeThickness), typeof(double), typeof(BasicColorWheel),
            new FrameworkPropertyMetadata(
                3.0,
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );
        public double StrokeThickness {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        /// <summary>
        /// Runs when a property marked AffectsRender changes: Values, SelectedIndex, HoverColor or
        /// StrokeThickness. The whole handle geometry is rebuilt each time.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            var center = GetCenterPoint();
            double radius = GetRadius();
            var handleRadius = radius + HandleSize;
            var handles = Values;

            // The full square is the wheel diameter plus a HandleSize margin on each side. The
            // rectangle figure below covers it with unstroked segments.
            var sideLength = handleRadius * 2;

            var handleGeometry = new GeometryGroup();
            StreamGeometry g;
            using (var c = (g = new StreamGeometry()).Open())
            {
                // Full rectangle
                c.BeginFigure(new Point(0, 0), false, true);
                c.LineTo(new Point(sideLength, 0), false, false);
                c.LineTo(new Point(sideLength, sideLength), false, false);
                c.LineTo(new Point(0, sideLength), false, false);
                c.LineTo(new Point(0, 0), false, false);

                // Individual handle lines
                for (int i = 0; i < handles.Length; i += 1)
                {
                    // e is the handle before i. The test against e makes handle i the end of the
                    // selected segment.
                    int e = ((i - 1) + handles.Length) % handles.Length;

                    var m = Matrix.Identity;
                    m.Rotate(handles[i]);

                    // The same longer-line rule as the radius in GetHitResult, so what is drawn
                    // and what can be hit agree.
                    double or = (SelectedIndex == i || SelectedIndex == e ? HandleSize : 0);
                    Vector p = m.Transform(new Vector(radius + or, 0));
                    c.BeginFigure(center, false, false);
                    c.LineTo(center + p, true, false);
                }
            }
            handleGeometry.Children.Add(g);

            // Full ring
            handleGeometry.Children.Add(new EllipseGeometry(center, radius, radius));

            var hoverColor = this.HoverColor;
            if (hoverColor != null)
            {
                // The hover colour is converted to HSV so that its hue becomes the angle and its
                // saturation a fraction of the radius.
                var hoverRgb = new RgbColor((float)(hoverColor.Value.R / 255.0), (float)(hoverColor.Value.G / 255.0), (float)(hoverColor.Value.B / 255.0));
                var hoverHsv = default(HsvColor);
                HSVFromRGB(hoverRgb, ref hoverHsv);
                var m = Matrix.Identity;
                m.Rotate(hoverHsv.hue * 360);
                var p = m.Transform(new Vector(radius * hoverHsv.saturation, 0));
                handleGeometry.Children.Add(new EllipseGeometry(center + p, 3, 3)); // center point for hover handle
            }
            // The result is published through a read-only property instead of being drawn on dc.
            HandleGeometry = handleGeometry;
        }
        private static readonly DependencyPropertyKey HandleGeometryPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(HandleGeometry), typeof(Geometry), typeof(BasicColorWheel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty HandleGeometryProperty = HandleGeometryPropertyKey.DependencyProperty;
        public Geometry HandleGeometry {
            get => (Geometry)GetValue(HandleGeometryProperty);
            protected set => SetValue(HandleGeometryPropertyKey, value);
        }

        /// <summary>
        /// Four fractions of a full turn: the start of the selected segment minus and plus a blend
        /// width, then its end minus and plus the same width. The registered default is replaced
        /// when the constructor runs.
        /// </summary>
        private static readonly DependencyPropertyKey FalloffPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(Falloff), typeof(Point4D), typeof(BasicColorWheel),
                new FrameworkPropertyMetadata(new Point4D(-0.25, -0.1, 0.1, 0.25), FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty FalloffProperty = FalloffPropertyKey.DependencyProperty;
        public Point4D Falloff {
            get => (Point4D)GetValue(FalloffProperty);
            protected set => SetValue(FalloffPropertyKey, value);
        }
        /// <summary>
        /// Falloff depends only on Values, SelectedIndex and Smoothness, which is why each of their
        /// change handlers calls this method.
        /// </summary>
        private void UpdateRenderCachedData()
        {
            int valuesLength = Values.Length;

            // Center hue value
            double centerHue = Values[SelectedIndex];
            double centerHueNext = Values[(SelectedIndex + 1) % valuesLength];
            while (centerHueNext < centerHue) centerHueNext += 360.0;

            // Smoothness
            double minSmoothness = Smoothness;
            // The blend width is Smoothness capped at half of the narrowest segment, so the soft
            // edges of neighbouring handles cannot cross.
            for (int i = 0; i < valuesLength; i += 1)
            {
                double v1 = Values[i];
                double v2 = Values[(i + 1) % valuesLength];
                while (v2 < v1) v2 += 360.0;
                minSmoothness = Math.Min(minSmoothness, (v2 - v1) / 2.0);
            }

            double center = centerHue / 360.0;
            double centerNext = centerHueNext / 360.0;
            double delta = minSmoothness / 360.0;
            // With the defaults, SelectedIndex 0 and Smoothness 5: the center is -30/360, the next
            // is 30/360 and delta is 5/360. That gives about (-0.0972, -0.0694, 0.0694, 0.0972).
            // Negative values appear whenever Values holds negative angles.
            Falloff = new Point4D(center - delta, center + delta, centerNext - delta, centerNext + delta);
        }

        /// <summary>
        /// Margin in pixels between the ring and the edge of the square. It also sets how much
        /// longer the handles of the selected segment are drawn.
        /// </summary>
        public static readonly DependencyProperty HandleSizeProperty = DependencyProperty.Register(
            nameof(HandleSize), typeof(int), typeof(BasicColorWheel),
            new PropertyMetadata(10)
        );
        public int HandleSize {
            get => (int)GetValue(HandleSizeProperty);
            set => SetValue(HandleSizeProperty, value);
        }

        /// <summary>
        /// Creates image source for the hue/saturation wheel at a fixed size.
        /// </summary>
        /// <param name="width">Ignored; a fixed diameter is used.</param>
        /// <param name="height">Ignored; a fixed border thickness is used.</param>
        private BitmapSource CreatePaletteImage(int width, int height)
        {
            unsafe
            {
                // The diameter is fixed at 256 whatever the caller passes.
                width = 256; //const size 
                if (width == 0) return null;

                var thickness = 10;

                // A border of thickness pixels is added on every side, so the bitmap is 276 by
                // 276.
                var wb = new WriteableBitmap(width + 2 * thickness, width + 2 * thickness, 96, 96, PixelFormats.Bgra32, null);
                wb.Lock();

                var offset = 0.5;
                // The extra 0.5 offsets, together with the one on each pixel position, sample at
                // pixel centers.
                var center = new Point(thickness + width * 0.5 + offset, thickness + width * 0.5 + offset);
                var max = width * 0.5;
                for (int y = 0; y < wb.PixelHeight; y += 1)
                {
                    var pArr = (byte*)(wb.BackBuffer + y * wb.BackBufferStride);
                    for (int x = 0; x < wb.PixelWidth; x += 1)
                    {
                        var pos = new Point(x + offset, y + offset) - center;
                        // Atan2 gives -pi..pi. Dividing by 2 pi and adding 1 to negative results
                        // maps it to a hue in [0, 1).
                        double hue = Math.Atan2(pos.Y, pos.X) / (2 * Math.PI);
                        if (hue < 0) hue += 1.0;
                        // Saturation grows linearly with distance from the center and is capped at
                        // 1, so the border pixels repeat the fully saturated rim.
                        double sat = Math.Min(pos.Length / max, 1.0);
                        var c = default(RgbColor);
                        RGBFromHSV(new HsvColor((float)hue, (float)sat, 1f), ref c);
                        *(pArr++) = (byte)(c.blue * 255.0 + 0.5);
                        *(pArr++) = (byte)(c.green * 255.0 + 0.5);
                        *(pArr++) = (byte)(c.red * 255.0 + 0.5);
                        *(pArr++) = 255;
                    }
                }
                // With the back buffer locked, the dirty rectangle marks the whole bitmap as
                // changed; Unlock then releases it.
                wb.AddDirtyRect(new System.Windows.Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight));
                wb.Unlock();

                return wb;
            }
        }

        /// <summary>
        /// Color1 to Color6 hold the middle colour of segments 0 to 5, from GetColor, and are
        /// rewritten on every UpdateValues run.
        /// </summary>
        private static readonly DependencyPropertyKey Color1PropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(Color1), typeof(Color), typeof(BasicColorWheel),
                new FrameworkPropertyMetadata(default(Color), FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty Color1Property = Color1PropertyKey.DependencyProperty;
        public Color Color1 {
            get => (Color)GetValue(Color1Property);
            protected set => SetValue(Color1PropertyKey, value);
        }

        private static readonly DependencyPropertyKey Color2PropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(Color2), typeof(Color), typeof(BasicColorWheel),
                new FrameworkPropertyMetadata(default(Color), FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty Color2Property = Color2PropertyKey.DependencyProperty;
        public Color Color2 {
            get => (Color)GetValue(Color2Property);
            protected set => SetValue(Color2PropertyKey, value);
        }

        private static readonly DependencyPropertyKey Color3PropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(Color3), typeof(Color), typeof(BasicColorWheel),
                new FrameworkPropertyMetadata(default(Color), FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty Color3Property = Color3PropertyKey.DependencyProperty;
        public Color Color3 {
            get => (Color)GetValue(Color3Property);
            protected set => SetValue(Color3PropertyKey, value);
        }

        private static readonly DependencyPropertyKey Color4PropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(Color4), typeof(Color), typeof(BasicColorWheel),
                new FrameworkPropertyMetadata(default(Color), FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty Color4Property = Color4PropertyKey.DependencyProperty;
        public Color Color4 {
            get => (Color)GetValue(Color4Property);
            protected set => SetValue(Color4PropertyKey, value);
        }

        private static readonly DependencyPropertyKey Color5PropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(Color5), typeof(Color), typeof(BasicColorWheel),
                new FrameworkPropertyMetadata(default(Color), FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty Color5Property = Color5PropertyKey.DependencyProperty;
        public Color Color5 {
            get => (Color)GetValue(Color5Property);
            protected set => SetValue(Color5PropertyKey, value);
        }

        private static readonly DependencyPropertyKey Color6PropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(Color6), typeof(Color), typeof(BasicColorWheel),
                new FrameworkPropertyMetadata(default(Color), FrameworkPropertyMetadataOptions.None)
            );
        public static readonly DependencyProperty Color6Property = Color6PropertyKey.DependencyProperty;
        public Color Color6 {
            get => (Color)GetValue(Color6Property);
            protected set => SetValue(Color6PropertyKey, value);
        }

        /// <summary>
        /// Points the default style key at this type, so the theme style for BasicColorWheel
        /// supplies the template that holds PART_Grid.
        /// </summary>
        static BasicColorWheel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BasicColorWheel), new FrameworkPropertyMetadata(typeof(BasicColorWheel)));
        }
    }
}
