/*
 * A horizontal track control that lays out a header, seven thumbs and a footer side by side,
 * placing them so that four values between Minimum and Maximum map to horizontal positions.
 * Thumb1, Thumb3, Thumb5 and Thumb7 keep their measured widths and mark Value1 to Value4. Thumb2,
 * Thumb4 and Thumb6 are stretched over the gaps between them, the header fills the space before
 * Thumb1 and the footer fills the space after Thumb7. ArrangeOverride stores each thumb's centre
 * and the value-per-pixel ratio, and ValueFromPoint later uses them to turn a pointer position
 * back into a value. The header, footer and thumbs are held in one packed array of visual
 * children.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls
{
	/// <summary>
	/// Represents a control that contains a movable track with four thumbs.
	/// </summary>
	public class QuadTrack : FrameworkElement
	{
		/* DEPENDENCY PROPERTIES */
		#region Path...
		public static readonly DependencyProperty MinimumProperty;
		public        static readonly DependencyProperty MaximumProperty;

		public static readonly DependencyProperty Value1Property;
		public        static readonly DependencyProperty Value2Property;
		public        static readonly DependencyProperty Value3Property;
		public        static readonly DependencyProperty Value4Property;

		public static readonly DependencyProperty ViewportSizeProperty;

		/* CTOR */
		static QuadTrack()
		{
			// Register added dependency properties
			MinimumProperty = DependencyProperty.Register( nameof( Minimum ), typeof( double ), typeof( QuadTrack ), new FrameworkPropertyMetadata(
				0.0, FrameworkPropertyMetadataOptions.AffectsArrange ) );
			MaximumProperty = DependencyProperty.Register( nameof( Maximum ), typeof( double ), typeof( QuadTrack ), new FrameworkPropertyMetadata(
				1.0, FrameworkPropertyMetadataOptions.AffectsArrange ) );
			// Defaults of 0.2, 0.4, 0.6 and 0.8 spread the four thumbs evenly over the default
			// 0..1 range; AffectsArrange makes any value change rerun ArrangeOverride, which
			// recomputes every gap width.
			Value1Property = DependencyProperty.Register( nameof( Value1 ), typeof( double ), typeof( QuadTrack ), new FrameworkPropertyMetadata(
				0.2, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );
			Value2Property = DependencyProperty.Register( nameof( Value2 ), typeof( double ), typeof( QuadTrack ), new FrameworkPropertyMetadata(
				0.4, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );
			Value3Property = DependencyProperty.Register( nameof( Value3 ), typeof( double ), typeof( QuadTrack ), new FrameworkPropertyMetadata(
				0.6, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );
			Value4Property = DependencyProperty.Register( nameof( Value4 ), typeof( double ), typeof( QuadTrack ), new FrameworkPropertyMetadata(
				0.8, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );
			// The validate callback rejects negative values; NaN is the default and passes.
			ViewportSizeProperty = DependencyProperty.Register( nameof( ViewportSize ), typeof( double ), typeof( QuadTrack ), new FrameworkPropertyMetadata(
				Double.NaN, FrameworkPropertyMetadataOptions.AffectsArrange ), new ValidateValueCallback( IsNotNegativeOrNaN ) );

			// Redefine the IsEnabled property
			UIElement.IsEnabledProperty.OverrideMetadata( typeof(QuadTrack), new UIPropertyMetadata(
				new PropertyChangedCallback( IsEnabledControl ) ) );
		}
		#endregion Path...

		/* CTOR */
		public QuadTrack()
		{
		}

		/* PROPERTIES */
		/// <summary>
		/// Minimal and maximal values on the track.
		/// </summary>
		public double Minimum {
			get => (double)GetValue( MinimumProperty );
			set => SetValue( MinimumProperty, value );
		}
		public double Maximum {
			get => (double)GetValue( MaximumProperty );
			set => SetValue( MaximumProperty, value );
		}

		/// <summary>
		/// Position of the thumbs [1..4].
		/// </summary>
		public double Value1 {
			get => (double)GetValue( Value1Property );
			set => SetValue( Value1Property, value );
		}
		public double Value2 {
			get => (double)GetValue( Value2Property );
			set => SetValue( Value2Property, value );
		}
		public double Value3 {
			get => (double)GetValue( Value3Property );
			set => SetValue( Value3Property, value );
		}
		public double Value4 {
			get => (double)GetValue( Value4Property );
			set => SetValue( Value4Property, value );
		}

		/// <summary>
		/// The length of the edges of the displayed part of the track in units of gradation [0..Special NaN].
		/// </summary>
		public double ViewportSize {
			get => (double)GetValue( ViewportSizeProperty );
			set => SetValue( ViewportSizeProperty, value );
		}
		/// <summary>
		/// Accepts 0, positive values and NaN; for a negative value it returns false, so WPF's
		/// SetValue throws an ArgumentException.
		/// </summary>
		private static bool IsNotNegativeOrNaN( object value )
		{
			var val = (double)value;
			return val >= 0.0 || Double.IsNaN( val );
		}

		/// <summary>
		/// The header takes the width to the left of Thumb1 and the footer takes whatever width is
		/// left after Thumb7.
		/// </summary>
		private      FrameworkElement  header, footer;
		public FrameworkElement Header {
			get => header;
			// ChangeVisualChild runs before the field is overwritten because it needs the old
			// element to find and free that element's slot.
			set {
				ChangeVisualChild( header, value );
				header = value;
			}
		}
		public FrameworkElement Footer {
			get => footer;
			set {
				ChangeVisualChild( footer, value );
				footer = value;
			}
		}

		#region Thumbs
		// Thumbs, Visual Child
		private Thumb thumb1;
		/// <summary>
		/// Odd-numbered thumbs take their width from their desired size; even-numbered thumbs get a
		/// width computed from the gap between neighbouring values.
		/// </summary>
		public Thumb Thumb1 {
			get => thumb1;
			set {
				ChangeVisualChild( thumb1, value );
				thumb1 = value;
			}
		}
		private Thumb thumb2;
		public Thumb Thumb2 {
			get => thumb2;
			set {
				ChangeVisualChild( thumb2, value );
				thumb2 = value;
			}
		}
		private Thumb thumb3;
		public Thumb Thumb3 {
			get => thumb3;
			set {
				ChangeVisualChild( thumb3, value );
				thumb3 = value;
			}
		}
		private Thumb thumb4;
		public Thumb Thumb4 {
			get => thumb4;
			set {
				ChangeVisualChild( thumb4, value );
				thumb4 = value;
			}
		}
		private Thumb thumb5;
		public Thumb Thumb5 {
			get => thumb5;
			set {
				ChangeVisualChild( thumb5, value );
				thumb5 = value;
			}
		}
		private Thumb thumb6;
		public Thumb Thumb6 {
			get => thumb6;
			set {
				ChangeVisualChild( thumb6, value );
				thumb6 = value;
			}
		}
		private Thumb thumb7;
		public Thumb Thumb7 {
			get => thumb7;
			set {
				ChangeVisualChild( thumb7, value );
				thumb7 = value;
			}
		}
		#endregion Thumbs

		// Distances from the left edge of track to the centers of the thumbs [0..Width].
		private      double             ascissa = Double.NaN, ascissa1 = Double.NaN, ascissa2 = Double.NaN, ascissa3 = Double.NaN, ascissa4 = Double.NaN, ascissa5 = Double.NaN, ascissa6 = Double.NaN;
		// Ratio of the difference (Max - Min) to the free track width.
		private      double             _multiplier = Double.NaN;

		// Getters of the Ascissa... properties
		private double Ascissa {
			// Ascissa holds the centre of Thumb1, and AscissaN holds the centre of Thumb(N+1); all
			// of them stay NaN until the first arrange.
			get => ascissa;
			set => ascissa = value;
		}
		private double Ascissa1 {
			get => ascissa1;
			set => ascissa1 = value;
		}
		private double Ascissa2 {
			get => ascissa2;
			set => ascissa2 = value;
		}
		private double Ascissa3 {
			get => ascissa3;
			set => ascissa3 = value;
		}
		private double Ascissa4 {
			get => ascissa4;
			set => ascissa4 = value;
		}
		private double Ascissa5 {
			get => ascissa5;
			set => ascissa5 = value;
		}
		private double Ascissa6 {
			get => ascissa6;
			set => ascissa6 = value;
		}
		// Getters of the multiplier property
		private double Multiplier {
			// Value units per pixel of free track, set in CalculateInitial: a range of 1 over 320
			// free pixels gives 1/320.
			get => _multiplier;
			set => _multiplier = value;
		}

		/// <summary>
		/// Indices are zero-based over all seven thumbs, so only the even ones (Thumb1, Thumb3,
		/// Thumb5, Thumb7) carry a value; an odd index throws.
		/// </summary>
		private double ThumbValue( int thumbIndex )
		{
			switch( thumbIndex ) {
				case 0:
					return Value1;
				case 2:
					return Value2;
				case 4:
					return Value3;
				case 6:
					return Value4;
				default:
					throw new IndexOutOfRangeException();
			}
		}

		/// <summary>
		/// Uses the same even-index scheme as ThumbValue: index 2 is Thumb3, whose centre is in
		/// Ascissa2.
		/// </summary>
		private double ThumbAscissa( int thumbIndex )
		{
			switch( thumbIndex ) {
				case 0:
					return Ascissa;
				case 2:
					return Ascissa2;
				case 4:
					return Ascissa4;
				case 6:
					return Ascissa6;
				default:
					throw new IndexOutOfRangeException();
			}
		}

		/// <summary>
		/// Determines the Value property from the point of a thumb.
		/// </summary>
		/// <param name="thumbIndex">Zero-based index.</param>
		/// <param name="pt">Point of a thumb relative to the left corner of the <c>QuadTrack</c> control.</param>
		/// <returns>Computed value.</returns>
		public virtual double ValueFromPoint( int thumbIndex, Point pt )
		{
			// Example: with the layout traced in ArrangeOverride, thumbIndex 2 has centre 158 and
			// value 0.4, so a point at X = 190 gives 0.4 + 32/320 = 0.5, then is clamped to
			// [Minimum, Maximum]. Before the first arrange the centre is NaN and so is the result.
			return Math.Max( Minimum, Math.Min( Maximum, ThumbValue( thumbIndex ) +
			       ValueFromDistance( pt.X - ThumbAscissa( thumbIndex ), pt.Y - RenderSize.Height * 0.5 ) ) );
		}

		/// <summary>
		/// Determines the change in the Value property within the horizontal and vertical distances.
		/// </summary>
		/// <param name="horizontal">Horizontal change in the position of a thumb.</param>
		/// <param name="vertical">Vertical change in the position of a thumb.</param>
		/// <returns>Computed change in the Value.</returns>
		public virtual double ValueFromDistance( double horizontal, double vertical )
		{
			// The vertical offset is ignored here; only the horizontal distance, scaled by
			// Multiplier, changes the value.
			return horizontal * Multiplier;
		}

		private void ChangeVisualChild( FrameworkElement oldElement, FrameworkElement newElement )
		{
			// Setting the same element again would otherwise remove it from the visual tree and
			// then add it a second time.
			if( oldElement == newElement ) return;

			// Nine slots fit the header, the footer and the seven thumbs.
			if( visualChildren == null ) {
				visualChildren = new Visual[9];
			}

			if( oldElement != null ) {
				RemoveVisualChild( oldElement );
			}
			// Finds the old element and shifts every later entry one slot left, so non-null
			// entries stay packed at the front. Example: removing B from [A, B, C] gives [A, C, C]
			// with i = 2; if the old element is null or absent, i stops at the first empty slot.
			var i = 0;
			for( ; i < 9 && visualChildren[ i ] != null; i++ ) {
				if( visualChildren[ i ] != oldElement ) continue;

				for( ; i < 8 && visualChildren[ i + 1 ] != null; i++ ) {
					visualChildren[ i ] = visualChildren[ i + 1 ];
				}
				break;
			}

			// The new element goes into the last packed slot; a null new element clears the
			// duplicate left by the shift.
			visualChildren[ i ] = newElement;
			AddVisualChild( newElement );
			// The set of children changed, so both the measured sizes and the arrangement are out
			// of date.
			InvalidateMeasure();
			InvalidateArrange();
		}

		/* VISUAL CHILD WRAPPER */
		// An array of visual children.
		private      Visual[]              visualChildren;

		/// <summary>
		/// Overrides <see cref="FrameworkElement.VisualChildrenCount"/>.
		/// </summary>
		protected override int VisualChildrenCount =>
			(visualChildren == null) ? 0 : visualChildren.Count( o => o != null );
		/// <summary>
		/// Overrides <see cref="FrameworkElement.GetVisualChild(Int32)"/>.
		/// </summary>
		protected override Visual GetVisualChild( int index )
		{
			// Since entries are packed, valid indices are 0..VisualChildrenCount-1, and an empty
			// slot inside the array signals an index past the end.
			if( visualChildren == null ||
				visualChildren[ index ] == null ) {
				throw new ArgumentOutOfRangeException( nameof( index ), index, $@"{nameof( index )} must be from [0, {nameof( VisualChildrenCount )} - 1]" );
			}
			return visualChildren[ index ];
		}

		/* MEASURING */
		/// <summary>
		/// Overrides <see cref="UIElement.MeasureOverride(System.Windows.Size)"/>.
		/// </summary>
		protected override Size MeasureOverride( Size availableSize )
		{
			// Only the four value thumbs are measured: widths add up and height is the tallest.
			// Their DesiredSize is what CalculateInitial reads during arrange.
			var res = new Size( 0, 0 );

			if( Thumb1 != null ) {
				Thumb1.Measure( availableSize );
				res.Width += Thumb1.DesiredSize.Width;
				res.Height = Math.Max( Thumb1.DesiredSize.Height, res.Height );
			}
			if( Thumb3 != null ) {
				Thumb3.Measure( availableSize );
				res.Width += Thumb3.DesiredSize.Width;
				res.Height = Math.Max( Thumb3.DesiredSize.Height, res.Height );
			}
			if( Thumb5 != null ) {
				Thumb5.Measure( availableSize );
				res.Width += Thumb5.DesiredSize.Width;
				res.Height = Math.Max( Thumb5.DesiredSize.Height, res.Height );
			}
			if( Thumb7 != null ) {
				Thumb7.Measure( availableSize );
				res.Width += Thumb7.DesiredSize.Width;
				res.Height = Math.Max( Thumb7.DesiredSize.Height, res.Height );
			}

			return res;
		}

		/// <summary>
		/// Clamps a into [0, b] and turns NaN into b: with b = 400, -5 becomes 0, 450 and NaN
		/// become 400.
		/// </summary>
		private static void CheckWidth( ref double a, double b )
		{
			if( a < 0 ) a = 0;
			else if( a > b || Double.IsNaN( a ) ) a = b;
		}
		/// <summary>
		/// Overrides <see cref="UIElement.ArrangeOverride(Size)"/>.
		/// </summary>
		protected override Size ArrangeOverride( Size arrangeSize )
		{
			double
				ascisse, ret1, ret2, ret3, ret4, ret5, ret6, ret7;
			// The first out parameter (ret0 here) is the header width and the last (ascisse) is
			// the footer width; ret1..ret7 are the thumb widths in order.
			CalculateInitial( arrangeSize, out var ret0, out ret1, out ret2, out ret3, out ret4, out ret5, out ret6, out ret7, out ascisse );

			var pt = new Point();
			var sz = arrangeSize;

			// Clamped again against the full width, since CalculateInitial only clamped the gap
			// widths against the free width.
			CheckWidth( ref ret1, arrangeSize.Width );
			CheckWidth( ref ret2, arrangeSize.Width );
			CheckWidth( ref ret3, arrangeSize.Width );
			CheckWidth( ref ret4, arrangeSize.Width );
			CheckWidth( ref ret5, arrangeSize.Width );
			CheckWidth( ref ret6, arrangeSize.Width );
			CheckWidth( ref ret7, arrangeSize.Width );
			CheckWidth( ref ret0, arrangeSize.Width );
			CheckWidth( ref ascisse, arrangeSize.Width );

			pt.X = 0;
			sz.Width = ret0;

			if( Header != null ) {
				Header.Arrange( new Rect( pt, sz ) );
			}
			pt.X += ret0;
			// Each centre is the current left edge plus half the next thumb's width: with a
			// 64-pixel header and a 20-pixel Thumb1, Ascissa = 64 + 10 = 74.
			Ascissa = pt.X + ret1 * 0.5;
			sz.Width = ret1;

			if( Thumb1 != null )
			{
				Thumb1.Arrange( new Rect( pt, sz ) );
			}
			pt.X += ret1;
			Ascissa1 = pt.X + ret2 * 0.5;
			sz.Width = ret2;

			if( Thumb2 != null ) {
				Thumb2.Arrange( new Rect( pt, sz ) );
			}
			pt.X += ret2;
			Ascissa2 = pt.X + ret3 * 0.5;
			sz.Width = ret3;

			if( Thumb3 != null ) {
				Thumb3.Arrange( new Rect( pt, sz ) );
			}
			pt.X += ret3;
			Ascissa3 = pt.X + ret4 * 0.5;
			sz.Width = ret4;

			if( Thumb4 != null ) {
				Thumb4.Arrange( new Rect( pt, sz ) );
			}
			pt.X += ret4;
			Ascissa4 = pt.X + ret5 * 0.5;
			sz.Width = ret5;

			if( Thumb5 != null ) {
				Thumb5.Arrange( new Rect( pt, sz ) );
			}
			pt.X += ret5;
			Ascissa5 = pt.X + ret6 * 0.5;
			sz.Width = ret6;

			if( Thumb6 != null ) {
				Thumb6.Arrange( new Rect( pt, sz ) );
			}
			pt.X += ret6;
			Ascissa6 = pt.X + ret7 * 0.5;
			sz.Width = ret7;

			if( Thumb7 != null ) {
				Thumb7.Arrange( new Rect( pt, sz ) );
			}
			pt.X += ret7;
			// The footer starts right after Thumb7 and gets the leftover width.
			sz.Width = ascisse;

			if( Footer != null ) {
				Footer.Arrange( new Rect( pt, sz ) );
			}
			return arrangeSize;
		}

		private void CalculateInitial( Size size,
		                               out double ret01, out double ret1, out double ret2, out double ret3, out double ret4, out double ret5, out double ret6, out double ret7, out double ret0 )
		{
			// A Maximum below Minimum collapses the range to 0 instead of going negative.
			var min = Minimum;
			var max = Math.Max( 0, Maximum - min );

			// Offsets from Minimum are capped at the range but not floored, so a value below
			// Minimum gives a negative offset that the later width clamps bring back to 0.
			var left1 = Math.Min( max, Value1 - min );
			var left2 = Math.Min( max, Value2 - min );
			var left3 = Math.Min( max, Value3 - min );
			var left4 = Math.Min( max, Value4 - min );

			var w = size.Width;
			// Widths of the thumbs
			if( Thumb1 != null ) {
				ret1 = Thumb1.DesiredSize.Width;
			} else ret1 = 0;
			if( Thumb3 != null ) {
				ret3 = Thumb3.DesiredSize.Width;
			} else ret3 = 0;
			if( Thumb5 != null ) {
				ret5 = Thumb5.DesiredSize.Width;
			} else ret5 = 0;
			if( Thumb7 != null ) {
				ret7 = Thumb7.DesiredSize.Width;
			} else ret7 = 0;

			CheckWidth( ref ret1, w );
			CheckWidth( ref ret3, w );
			CheckWidth( ref ret5, w );
			CheckWidth( ref ret7, w );
			// Free width is what the four value thumbs leave. Example: width 400 with four
			// 20-pixel thumbs gives s = 320; with range 1 and values 0.2/0.4/0.6/0.8 the header
			// and the three gaps are 64 each.
			var s = w - ret1 - ret3 - ret5 - ret7;
			// Initial widths
			ret01 = s * left1 / max;
			CheckWidth( ref ret01, s );
			ret2 = s * (left2 - left1) / max;
			CheckWidth( ref ret2, s );
			ret4 = s * (left3 - left2) / max;
			CheckWidth( ref ret4, s );
			ret6 = s * (left4 - left3) / max;
			CheckWidth( ref ret6, s );
			// The footer takes whatever free width remains, 320 - 256 = 64 in the example, so the
			// total always adds up to s before clamping.
			ret0 = s - ret01 - ret2 - ret4 - ret6;
			CheckWidth( ref ret0, s );

			// Inverse of the pixel scale used for the widths, so ValueFromDistance turns pixels
			// back into value units.
			Multiplier = max / s;
		}

		/// <summary>
		/// Binds a property of this control to a property of the templated parent; with no mode
		/// set, the target property's own default mode applies, so the Value properties bind
		/// two-way.
		/// </summary>
		private void Bind( DependencyProperty property, DependencyProperty path )
		{
			SetBinding( property, new System.Windows.Data.Binding() {
				RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent,
				Path = new PropertyPath( path ) } );
		}
		/// <summary>
		/// Overrides <see cref="FrameworkElement.OnApplyTemplate"/>.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			#region TemplatedParent = QuadRangeBase
			// Outside a QuadRangeBase template the properties keep their local or default values
			// and nothing is bound.
			if( !( TemplatedParent is QuadRangeBase trifield ) ) {
				return;
			}
			Bind( MinimumProperty, QuadRangeBase.MinimumProperty );
			Bind( MaximumProperty, QuadRangeBase.MaximumProperty );
			// The outer and inner bounds of the parent map in order to Value1..Value4, so dragging
			// writes back to the parent through the two-way bindings.
			Bind( Value1Property, QuadRangeBase.OuterMinValueProperty );
			Bind( Value2Property, QuadRangeBase.InnerMinValueProperty );
			Bind( Value3Property, QuadRangeBase.InnerMaxValueProperty );
			Bind( Value4Property, QuadRangeBase.OuterMaxValueProperty );
			#endregion TemplatedParent = QuadRangeBase
		}

		private static void IsEnabledControl( DependencyObject element, DependencyPropertyChangedEventArgs args )
		{
			// Re-evaluating the mouse when the control becomes enabled lets hover and cursor state
			// catch up without waiting for the pointer to move.
			if( (bool)args.NewValue ) {
				Mouse.Synchronize();
			}
		}
	}
}
