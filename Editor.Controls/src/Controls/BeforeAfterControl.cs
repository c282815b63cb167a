/*
 * Provides a templated control that carries two pieces of content (before and after), a mode
 * value, a logo image and four rectangle geometries that each cover one half of the control. Every
 * property is a dependency property whose change callback casts the owner and forwards old and new
 * values to a protected virtual hook. Of these hooks, only the mode hook does anything by default:
 * it raises ModeChanged. The four half geometries are not meant to be set by callers:
 * OnRenderSizeChanged rebuilds all of them whenever the rendered size changes, so a template can
 * bind to areas that track the current size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Calretec.Controls;

public class BeforeAfterControl : ContentControl
{
	/// <summary>
	/// Holds the content for the before side. The change callback passes old and new values to
	/// OnBeforeContentChanged, which does nothing unless a subclass overrides it.
	/// </summary>
	public static readonly DependencyProperty BeforeContentProperty =
		DependencyProperty.Register(
			nameof(BeforeContent),
			typeof(object),
			typeof(BeforeAfterControl),
			new PropertyMetadata(
				default(object),
				BeforeContentOnPropertyChanged)
		);

	public static readonly DependencyProperty AfterContentProperty =
		DependencyProperty.Register(
			nameof(AfterContent),
			typeof(object),
			typeof(BeforeAfterControl),
			new PropertyMetadata(
				default(object),
				AfterContentOnPropertyChanged)
		);

	/// <summary>
	/// Starts as BeforeAfterMode.After. Every change goes through ModeOnPropertyChanged, which
	/// leads to OnModeChanged and then to the ModeChanged event.
	/// </summary>
	public static readonly DependencyProperty ModeProperty =
		DependencyProperty.Register(
			nameof(Mode),
			typeof(BeforeAfterMode),
			typeof(BeforeAfterControl),
			new PropertyMetadata(BeforeAfterMode.After, ModeOnPropertyChanged)
		);

	/// <summary>
	/// Optional image for the logo. Its change callback casts both values to ImageSource before
	/// calling OnLogoChanged.
	/// </summary>
	public static readonly DependencyProperty LogoProperty =
		DependencyProperty.Register(
			nameof(Logo),
			typeof(ImageSource),
			typeof(BeforeAfterControl),
			new PropertyMetadata(
				default(object),
				LogoOnPropertyChanged)
		);

	/// <summary>
	/// Top half of the control's render area. OnRenderSizeChanged replaces this value on every
	/// resize, so a value set from outside lasts only until the next size change.
	/// </summary>
	public static readonly DependencyProperty TopHalfGeometryProperty =
		DependencyProperty.Register(
			nameof(TopHalfGeometry),
			typeof(Geometry),
			typeof(BeforeAfterControl),
			new PropertyMetadata(
				default(object),
				TopHalfGeometryOnPropertyChanged)
		);

	public static readonly DependencyProperty BottomHalfGeometryProperty =
		DependencyProperty.Register(
			nameof(BottomHalfGeometry),
			typeof(Geometry),
			typeof(BeforeAfterControl),
			new PropertyMetadata(
				default(object),
				BottomHalfGeometryOnPropertyChanged)
		);

	public static readonly DependencyProperty LeftHalfGeometryProperty =
		DependencyProperty.Register(
			nameof(LeftHalfGeometry),
			typeof(Geometry),
			typeof(BeforeAfterControl),
			new PropertyMetadata(
				default(object),
				LeftHalfGeometryOnPropertyChanged)
		);

	public static readonly DependencyProperty RightHalfGeometryProperty =
		DependencyProperty.Register(
			nameof(RightHalfGeometry),
			typeof(Geometry),
			typeof(BeforeAfterControl),
			new PropertyMetadata(
				default(object),
				RightHalfGeometryOnPropertyChanged)
		);

	static BeforeAfterControl()
	{
		// Tells WPF to look up this control's default style under its own type as the key, instead
		// of the ContentControl style, so the template comes from that style.
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
			typeof(BeforeAfterControl),
			new FrameworkPropertyMetadata(typeof(BeforeAfterControl))
		);
	}

	public BeforeAfterControl()
	{
	}

	public object BeforeContent
	{
		get => GetValue(BeforeContentProperty);
		set => SetValue(BeforeContentProperty, value);
	}

	/// <summary>
	/// Runs as a static callback for every instance, so it first casts the sender back to this
	/// control and then forwards to the instance hook. The same pattern is used by every property
	/// below.
	/// </summary>
	private static void BeforeContentOnPropertyChanged(DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs args)
	{
		((BeforeAfterControl)dependencyObject).OnBeforeContentChanged(args.OldValue, args.NewValue);
	}

	protected virtual void OnBeforeContentChanged(object oldValue, object newValue)
	{
	}

	public object AfterContent
	{
		get => GetValue(AfterContentProperty);
		set => SetValue(AfterContentProperty, value);
	}


	private static void AfterContentOnPropertyChanged(DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs args)
	{
		((BeforeAfterControl)dependencyObject).OnAfterContentChanged(args.OldValue, args.NewValue);
	}

	protected virtual void OnAfterContentChanged(object oldValue, object newValue)
	{
	}

	public event RoutedPropertyChangedEventHandler<BeforeAfterMode>? ModeChanged;

	public BeforeAfterMode Mode
	{
		get => (BeforeAfterMode)GetValue(ModeProperty);
		set => SetValue(ModeProperty, value);
	}

	private static void ModeOnPropertyChanged(DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs args)
	{
		((BeforeAfterControl)dependencyObject).OnModeChanged((BeforeAfterMode)args.OldValue,
			(BeforeAfterMode)args.NewValue);
	}

	/// <summary>
	/// Subclasses that override this must call the base method, or ModeChanged will not be raised.
	/// Handlers get the old and new mode in the event args.
	/// </summary>
	protected virtual void OnModeChanged(BeforeAfterMode oldValue, BeforeAfterMode newValue)
	{
		ModeChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<BeforeAfterMode>(oldValue, newValue));
	}

	public ImageSource? Logo
	{
		get => (ImageSource)GetValue(LogoProperty);
		set => SetValue(LogoProperty, value);
	}

	private static void LogoOnPropertyChanged(DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs args)
	{
		((BeforeAfterControl)dependencyObject).OnLogoChanged((ImageSource)args.OldValue, (ImageSource)args.NewValue);
	}

	protected virtual void OnLogoChanged(ImageSource? oldValue, ImageSource? newValue)
	{
	}

	/// <summary>
	/// Builds a fresh RectangleGeometry for each half from the new size. For a 200×100 control:
	/// left is (0,0,100,100), right is (100,0,100,100), top is (0,0,200,50) and bottom is
	/// (0,50,200,50). Each half therefore takes exactly 50% of one dimension and the full other
	/// dimension.
	/// </summary>
	protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
	{
		// The base ContentControl handling runs first, before the geometries are replaced.
		base.OnRenderSizeChanged(sizeInfo);

		var leftHalfGeometry = new RectangleGeometry();
		leftHalfGeometry.Rect = new Rect(0, 0, sizeInfo.NewSize.Width * 0.5, sizeInfo.NewSize.Height);
		LeftHalfGeometry = leftHalfGeometry;

		var topHalfGeometry = new RectangleGeometry();
		topHalfGeometry.Rect = new Rect(0, 0, sizeInfo.NewSize.Width, sizeInfo.NewSize.Height * 0.5);
		TopHalfGeometry = topHalfGeometry;

		var rightHalfGeometry = new RectangleGeometry();
		// The right half starts at the horizontal midpoint and is as wide as the left half, so the
		// two halves meet without a gap or an overlap.
		rightHalfGeometry.Rect = new Rect(
			sizeInfo.NewSize.Width * 0.5, 0,
			sizeInfo.NewSize.Width * 0.5, sizeInfo.NewSize.Height
		);
		RightHalfGeometry = rightHalfGeometry;

		var bottomHalfGeometry = new RectangleGeometry();
		// The bottom half starts at half the height, directly below the top half.
		bottomHalfGeometry.Rect = new Rect(
			0, sizeInfo.NewSize.Height * 0.5,
			sizeInfo.NewSize.Width, sizeInfo.NewSize.Height * 0.5
		);
		BottomHalfGeometry = bottomHalfGeometry;
	}

	/// <summary>
	/// Each geometry property below follows the same pattern: a CLR wrapper over the dependency
	/// property, and a callback that forwards to a virtual hook that is empty by default.
	/// </summary>
	public Geometry TopHalfGeometry
	{
		get => (Geometry)GetValue(TopHalfGeometryProperty);
		set => SetValue(TopHalfGeometryProperty, value);
	}

	private static void TopHalfGeometryOnPropertyChanged(DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs args)
	{
		((BeforeAfterControl)dependencyObject).OnTopHalfGeometryChanged((Geometry)args.OldValue,
			(Geometry)args.NewValue);
	}

	protected virtual void OnTopHalfGeometryChanged(Geometry oldValue, Geometry newValue)
	{
	}

	public Geometry BottomHalfGeometry
	{
		get => (Geometry)GetValue(BottomHalfGeometryProperty);
		set => SetValue(BottomHalfGeometryProperty, value);
	}

	private static void BottomHalfGeometryOnPropertyChanged(DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs args)
	{
		((BeforeAfterControl)dependencyObject).OnBottomHalfGeometryChanged((Geometry)args.OldValue,
			(Geometry)args.NewValue);
	}

	protected virtual void OnBottomHalfGeometryChanged(Geometry oldValue, Geometry newValue)
	{
	}

	public Geometry LeftHalfGeometry
	{
		get => (Geometry)GetValue(LeftHalfGeometryProperty);
		set => SetValue(LeftHalfGeometryProperty, value);
	}

	private static void LeftHalfGeometryOnPropertyChanged(DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs args)
	{
		((BeforeAfterControl)dependencyObject).OnLeftHalfGeometryChanged((Geometry)args.OldValue,
			(Geometry)args.NewValue);
	}

	protected virtual void OnLeftHalfGeometryChanged(Geometry oldValue, Geometry newValue)
	{
	}

	public Geometry RightHalfGeometry
	{
		get => (Geometry)GetValue(RightHalfGeometryProperty);
		set => SetValue(RightHalfGeometryProperty, value);
	}

	private static void RightHalfGeometryOnPropertyChanged(DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs args)
	{
		((BeforeAfterControl)dependencyObject).OnRightHalfGeometryChanged((Geometry)args.OldValue,
			(Geometry)args.NewValue);
	}

	protected virtual void OnRightHalfGeometryChanged(Geometry oldValue, Geometry newValue)
	{
	}
}
