namespace Calretec.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// A configurable color picker.
    /// </summary>
    public class AdvancedColorWheel : Control
    {
        /// <summary>
        /// Represents an action that the user is taking with the advanced color wheel.
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// The user isn't currently interacting with the wheel.
            /// </summary>
            None,

            /// <summary>
            /// The user is changing the Mininum Hue.
            /// </summary>
            MoveMinHue,

            /// <summary>
            /// The user is changing the Maximum Hue.
            /// </summary>
            MoveMaxHue,

            /// <summary>
            /// The user is changing the selected hue.
            /// </summary>
            RotateHue,

            /// <summary>
            /// The user is changing the Minimum Saturation.
            /// </summary>
            MoveMinSat,

            /// <summary>
            /// The user is changing the Maximum Saturation.
            /// </summary>
            MoveMaxSat,

            /// <summary>
            /// The user is changing both the hue and the saturation.
            /// </summary>
            MoveColor,

            /// <summary>
            /// The user is selecting a color.
            /// </summary>
            Select,
        }

        public static readonly DependencyProperty TemplateSettingsProperty =
            DependencyProperty.Register(
                nameof(TemplateSettings),
                typeof(ColorWheelTemplateSettings),
                typeof(AdvancedColorWheel),
                new PropertyMetadata(null, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnTemplateSettingsChanged((ColorWheelTemplateSettings)e.OldValue, (ColorWheelTemplateSettings)e.NewValue); }));

        public static readonly DependencyProperty MinHueProperty =
            DependencyProperty.Register(
                nameof(MinHue),
                typeof(double),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(-20.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnMinHueChanged((double)e.OldValue, (double)e.NewValue); }));

        public static readonly DependencyProperty MaxHueProperty =
            DependencyProperty.Register(
                nameof(MaxHue),
                typeof(double),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnMaxHueChanged((double)e.OldValue, (double)e.NewValue); }));

        public static readonly DependencyProperty MinSaturationProperty =
            DependencyProperty.Register(
                nameof(MinSaturation),
                typeof(double),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(-0.5, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnMinSaturationChanged((double)e.OldValue, (double)e.NewValue); }));

        public static readonly DependencyProperty MaxSaturationProperty =
            DependencyProperty.Register(
                nameof(MaxSaturation),
                typeof(double),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(0.5, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnMaxSaturationChanged((double)e.OldValue, (double)e.NewValue); }));

        public static readonly DependencyProperty CurrentActionProperty =
            DependencyProperty.Register(
                nameof(CurrentAction),
                typeof(AdvancedColorWheel.Action),
                typeof(AdvancedColorWheel),
                new PropertyMetadata(AdvancedColorWheel.Action.None));

        public static readonly DependencyProperty MaxSmoothnessProperty =
            DependencyProperty.Register(
                nameof(MaxSmoothness),
                typeof(double),
                typeof(AdvancedColorWheel),
                new PropertyMetadata(0.0, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnMaxSmoothnessChanged((double)e.OldValue, (double)e.NewValue); }));

        public static readonly DependencyProperty MinSmoothnessProperty =
            DependencyProperty.Register(
                nameof(MinSmoothness),
                typeof(double),
                typeof(AdvancedColorWheel),
                new PropertyMetadata(0.0, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnMinSmoothnessChanged((double)e.OldValue, (double)e.NewValue); }));

        public static readonly DependencyProperty SmoothnessProperty =
            DependencyProperty.Register(
                nameof(Smoothness),
                typeof(double),
                typeof(AdvancedColorWheel),
                new PropertyMetadata(5.0, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnSmoothnessChanged((double)e.OldValue, (double)e.NewValue); }));

        public static readonly DependencyProperty InvertProperty =
            DependencyProperty.Register(
                nameof(Invert),
                typeof(bool),
                typeof(AdvancedColorWheel),
                new PropertyMetadata(false, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnInvertChanged((bool)e.OldValue, (bool)e.NewValue); }));

        private static readonly DependencyPropertyKey HueBrushPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(HueBrush),
                typeof(Brush),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty HueBrushProperty = AdvancedColorWheel.HueBrushPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey SaturationBrushPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(SaturationBrush),
                typeof(Brush),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty SaturationBrushProperty = AdvancedColorWheel.SaturationBrushPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey LuminanceBrushPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(LuminanceBrush),
                typeof(Brush),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty LuminanceBrushProperty = AdvancedColorWheel.LuminanceBrushPropertyKey.DependencyProperty;

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(
                nameof(SelectedColor),
                typeof(Color?),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AdvancedColorWheel)d).OnSelectedColorChanged((Color?)e.OldValue, (Color?)e.NewValue); }));

        public static readonly DependencyProperty HoverColorProperty =
            DependencyProperty.Register(
                nameof(HoverColor),
                typeof(Color?),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(
                nameof(StrokeThickness),
                typeof(double),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(3.0, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly DependencyPropertyKey HandleGeometryPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(HandleGeometry),
                typeof(Geometry),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty HandleGeometryProperty = AdvancedColorWheel.HandleGeometryPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey HueFalloffPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(HueFalloff),
                typeof(Point4D),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(new Point4D(0.0 - 0.25, 0.0 - 0.1, 0.1, 0.25), FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty HueFalloffProperty = AdvancedColorWheel.HueFalloffPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey SaturationFalloffPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(SaturationFalloff),
                typeof(Point4D),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(new Point4D(0.0, 0.2, 0.8, 1.0), FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty SaturationFalloffProperty = AdvancedColorWheel.SaturationFalloffPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey HuePropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(Hue),
                typeof(double),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty HueProperty = AdvancedColorWheel.HuePropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey SaturationPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(Saturation),
                typeof(double),
                typeof(AdvancedColorWheel),
                new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty SaturationProperty = AdvancedColorWheel.SaturationPropertyKey.DependencyProperty;

        public static readonly DependencyProperty HandleSizeProperty =
            DependencyProperty.Register(
                nameof(HandleSize),
                typeof(int),
                typeof(AdvancedColorWheel),
                new PropertyMetadata(10));

        private const double DragThreshold = 3.0;

        private Grid templateRoot;
        private double dragStartMinHue;
        private double dragStartMaxHue;
        private double dragStartHue;
        private double dragStartSaturation;
        private double dragStartMinSaturation;
        private double dragStartMaxSaturation;
        private Point dragStartPoint;
        private Point dragCurrentPoint;
        private int clickCount;
        private int buttonCount;
        private bool mouseCaptured;
        private bool isDragging;

        private Point lastPositionCheck = new Point(double.MaxValue, double.MinValue);

        /// <summary>
        /// Initializes static members of the <see cref="AdvancedColorWheel"/> class.
        /// </summary>
        static AdvancedColorWheel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvancedColorWheel), new FrameworkPropertyMetadata(typeof(AdvancedColorWheel)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedColorWheel"/> class.
        /// </summary>
        public AdvancedColorWheel()
        {
            // Each instance gets its own settings object, since a shared default object in the
            // metadata would be shared by every wheel.
            this.TemplateSettings = new ColorWheelTemplateSettings();
            this.GenerateHueWedge();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call
        /// <see cref="Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.templateRoot = this.GetTemplateChild("TemplateRoot") as Grid;
        }

        /// <summary>
        /// Called when the Size property changes.
        /// </summary>
        /// <param name="sizeInfo">Details of the old and new size involved in the change.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The shorter side is passed on so the template can size the wheel as a square.
            this.TemplateSettings.MaxSideLength = Math.Min(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
        }

        /// <summary>
        /// Gets or sets the current TemplateSettings.
        /// </summary>
        /// <value>
        /// The template settings.
        /// </value>
        public ColorWheelTemplateSettings TemplateSettings
        {
            get { return (ColorWheelTemplateSettings)this.GetValue(TemplateSettingsProperty); }
            set { this.SetValue(TemplateSettingsProperty, value); }
        }

        /// <summary>
        /// Called when the TemplateSettings property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the TemplateSettings property.</param>
        /// <param name="newValue">The new value of the TemplateSettings property.</param>
        protected virtual void OnTemplateSettingsChanged(ColorWheelTemplateSettings oldValue, ColorWheelTemplateSettings newValue)
        {
        }

        /// <summary>
        /// Gets or sets the minimum relatice range from the selected hue that we will display colors for.
        /// </summary>
        /// <value>
        /// The minimum hue.
        /// </value>
        public double MinHue
        {
            get { return (double)this.GetValue(MinHueProperty); }
            set { this.SetValue(MinHueProperty, value); }
        }

        /// <summary>
        /// Called when the MinHue property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the MinHue property.</param>
        /// <param name="newValue">The new value of the MinHue property.</param>
        protected virtual void OnMinHueChanged(double oldValue, double newValue)
        {
            this.GenerateHueWedge();
        }

        /// <summary>
        /// Gets or sets the maximum relative range from the current hue that we will display colors for.
        /// </summary>
        /// <value>
        /// The maximum hue.
        /// </value>
        public double MaxHue
        {
            get { return (double)this.GetValue(MaxHueProperty); }
            set { this.SetValue(MaxHueProperty, value); }
        }

        /// <summary>
        /// Called when the MaxHue property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the MaxHue property.</param>
        /// <param name="newValue">The new value of the MaxHue property.</param>
        protected virtual void OnMaxHueChanged(double oldValue, double newValue)
        {
            this.GenerateHueWedge();
        }

        /// <summary>
        /// Gets or sets the minumim relative saturation from the currently selected color to display.
        /// </summary>
        /// <value>
        /// The minimum saturation.
        /// </value>
        public double MinSaturation
        {
            get { return (double)this.GetValue(MinSaturationProperty); }
            set { this.SetValue(MinSaturationProperty, value); }
        }

        /// <summary>
        /// Called when the MinSaturation property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the MinSaturation property.</param>
        /// <param name="newValue">The new value of the MinSaturation property.</param>
        protected virtual void OnMinSaturationChanged(double oldValue, double newValue)
        {
            this.GenerateHueWedge();
        }

        /// <summary>
        /// Gets or sets the Maximum relative saturation from the currently selected color to display.
        /// </summary>
        /// <value>
        /// The maximum saturation.
        /// </value>
        public double MaxSaturation
        {
            get { return (double)this.GetValue(MaxSaturationProperty); }
            set { this.SetValue(MaxSaturationProperty, value); }
        }

        /// <summary>
        /// Called when the MaxSaturation property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the MaxSaturation property.</param>
        /// <param name="newValue">The new value of the MaxSaturation property.</param>
        protected virtual void OnMaxSaturationChanged(double oldValue, double newValue)
        {
            this.GenerateHueWedge();
        }

        /// <summary>
        /// Gets or sets the current action the user is taking with this color wheel.
        /// </summary>
        public AdvancedColorWheel.Action CurrentAction
        {
            get { return (AdvancedColorWheel.Action)this.GetValue(CurrentActionProperty); }
            set { this.SetValue(CurrentActionProperty, value); }
        }

        private Color ColorFromHsl(double h, double s, double l)
        {
            // Maps degrees to a 0..1 turn. Adding 360 first handles inputs down to -360, so -20
            // becomes 340/360. Smaller inputs still go negative and are then clamped to 0 in
            // HSLtoRGB.
            HSLColor hsl = new HSLColor((float)(((h + 360) % 360) / 360), (float)s, (float)l);
            RGBColor rgb = new RGBColor();
            this.HSLtoRGB(hsl, ref rgb);
            // Adding 0.5 before the byte cast rounds to the nearest value rather than truncating,
            // for channels already clamped to 0..1.
            return Color.FromRgb((byte)(rgb.R * 255 + 0.5), (byte)(rgb.G * 255 + 0.5), (byte)(rgb.B * 255 + 0.5));
        }

        private Color ColorFromHsv(double h, double s, double v)
        {
            HSVColor hsv = new HSVColor((float)(((h + 360) % 360) / 360), (float)s, (float)v);
            RGBColor rgb = new RGBColor();
            this.HSVtoRGB(hsv, ref rgb);
            return Color.FromRgb((byte)(rgb.R * 255 + 0.5), (byte)(rgb.G * 255 + 0.5), (byte)(rgb.B * 255 + 0.5));
        }

        private Point WheelCenter()
        {
            // The wheel sits HandleSize in from the top-left corner so the outer handles fit
            // inside the control.
            return new Point(this.HandleSize + this.WheelSize(), this.HandleSize + this.WheelSize());
        }

        private double WheelSize()
        {
            // This is the wheel radius: half the shorter side minus the handle length, never
            // negative.
            return Math.Max(0, Math.Min(this.ActualWidth, this.ActualHeight) * 0.5 - this.HandleSize);
        }

        /// <summary>
        /// <para>Calculates the remainder of a / b, but the result has the same sign as an a + x * b.</para>
        /// <para>In other words, the result is always positive, regardless of the sign of a.</para>
        /// </summary>
        /// <param name="x">The value to take the desired range of.</param>
        /// <param name="min">The minimum value in the desired range.</param>
        /// <param name="max">The maximum value in the desired range.</param>
        /// <returns>The value in the desired range which is "x mod range".</returns>
        public double Range(double x, double min, double max)
        {
            var range = max - min;
            if (range <= 0)
            {
                throw new ArgumentException("min must be less than max!");
            }

            // This wraps x into [min, max). For example, Range(-30, 0, 360) gives 330, and
            // Range(725, 0, 360) gives 5. A zero or negative width throws.
            return x - range * Math.Floor((x - min) / range);
        }

        /// <summary>
        /// <para>Calculates the remainder of a / b, but the result has the same sign as an a + x * b.</para>
        /// <para>In other words, the result is always positive, regardless of the sign of a.</para>
        /// </summary>
        /// <param name="x">The value to take the desired range of.</param>
        /// <param name="min">The minimum value in the desired range.</param>
        /// <param name="max">The maximum value in the desired range.</param>
        /// <param name="i">The i value used to obtain the returned "x mod range".</param>
        /// <returns>The value in the desired range which is "x mod range".</returns>
        public double Range(double x, double min, double max, out int i)
        {
            var range = max - min;
            if (range <= 0)
            {
                throw new ArgumentException("min must be less than max!");
            }

            var vx = x - range * Math.Floor((x - min) / range);
            // i counts the whole widths removed, rounded to absorb floating-point error. For
            // example, Range(725, 0, 360, out i) sets i to 2.
            i = (int)Math.Round((x - vx) / range);
            return vx;
        }

        /// <summary>Returns the dot product of two vectors.</summary>
        /// <param name="vector1">First vector.</param>
        /// <param name="vector2">Second vector.</param>
        /// <returns>The dot product of the two input vectors.</returns>
        public double Dot(Vector vector1, Vector vector2)
        {
            return (vector1.X * vector2.X) + (vector1.Y * vector2.Y);
        }

        /// <summary>
        /// Returns the fraction along a line segment at which the point closest to a given position lies.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="lineStart">The start of the line segment.</param>
        /// <param name="lineEnd">The end of the line segment.</param>
        /// <returns>The fraction, or NaN if the segment has no length.</returns>
        public double ClosestPointFractionLengthOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            var v = lineEnd - lineStart;
            var len2 = v.LengthSquared;
            // A zero-length segment has no direction, so NaN is returned.
            // ClosestPointOnLineSegment maps that to lineStart.
            if (Is.Zero(len2)) {
                return double.NaN;
            } else {
                return Dot(point - lineStart, v) / len2;
            }
        }

        /// <summary>
        /// Returns the closest point along a line segment to a given position.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="lineStart">The start of the line segment.</param>
        /// <param name="lineEnd">The end of the line segment.</param>
        /// <returns>The position of the closest spot.</returns>
        public Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            var len = this.ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
            // Clamping the fraction to 0..1 keeps the result on the segment instead of its
            // infinite line.
            if (double.IsNaN(len) || len <= 0) {
                return lineStart;
            } else if (len >= 1) {
                return lineEnd;
            } else {
                return lineStart + (lineEnd - lineStart) * len;
            }
        }

        /// <summary>
        /// Picks which handle a press or hover lands on. The nearest candidate within 9 pixels
        /// wins. On a tie the earlier candidate is kept, because each test uses a strict less-than.
        /// </summary>
        private AdvancedColorWheel.Action HitTest(Point point)
        {
            var minHue = this.Hue + this.MinHue;
            var maxHue = this.Hue + this.MaxHue;

            // Unwraps maxHue so that minHue..maxHue is one forward arc, even when the relative
            // bounds straddle 0 or 360.
            while (maxHue < minHue) {
                maxHue += 360;
            }

            var selHue = (minHue + maxHue) * 0.5;
            var center = this.WheelCenter();
            var wheelSize = this.WheelSize();
            var minHueHandle = center + ColorWheelHelper.GetVector(minHue, wheelSize + this.HandleSize);
            var maxHueHandle = center + ColorWheelHelper.GetVector(maxHue, wheelSize + this.HandleSize);
            var rotHueHandle = center + ColorWheelHelper.GetVector(selHue, wheelSize);
            var selHueHandle = center + ColorWheelHelper.GetVector(selHue, wheelSize + this.HandleSize);

            var minRad = wheelSize * Math.Max(0, this.Saturation + this.MinSaturation);
            var maxRad = wheelSize * Math.Min(1, this.Saturation + this.MaxSaturation);

            var vectorToPos = (point - center).Length;

            var minSatDist = Math.Abs(vectorToPos - minRad);
            var maxSatDist = Math.Abs(vectorToPos - maxRad);

            var diff = ClosestPointOnLineSegment(point, center, minHueHandle) - point;
            var minHD = diff.Length;
            diff = ClosestPointOnLineSegment(point, center, maxHueHandle) - point;
            var maxHD = diff.Length;
            diff = ClosestPointOnLineSegment(point, rotHueHandle, selHueHandle) - point;
            var rotHueHD = diff.Length;

            var selColorHandle = center + ColorWheelHelper.GetVector(this.Hue, this.Saturation * wheelSize);
            diff = point - selColorHandle;
            var selHueHD = diff.Length;

            // Maps the pointer angle into [minHue, minHue + 360), so the wedge test below is a
            // plain interval check with no wrap-around.
            var hitAngle = this.Range(ColorWheelHelper.GetAngle(point - center), minHue, minHue + 360);

            // One degree of slack on each side lets the saturation arcs be grabbed right at the
            // wedge edges.
            var wedgeHit = hitAngle >= minHue - 1 && hitAngle <= maxHue + 1;
            // When the inner arc is within 3 pixels of the center it collapses to a point, so any
            // angle counts. A hit on it returns at once, so no other handle can take the press.
            var innerCenter = minRad < 3;
            var bestAction = AdvancedColorWheel.Action.None;
            // Anything 9 or more pixels from every handle hits nothing.
            var bestScore = 9.0;

            if ((wedgeHit || innerCenter) && minSatDist < bestScore) {
                bestAction = AdvancedColorWheel.Action.MoveMinSat;
                bestScore = minSatDist;
                if (innerCenter) {
                    return bestAction;
                }
            }

            if (wedgeHit && maxSatDist < bestScore) {
                bestAction = AdvancedColorWheel.Action.MoveMaxSat;
                bestScore = maxSatDist;
            }

            if (minHD < bestScore) {
                bestAction = AdvancedColorWheel.Action.MoveMinHue;
                bestScore = minHD;
            }

            if (maxHD < bestScore) {
                bestAction = AdvancedColorWheel.Action.MoveMaxHue;
                bestScore = maxHD;
            }

            if (rotHueHD < bestScore) {
                bestAction = AdvancedColorWheel.Action.RotateHue;
                bestScore = rotHueHD;
            }

            // This is the last candidate, so bestScore is no longer needed.
            if (selHueHD < bestScore) {
                bestAction = AdvancedColorWheel.Action.MoveColor;
            }

            return bestAction;
        }

        /// <summary>
        /// Call this when a mouse button is hit.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="clickCount">The click count.</param>
        /// <returns>Wether this input was consumed.</returns>
        protected bool OnButtonDown(Point position, int clickCount)
        {
            this.CurrentAction = this.HitTest(position);
            if (this.CurrentAction != AdvancedColorWheel.Action.None) {
                this.dragStartMinHue = this.MinHue;
                this.dragStartMaxHue = this.MaxHue;
                this.dragStartHue = this.Hue;
                this.dragStartSaturation = this.Saturation;
                this.dragStartMinSaturation = this.MinSaturation;
                this.dragStartMaxSaturation = this.MaxSaturation;
            }

            return true;
        }

        /// <summary>
        /// Call this when a drag happens.
        /// </summary>
        /// <param name="dragStartPosition">The drag start position.</param>
        /// <param name="dragCurrentPosition">The drag current position.</param>
        /// <returns>Wether this input was consumed.</returns>
        protected bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            // Angles are taken about the wheel center and then wrapped into [-180, 180). This
            // makes a drag across 0 degrees give a small delta rather than one near 360.
            var dragStartAngle = ColorWheelHelper.GetAngle(dragStartPosition - this.WheelCenter());
            var totalDAngle = ColorWheelHelper.GetAngle(dragCurrentPosition - this.WheelCenter()) - dragStartAngle;
            var dAngle = totalDAngle;
            if (dAngle >= 180) {
                dAngle -= 360;
            }

            if (dAngle < -180) {
                dAngle += 360;
            }

            var dist = dragCurrentPosition - dragStartPosition;
            // Radii are in wheel-size units, so mouseDr is a saturation change. If WheelSize is 0
            // these divide by zero.
            var startRad = (dragStartPosition - this.WheelCenter()).Length / this.WheelSize();
            var currentRad = (dragCurrentPosition - this.WheelCenter()).Length / this.WheelSize();
            var mouseDr = currentRad - startRad;
            // This is the minimum hue half-width in degrees, and 0.05 is the minimum saturation
            // half-span. Together they keep each handle from collapsing onto the selected color.
            var maxHueLimit = 3.0;
            var maxSatLimit = 0.05;

            if (this.CurrentAction == AdvancedColorWheel.Action.MoveColor) {
                // Move color
                var tp = this.WheelCenter() + ColorWheelHelper.GetVector(this.dragStartHue, this.dragStartSaturation * this.WheelSize()) + dist;
                var selHue = ColorWheelHelper.GetAngle(tp - this.WheelCenter());
                var selSat = Math.Max(0, Math.Min(1, (tp - this.WheelCenter()).Length / this.WheelSize()));
                RGBColor col = new RGBColor();
                this.HSVtoRGB(new HSVColor((float)((selHue + 360) % 360) / 360f, (float)selSat, 1), ref col);

                // Keeps the hue change within one turn of the start hue so the relative bounds
                // shift by a bounded amount.
                while (selHue - this.dragStartHue > 360) {
                    selHue -= 360;
                }

                while (selHue - this.dragStartHue < -360) {
                    selHue += 360;
                }

                var deHue = selHue - this.dragStartHue;
                var deSat = selSat - this.dragStartSaturation;

                // The relative range moves the opposite way from the color, so the absolute range
                // stays put on the wheel.
                var minHue = this.dragStartMinHue - deHue;
                while (minHue < -360) {
                    minHue += 360;
                }

                this.MinHue = minHue;
                // This % keeps C#'s sign of the dividend, so a negative value stays negative.
                this.MaxHue = (this.dragStartMaxHue - deHue) % 360;
                this.MinSaturation = this.dragStartMinSaturation - deSat;
                this.MaxSaturation = this.dragStartMaxSaturation - deSat;

                // Setting SelectedColor goes through OnSelectedColorChanged, which recomputes Hue
                // and Saturation from the rounded RGB. The values read back can differ slightly
                // from selHue and selSat.
                this.SelectedColor = Color.FromRgb((byte)(col.R * 0xff + 0.5), (byte)(col.G * 0xff + 0.5), (byte)(col.B * 0xff + 0.5));
            } else if (this.CurrentAction == AdvancedColorWheel.Action.MoveMinHue) {
                // MinHue stays in [-357, -3]. Together with MaxHue's [3, 357] this keeps the wedge
                // non-empty and under a full turn.
                var lim0 = maxHueLimit - 360;
                var lim1 = -maxHueLimit;
                this.MinHue = Math.Max(lim0, Math.Min(this.dragStartMinHue + dAngle, lim1));
            } else if (this.CurrentAction == AdvancedColorWheel.Action.MoveMaxHue) {
                var lim0 = maxHueLimit;
                var lim1 = 360 - maxHueLimit;
                this.MaxHue = Math.Max(lim0, Math.Min(this.dragStartMaxHue + dAngle, lim1));
            } else if (this.CurrentAction == AdvancedColorWheel.Action.RotateHue) {
                var selHue = this.dragStartHue + dAngle;
                // Only hue changes; saturation stays at its drag-start value and value is fixed at
                // 1.
                HSVColor col = new HSVColor((float)((selHue + 360) % 360) / 360f, (float)this.dragStartSaturation, 1);
                RGBColor rgb = new RGBColor();
                this.HSVtoRGB(col, ref rgb);
                this.SelectedColor = Color.FromRgb((byte)(rgb.R * 0xff + 0.5), (byte)(rgb.G * 0xff + 0.5), (byte)(rgb.B * 0xff + 0.5));
            } else if (this.CurrentAction == AdvancedColorWheel.Action.MoveMinSat) {
                // If the inner bound started clamped at 0, the drag is measured from that visible
                // position rather than from the stored value.
                var lim0 = Math.Max(0, this.dragStartMinSaturation + this.dragStartSaturation) - this.dragStartSaturation;
                // MinSaturation stays in [-1, -0.05].
                this.MinSaturation = Math.Max(-1, Math.Min(-maxSatLimit, lim0 + mouseDr));
            } else if (this.CurrentAction == AdvancedColorWheel.Action.MoveMaxSat) {
                // If the outer bound started clamped at 1, the drag is measured from the visible
                // edge.
                var lim1 = Math.Min(1, this.dragStartMaxSaturation + this.dragStartSaturation) - this.dragStartSaturation;
                // MaxSaturation stays in [0.05, 1].
                this.MaxSaturation = Math.Max(maxSatLimit, Math.Min(1, lim1 + mouseDr));
            }

            return true;
        }

        /// <summary>
        /// Call this when a drag ends.
        /// </summary>
        /// <param name="dragStartPosition">The drag start position.</param>
        /// <param name="dragCurrentPosition">The drag current position.</param>
        /// <returns>Wether this input was consumed.</returns>
        protected bool OnDragEnd(Point dragStartPosition, Point dragCurrentPosition)
        {
            this.CurrentAction = AdvancedColorWheel.Action.None;
            return true;
        }

        /// <summary>
        /// Call this when a click ends.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="clickCount">The click count.</param>
        /// <returns>Wether this input was consumed.</returns>
        protected bool OnClickEnd(Point position, int clickCount)
        {
            this.CurrentAction = AdvancedColorWheel.Action.None;
            return true;
        }

        /// <summary>
        /// Call this when a mouse hover occurs.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>Wether this input was consumed.</returns>
        protected bool OnHover(Point position)
        {
            var action = this.HitTest(position);
            switch (action) {
                case AdvancedColorWheel.Action.MoveMinHue:
                case AdvancedColorWheel.Action.MoveMaxHue:
                case AdvancedColorWheel.Action.RotateHue:
                    this.Cursor = OtherCursors.GetRotation(position - this.WheelCenter());
                    break;
                case AdvancedColorWheel.Action.MoveMinSat:
                case AdvancedColorWheel.Action.MoveMaxSat:
                    this.Cursor = OtherCursors.GetSize(position - this.WheelCenter());
                    break;
                case AdvancedColorWheel.Action.MoveColor:
                    this.Cursor = OtherCursors.Grab;
                    break;
                default:
                    this.Cursor = null;
                    break;
            }

            return true;
        }

        private void UpdateMouseCapture()
        {
            // Capturing again while already captured would raise a LostMouseCapture that
            // OnLostMouseCapture would have to ignore.
            if (InputManager.Current.PrimaryMouseDevice.Captured == this) {
                return;
            }

            InputManager.Current.PrimaryMouseDevice.Capture(this);
            InputManager.Current.PrimaryKeyboardDevice.Focus(this);
            this.mouseCaptured = true;
        }

        private void ReleaseMouseCapture()
        {
            if (!this.mouseCaptured) {
                return;
            }

            InputManager.Current.PrimaryMouseDevice.Capture(null);
            this.mouseCaptured = false;
        }

        /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.Input.Mouse.MouseDown" /> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs" /> that contains the event data. The event data reports that the left mouse button was pressed.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only the first press of a sequence starts an action. Later presses just raise the
            // count, which OnMouseLeftButtonUp brings back down.
            if (++this.buttonCount != 1) {
                return;
            }

            this.dragStartPoint = e.GetPosition(this.templateRoot);
            this.clickCount = e.ClickCount;
            this.UpdateMouseCapture();
            e.Handled = this.OnButtonDown(this.dragStartPoint, this.clickCount);
        }

        /// <summary>
        /// Invoked when an unhandled LostMouseCapture routed event is raised on this element. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">A MouseEventArgs that contains the event data.</param>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            // WPF can raise this while capture moves within this element. Only a real loss of
            // capture resets the press state.
            if (InputManager.Current.PrimaryMouseDevice.Captured == this) {
                return;
            }

            if (this.buttonCount > 0) {
                this.buttonCount = 0;
                if (this.isDragging) {
                    this.isDragging = false;
                }
            }

            this.mouseCaptured = false;
        }

        /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.Input.Mouse.MouseUp" /> routed event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs" /> that contains the event data. The event data reports that the left mouse button was released.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The end handlers run only when the last held press is released, and the guard stops
            // the count from going below zero.
            if (this.buttonCount > 0 && --this.buttonCount == 0) {
                if (this.isDragging) {
                    this.isDragging = false;
                    this.dragCurrentPoint = e.GetPosition(this.templateRoot);
                    e.Handled = this.OnDragEnd(this.dragStartPoint, this.dragCurrentPoint);
                } else {
                    e.Handled = this.OnClickEnd(this.dragStartPoint, this.clickCount);
                }

                this.ReleaseMouseCapture();
            }
        }

                /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.UIElement.MouseMove" /> attached event reaches an element in its route that is derived from this class.
        /// Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The MouseEventArgs that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            var currentPos = e.GetPosition(this.templateRoot);

            // Starts at (MaxValue, MinValue) so the first move is never dropped. Repeats of the
            // same position do nothing.
            if (lastPositionCheck == currentPos) {
                return;
            }

            lastPositionCheck = currentPos;

            if (this.buttonCount > 0)
            {
                // The press becomes a drag only after it moves 3 pixels. Once dragging, it stays
                // dragging even if the pointer comes back.
                if (this.isDragging || (this.dragStartPoint - currentPos).Length >= DragThreshold)
                {
                    this.isDragging = true;
                    this.dragCurrentPoint = currentPos;
                    e.Handled = this.OnDrag(this.dragStartPoint, this.dragCurrentPoint);
                }
            }
            else
            {
                e.Handled = this.OnHover(currentPos);
            }
        }

        /// <summary>
        /// Hue is in sixths of a turn, and is wrapped once into [0, 6). This covers the offsets of
        /// plus and minus 2 used by HSLtoRGB.
        /// </summary>
        private float Hue_2_RGB(float v1, float v2, float vH)
        {
            if (vH < 0)
            {
                vH += 6;
            }
            else if (vH >= 6)
            {
                vH -= 6;
            }

            if (vH < 1)
            {
                return v1 + (v2 - v1) * vH;
            }
            else if (vH < 3)
            {
                return v2;
            }
            else if (vH < 4)
            {
                return v1 + (float)((v2 - v1) * (4 - vH));
            }
            else
            {
                return v1;
            }
        }

        private void HSVtoRGB(HSVColor hsv, ref RGBColor rgb)
        {
            // H is clamped, not wrapped, so a hue outside 0..1 lands on the nearest end. A value
            // of exactly 1 gives var_i 6, and % 6 turns that into sector 0.
            hsv.H = Math.Min(1.0f, Math.Max(0.0f, hsv.H));
            hsv.S = Math.Min(1.0f, Math.Max(0.0f, hsv.S));
            hsv.V = Math.Min(1.0f, Math.Max(0.0f, hsv.V));

            // Zero saturation is grey, so hue is ignored.
            if (hsv.S == 0)
            {
                rgb.R = rgb.G = rgb.B = hsv.V;
            }
            else
            {
                float var_i, x, y, z, var_h = (float)((hsv.H - Math.Floor(hsv.H)) * 6);
                int var_i2;
                var_i = (float)Math.Floor(var_h);
                x = hsv.V * (1 - hsv.S);
                y = (float)(hsv.V * (1 - hsv.S * (var_h - var_i)));
                z = (float)(hsv.V * (1 - hsv.S * (1 - (var_h - var_i))));
                var_i2 = (int)var_i % 6;

                if (var_i2 == 0)
                {
                    rgb.R = hsv.V;
                    rgb.G = z;
                    rgb.B = x;
                }
                else if (var_i2 == 1)
                {
                    rgb.R = y;
                    rgb.G = hsv.V;
                    rgb.B = x;
                }
                else if (var_i2 == 2)
                {
                    rgb.R = x;
                    rgb.G = hsv.V;
                    rgb.B = z;
                }
                else if (var_i2 == 3)
                {
                    rgb.R = x;
                    rgb.G = y;
                    rgb.B = hsv.V;
                }
                else if (var_i2 == 4)
                {
                    rgb.R = z;
                    rgb.G = x;
                    rgb.B = hsv.V;
                }
                else if (var_i2 == 5)
                {
                    rgb.R = hsv.V;
                    rgb.G = x;
                    rgb.B = y;
                }
                else
                {
                    throw new InvalidOperationException("HSVtoRGB, should not happen!");
                }
            }

            rgb.R = Math.Min(1.0f, Math.Max(0.0f, rgb.R));
            rgb.G = Math.Min(1.0f, Math.Max(0.0f, rgb.G));
            rgb.B = Math.Min(1.0f, Math.Max(0.0f, rgb.B));
        }

        private void HSLtoRGB(HSLColor hsl, ref RGBColor rgb)
        {
            hsl.H = Math.Min(1.0f, Math.Max(0.0f, hsl.H));
            hsl.S = Math.Min(1.0f, Math.Max(0.0f, hsl.S));
            hsl.L = Math.Min(1.0f, Math.Max(0.0f, hsl.L));

            if (hsl.S == 0)
            {
                rgb.R = rgb.G = rgb.B = hsl.L;
            }
            else
            {
                float v1, v2;
                float hue = (float)((hsl.H - Math.Floor(hsl.H)) * 6);

                v2 = hsl.L < 0.5 ? (float)(hsl.L * (1 + hsl.S)) : (float)((hsl.L + hsl.S) - (hsl.L * hsl.S));
                v1 = 2 * hsl.L - v2;

                rgb.R = Hue_2_RGB(v1, v2, hue + 2);
                rgb.G = Hue_2_RGB(v1, v2, hue);
                rgb.B = Hue_2_RGB(v1, v2, hue - 2);
            }

            rgb.R = Math.Min(1.0f, Math.Max(0.0f, rgb.R));
            rgb.G = Math.Min(1.0f, Math.Max(0.0f, rgb.G));
            rgb.B = Math.Min(1.0f, Math.Max(0.0f, rgb.B));
        }

        private void RGBtoHSV(RGBColor rgb, ref HSVColor hsv)
        {
            float min, max, delta;

            rgb.R = Math.Min(1.0f, Math.Max(0.0f, rgb.R));
            rgb.G = Math.Min(1.0f, Math.Max(0.0f, rgb.G));
            rgb.B = Math.Min(1.0f, Math.Max(0.0f, rgb.B));

            min = Math.Min(rgb.R, Math.Min(rgb.G, rgb.B));
            max = Math.Max(rgb.R, Math.Max(rgb.G, rgb.B));
            hsv.V = max;

            // For grey input, H is left as the caller passed it in. S is set to 0 only when V is
            // above 0; otherwise S is also left as passed in. The callers shown pass default
            // values, so both come out 0.
            if (min == max)
            {
                if (hsv.V > 0)
                {
                    hsv.S = 0;
                }
            }
            else
            {
                delta = max - min;

                hsv.S = delta / max;

                if (rgb.R == max)
                {
                    hsv.H = (float)(rgb.G - rgb.B) / delta;
                }
                else if (rgb.G == max)
                {
                    hsv.H = 2f + ((float)(rgb.B - rgb.R)) / delta;
                }
                else
                {
                    hsv.H = 4f + (((float)(rgb.R - rgb.G)) / delta);
                }

                // The red sector can give a negative value. Adding 6 moves it into [0, 6) before
                // dividing by 6 turns it into a 0..1 fraction.
                if (hsv.H < 0)
                {
                    hsv.H += 6;
                }

                hsv.H /= 6;
            }

            hsv.H = Math.Min(1.0f, Math.Max(0.0f, hsv.H));
            hsv.S = Math.Min(1.0f, Math.Max(0.0f, hsv.S));
            hsv.V = Math.Min(1.0f, Math.Max(0.0f, hsv.V));
        }

        private struct RGBColor
        {
            public float R;
            public float G;
            public float B;

            public RGBColor(float r, float g, float b)
            {
                this.R = r;
                this.G = g;
                this.B = b;
            }
        }

        private struct HSLColor
        {
            public float H;
            public float S;
            public float L;

            public HSLColor(float h, float s, float l)
            {
                this.H = h;
                this.S = s;
                this.L = l;
            }
        }

        private struct HSVColor
        {
            public float H;
            public float S;
            public float V;

            public HSVColor(float h, float s, float v)
            {
                this.H = h;
                this.S = s;
                this.V = v;
            }
        }

        /// <summary>
        /// Gets or sets the maximum relative smoothness of the effects of MinHue, MaxHue, MinSaturation, and MaxSaturation.
        /// </summary>
        public double MaxSmoothness
        {
            get { return (double)this.GetValue(MaxSmoothnessProperty); }
            set { this.SetValue(MaxSmoothnessProperty, value); }
        }

        /// <summary>
        /// Called when the MaxSmoothness property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the MaxSmoothness property.</param>
        /// <param name="newValue">The new value of the MaxSmoothness property.</param>
        protected virtual void OnMaxSmoothnessChanged(double oldValue, double newValue)
        {
        }

        /// <summary>
        /// Gets or sets the minimum relative smoothness of the effects of MinHue, MaxHue, MinSaturation, and MaxSaturation.
        /// </summary>
        public double MinSmoothness
        {
            get { return (double)this.GetValue(MinSmoothnessProperty); }
            set { this.SetValue(MinSmoothnessProperty, value); }
        }

        /// <summary>
        /// Called when the MinSmoothness property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the MinSmoothness property.</param>
        /// <param name="newValue">The new value of the MinSmoothness property.</param>
        protected virtual void OnMinSmoothnessChanged(double oldValue, double newValue)
        {
        }

        /// <summary>
        /// Raised when the Smoothness property changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> SmoothnessChanged;

        /// <summary>
        /// Gets or sets the relative smoothness of the effects of MinHue, MaxHue, MinSaturation, and MaxSaturation.
        /// </summary>
        public double Smoothness
        {
            get { return (double)this.GetValue(SmoothnessProperty); }
            set { this.SetValue(SmoothnessProperty, value); }
        }

        /// <summary>
        /// Called when the Smoothness property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the Smoothness property.</param>
        /// <param name="newValue">The new value of the Smoothness property.</param>
        protected virtual void OnSmoothnessChanged(double oldValue, double newValue)
        {
            RoutedPropertyChangedEventHandler<double> e = this.SmoothnessChanged;
            if (e != null)
            {
                e(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }

            this.GenerateHueWedge();
        }

        /// <summary>
        /// Gets or sets a value indicating whether to invert the selected color.
        /// </summary>
        /// <value>
        /// <c>true</c> to invert; otherwise, <c>false</c>.
        /// </value>
        public bool Invert
        {
            get { return (bool)this.GetValue(InvertProperty); }
            set { this.SetValue(InvertProperty, value); }
        }

        /// <summary>
        /// Called when the Invert property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the Invert property.</param>
        /// <param name="newValue">The new value of the Invert property.</param>
        protected virtual void OnInvertChanged(bool oldValue, bool newValue)
        {
            this.GenerateHueWedge();
        }

        /// <summary>
        /// Gets a brush that shows the currently selected hue.
        /// </summary>
        public Brush HueBrush
        {
            get { return (Brush)this.GetValue(HueBrushProperty); }
            protected set { this.SetValue(AdvancedColorWheel.HueBrushPropertyKey, value); }
        }

        /// <summary>
        /// Gets a brush that shows the saturation range of the currently selected hue.
        /// </summary>
        public Brush SaturationBrush
        {
            get { return (Brush)this.GetValue(SaturationBrushProperty); }
            protected set { this.SetValue(AdvancedColorWheel.SaturationBrushPropertyKey, value); }
        }

        /// <summary>
        /// Gets a brush that shows the luminance range of the currently selected hue.
        /// </summary>
        public Brush LuminanceBrush
        {
            get { return (Brush)this.GetValue(LuminanceBrushProperty); }
            protected set { this.SetValue(AdvancedColorWheel.LuminanceBrushPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the selected color.
        /// </summary>
        /// <value>
        /// The selected color.
        /// </value>
        public Color? SelectedColor
        {
            get { return (Color?)this.GetValue(SelectedColorProperty); }
            set { this.SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Called when the SelectedColor property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the SelectedColor property.</param>
        /// <param name="newValue">The new value of the SelectedColor property.</param>
        protected virtual void OnSelectedColorChanged(Color? oldValue, Color? newValue)
        {
            // Hue and Saturation are derived from SelectedColor in HSV, with hue in degrees from 0
            // to 360 and saturation from 0 to 1. The three brushes are built with HSL at fixed S
            // and L of 0.5.
            if (newValue.HasValue) {
                RGBColor rgb = new RGBColor(newValue.Value.R / 255.0f, newValue.Value.G / 255.0f, newValue.Value.B / 255.0f);
                HSVColor hsvColor = default(HSVColor);
                this.RGBtoHSV(rgb, ref hsvColor);
                this.Hue = hsvColor.H * 360;
                this.Saturation = hsvColor.S;
                var hue = (float)this.Hue;

                GradientStopCollection hueStops = new GradientStopCollection();
                // The hue brush spans a fixed 20 degrees either side of the selection. It does not
                // follow MinHue or MaxHue.
                hueStops.Add(new GradientStop(this.ColorFromHsl(hue - 20, 0.5, 0.5), 0));
                hueStops.Add(new GradientStop(this.ColorFromHsl(hue, 0.5, 0.5), 0.5));
                hueStops.Add(new GradientStop(this.ColorFromHsl(hue + 20, 0.5, 0.5), 1));
                this.HueBrush = new LinearGradientBrush(hueStops, new Point(0.0, 0.5), new Point(1.0, 0.5));

                GradientStopCollection satStops = new GradientStopCollection();
                satStops.Add(new GradientStop(this.ColorFromHsl(hue, 0, 0.5), 0));
                satStops.Add(new GradientStop(this.ColorFromHsl(hue, 1, 0.5), 1));
                this.SaturationBrush = new LinearGradientBrush(satStops, new Point(0.0, 0.5), new Point(1.0, 0.5));

                GradientStopCollection lumStops = new GradientStopCollection();
                lumStops.Add(new GradientStop(this.ColorFromHsl(hue, 0.5, 0), 0));
                lumStops.Add(new GradientStop(this.ColorFromHsl(hue, 0.5, 0.5), 0.5));
                lumStops.Add(new GradientStop(this.ColorFromHsl(hue, 0.5, 1), 1));
                this.LuminanceBrush = new LinearGradientBrush(lumStops, new Point(0.0, 0.5), new Point(1.0, 0.5));
            } else {
                // With no color, the wedge and handles disappear. GenerateHueWedge below then
                // publishes zero falloff.
                this.Hue = 0;
                this.Saturation = 0;
                this.HueBrush = null;
                this.SaturationBrush = null;
                this.LuminanceBrush = null;
            }

            this.GenerateHueWedge();
        }

        /// <summary>
        /// Gets or sets the hover color.
        /// </summary>
        /// <value>
        /// The hover color.
        /// </value>
        public Color? HoverColor
        {
            get { return (Color?)this.GetValue(HoverColorProperty); }
            set { this.SetValue(HoverColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke thickness for the handles drawn.
        /// </summary>
        /// <value>
        /// The stroke thickness.
        /// </value>
        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing. This drawing method is the main rendering path for shapes.
        /// </summary>
        /// <param name="dc">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            StreamGeometryContext sgc;

            var center = this.WheelCenter();
            var wheelSize = this.WheelSize();
            // This is the side of the square the wheel and outer handles fit into. The wheel's
            // radius plus the handle length, doubled, equals the control's shorter side.
            var os = (wheelSize + this.HandleSize) * 2;

            GeometryGroup geometry = new GeometryGroup();
            geometry.Children.Add(new EllipseGeometry(center, wheelSize, wheelSize));

            var bgr = new StreamGeometry();
            using (sgc = bgr.Open()) {
                // The square is added with isFilled false and unstroked lines, so it draws
                // nothing. It still sets the geometry's bounds to the full square.
                sgc.BeginFigure(new Point(0, 0), false, true);
                sgc.LineTo(new Point(os, 0), false, false);
                sgc.LineTo(new Point(os, os), false, false);
                sgc.LineTo(new Point(0, os), false, false);
                sgc.LineTo(new Point(0, 0), false, false);
            }

            geometry.Children.Add(bgr);

            var selColO = this.SelectedColor;
            if (selColO.HasValue) {
                var minHue = this.Hue + this.MinHue;
                var maxHue = this.Hue + this.MaxHue;

                while (maxHue < minHue) {
                    maxHue += 360;
                }

                var selHue = (minHue + maxHue) * 0.5;

                var wedgeAngle = maxHue - minHue;

                var minRad = Math.Max(0, this.Saturation + this.MinSaturation);
                var maxRad = Math.Min(1, this.Saturation + this.MaxSaturation);

                var sector = new StreamGeometry();
                using (sgc = sector.Open()) {
                    sgc.BeginFigure(new Point(0, 0), false, true);
                    sgc.LineTo(new Point(os, 0), false, false);
                    sgc.LineTo(new Point(os, os), false, false);
                    sgc.LineTo(new Point(0, os), false, false);
                    sgc.LineTo(new Point(0, 0), false, false);

                    Vector minv = ColorWheelHelper.GetVector(minHue, 1);
                    Vector maxv = ColorWheelHelper.GetVector(maxHue, 1);
                    Vector selv = ColorWheelHelper.GetVector(selHue, 1);

                    sgc.BeginFigure(center + minv * wheelSize, false, false);
                    sgc.LineTo(center + minv * (wheelSize + this.HandleSize), true, false);

                    sgc.BeginFigure(center + maxv * wheelSize, false, false);
                    sgc.LineTo(center + maxv * (wheelSize + this.HandleSize), true, false);

                    sgc.BeginFigure(center + selv * wheelSize, false, false);
                    sgc.LineTo(center + selv * (wheelSize + this.HandleSize), true, false);

                    var minSatR = wheelSize * minRad;
                    var maxSatR = wheelSize * maxRad;

                    sgc.BeginFigure(center + minv * minSatR, false, true);
                    sgc.LineTo(center + minv * maxSatR, true, true);
                    // The large-arc flag must be set past 180 degrees, or ArcTo would take the
                    // short way round. The rotation angle has no effect on circular arcs.
                    sgc.ArcTo(center + maxv * maxSatR, new Size(maxSatR, maxSatR), wedgeAngle, wedgeAngle > 180.0, SweepDirection.Clockwise, true, true);
                    sgc.LineTo(center + maxv * minSatR, true, true);
                    // Returns along the inner radius in the opposite direction to close the ring
                    // sector.
                    sgc.ArcTo(center + minv * minSatR, new Size(minSatR, minSatR), wedgeAngle, wedgeAngle > 180.0, SweepDirection.Counterclockwise, true, true);
                }

                geometry.Children.Add(sector);

                // Draw circle at the position of the currently selected color
                RGBColor selColor = new RGBColor((float)(selColO.Value.R / 255.0), (float)(selColO.Value.G / 255.0), (float)(selColO.Value.B / 255.0));
                HSVColor selHsvColor = default(HSVColor);
                this.RGBtoHSV(selColor, ref selHsvColor);
                Matrix mat = Matrix.Identity;
                // The dot's angle comes from RGB, converted back to HSV, so it follows the rounded
                // color rather than the Hue property.
                mat.Rotate(selHsvColor.H * 360);
                Vector pt = mat.Transform(new Vector(wheelSize * selHsvColor.S, 0));
                geometry.Children.Add(new EllipseGeometry(center + pt, 3, 3));
            }

            var hoverColO = this.HoverColor;
            if (hoverColO.HasValue) {
                // Draw circle at the position of the currently hovered color
                RGBColor hoverColor = new RGBColor((float)(hoverColO.Value.R / 255.0), (float)(hoverColO.Value.G / 255.0), (float)(hoverColO.Value.B / 255.0));
                HSVColor hoverHsvColor = default(HSVColor);
                this.RGBtoHSV(hoverColor, ref hoverHsvColor);
                Matrix mat = Matrix.Identity;
                mat.Rotate(hoverHsvColor.H * 360);
                Vector pt = mat.Transform(new Vector(wheelSize * hoverHsvColor.S, 0));
                geometry.Children.Add(new EllipseGeometry(center + pt, 3, 3));
            }

            this.HandleGeometry = geometry;
        }

        /// <summary>
        /// Gets the current handle geometry.
        /// </summary>
        /// <value>
        /// The handle geometry.
        /// </value>
        public Geometry HandleGeometry
        {
            get { return (Geometry)this.GetValue(HandleGeometryProperty); }
            protected set { this.SetValue(AdvancedColorWheel.HandleGeometryPropertyKey, value); }
        }

        /// <summary>
        /// Gets the current fallof for hue.
        /// </summary>
        public Point4D HueFalloff
        {
            get { return (Point4D)this.GetValue(HueFalloffProperty); }
            protected set { this.SetValue(AdvancedColorWheel.HueFalloffPropertyKey, value); }
        }

        /// <summary>
        /// Gets the current fallof for saturation.
        /// </summary>
        public Point4D SaturationFalloff
        {
            get { return (Point4D)this.GetValue(SaturationFalloffProperty); }
            protected set { this.SetValue(AdvancedColorWheel.SaturationFalloffPropertyKey, value); }
        }

        /// <summary>
        /// Gets the current selectioned hue.
        /// </summary>
        public double Hue
        {
            get { return (double)this.GetValue(HueProperty); }
            protected set { this.SetValue(AdvancedColorWheel.HuePropertyKey, value); }
        }

        /// <summary>
        /// Gets the current selectioned saturation.
        /// </summary>
        public double Saturation
        {
            get { return (double)this.GetValue(SaturationProperty); }
            protected set { this.SetValue(AdvancedColorWheel.SaturationPropertyKey, value); }
        }

        /// <summary>
        /// Publishes HueFalloff and SaturationFalloff as four edges each: start of fade-in, end of
        /// fade-in, start of fade-out, end of fade-out. With no selected color both become all
        /// zeros.
        /// </summary>
        private void GenerateHueWedge()
        {
            double d, cdmth;
            if (this.SelectedColor.HasValue) {
                var col0 = this.Hue + this.MinHue;
                var col1 = this.Hue + this.MaxHue;

                // The wedge must run forward from col0, so col1 is lifted by whole turns. For
                // example, Hue 350, MinHue -20 and MaxHue 20 give 330 and 370, a 40 degree wedge.
                while (col1 < col0) {
                    col1 += 360;
                }

                var wedgeAngle = col1 - col0;
                // These sums are not clamped to 0..1 here, unlike the radii in HitTest and
                // OnRender, so the falloff can extend past the wheel's edge or center.
                double sat0 = this.Saturation + this.MinSaturation;
                double sat1 = this.Saturation + this.MaxSaturation;

                var col0f = col0 / 360;
                var col1f = col1 / 360;

                // Hue falloff is in turns, not degrees, and its half-width is capped at half the
                // wedge so the two fades never cross. For example, with Smoothness 5 and a 40
                // degree wedge, d = 5 / 360, about 0.0139.
                d = (double)Math.Min(this.Smoothness, wedgeAngle * 0.5) / 360;
                this.HueFalloff = new Point4D(col0f - d, col0f + d, col1f - d, col1f + d);
                // The saturation fade reuses d scaled by pi, capped at half the saturation span.
                // With d = 5/360 and a span of 1.0, cdmth = min(0.0436, 0.5) = 0.0436.
                cdmth = Math.Min(d * Math.PI, (sat1 - sat0) * 0.5);
                this.SaturationFalloff = new Point4D(sat0 - cdmth, sat0 + cdmth, sat1 - cdmth, sat1 + cdmth);
            } else {
                this.SaturationFalloff = this.HueFalloff = new Point4D(0.0, 0.0, 0.0, 0.0);
            }
        }

                /// <summary>
        /// Gets the size of the handles to be displayed in the handle geometries.
        /// </summary>
        public int HandleSize
        {
            get { return (int)this.GetValue(HandleSizeProperty); }
            set { this.SetValue(HandleSizeProperty, value); }
        }

        /// <summary>
        /// Generates a color picker image that should be used as a tile brush.
        /// </summary>
        /// <param name="width">The width of the source image.</param>
        /// <param name="height">The height of the source image.</param>
        private unsafe BitmapSource GenerateColorPickerImage(int width, int height)
        {
            // The parameters are overwritten, so the image is always (256 + 20) pixels square,
            // with a 10 pixel border around the disc.
            width = 256;
            height = 10;
            if (width == 0) {
                return null;
            }

            // Bgra32 is 4 bytes per pixel, written B, G, R, A in the loop below. The bitmap must
            // stay locked while BackBuffer is written.
            WriteableBitmap result = new WriteableBitmap(width + 2 * height, width + 2 * height, 96, 96, PixelFormats.Bgra32, null);
            result.Lock();

            var offset = 0.5;
            var rowOffset_a = new Point(height + width * 0.5 + offset, height + width * 0.5 + offset);

            var r = width * 0.5;
            for (int y = 0; y < result.PixelHeight; ++y)
            {
                // Each row starts at its own stride offset, because the stride can be wider than
                // the row's pixels.
                byte* q = (byte*)(result.BackBuffer + y * result.BackBufferStride);
                for (int x = 0; x < result.PixelWidth; ++x)
                {
                    Vector dt = new Point(x + offset, y + offset) - rowOffset_a;
                    var hue = (double)(Math.Atan2(dt.Y, dt.X) / (2 * Math.PI));
                    if (hue < 0)
                    {
                        ++hue;
                    }

                    // Saturation reaches 1 at radius 128 and stays 1 in the border, so the ring
                    // outside the disc repeats the edge colors.
                    var sat = (double)Math.Min(dt.Length / r, 1);
                    RGBColor col = new RGBColor();
                    HSVColor hsv = new HSVColor((float)hue, (float)sat, 1.0f);

                    this.HSVtoRGB(hsv, ref col);
                    *(q++) = (byte)(col.B * 255 + 0.5);
                    *(q++) = (byte)(col.G * 255 + 0.5);
                    *(q++) = (byte)(col.R * 255 + 0.5);
                    *(q++) = 255;
                }
            }

            result.AddDirtyRect(new Int32Rect(0, 0, result.PixelWidth, result.PixelHeight));
            result.Unlock();
            return result;
        }
    }
}
