/*
 * Extends ScrollViewer with edge-shadow state. On every ScrollChanged it works out, for each edge,
 * whether content is hidden past that edge (IsTop, IsBottom, IsLeft, IsRight) and turns this into
 * a shadow opacity per edge. AllowTopShadow and AllowBottomShadow can switch off only the vertical
 * flags. The colour and length properties are plain dependency properties with defaults, kept next
 * to the computed values on the same control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls;

public class BetterScrollViewer : ScrollViewer
{
	public BetterScrollViewer()
	{
		// The control subscribes to its own event. The handler lives as long as the control, so it
		// is never removed.
		ScrollChanged += OnScrollChanged;
	}

	public static readonly DependencyProperty AllowTopShadowProperty =
		DependencyProperty.Register(nameof(AllowTopShadow), typeof(bool), typeof(BetterScrollViewer),
			new PropertyMetadata(true));

	public bool AllowTopShadow
	{
		get => (bool)GetValue(AllowTopShadowProperty);
		set => SetValue(AllowTopShadowProperty, value);
	}

	public static readonly DependencyProperty AllowBottomShadowProperty =
		DependencyProperty.Register(nameof(AllowBottomShadow), typeof(bool), typeof(BetterScrollViewer),
			new PropertyMetadata(true));

	public bool AllowBottomShadow
	{
		get => (bool)GetValue(AllowBottomShadowProperty);
		set => SetValue(AllowBottomShadowProperty, value);
	}

	/// <summary>
	/// Recalculates all four flags and opacities from the current scroll state. An edge counts as
	/// having hidden content only if its scroll bar is visible, at least 0.5 units can be scrolled,
	/// and the offset is at least 0.5 away from that edge. This margin keeps the shadow off when
	/// the viewer rests at a fractional offset near an edge.
	/// </summary>
	private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
	{
		IsTop = AllowTopShadow &&
				ComputedVerticalScrollBarVisibility == Visibility.Visible &&
				ScrollableHeight >= 0.5 &&
				e.VerticalOffset >= 0.5;
		// The horizontal flags have no Allow switch, so left and right follow only the scroll
		// state.
		IsLeft = ComputedHorizontalScrollBarVisibility == Visibility.Visible &&
				 ScrollableWidth >= 0.5 &&
				 e.HorizontalOffset >= 0.5;
		// The bottom shadow shows while the offset is more than 0.5 short of the end. With
		// ScrollableHeight 300, an offset of 299.6 counts as the end and an offset of 299.4 does
		// not.
		IsBottom = AllowBottomShadow &&
				   ComputedVerticalScrollBarVisibility == Visibility.Visible &&
				   ScrollableHeight >= 0.5 &&
				   e.VerticalOffset <= ScrollableHeight - 0.5;
		IsRight = ComputedHorizontalScrollBarVisibility == Visibility.Visible &&
				  ScrollableWidth >= 0.5 &&
				  e.HorizontalOffset <= ScrollableWidth - 0.5;

		// When CanContentScroll is true, the offsets come from the scrolled content rather than
		// from pixels, so the code does not scale them. Each shadow is simply fully on or fully
		// off.
		if (CanContentScroll)
		{
			LeftShadowOpacity = IsLeft ? 1 : 0;
			TopShadowOpacity = IsTop ? 1 : 0;
			RightShadowOpacity = IsRight ? 1 : 0;
			BottomShadowOpacity = IsBottom ? 1 : 0;
		}
		else
		{
			// In pixel scrolling, opacity rises linearly with the distance from the edge, reaching
			// 1 at FullyVisibleLength. With the default 50, a vertical offset of 20 gives a top
			// opacity of 0.4.
			LeftShadowOpacity = IsLeft ? e.HorizontalOffset / FullyVisibleLength : 0;
			TopShadowOpacity = IsTop ? e.VerticalOffset / FullyVisibleLength : 0;
			// The distance for the far edges is measured from the end. With ScrollableWidth 300
			// and offset 280, the right opacity is (300-280)/50 = 0.4.
			RightShadowOpacity = IsRight ? (ScrollableWidth - e.HorizontalOffset) / FullyVisibleLength : 0;
			BottomShadowOpacity = IsBottom ? (ScrollableHeight - e.VerticalOffset) / FullyVisibleLength : 0;
		}
	}

	/// <summary>
	/// The default is black with alpha 64 out of 255, a faint starting shade. ShadowColorEnd
	/// defaults to fully transparent black.
	/// </summary>
	public static readonly DependencyProperty ShadowColorProperty =
		DependencyProperty.Register(nameof(ShadowColor), typeof(Color), typeof(BetterScrollViewer),
			new PropertyMetadata(Color.FromArgb(64, 0, 0, 0)));

	public Color ShadowColor
	{
		get => (Color)GetValue(ShadowColorProperty);
		set => SetValue(ShadowColorProperty, value);
	}

	public static readonly DependencyProperty ShadowColorEndProperty =
		DependencyProperty.Register(nameof(ShadowColorEnd), typeof(Color), typeof(BetterScrollViewer),
			new PropertyMetadata(Color.FromArgb(0, 0, 0, 0)));

	public Color ShadowColorEnd
	{
		get => (Color)GetValue(ShadowColorEndProperty);
		set => SetValue(ShadowColorEndProperty, value);
	}

	public static readonly DependencyProperty FadeColorStartProperty =
		DependencyProperty.Register(nameof(FadeColorStart), typeof(Color), typeof(BetterScrollViewer),
			new PropertyMetadata(Colors.Transparent));

	public Color FadeColorStart
	{
		get => (Color)GetValue(FadeColorStartProperty);
		set => SetValue(FadeColorStartProperty, value);
	}

	public static readonly DependencyProperty FadeColorEndProperty =
		DependencyProperty.Register(nameof(FadeColorEnd), typeof(Color), typeof(BetterScrollViewer),
			new PropertyMetadata(Colors.Transparent));

	public Color FadeColorEnd
	{
		get => (Color)GetValue(FadeColorEndProperty);
		set => SetValue(FadeColorEndProperty, value);
	}

	/// <summary>
	/// Written by OnScrollChanged on every scroll change. Any value set from outside is overwritten
	/// at the next scroll.
	/// </summary>
	public static readonly DependencyProperty IsTopProperty =
		DependencyProperty.Register(nameof(IsTop), typeof(bool), typeof(BetterScrollViewer),
			new PropertyMetadata(false));

	public bool IsTop
	{
		get => (bool)GetValue(IsTopProperty);
		set => SetValue(IsTopProperty, value);
	}

	public static readonly DependencyProperty IsBottomProperty =
		DependencyProperty.Register(nameof(IsBottom), typeof(bool), typeof(BetterScrollViewer),
			new PropertyMetadata(false));

	public bool IsBottom
	{
		get => (bool)GetValue(IsBottomProperty);
		set => SetValue(IsBottomProperty, value);
	}

	public static readonly DependencyProperty IsLeftProperty =
		DependencyProperty.Register(nameof(IsLeft), typeof(bool), typeof(BetterScrollViewer),
			new PropertyMetadata(false));

	public bool IsLeft
	{
		get => (bool)GetValue(IsLeftProperty);
		set => SetValue(IsLeftProperty, value);
	}

	public static readonly DependencyProperty IsRightProperty =
		DependencyProperty.Register(nameof(IsRight), typeof(bool), typeof(BetterScrollViewer),
			new PropertyMetadata(false));

	public bool IsRight
	{
		get => (bool)GetValue(IsRightProperty);
		set => SetValue(IsRightProperty, value);
	}

	/// <summary>
	/// The distance in scroll units over which a shadow fades in from 0 to 1 in pixel scrolling. It
	/// is not used when CanContentScroll is true.
	/// </summary>
	public static readonly DependencyProperty FullyVisibleLengthProperty =
		DependencyProperty.Register(nameof(FullyVisibleLength), typeof(double), typeof(BetterScrollViewer),
			new PropertyMetadata(50.0));

	public double FullyVisibleLength
	{
		get => (double)GetValue(FullyVisibleLengthProperty);
		set => SetValue(FullyVisibleLengthProperty, value);
	}

	public static readonly DependencyProperty ShadowLengthProperty =
		DependencyProperty.Register(nameof(ShadowLength), typeof(double), typeof(BetterScrollViewer),
			new PropertyMetadata(10.0));

	public double ShadowLength
	{
		get => (double)GetValue(ShadowLengthProperty);
		set => SetValue(ShadowLengthProperty, value);
	}

	public static readonly DependencyProperty FadeLengthProperty =
		DependencyProperty.Register(nameof(FadeLength), typeof(double), typeof(BetterScrollViewer),
			new PropertyMetadata(30.0));

	public double FadeLength
	{
		get => (double)GetValue(FadeLengthProperty);
		set => SetValue(FadeLengthProperty, value);
	}

	/// <summary>
	/// Computed opacity, 0 when the edge has no hidden content. Like the other three opacity
	/// properties, it is reassigned on every scroll change.
	/// </summary>
	public static readonly DependencyProperty LeftShadowOpacityProperty =
		DependencyProperty.Register(nameof(LeftShadowOpacity), typeof(double), typeof(BetterScrollViewer),
			new PropertyMetadata(0.0));

	public double LeftShadowOpacity
	{
		get => (double)GetValue(LeftShadowOpacityProperty);
		set => SetValue(LeftShadowOpacityProperty, value);
	}

	public static readonly DependencyProperty TopShadowOpacityProperty =
		DependencyProperty.Register(nameof(TopShadowOpacity), typeof(double), typeof(BetterScrollViewer),
			new PropertyMetadata(0.0));

	public double TopShadowOpacity
	{
		get => (double)GetValue(TopShadowOpacityProperty);
		set => SetValue(TopShadowOpacityProperty, value);
	}

	public static readonly DependencyProperty RightShadowOpacityProperty =
		DependencyProperty.Register(nameof(RightShadowOpacity), typeof(double), typeof(BetterScrollViewer),
			new PropertyMetadata(0.0));

	public double RightShadowOpacity
	{
		get => (double)GetValue(RightShadowOpacityProperty);
		set => SetValue(RightShadowOpacityProperty, value);
	}

	public static readonly DependencyProperty BottomShadowOpacityProperty =
		DependencyProperty.Register(nameof(BottomShadowOpacity), typeof(double), typeof(BetterScrollViewer),
			new PropertyMetadata(0.0));

	public double BottomShadowOpacity
	{
		get => (double)GetValue(BottomShadowOpacityProperty);
		set => SetValue(BottomShadowOpacityProperty, value);
	}
}
