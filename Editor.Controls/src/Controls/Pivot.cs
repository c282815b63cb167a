/*
 * Presents a list as pages that slide into place, with a separate header list drawn by the
 * template. Each item is hosted in a PivotItem container, and a PivotItem already in the list is
 * used as is. OnApplyTemplate hands the same items to the template's PivotHeaderPanel and makes
 * sure something is selected. Each selection change then places the selected container in the
 * centre, earlier ones on the left and later ones on the right. The isTemplateApplied flag keeps
 * that first placement from animating. Most dependency properties are plain values for the
 * template to bind to; several have change callbacks that feed empty virtual hooks for subclasses.
 */
using Calretec.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls;

public class Pivot : ListBox
{
	/// <summary>
	/// Becomes true at the end of OnApplyTemplate and is never reset. Until then
	/// UpdateItemPositions passes false for every animate flag, so the first layout snaps into
	/// place.
	/// </summary>
	private bool isTemplateApplied;

	public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(ResourceStrings.mb(411676595), typeof(object), typeof(Pivot), new PropertyMetadata(null));

	public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register(ResourceStrings.mb(411683319), typeof(DataTemplate), typeof(Pivot), new PropertyMetadata(null));

	public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register(ResourceStrings.mb(411685877), typeof(object), typeof(Pivot), new PropertyMetadata(null, OnSubtitlePropertyChanged));

	public static readonly DependencyProperty LeftHeaderProperty = DependencyProperty.Register(ResourceStrings.mb(411685860), typeof(object), typeof(Pivot), new PropertyMetadata(null));

	public static readonly DependencyProperty LeftHeaderTemplateProperty = DependencyProperty.Register(ResourceStrings.mb(411685397), typeof(DataTemplate), typeof(Pivot), new PropertyMetadata(null));

	public static readonly DependencyProperty RightHeaderProperty = DependencyProperty.Register(ResourceStrings.mb(411685438), typeof(object), typeof(Pivot), new PropertyMetadata(null));

	public static readonly DependencyProperty RightHeaderTemplateProperty = DependencyProperty.Register(ResourceStrings.mb(411685416), typeof(DataTemplate), typeof(Pivot), new PropertyMetadata(null));

	public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(ResourceStrings.mb(411675883), typeof(DataTemplate), typeof(Pivot), new PropertyMetadata(null));

	/// <summary>
	/// Attached, so Get/SetSlideInAnimationGroup can read or set it on any DependencyObject, not
	/// only on a Pivot; unset objects report PivotSlideInAnimationGroup.Default.
	/// </summary>
	public static readonly DependencyProperty SlideInAnimationGroupProperty = DependencyProperty.RegisterAttached(ResourceStrings.mb(411685458), typeof(PivotSlideInAnimationGroup), typeof(Pivot), new UIPropertyMetadata(PivotSlideInAnimationGroup.Default));

	/// <summary>
	/// Defaults to Top; a change reaches OnHeaderPlacementChanged with the old and new values.
	/// </summary>
	public static readonly DependencyProperty HeaderPlacementProperty = DependencyProperty.Register(ResourceStrings.mb(411685494), typeof(PivotHeaderPlacement), typeof(Pivot), new PropertyMetadata(PivotHeaderPlacement.Top, OnHeaderPlacementPropertyChanged));

	public static readonly DependencyProperty HeaderFocusVisualPlacementProperty = DependencyProperty.Register(ResourceStrings.mb(411685532), typeof(PivotHeaderFocusVisualPlacement), typeof(Pivot), new PropertyMetadata(PivotHeaderFocusVisualPlacement.ItemHeaders, OnHeaderFocusVisualPlacementPropertyChanged));

	public static readonly DependencyProperty IsHeaderItemsCarouselEnabledProperty = DependencyProperty.Register(ResourceStrings.mb(411685565), typeof(bool), typeof(Pivot), new PropertyMetadata(false, OnIsHeaderItemsCarouselEnabledPropertyChanged));

	public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register(ResourceStrings.mb(411685592), typeof(bool), typeof(Pivot), new PropertyMetadata(false, OnIsLockedPropertyChanged));

	public static readonly DependencyProperty HeaderItemContainerStyleProperty = DependencyProperty.Register(ResourceStrings.mb(411685583), typeof(Style), typeof(Pivot), new PropertyMetadata(null));

	public static readonly DependencyProperty HeaderItemsPanelProperty = DependencyProperty.Register(ResourceStrings.mb(411685614), typeof(ItemsPanelTemplate), typeof(Pivot), new PropertyMetadata(null));

	public static readonly DependencyProperty HorizontalHeaderAlignmentProperty = DependencyProperty.Register(ResourceStrings.mb(411688213), typeof(HorizontalAlignment), typeof(Pivot), new PropertyMetadata(HorizontalAlignment.Left));

	public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register(ResourceStrings.mb(411674942), typeof(Brush), typeof(Pivot), new PropertyMetadata(null));

	/// <summary>
	/// The default is a Thickness of zero on all four sides.
	/// </summary>
	public static readonly DependencyProperty HeaderBorderThicknessProperty = DependencyProperty.Register(ResourceStrings.mb(411688245), typeof(Thickness), typeof(Pivot), new PropertyMetadata(default(Thickness), OnHeaderBorderThicknessPropertyChanged));

	public static readonly DependencyProperty TitleBackgroundProperty = DependencyProperty.Register(ResourceStrings.mb(411688281), typeof(Brush), typeof(Pivot), new PropertyMetadata(null));

	public object Title
	{
		get
		{
			return GetValue(TitleProperty);
		}
		set
		{
			SetValue(TitleProperty, value);
		}
	}

	public DataTemplate TitleTemplate
	{
		get
		{
			return (DataTemplate)GetValue(TitleTemplateProperty);
		}
		set
		{
			SetValue(TitleTemplateProperty, value);
		}
	}

	public object Subtitle
	{
		get
		{
			return GetValue(SubtitleProperty);
		}
		set
		{
			SetValue(SubtitleProperty, value);
		}
	}

	/// <summary>
	/// Points the default style key at Pivot so the theme style for this type is used in place of
	/// the ListBox style.
	/// </summary>
	static Pivot()
	{
		DefaultStyleKeyProperty.OverrideMetadata(typeof(Pivot), new FrameworkPropertyMetadata(typeof(Pivot)));
	}

	public Pivot()
	{
		// Ties SelectedItem to the current item of the items' collection view; the header panel
		// sets the same flag on the items it receives.
		base.IsSynchronizedWithCurrentItem = true;
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		(GetTemplateChild(ResourceStrings.mb(411683299)) as PivotHeaderPanel).ItemsSource = (base.ItemsSource ?? base.Items);
		// Selecting index 0 goes through OnSelectionChanged, which places the items; otherwise
		// they are placed directly. Example: three items and SelectedIndex -1 gives item 0 centre
		// and items 1 and 2 right, with nothing animated because the flag is still false.
		if (base.SelectedIndex == -1 && base.Items.Count > 0)
		{
			base.SelectedIndex = 0;
		}
		else
		{
			UpdateItemPositions(null);
		}
		isTemplateApplied = true;
	}

	protected override void OnSelectionChanged(SelectionChangedEventArgs e)
	{
		if (!e.Handled)
		{
			// The base call raises SelectionChanged first, so its handlers run before the
			// containers are repositioned. Args that arrive already handled skip both steps.
			base.OnSelectionChanged(e);
			UpdateItemPositions(e);
			e.Handled = true;
		}
	}

	/// <summary>
	/// Gets each container by index and sets its side. e is null when called from OnApplyTemplate,
	/// which turns off all animation. The centre item animates only when the change removed
	/// something. A side item animates only if it appears in RemovedItems, which holds items, not
	/// containers, so it matches only when the item is its own PivotItem. Example: for A,B,C,D
	/// moving from B to C, C animates into the centre, B animates left, A goes left and D goes
	/// right without animation.
	/// </summary>
	private void UpdateItemPositions(SelectionChangedEventArgs e)
	{
		int selectedIndex = base.SelectedIndex;
		// A container that is not a PivotItem gives null here, so no centre position is set.
		PivotItem pivotItem = (selectedIndex >= 0) ? (ItemsControlExtensions.SafeContainerFromIndex(this, selectedIndex) as PivotItem) : null;
		pivotItem?.SetPosition(PivotItemPosition.Center, isTemplateApplied && e != null && e.RemovedItems.Count > 0);
		// When nothing is selected, selectedIndex is -1, the first loop does nothing and every
		// container goes to the right.
		for (int i = 0; i < selectedIndex; i++)
		{
			if (ItemsControlExtensions.SafeContainerFromIndex(this, i) is PivotItem leftItem)
			{
				leftItem.SetPosition(PivotItemPosition.Left, isTemplateApplied && e != null && e.RemovedItems.Contains(leftItem));
			}
		}
		// Runs to Items.Count, not the number of realised containers; indexes with no PivotItem
		// container are skipped by the pattern match.
		for (int j = selectedIndex + 1; j < base.Items.Count; j++)
		{
			if (ItemsControlExtensions.SafeContainerFromIndex(this, j) is PivotItem rightItem)
			{
				rightItem.SetPosition(PivotItemPosition.Right, isTemplateApplied && e != null && e.RemovedItems.Contains(rightItem));
			}
		}
	}

	public object LeftHeader
	{
		get
		{
			return GetValue(LeftHeaderProperty);
		}
		set
		{
			SetValue(LeftHeaderProperty, value);
		}
	}

	public DataTemplate LeftHeaderTemplate
	{
		get
		{
			return (DataTemplate)GetValue(LeftHeaderTemplateProperty);
		}
		set
		{
			SetValue(LeftHeaderTemplateProperty, value);
		}
	}

	public object RightHeader
	{
		get
		{
			return GetValue(RightHeaderProperty);
		}
		set
		{
			SetValue(RightHeaderProperty, value);
		}
	}

	public DataTemplate RightHeaderTemplate
	{
		get
		{
			return (DataTemplate)GetValue(RightHeaderTemplateProperty);
		}
		set
		{
			SetValue(RightHeaderTemplateProperty, value);
		}
	}

	public DataTemplate HeaderTemplate
	{
		get
		{
			return (DataTemplate)GetValue(HeaderTemplateProperty);
		}
		set
		{
			SetValue(HeaderTemplateProperty, value);
		}
	}

	public event TypedEventHandler<Pivot, PivotItemEventArgs> PivotItemLoaded;

	public event TypedEventHandler<Pivot, PivotItemEventArgs> PivotItemLoading;

	public event TypedEventHandler<Pivot, PivotItemEventArgs> PivotItemUnloaded;

	public event TypedEventHandler<Pivot, PivotItemEventArgs> PivotItemUnloading;

	public static PivotSlideInAnimationGroup GetSlideInAnimationGroup(DependencyObject obj)
	{
		return (PivotSlideInAnimationGroup)obj.GetValue(SlideInAnimationGroupProperty);
	}

	public static void SetSlideInAnimationGroup(DependencyObject obj, PivotSlideInAnimationGroup value)
	{
		obj.SetValue(SlideInAnimationGroupProperty, value);
	}

	public PivotHeaderPlacement HeaderPlacement
	{
		get
		{
			return (PivotHeaderPlacement)GetValue(HeaderPlacementProperty);
		}
		set
		{
			SetValue(HeaderPlacementProperty, value);
		}
	}

	/// <summary>
	/// Casts the owner to Pivot and unboxes both values for the virtual hook; the other change
	/// callbacks in this class follow the same pattern.
	/// </summary>
	private static void OnHeaderPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((Pivot)d).OnHeaderPlacementChanged((PivotHeaderPlacement)e.OldValue, (PivotHeaderPlacement)e.NewValue);
	}

	/// <summary>
	/// Empty by default; a subclass overrides it to react to a new placement.
	/// </summary>
	protected virtual void OnHeaderPlacementChanged(PivotHeaderPlacement oldValue, PivotHeaderPlacement newValue)
	{
	}

	public PivotHeaderFocusVisualPlacement HeaderFocusVisualPlacement
	{
		get
		{
			return (PivotHeaderFocusVisualPlacement)GetValue(HeaderFocusVisualPlacementProperty);
		}
		set
		{
			SetValue(HeaderFocusVisualPlacementProperty, value);
		}
	}

	private static void OnHeaderFocusVisualPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((Pivot)d).OnHeaderFocusVisualPlacementChanged((PivotHeaderFocusVisualPlacement)e.OldValue, (PivotHeaderFocusVisualPlacement)e.NewValue);
	}

	protected virtual void OnHeaderFocusVisualPlacementChanged(PivotHeaderFocusVisualPlacement oldValue, PivotHeaderFocusVisualPlacement newValue)
	{
	}

	public bool IsHeaderItemsCarouselEnabled
	{
		get
		{
			return (bool)GetValue(IsHeaderItemsCarouselEnabledProperty);
		}
		set
		{
			SetValue(IsHeaderItemsCarouselEnabledProperty, value);
		}
	}

	private static void OnIsHeaderItemsCarouselEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((Pivot)d).OnIsHeaderItemsCarouselEnabledChanged((bool)e.OldValue, (bool)e.NewValue);
	}

	protected virtual void OnIsHeaderItemsCarouselEnabledChanged(bool oldValue, bool newValue)
	{
	}

	public bool IsLocked
	{
		get
		{
			return (bool)GetValue(IsLockedProperty);
		}
		set
		{
			SetValue(IsLockedProperty, value);
		}
	}

	private static void OnIsLockedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((Pivot)d).OnIsLockedChanged((bool)e.OldValue, (bool)e.NewValue);
	}

	protected virtual void OnIsLockedChanged(bool oldValue, bool newValue)
	{
	}

	/// <summary>
	/// A PivotItem in Items serves as its own container; any other item is wrapped in a new
	/// PivotItem from GetContainerForItemOverride.
	/// </summary>
	protected override bool IsItemItsOwnContainerOverride(object item)
	{
		return item is PivotItem;
	}

	protected override DependencyObject GetContainerForItemOverride()
	{
		return new PivotItem();
	}

	protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
	{
		base.PrepareContainerForItemOverride(element, item);
		// Runs after the base preparation, so the container already carries the item before it,
		// the item and this Pivot are passed on.
		PivotItem.HandlePivotItemsChanged(element, item, this);
	}

	public Style HeaderItemContainerStyle
	{
		get
		{
			return (Style)GetValue(HeaderItemContainerStyleProperty);
		}
		set
		{
			SetValue(HeaderItemContainerStyleProperty, value);
		}
	}

	public ItemsPanelTemplate HeaderItemsPanel
	{
		get
		{
			return (ItemsPanelTemplate)GetValue(HeaderItemsPanelProperty);
		}
		set
		{
			SetValue(HeaderItemsPanelProperty, value);
		}
	}

	public HorizontalAlignment HorizontalHeaderAlignment
	{
		get
		{
			return (HorizontalAlignment)GetValue(HorizontalHeaderAlignmentProperty);
		}
		set
		{
			SetValue(HorizontalHeaderAlignmentProperty, value);
		}
	}

	public Brush HeaderBackground
	{
		get
		{
			return (Brush)GetValue(HeaderBackgroundProperty);
		}
		set
		{
			SetValue(HeaderBackgroundProperty, value);
		}
	}

	public Thickness HeaderBorderThickness
	{
		get
		{
			return (Thickness)GetValue(HeaderBorderThicknessProperty);
		}
		set
		{
			SetValue(HeaderBorderThicknessProperty, value);
		}
	}

	private static void OnHeaderBorderThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((Pivot)d).OnHeaderBorderThicknessChanged((Thickness)e.OldValue, (Thickness)e.NewValue);
	}

	protected virtual void OnHeaderBorderThicknessChanged(Thickness oldValue, Thickness newValue)
	{
	}

	public Brush TitleBackground
	{
		get
		{
			return (Brush)GetValue(TitleBackgroundProperty);
		}
		set
		{
			SetValue(TitleBackgroundProperty, value);
		}
	}

	private static void OnSubtitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((Pivot)d).OnSubtitleChanged(e.OldValue, e.NewValue);
	}

	protected virtual void OnSubtitleChanged(object oldValue, object newValue)
	{
	}
}
