/*
 * A WPF control that draws a hue and saturation colour wheel and turns mouse drags on it into a
 * Hue in degrees and a Saturation value. When the template's grid reports a size, RenderBackground
 * paints a square bitmap wheel and stores the grid's centre and radius in _center and _radius. The
 * mouse handlers and UpdateSelector all read those two fields. Hue, Saturation and MaxSaturation
 * changes move the selector through SelectorTransform, and a MaxSaturation change also repaints
 * the wheel once the grid exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Core.Imaging.Helpers.Optimizer;
namespace Calretec.Imaging.Controls;
public class HueSaturationControl : Control
{
	/// <summary>
	/// True only while a left-button drag that began on the wheel holds mouse capture.
	/// </summary>
	public static readonly DependencyProperty IsDraggingProperty = DependencyProperty.Register(StringTable.Get(1699771157), typeof(bool), typeof(HueSaturationControl), new PropertyMetadata(false, IsDraggingChangedCallback));
	public static readonly DependencyProperty BackgroundGeometryProperty = DependencyProperty.Register(StringTable.Get(1699771947), typeof(Geometry), typeof(HueSaturationControl), new PropertyMetadata((object)null));
	public static readonly DependencyProperty SelectorTransformProperty = DependencyProperty.Register(StringTable.Get(1699771140), typeof(Transform), typeof(HueSaturationControl), new PropertyMetadata(null, SelectorTransformChangedCallback));
	public static readonly DependencyProperty HueProperty = DependencyProperty.Register(StringTable.Get(1699771196), typeof(double), typeof(HueSaturationControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HueChangedCallback));
	public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register(StringTable.Get(1699771170), typeof(double), typeof(HueSaturationControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SaturationChangedCallback));
	/// <summary>
	/// Scales both the wheel's painted colours and the Saturation that a drag produces, so the
	/// wheel's rim stands for this value.
	/// </summary>
	public static readonly DependencyProperty MaxSaturationProperty = DependencyProperty.Register(StringTable.Get(1699771089), typeof(double), typeof(HueSaturationControl), new PropertyMetadata(1.0, MaxSaturationChangedCallback));
	private Grid _grid;
	private WriteableBitmap _bitmap;
	/// <summary>
	/// Kept in the grid's coordinates by RenderBackground; both keep their default values until the
	/// grid first reports a size.
	/// </summary>
	private Point _center;
	private double _radius;
	static HueSaturationControl()
	{
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HueSaturationControl), new FrameworkPropertyMetadata(typeof(HueSaturationControl)));
	}
	/// <summary>
	/// The old grid's handler is removed first so a re-applied template leaves no handler on a
	/// discarded grid; with no matching grid part, nothing is ever rendered.
	/// </summary>
	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		if (_grid != null)
		{
			_grid.SizeChanged -= OnGridSizeChanged;
		}
		_grid = GetTemplateChild(StringTable.Get(1699771237)) as Grid;
		if (_grid != null)
		{
			_grid.SizeChanged += OnGridSizeChanged;
		}
	}
	public bool IsDragging
	{
		get
		{
			return (bool)GetValue(IsDraggingProperty);
		}
		set
		{
			SetValue(IsDraggingProperty, value);
		}
	}
	private static void IsDraggingChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
	{
		((HueSaturationControl)dependencyObject).OnIsDraggingChanged((bool)e.OldValue, (bool)e.NewValue);
	}
	protected virtual void OnIsDraggingChanged(bool oldValue, bool newValue)
	{
	}
	protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
	{
		// Hit test allows 5 units beyond the rim, the same tolerance used on button down and by
		// the hover cursor; a double-click inside it resets the colour to the wheel's centre.
		if (e.GetPosition(_grid).Distance(_center) <= _radius + 5.0)
		{
			Hue = Saturation = 0.0;
			e.Handled = true;
		}
		base.OnMouseDoubleClick(e);
	}
	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		if (e.GetPosition(_grid).Distance(_center) <= _radius + 5.0)
		{
			IsDragging = true;
			// Capture keeps move and button-up events arriving while the pointer leaves the
			// control mid-drag.
			CaptureMouse();
			e.Handled = true;
		}
		base.OnMouseLeftButtonDown(e);
	}
	protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
	{
		if (IsDragging)
		{
			ReleaseMouseCapture();
			IsDragging = false;
			e.Handled = true;
		}
		base.OnMouseLeftButtonUp(e);
	}
	/// <summary>
	/// Projects the vector onto axisCount unit axes spaced evenly from +X and keeps the largest
	/// positive projection; e.g. (1, 0.1) with 36 axes gives 1.0022 on the 10° axis, beating 1.0 on
	/// the 0° axis. A zero vector, or an axisCount of zero or less, comes back unchanged.
	/// </summary>
	public static Vector Snap(Vector vector, int axisCount)
	{
		double largest = 0.0;
		Vector snapped = vector;
		for (int i = 0; i < axisCount; i++)
		{
			double angle = Math.Tau * i / axisCount;
			Vector axis = new Vector(Math.Cos(angle), Math.Sin(angle));
			double projection = vector * axis;
			if (projection > largest)
			{
				largest = projection;
				snapped = axis * projection;
			}
		}
		return snapped;
	}
	/// <summary>
	/// Returns degrees in (-180, 180] by dividing Atan2's radians by π/180. With Y pointing down on
	/// screen, angles grow clockwise. Holding Shift snaps the direction to 10° steps; only the
	/// direction of the snapped point matters here.
	/// </summary>
	public double GetAngle(Point point, Point center)
	{
		if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
		{
			Vector snapped = Snap(point - center, 36);
			point = center + snapped;
		}
		return Math.Atan2(point.Y - center.Y, point.X - center.X) / 0.017453292519943295;
	}
	protected override void OnMouseMove(MouseEventArgs e)
	{
		Point position = e.GetPosition(_grid);
		if (IsDragging)
		{
			Cursor = Cursors.Cross;
			double angle = GetAngle(position, _center);
			double distance = position.Distance(_center);
			// Wraps into [0, 360), e.g. -90 becomes 270.
			if (angle < 0.0)
			{
				angle += 360.0;
			}
			Hue = angle;
			// A pointer beyond the rim clamps to full MaxSaturation; e.g. a radius of 100 and a
			// distance of 50 with MaxSaturation 1 gives 0.5.
			Saturation = DoubleExtensions.Clamp(distance / _radius, 0.0, 1.0) * MaxSaturation;
		}
		else
		{
			Cursor = position.Distance(_center) <= _radius + 5.0 ? Cursors.Cross : null;
		}
		base.OnMouseMove(e);
	}
	/// <summary>
	/// Centre and radius are refreshed even for a zero size before the early return. The bitmap is
	/// a square whose side is the smaller grid side rounded up, painted opaque BGRA at full
	/// brightness.
	/// </summary>
	private unsafe void RenderBackground()
	{
		if (_grid == null)
		{
			return;
		}
		_center = new Point(_grid.ActualWidth * 0.5, _grid.ActualHeight * 0.5);
		_radius = Math.Min(_center.X, _center.Y);
		if (_grid.ActualWidth <= 0.0 || _grid.ActualHeight <= 0.0)
		{
			return;
		}
		double size = Math.Ceiling(Math.Min(_grid.ActualWidth, _grid.ActualHeight));
		Point bitmapCenter = new Point(size * 0.5, size * 0.5);
		double bitmapRadius = size * 0.5;
		_bitmap = new WriteableBitmap((int)size, (int)size, 96.0, 96.0, PixelFormats.Bgra32, null);
		_bitmap.Lock();
		for (int y = 0; y < _bitmap.PixelHeight; y++)
		{
			// Rows are addressed through the stride, because rows may be longer than four bytes
			// times the width.
			byte* pixel = (byte*)(_bitmap.BackBuffer + y * _bitmap.BackBufferStride);
			for (int x = 0; x < _bitmap.PixelWidth; x++)
			{
				Vector offset = new Point(x + 0.5, y + 0.5) - bitmapCenter;
				// Hue as a fraction of a turn uses the same y-down Atan2 orientation as GetAngle,
				// so a drag picks the colour painted under the pointer; e.g. with a side of 200,
				// pixel (199,100) gives an offset of (99.5,0.5) and a hue near 0.
				double hue = Math.Atan2(offset.Y, offset.X) / Math.Tau;
				if (hue < 0.0)
				{
					hue++;
				}
				float distance = (float)offset.Length;
				// Corner pixels outside the circle are painted at full saturation.
				double saturation = (distance > bitmapRadius ? 1.0 : distance / bitmapRadius) * MaxSaturation;
				HSB hsb = new HSB((float)hue, 0f, 1f);
				hsb.Saturation = (float)saturation;
				RGB rgb = default(RGB);
				ColorUtility.HsbToRgb(hsb, ref rgb);
				// The RGB components are scaled by 255 and truncated to bytes.
				Color color = Color.FromRgb((byte)(rgb.Red * 255.0), (byte)(rgb.Green * 255.0), (byte)(rgb.Blue * 255.0));
				*pixel++ = color.B;
				*pixel++ = color.G;
				*pixel++ = color.R;
				*pixel++ = 255;
			}
		}
		// The whole surface is marked dirty before Unlock so WPF picks up the new back buffer.
		_bitmap.AddDirtyRect(new Int32Rect(0, 0, _bitmap.PixelWidth, _bitmap.PixelHeight));
		_bitmap.Unlock();
		Background = new ImageBrush(_bitmap);
		// The arguments are ignored; the call only refreshes the circle geometry for the new
		// centre and radius.
		OnPositionChanged(0.0, 0.0);
	}
	private void OnGridSizeChanged(object sender, SizeChangedEventArgs e)
	{
		// Rendering first updates _center and _radius, which UpdateSelector then reads.
		RenderBackground();
		UpdateSelector();
	}
	protected virtual void OnPositionChanged(double oldValue, double newValue)
	{
		if (_grid == null)
		{
			return;
		}
		// A circle matching the painted wheel, exposed for the template to use.
		BackgroundGeometry = new EllipseGeometry(_center, _radius, _radius);
	}
	public Geometry BackgroundGeometry
	{
		get
		{
			return (Geometry)GetValue(BackgroundGeometryProperty);
		}
		set
		{
			SetValue(BackgroundGeometryProperty, value);
		}
	}
	private void UpdateSelector()
	{
		// The selector's distance from the centre is Saturation as a fraction of MaxSaturation; a
		// MaxSaturation of zero keeps it at the centre.
		Vector offset = new Vector(MaxSaturation != 0 ? _radius * (Saturation / MaxSaturation) : 0.0, 0.0);
		// A default Matrix is the identity, and Rotate takes degrees in the same clockwise screen
		// orientation as GetAngle. For example, a radius of 100, Saturation 0.5 and Hue 90 turn
		// the offset (50,0) into (0,50), which is below the centre.
		Matrix matrix = default(Matrix);
		matrix.Rotate(Hue);
		Point position = _center + matrix.Transform(offset);
		SelectorTransform = new TranslateTransform(position.X, position.Y);
	}
	public Transform SelectorTransform
	{
		get
		{
			return (Transform)GetValue(SelectorTransformProperty);
		}
		set
		{
			SetValue(SelectorTransformProperty, value);
		}
	}
	private static void SelectorTransformChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
	{
		((HueSaturationControl)dependencyObject).OnSelectorTransformChanged((Transform)e.OldValue, (Transform)e.NewValue);
	}
	protected virtual void OnSelectorTransformChanged(Transform oldValue, Transform newValue)
	{
	}
	public double Hue
	{
		get
		{
			return (double)GetValue(HueProperty);
		}
		set
		{
			SetValue(HueProperty, value);
		}
	}
	private static void HueChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
	{
		((HueSaturationControl)dependencyObject).OnHueChanged((double)e.OldValue, (double)e.NewValue);
	}
	/// <summary>
	/// The selector follows Hue whether it was set by a drag, a binding or code.
	/// </summary>
	protected virtual void OnHueChanged(double oldValue, double newValue)
	{
		UpdateSelector();
	}
	public double Saturation
	{
		get
		{
			return (double)GetValue(SaturationProperty);
		}
		set
		{
			SetValue(SaturationProperty, value);
		}
	}
	private static void SaturationChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
	{
		((HueSaturationControl)dependencyObject).OnSaturationChanged((double)e.OldValue, (double)e.NewValue);
	}
	protected virtual void OnSaturationChanged(double oldValue, double newValue)
	{
		UpdateSelector();
	}
	public double MaxSaturation
	{
		get
		{
			return (double)GetValue(MaxSaturationProperty);
		}
		set
		{
			SetValue(MaxSaturationProperty, value);
		}
	}
	private static void MaxSaturationChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
	{
		((HueSaturationControl)dependencyObject).OnMaxSaturationChanged((double)e.OldValue, (double)e.NewValue);
	}
	/// <summary>
	/// The wheel is repainted only once a grid exists. The stored Saturation is not rescaled, so
	/// the selector's distance from the centre changes with the new ratio.
	/// </summary>
	protected virtual void OnMaxSaturationChanged(double oldValue, double newValue)
	{
		if (_grid != null)
		{
			RenderBackground();
		}
		UpdateSelector();
	}
}
