/*
 * Paints a hue wheel behind the control and lets the user drag a hue sector on it. In the wheel,
 * angle sets hue and distance from the centre sets saturation, up to MaxSaturation. The sector
 * spans Hue ± HueRadius degrees. Dragging either edge handle moves that edge, and dragging inside
 * the sector rotates it. When PART_Grid changes size, Update recomputes the shared center and
 * radius and repaints the wheel, then UpdateGeometry rebuilds the handle transforms and the sector
 * path. Hit testing and geometry read that shared state, so Update must run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Controls;

public class SelectiveColorControl : Control {
	public static readonly DependencyProperty SaturatedGeometryProperty = DependencyProperty.Register(nameof(SaturatedGeometry), typeof(Geometry), typeof(SelectiveColorControl), new PropertyMetadata(null, (b, c) => ((SelectiveColorControl)b).OnSaturatedGeometryChanged((Geometry)c.OldValue, (Geometry)c.NewValue)));
	public static readonly DependencyProperty BackgroundGeometryProperty = DependencyProperty.Register(nameof(BackgroundGeometry), typeof(Geometry), typeof(SelectiveColorControl), new PropertyMetadata(null));
	public static readonly DependencyProperty SmoothnessGeometryProperty = DependencyProperty.Register(nameof(SmoothnessGeometry), typeof(Geometry), typeof(SelectiveColorControl), new PropertyMetadata(null, (b, c) => ((SelectiveColorControl)b).OnSmoothnessGeometryChanged((Geometry)c.OldValue, (Geometry)c.NewValue)));
	public static readonly DependencyProperty FirstTransformProperty = DependencyProperty.Register(nameof(FirstTransform), typeof(Transform), typeof(SelectiveColorControl), new PropertyMetadata(null, (b, c) => ((SelectiveColorControl)b).OnFirstTransformChanged((Transform)c.OldValue, (Transform)c.NewValue)));
	public static readonly DependencyProperty SecondTransformProperty = DependencyProperty.Register(nameof(SecondTransform), typeof(Transform), typeof(SelectiveColorControl), new PropertyMetadata(null, (b, c) => ((SelectiveColorControl)b).OnSecondTransformChanged((Transform)c.OldValue, (Transform)c.NewValue)));
	/// <summary>
	/// Hue binds two-way by default, so values set while dragging flow back to a bound source.
	/// </summary>
	public static readonly DependencyProperty HueProperty = DependencyProperty.Register(nameof(Hue), typeof(double), typeof(SelectiveColorControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (b, c) => ((SelectiveColorControl)b).OnHueChanged((double)c.OldValue, (double)c.NewValue)));
	public static readonly DependencyProperty HueRadiusProperty = DependencyProperty.Register(nameof(HueRadius), typeof(double), typeof(SelectiveColorControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (b, c) => ((SelectiveColorControl)b).OnHueRadiusChanged((double)c.OldValue, (double)c.NewValue)));
	public static readonly DependencyProperty HueRotationProperty = DependencyProperty.Register(nameof(HueRotation), typeof(double), typeof(SelectiveColorControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (b, c) => ((SelectiveColorControl)b).OnHueRotationChanged((double)c.OldValue, (double)c.NewValue)));
	public static readonly DependencyProperty SmoothnessProperty = DependencyProperty.Register(nameof(Smoothness), typeof(double), typeof(SelectiveColorControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (b, c) => ((SelectiveColorControl)b).OnSmoothnessChanged((double)c.OldValue, (double)c.NewValue)));
	public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register(nameof(Saturation), typeof(double), typeof(SelectiveColorControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (b, c) => ((SelectiveColorControl)b).OnSaturationChanged((double)c.OldValue, (double)c.NewValue)));
	public static readonly DependencyProperty MaxSaturationProperty = DependencyProperty.Register(nameof(MaxSaturation), typeof(double), typeof(SelectiveColorControl), new PropertyMetadata(1.0, (b, c) => ((SelectiveColorControl)b).OnMaxSaturationChanged((double)c.OldValue, (double)c.NewValue)));

	static SelectiveColorControl() => DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectiveColorControl), new FrameworkPropertyMetadata(typeof(SelectiveColorControl)));

	public SelectiveColorControl() { }

	Grid? PART_Grid;
	WriteableBitmap? bmp;
	/// <summary>
	/// Set by Update from PART_Grid's size and read by GetIndex, UpdateGeometry and
	/// OnPositionChanged.
	/// </summary>
	Point center;
	double radius;
	Point start;
	/// <summary>
	/// -1 means nothing is grabbed, 1 is the handle at Hue - HueRadius, 2 is the handle at Hue +
	/// HueRadius, and 3 is the sector body.
	/// </summary>
	int capturedIndex = -1;
	/// <summary>
	/// Snapshots taken at button press; each move recomputes from them and from start, so drag
	/// steps don't accumulate rounding.
	/// </summary>
	double startRadius, startHue;

	public override void OnApplyTemplate() {
		base.OnApplyTemplate();
		// Unhooks the previous grid so a re-applied template doesn't leave a discarded grid
		// driving Update.
		if (PART_Grid is not null)
			PART_Grid.SizeChanged -= OnSizeChanged;
		if ((PART_Grid = GetTemplateChild("PART_Grid") as Grid) is null)
			return;
		PART_Grid.SizeChanged += OnSizeChanged;
	}
	/// <summary>
	/// Handles sit on the rim at angles Hue - HueRadius and Hue + HueRadius; Matrix.Rotate takes
	/// degrees, clockwise on a y-down screen. Handles are tested before the body, so they win where
	/// both overlap. For example, Hue 30 and HueRadius 20 put the handles at 10° and 50°.
	/// </summary>
	int GetIndex(Point b) {
		var d = new Vector(radius, 0);
		var i = new Matrix();
		i.Rotate(Hue - HueRadius);
		var j = new Matrix();
		j.Rotate(Hue + HueRadius);
		var e = center + i.Transform(d);
		var f = center + j.Transform(d);
		if (b.Distance(e) < 5)
			return 1;
		if (b.Distance(f) < 5)
			return 2;
		var k = new Matrix();
		k.Rotate(Hue);
		// While the sector spans less than half a turn, only points on the same side as its middle
		// are tested, so the angle check below never matches the opposite half of the wheel.
		if (HueRadius >= 90 || k.Transform(d).Dot(b - center) > 0) {
			double g = (Hue - HueRadius), c = GetAngle(b, center);
			// GetAngle yields -180..180 while Hue is kept in 0..360, so c is shifted by a turn to
			// lie within 180 of Hue. For example, with Hue 350 and HueRadius 20, a point at -5°
			// becomes 355, which falls inside 330..370.
			if (Math.Abs(c - Hue) > 180) {
				if (c > Hue)
					c -= 360;
				else
					c += 360;
			}
			double h = (Hue + HueRadius);
			if (c >= g && c <= h)
				return 3;
		}
		return -1;
	}
	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
		capturedIndex = GetIndex(start = e.GetPosition(PART_Grid));
		if (capturedIndex != -1) {
			startRadius = HueRadius;
			startHue = Hue;
			_ = CaptureMouse();
			e.Handled = true;
		}
		base.OnMouseLeftButtonDown(e);
	}
	protected override void OnMouseMove(MouseEventArgs e) {
		var p = e.GetPosition(PART_Grid);
		if (capturedIndex != -1) {
			Cursor = Cursors.Hand;
			if (capturedIndex == 1) {
				// Half of the angular move shifts Hue and half changes HueRadius, so this edge
				// moves by the full amount and the other edge stays put. For example, Hue 30,
				// HueRadius 20 and a = -10 give Hue 25 and HueRadius 25, with edges at 0° and 50°.
				var a = WrapDelta(GetAngle(p, center) - GetAngle(start, center)).Clamp(-90 - startRadius, 90 - startRadius);
				var ang = (startHue + a * 0.5) % 360;
				// % keeps the sign of its operand, so negative results are lifted into 0..360.
				if (ang < 0)
					ang += 360;
				Hue = ang;
				HueRadius = startRadius - a * 0.5;
			} else if (capturedIndex == 2) {
				// The mirror image of handle 1: HueRadius grows with a, so the edge at Hue -
				// HueRadius stays fixed.
				var a = WrapDelta(GetAngle(p, center) - GetAngle(start, center)).Clamp(-90 - startRadius, 90 - startRadius);
				var ang = (startHue + a * 0.5) % 360;
				if (ang < 0)
					ang += 360;
				Hue = ang;
				HueRadius = startRadius + a * 0.5;
			} else if (capturedIndex == 3) {
				// Body drags rotate by the raw angle difference, and the modulo then normalises
				// it.
				var ang = (startHue + (GetAngle(p, center) - GetAngle(start, center))) % 360;
				if (ang < 0)
					ang += 360;
				Hue = ang;
			}
		} else
			Cursor = GetIndex(p) != -1 ? Cursors.Hand : null;
		base.OnMouseMove(e);
	}

	public Geometry? SaturatedGeometry {
		get => (Geometry?)GetValue(SaturatedGeometryProperty);
		set => SetValue(SaturatedGeometryProperty, value);
	}

	protected virtual void OnSaturatedGeometryChanged(Geometry? oldValue, Geometry? newValue) { }
	protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
		// Only a press that began a drag captured the mouse, so only then is there a capture to
		// release.
		if (capturedIndex != -1) {
			ReleaseMouseCapture();
			capturedIndex = -1;
			e.Handled = true;
		}
		base.OnMouseLeftButtonUp(e);
	}
	/// <summary>
	/// Returns degrees in -180..180; with y pointing down, positive angles run clockwise on screen.
	/// </summary>
	public double GetAngle(Point point, Point center) => Math.Atan2(point.Y - center.Y, point.X - center.X) / (Math.PI / 180);
	/// <summary>
	/// Folds a difference of two GetAngle results into -180..180, so crossing the seam reads as a
	/// small step: 170 to -170 gives -340, which becomes 20.
	/// </summary>
	static double WrapDelta(double a) => a > 180 ? a - 360 : a < -180 ? a + 360 : a;
	unsafe void Update() {
		if (PART_Grid is null)
			return;
		// center and radius are refreshed before the size check, so a collapsed grid still leaves
		// them consistent with its size.
		center = new(PART_Grid.ActualWidth * 0.5, PART_Grid.ActualHeight * 0.5);
		radius = Math.Min(center.X, center.Y);
		if (PART_Grid.ActualWidth <= 0 || PART_Grid.ActualHeight <= 0)
			return;
		bmp = new((int)Math.Ceiling(PART_Grid.ActualWidth), (int)Math.Ceiling(PART_Grid.ActualHeight), 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
		bmp.Lock();
		for (int i = 0; i < bmp.PixelHeight; i++) {
			// Rows are addressed through BackBufferStride because a row may hold padding beyond
			// PixelWidth * 4 bytes.
			byte* dp = (byte*)(bmp.BackBuffer + i * bmp.BackBufferStride);
			for (int i1 = 0; i1 < bmp.PixelWidth; i1++) {
				// Each pixel is sampled at its centre; the angle becomes a 0..1 hue fraction once
				// negative results are shifted up by one.
				Vector dir = new Point(i1 + 0.5, i + 0.5) - center;
				double ang = Math.Atan2(dir.Y, dir.X) / Math.Tau;
				if (ang < 0)
					ang += 1;
				var hsb = new System.Windows.Media.HSB((float)ang, 0, 1);
				var dist = (float)dir.Length;
				// Saturation grows linearly to the rim and stays at its cap beyond it, scaled by
				// MaxSaturation.
				hsb.Saturation = (float)((dist > radius ? 1d : dist / radius) * MaxSaturation);
				var rgb = new System.Windows.Media.RGB(1, 1, 1);
				_ = System.Windows.Media.ColorUtility.HsbToRgb(hsb, ref rgb);
				var c1 = System.Windows.Media.Color.FromRgb((byte)(rgb.Red * 255d), (byte)(rgb.Green * 255d), (byte)(rgb.Blue * 255d));
				*dp++ = c1.B;
				*dp++ = c1.G;
				*dp++ = c1.R;
				*dp++ = 255;
			}
		}
		// The dirty rect is added while the bitmap is still locked, so the whole back buffer is
		// presented on Unlock.
		bmp.AddDirtyRect(new(0, 0, bmp.PixelWidth, bmp.PixelHeight));
		bmp.Unlock();
		Background = new ImageBrush(bmp);
		// Rebuilds BackgroundGeometry from the new center and radius; the arguments are not read.
		OnPositionChanged(0, 0);
	}
	void OnSizeChanged(object sender, SizeChangedEventArgs e) {
		// Update runs first because UpdateGeometry reads the center and radius it sets.
		Update();
		UpdateGeometry();
	}
	protected virtual void OnPositionChanged(double oldValue, double newValue) {
		if (PART_Grid is null)
			return;
		BackgroundGeometry = new EllipseGeometry(center, radius, radius);
	}

	public Geometry? BackgroundGeometry {
		get => (Geometry?)GetValue(BackgroundGeometryProperty);
		set => SetValue(BackgroundGeometryProperty, value);
	}
	/// <summary>
	/// The handle points match GetIndex, so hit testing and drawn handles line up. The sector runs
	/// from the centre, along a line to the first handle, then clockwise along the rim to the
	/// second, and closes back to the centre. The large-arc flag is set once the span 2 * HueRadius
	/// exceeds 180; for example, HueRadius 100 gives a 200° large arc.
	/// </summary>
	void UpdateGeometry() {
		var dir = new Vector(radius, 0);
		var m1 = new Matrix();
		m1.Rotate(Hue - HueRadius);
		var m2 = new Matrix();
		m2.Rotate(Hue + HueRadius);
		var center1 = center + m1.Transform(dir);
		var center2 = center + m2.Transform(dir);
		FirstTransform = new TranslateTransform(center1.X, center1.Y);
		SecondTransform = new TranslateTransform(center2.X, center2.Y);
		var sg = new StreamGeometry();
		using (var c = sg.Open()) {
			c.BeginFigure(center, isFilled: true, isClosed: true);
			c.LineTo(center1, isStroked: true, isSmoothJoin: true);
			c.ArcTo(center2, new Size(radius, radius), HueRadius * 2, Math.Abs(HueRadius * 2) > 180, SweepDirection.Clockwise, isStroked: true, isSmoothJoin: true);
		}
		SaturatedGeometry = sg;
	}

	public Geometry? SmoothnessGeometry {
		get => (Geometry?)GetValue(SmoothnessGeometryProperty);
		set => SetValue(SmoothnessGeometryProperty, value);
	}

	protected virtual void OnSmoothnessGeometryChanged(Geometry? oldValue, Geometry? newValue) { }

	public Transform FirstTransform {
		get => (Transform)GetValue(FirstTransformProperty);
		set => SetValue(FirstTransformProperty, value);
	}

	protected virtual void OnFirstTransformChanged(Transform? oldValue, Transform? newValue) { }

	public Transform SecondTransform {
		get => (Transform)GetValue(SecondTransformProperty);
		set => SetValue(SecondTransformProperty, value);
	}

	protected virtual void OnSecondTransformChanged(Transform? oldValue, Transform? newValue) { }

	public double Hue {
		get => (double)GetValue(HueProperty);
		set => SetValue(HueProperty, value);
	}

	protected virtual void OnHueChanged(double oldValue, double newValue) => UpdateGeometry();

	public double HueRadius {
		get => (double)GetValue(HueRadiusProperty);
		set => SetValue(HueRadiusProperty, value);
	}

	protected virtual void OnHueRadiusChanged(double oldValue, double newValue) => UpdateGeometry();

	public double HueRotation {
		get => (double)GetValue(HueRotationProperty);
		set => SetValue(HueRotationProperty, value);
	}

	protected virtual void OnHueRotationChanged(double oldValue, double newValue) => UpdateGeometry();

	public double Smoothness {
		get => (double)GetValue(SmoothnessProperty);
		set => SetValue(SmoothnessProperty, value);
	}

	protected virtual void OnSmoothnessChanged(double oldValue, double newValue) => UpdateGeometry();

	public double Saturation {
		get => (double)GetValue(SaturationProperty);
		set => SetValue(SaturationProperty, value);
	}

	protected virtual void OnSaturationChanged(double oldValue, double newValue) => UpdateGeometry();

	public double MaxSaturation {
		get => (double)GetValue(MaxSaturationProperty);
		set => SetValue(MaxSaturationProperty, value);
	}

	protected virtual void OnMaxSaturationChanged(double oldValue, double newValue) {
		// A new cap changes every pixel's saturation, so the whole wheel is repainted before the
		// geometry is rebuilt.
		Update();
		UpdateGeometry();
	}
}
