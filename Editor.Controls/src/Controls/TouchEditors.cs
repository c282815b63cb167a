/*
 * Two templated WPF controls and the data holder they share. HorizontalAlignmentControl stores a
 * nullable alignment and re-raises its changes as a routed-property event. HistogramControl turns
 * a HistogramData object into polyline point collections, one per color channel plus four overlap
 * channels. Setting Histogram or Power, or resizing the PART_Content element, all lead to
 * OnChannelChanged, which rebuilds every collection in pixel units of that element. The template
 * must be applied and PART_Content must have a nonzero height before real curves appear; until
 * then a flat placeholder is published.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
	/// <summary>
	/// Look comes from the theme style chosen by the static constructor; the class itself only
	/// holds Value and reports its changes.
	/// </summary>
	public class HorizontalAlignmentControl : System.Windows.Controls.Control
	{
		/// <summary>
		/// Defaults to null; WPF calls the change callback only when the stored value really
		/// differs, so ValueChanged never fires for a repeated assignment.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(HorizontalAlignment?), typeof(HorizontalAlignmentControl), new FrameworkPropertyMetadata(null, (d, e) => ((HorizontalAlignmentControl)d).OnValueChanged((HorizontalAlignment?)e.OldValue, (HorizontalAlignment?)e.NewValue)));

		/// <summary>
		/// Overriding the default style key makes WPF look up a theme style keyed by this type
		/// instead of the base Control style.
		/// </summary>
		static HorizontalAlignmentControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalAlignmentControl), new FrameworkPropertyMetadata(typeof(HorizontalAlignmentControl)));
		}


		public HorizontalAlignmentControl()
		{
		}


		public event RoutedPropertyChangedEventHandler<HorizontalAlignment?> ValueChanged;

		public HorizontalAlignment? Value
		{
			get => (HorizontalAlignment?)GetValue(ValueProperty);
			// Null assignments through this property are dropped, so code cannot clear Value here;
			// a binding or direct SetValue call bypasses this setter and can still store null.
			set { if (value == null) return; SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// Virtual so subclasses can react; without subscribers it returns before allocating event
		/// args.
		/// </summary>
		protected virtual void OnValueChanged(HorizontalAlignment? oldValue, HorizontalAlignment? newValue)
		{
			if (ValueChanged == null) return;

			ValueChanged(this, new RoutedPropertyChangedEventArgs<HorizontalAlignment?>(oldValue, newValue));
		}
	}
	/// <summary>
	/// The template is expected to bind its shapes to the point collections; this class fills them
	/// from Histogram scaled to the current size of PART_Content.
	/// </summary>
	public sealed class HistogramControl : System.Windows.Controls.Control
	{
		public static readonly DependencyProperty HistogramBitmapProperty = DependencyProperty.Register(nameof(HistogramBitmap), typeof(Brush), typeof(HistogramControl), new PropertyMetadata(null, (d, e) => ((HistogramControl)d).OnHistogramBitmapChanged((Brush)e.OldValue, (Brush)e.NewValue)));
		/// <summary>
		/// Exponent applied to each normalized bin height; the default 1.0 gives a linear plot, and
		/// values above 1 push small bins down toward the baseline.
		/// </summary>
		public static readonly DependencyProperty PowerProperty = DependencyProperty.Register(nameof(Power), typeof(double), typeof(HistogramControl), new PropertyMetadata(1.0, (d, e) => ((HistogramControl)d).OnPowerChanged((double)e.OldValue, (double)e.NewValue)));

		/// <summary>
		/// Written by OnChannelChanged and read by the template; they have no change callbacks of
		/// their own.
		/// </summary>
		public static readonly DependencyProperty RedPointsProperty = DependencyProperty.Register(nameof(RedPoints), typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty YellowPointsProperty = DependencyProperty.Register(nameof(YellowPoints), typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty CyanPointsProperty = DependencyProperty.Register(nameof(CyanPoints), typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty MagentaPointsProperty = DependencyProperty.Register(nameof(MagentaPoints), typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty GreenPointsProperty = DependencyProperty.Register(nameof(GreenPoints), typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty BluePointsProperty = DependencyProperty.Register(nameof(BluePoints), typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty LuminancePointsProperty = DependencyProperty.Register(nameof(LuminancePoints), typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty WhitePointsProperty = DependencyProperty.Register(nameof(WhitePoints), typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty RedGeometryProperty = DependencyProperty.Register(nameof(RedGeometry), typeof(Geometry), typeof(HistogramControl), new PropertyMetadata(null));
		/// <summary>
		/// Every new value triggers a full rebuild of the curves and then raises HistogramChanged.
		/// </summary>
		public static readonly DependencyProperty HistogramProperty = DependencyProperty.Register(nameof(Histogram), typeof(HistogramData), typeof(HistogramControl), new FrameworkPropertyMetadata(null, (d, e) => ((HistogramControl)d).OnHistogramChanged((HistogramData)e.OldValue, (HistogramData)e.NewValue)));
		public static readonly DependencyProperty ChannelProperty = DependencyProperty.Register(nameof(Channel), typeof(HistogramChannel), typeof(HistogramControl), new PropertyMetadata(HistogramChannel.RGB));
		/// <summary>
		/// Two-way by default so toggling in the UI writes back to the bound source without extra
		/// binding settings.
		/// </summary>
		public static readonly DependencyProperty IsShadowClippingProperty = DependencyProperty.Register(nameof(IsShadowClipping), typeof(bool), typeof(HistogramControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((HistogramControl)d).OnIsShadowClippingChanged((bool)e.OldValue, (bool)e.NewValue)));
		public static readonly DependencyProperty IsHighlightClippingProperty = DependencyProperty.Register(nameof(IsHighlightClipping), typeof(bool), typeof(HistogramControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((HistogramControl)d).OnIsHighlightClippingChanged((bool)e.OldValue, (bool)e.NewValue)));

		public static readonly DependencyProperty CurrentColorProperty = DependencyProperty.Register(nameof(CurrentColor), typeof(Color?), typeof(HistogramControl), new PropertyMetadata(null, (d, e) => ((HistogramControl)d).OnCurrentColorChanged((Color?)e.OldValue, (Color?)e.NewValue)));
		public static readonly DependencyProperty CurrentHue2Property = DependencyProperty.Register(nameof(CurrentHue2), typeof(double?), typeof(HistogramControl), new PropertyMetadata(null, (d, e) => ((HistogramControl)d).OnCurrentHue2Changed((double?)e.OldValue, (double?)e.NewValue)));
		public static readonly DependencyProperty CurrentHueProperty = DependencyProperty.Register(nameof(CurrentHue), typeof(double?), typeof(HistogramControl), new PropertyMetadata(null, (d, e) => ((HistogramControl)d).OnCurrentHueChanged((double?)e.OldValue, (double?)e.NewValue)));
		/// <summary>
		/// Plain stored values with no callbacks; nothing in this class reads them.
		/// </summary>
		public static readonly DependencyProperty ISOSpeedProperty = DependencyProperty.Register(nameof(ISOSpeed), typeof(ushort?), typeof(HistogramControl), new PropertyMetadata(null));
		public static readonly DependencyProperty ShutterSpeedProperty = DependencyProperty.Register(nameof(ShutterSpeed), typeof(double?), typeof(HistogramControl), new PropertyMetadata(null));
		public static readonly DependencyProperty FocalLengthProperty = DependencyProperty.Register(nameof(FocalLength), typeof(double?), typeof(HistogramControl), new PropertyMetadata(null));
		public static readonly DependencyProperty ApertureProperty = DependencyProperty.Register(nameof(Aperture), typeof(double?), typeof(HistogramControl), new PropertyMetadata(null));


		/// <summary>
		/// The PART_Content element whose RenderSize sets the drawing area; null when the template
		/// lacks that part.
		/// </summary>
		FrameworkElement? tc;

		System.Windows.Media.Imaging.WriteableBitmap? tl;


		static HistogramControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(HistogramControl), new FrameworkPropertyMetadata(typeof(HistogramControl)));
		}

		public HistogramControl()
		{
			var r = new Random();
			this.Histogram = new HistogramData();
		}

		public Brush? HistogramBitmap
		{
			get => (Brush?)GetValue(HistogramBitmapProperty);
			set => SetValue(HistogramBitmapProperty, value);
		}

		private void OnHistogramBitmapChanged(Brush? oldValue, Brush? newValue)
		{
		}

		/// <summary>
		/// The SizeChanged handler is removed from the old part before looking up the new one, so
		/// reapplying a template does not leave duplicate subscriptions that would rebuild the
		/// curves more than once per resize.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (this.tc != null)
			{
				this.tc.SizeChanged -= this.OnSizeChanged;
			}

			this.tc = this.GetTemplateChild("PART_Content") as FrameworkElement;
			if (this.tc == null) return;

			this.tc.SizeChanged += this.OnSizeChanged;
		}

		/// <summary>
		/// Points are stored in absolute pixels, so any size change needs a full recompute.
		/// </summary>
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.OnChannelChanged();
		}

		public double Power
		{
			get => (double)GetValue(PowerProperty);
			set => SetValue(PowerProperty, value);
		}

		private void OnPowerChanged(double oldValue, double newValue)
		{
			this.OnChannelChanged();
		}

		public PointCollection RedPoints
		{
			get => (PointCollection)GetValue(RedPointsProperty);
			set => SetValue(RedPointsProperty, value);
		}

		public PointCollection YellowPoints
		{
			get => (PointCollection)GetValue(YellowPointsProperty);
			set => SetValue(YellowPointsProperty, value);
		}

		public PointCollection CyanPoints
		{
			get => (PointCollection)GetValue(CyanPointsProperty);
			set => SetValue(CyanPointsProperty, value);
		}

		public PointCollection MagentaPoints
		{
			get => (PointCollection)GetValue(MagentaPointsProperty);
			set => SetValue(MagentaPointsProperty, value);
		}


		public PointCollection GreenPoints
		{
			get => (PointCollection)GetValue(GreenPointsProperty);
			set => SetValue(GreenPointsProperty, value);
		}

		public PointCollection BluePoints
		{
			get => (PointCollection)GetValue(BluePointsProperty);
			set => SetValue(BluePointsProperty, value);
		}

		public PointCollection LuminancePoints
		{
			get => (PointCollection)GetValue(LuminancePointsProperty);
			set => SetValue(LuminancePointsProperty, value);
		}

		public PointCollection WhitePoints
		{
			get => (PointCollection)GetValue(WhitePointsProperty);
			set => SetValue(WhitePointsProperty, value);
		}

		public Geometry? RedGeometry
		{
			get => (Geometry?)GetValue(RedGeometryProperty);
			set => SetValue(RedGeometryProperty, value);
		}




		/// <summary>
		/// Builds a closed outline of 258 points: a bottom-left anchor, one point per bin, then a
		/// bottom-right anchor. Each bin is smoothed with a 1-2-1 kernel and divided by peak,
		/// capped at 1, then raised to Power. The array must hold at least 256 entries.
		/// </summary>
		PointCollection GetPointsForChannel(int[] hist, Size size, int peak)
		{
			if (hist == null) throw new NullReferenceException();

			var list = new PointCollection { new Point(0, size.Height) };

			var power = Power;

			for (int i = 0; i < 256; i++)
			{
				int d;
				// The center bin counts twice; each existing neighbor adds once and raises the
				// divisor, so edge bins divide by 3 and interior bins by 4.
				var s = hist[i] * 2;
				d = 2;
				if (i > 0)
				{
					d++;
					s += hist[i - 1];
				}
				if (i < 255)
				{
					d++;
					s += hist[i + 1];
				}
				// Example: neighbors 10 and 30 around 20 give s = 80, d = 4, mean 20; with peak 40
				// that is 0.5, and with Power 2 it becomes 0.25. Means above peak are capped at 1
				// so the curve stays inside the area.
				var v = Math.Pow(Math.Min(s / (double)d / peak, 1), power);

				// Bin 0 maps to x = 0 and bin 255 to the full width; y grows downward in WPF, so
				// taller bins sit nearer the top.
				list.Add(new Point(size.Width * i / 255.0, size.Height - v * size.Height));
			}

			// Closing on the baseline lets a filled polygon span from the curve down to the bottom
			// edge.
			list.Add(new Point(size.Width, size.Height));

			return list;
		}

		public event RoutedPropertyChangedEventHandler<HistogramData>? HistogramChanged;

		public HistogramData? Histogram
		{
			get => (HistogramData?)GetValue(HistogramProperty);
			set => SetValue(HistogramProperty, value);
		}

		private void OnHistogramChanged(HistogramData? oldValue, HistogramData? newValue)
		{
			this.OnChannelChanged();
			this.HistogramChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<HistogramData>(oldValue!, newValue!));
		}

		/// <summary>
		/// Despite the name, this is the shared rebuild routine for histogram, power and size
		/// changes; Channel itself has no callback that reaches it.
		/// </summary>
		private void OnChannelChanged()
		{
			var histogram = this.Histogram;

			// Requires data, a found template part and a laid-out height; otherwise it falls to
			// the placeholder branch.
			if (histogram != null && this.tc != null && this.tc.ActualHeight > 0)
			{
				// This writes into the supplied HistogramData object itself, seeding MaxHeight
				// from Peak only the first time it is still zero.
				if (histogram.MaxHeight == 0) histogram.MaxHeight = histogram.Peak;

				var peak = histogram.Peak;

				this.RedPoints = this.GetPointsForChannel(histogram.Red, this.tc.RenderSize, peak);
				this.GreenPoints = this.GetPointsForChannel(histogram.Green, this.tc.RenderSize, peak);
				this.BluePoints = this.GetPointsForChannel(histogram.Blue, this.tc.RenderSize, peak);
				this.LuminancePoints = this.GetPointsForChannel(histogram.Luminance, this.tc.RenderSize, peak);

				// Per bin, the overlap channels take the smaller count of two primaries (red and
				// green, green and blue, red and blue), and the last takes the minimum of all
				// three. All of them use the same peak, so the heights compare directly with the
				// primary curves.
				var hist2 = new HistogramData();
				for (int i = 0; i < 256; i++)
				{
					hist2.Red[i] = Math.Min(histogram.Red[i], histogram.Green[i]);
					hist2.Green[i] = Math.Min(histogram.Green[i], histogram.Blue[i]);
					hist2.Blue[i] = Math.Min(histogram.Red[i], histogram.Blue[i]);
					hist2.Luminance[i] = Math.Min(histogram.Red[i], Math.Min(histogram.Green[i], histogram.Blue[i]));
				}
				this.YellowPoints = this.GetPointsForChannel(hist2.Red, this.tc.RenderSize, peak);
				this.CyanPoints = this.GetPointsForChannel(hist2.Green, this.tc.RenderSize, peak);
				this.MagentaPoints = this.GetPointsForChannel(hist2.Blue, this.tc.RenderSize, peak);
				this.WhitePoints = this.GetPointsForChannel(hist2.Luminance, this.tc.RenderSize, peak);

			}
			else
			{
				// A single two-point line along the top edge is shared by all four primary
				// collections; the overlap collections are not touched here.
				this.RedGeometry = null;
				{
					var list = new PointCollection();
					list.Add(new Point(0, 0));
					list.Add(new Point(256, 0));
					this.RedPoints = list;
					this.GreenPoints = list;
					this.BluePoints = list;
					this.LuminancePoints = list;
				}
			}
		}



		/// <summary>
		/// Stored only, with a default of RGB; setting it does not rebuild any points.
		/// </summary>
		public HistogramChannel Channel
		{
			get => (HistogramChannel)GetValue(ChannelProperty);
			set => SetValue(ChannelProperty, value);
		}

		public event RoutedPropertyChangedEventHandler<bool>? IsShadowClippingChanged;

		public bool IsShadowClipping
		{
			get => (bool)GetValue(IsShadowClippingProperty);
			set => SetValue(IsShadowClippingProperty, value);
		}

		private void OnIsShadowClippingChanged(bool oldValue, bool newValue)
		{
			if (this.IsShadowClippingChanged == null) return;

			this.IsShadowClippingChanged(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
		}

		public event RoutedPropertyChangedEventHandler<bool>? IsHighlightClippingChanged;

		public bool IsHighlightClipping
		{
			get => (bool)GetValue(IsHighlightClippingProperty);
			set => SetValue(IsHighlightClippingProperty, value);
		}

		private void OnIsHighlightClippingChanged(bool oldValue, bool newValue)
		{
			if (this.IsHighlightClippingChanged == null) return;
			this.IsHighlightClippingChanged(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
		}

		public Color? CurrentColor
		{
			get => (Color?)GetValue(CurrentColorProperty);
			set => SetValue(CurrentColorProperty, value);
		}

		private void OnCurrentColorChanged(Color? oldValue, Color? newValue)
		{
		}

		public double? CurrentHue2
		{
			get => (double?)GetValue(CurrentHue2Property);
			set => SetValue(CurrentHue2Property, value);
		}

		private void OnCurrentHue2Changed(double? oldValue, double? newValue)
		{

		}

		public double? CurrentHue
		{
			get => (double?)GetValue(CurrentHueProperty);
			set => SetValue(CurrentHueProperty, value);
		}

		/// <summary>
		/// Snaps the hue to the nearest multiple of 30 and publishes it as CurrentHue2; a null hue
		/// clears CurrentHue2 too.
		/// </summary>
		private void OnCurrentHueChanged(double? oldValue, double? newValue)
		{
			if (newValue == null)
			{
				this.CurrentHue2 = null;
				return;
			}
			var gridSize = 30;
			// Math.Round uses banker's rounding by default: 44 gives 30, 46 gives 60, 45 (1.5)
			// rounds to 2 and gives 60, and 15 (0.5) rounds to 0 and gives 0.
			this.CurrentHue2 = gridSize * Math.Round(newValue.Value / gridSize);
		}

		public ushort? ISOSpeed
		{
			get => (ushort?)GetValue(ISOSpeedProperty);
			set => SetValue(ISOSpeedProperty, value);
		}

		public double? ShutterSpeed
		{
			get => (double?)GetValue(ShutterSpeedProperty);
			set => SetValue(ShutterSpeedProperty, value);
		}

		public double? FocalLength
		{
			get => (double?)GetValue(FocalLengthProperty);
			set => SetValue(FocalLengthProperty, value);
		}

		public double? Aperture
		{
			get => (double?)GetValue(ApertureProperty);
			set => SetValue(ApertureProperty, value);
		}
	}

	/// <summary>
	/// Holds four 256-bin count arrays plus Peak and MaxHeight. Nothing here computes Peak, so
	/// whoever fills the arrays must set it before the control uses the data.
	/// </summary>
	public class HistogramData
	{
		int[] r, g, b, l;
		int max;
		int maxHeight;

		public HistogramData()
		{
			r = new int[0x100];
			g = new int[0x100];
			b = new int[0x100];
			l = new int[0x100];
		}

		public int[] Red { get => r; set => r = value; }
		public int[] Green { get => g; set => g = value; }
		public int[] Blue { get => b; set => b = value; }
		public int[] Luminance { get => l; set => l = value; }
		/// <summary>
		/// Used as the divisor for every curve; a bin whose smoothed count reaches Peak draws at
		/// full height.
		/// </summary>
		public int Peak { get => max; set => max = value; }
		public int MaxHeight { get => maxHeight; set => maxHeight = value; }
	}
}
