/*
 * Hosts content in a zoomable, scrollable view. Scroll and zoom requests from public methods,
 * keys, routed commands, the mouse wheel and the scroll bars become coded items in commandQueue
 * instead of acting at once. Queuing attaches a LayoutUpdated handler; each layout pass then runs
 * one item against ScrollInfo, the IPanAndZoomInfo that does the zoom and offset math, and
 * invalidates arrange again until an item returns false. After that, OnLayoutUpdated copies
 * offsets, zoom, extent and viewport from ScrollInfo into private fields and read-only dependency
 * properties, derives the scroll-bar ranges, syncs an optional zoom slider and raises the bubbling
 * PanAndZoomChanged event. MeasureOverride settles Auto scroll-bar visibility in up to three child
 * measures, touch manipulation pans with edge feedback, and with IsAnimated each item is replayed
 * as an animation of three helper properties.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Calretec.Controls
{
	[TemplatePart(Name = "PART_PanAndZoomContentPresenter", Type = typeof(PanAndZoomContentPresenter))]
	[TemplatePart(Name = "PART_VerticalScrollBar", Type = typeof(ScrollBar))]
	[TemplatePart(Name = "PART_HorizontalScrollBar", Type = typeof(ScrollBar))]
	[Localizability(LocalizationCategory.Ignore)]
	[DefaultEvent("PanAndZoomChangedEvent")]
	public partial class PanAndZoomViewer
		: ContentControl
	{
		/// <summary>
		/// Routed commands owned by this viewer; RegisterCommands ties every one of them to
		/// OnCommandExecuted and OnQueryCommandStatus. ZoomCommand and RefreshCommand have no
		/// branch in OnCommandExecuted, and OnQueryCommandStatus reports them as not executable.
		/// </summary>
		private static readonly RoutedCommand zoomCommand = new RoutedCommand(nameof(ZoomCommand), typeof(PanAndZoomViewer));
		private static readonly RoutedCommand zoomInCommand = new RoutedCommand(nameof(ZoomInCommand), typeof(PanAndZoomViewer));
		private static readonly RoutedCommand zoomOutCommand = new RoutedCommand(nameof(ZoomOutCommand), typeof(PanAndZoomViewer));
		private static readonly RoutedCommand actualSizeCommand = new RoutedCommand(nameof(ActualSizeCommand), typeof(PanAndZoomViewer));
		private static readonly RoutedCommand zoomToFillCommand = new RoutedCommand(nameof(ZoomToFillCommand), typeof(PanAndZoomViewer));
		private static readonly RoutedCommand fitCommand = new RoutedCommand(nameof(FitCommand), typeof(PanAndZoomViewer));
		private static readonly RoutedCommand fitLimitedCommand = new RoutedCommand(nameof(FitLimitedCommand), typeof(PanAndZoomViewer));
		private static readonly RoutedCommand centerCommand = new RoutedCommand(nameof(CenterCommand), typeof(PanAndZoomViewer));
		private static readonly RoutedCommand refreshCommand = new RoutedCommand(nameof(RefreshCommand), typeof(PanAndZoomViewer));
		private static readonly RoutedCommand deferZoomToFactorCommand = new RoutedCommand(nameof(DeferZoomToFactorCommand), typeof(PanAndZoomViewer));

		/// <summary>
		/// AnimationHelper animates this value and its two offset siblings; each change callback
		/// pushes the new frame value straight into ScrollInfo and bypasses the command queue.
		/// Within this class they are written only by StartViewAnimation and AnimatedZoomIn.
		/// </summary>
		public static readonly DependencyProperty AnimatedZoomFactorProperty = DependencyProperty.Register(
			"AnimatedZoomFactor",
			typeof(double),
			typeof(PanAndZoomViewer),
			new PropertyMetadata(
				default(double),
				OnAnimatedZoomFactorChanged)
		);

		public static readonly DependencyProperty AnimatedHorizontalOffsetProperty = DependencyProperty.Register(
			"AnimatedHorizontalOffset",
			typeof(double),
			typeof(PanAndZoomViewer),
			new PropertyMetadata(
				default(double),
				OnAnimatedHorizontalOffsetChanged)
		);

		public static readonly DependencyProperty AnimatedVerticalOffsetProperty = DependencyProperty.Register(
			"AnimatedVerticalOffset",
			typeof(double),
			typeof(PanAndZoomViewer),
			new PropertyMetadata(
				default(double),
				OnAnimatedVerticalOffsetChanged)
		);

		/// <summary>
		/// Passed unchanged to AnimationHelper.StartAnimation for the zoom animation and for both
		/// offset animations, so all three run for the same time.
		/// </summary>
		public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register(
			"AnimationDuration",
			typeof(double),
			typeof(PanAndZoomViewer),
			new PropertyMetadata(0.25)
			);

		/// <summary>
		/// When true, ExecuteNextCommand surrounds each item except None with SaveCurrentViewState
		/// and StartViewAnimation, so the command's result is reached by animation instead of at
		/// once.
		/// </summary>
		public static readonly DependencyProperty IsAnimatedProperty =
			DependencyProperty.Register(
			"IsAnimated",
			typeof(bool),
			typeof(PanAndZoomViewer),
			new PropertyMetadata(false)
		);

		public static readonly DependencyProperty HasNavigationProperty = DependencyProperty.Register(
			"HasNavigation",
			typeof(bool),
			typeof(PanAndZoomViewer),
			new PropertyMetadata(false)
		);

		/// <summary>
		/// DesiredZoomFactor, IsDesiredZoom and Logo only forward changes to empty virtual hooks in
		/// this class; a subclass has to override the matching On...Changed method for a change to
		/// have any effect.
		/// </summary>
		public static readonly DependencyProperty DesiredZoomFactorProperty = DependencyProperty.Register(
			"DesiredZoomFactor",
			typeof(double),
			typeof(PanAndZoomViewer),
			new PropertyMetadata(
				1.0,
				OnDesiredZoomFactorChanged)
		);

		public static readonly DependencyProperty IsDesiredZoomProperty = DependencyProperty.Register(
			"IsDesiredZoom",
			typeof(bool),
			typeof(PanAndZoomViewer),
			new PropertyMetadata(
				defaultValue: true,
				propertyChangedCallback: OnIsDesiredZoomChanged)
		);

		public static readonly DependencyProperty LogoProperty = DependencyProperty.Register(
			"Logo",
			typeof(ImageSource),
			typeof(PanAndZoomViewer),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: OnLogoChanged)
		);

		public static readonly DependencyProperty CanContentScrollProperty = DependencyProperty.RegisterAttached(
			"CanContentScroll",
			typeof(bool),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: false)
		);

		/// <summary>
		/// AffectsMeasure makes a change rerun MeasureOverride, which recomputes the computed
		/// visibility; IsValidScrollBarVisibility rejects integers cast to the enum that are not
		/// one of its four members.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached(
			"HorizontalScrollBarVisibility",
			typeof(ScrollBarVisibility),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: ScrollBarVisibility.Visible,
				flags: FrameworkPropertyMetadataOptions.AffectsMeasure
			),
			IsValidScrollBarVisibility
		);

		public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached(
			"VerticalScrollBarVisibility",
			typeof(ScrollBarVisibility),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: ScrollBarVisibility.Visible,
				flags: FrameworkPropertyMetadataOptions.AffectsMeasure
			),
			IsValidScrollBarVisibility
		);

		/// <summary>
		/// The CLR getters for the computed visibilities read private fields, not these properties,
		/// so MeasureOverride always assigns the field and then the property together to keep both
		/// in step.
		/// </summary>
		private static readonly DependencyPropertyKey ComputedHorizontalScrollBarVisibilityPropertyKey = DependencyProperty.RegisterReadOnly(
			"ComputedHorizontalScrollBarVisibility",
			typeof(Visibility),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: Visibility.Visible)
		);

		public static readonly DependencyProperty ComputedHorizontalScrollBarVisibilityProperty =
			ComputedHorizontalScrollBarVisibilityPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ComputedVerticalScrollBarVisibilityPropertyKey = DependencyProperty.RegisterReadOnly(
			"ComputedVerticalScrollBarVisibility",
			typeof(Visibility),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: Visibility.Visible)
		);

		public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty =
			ComputedVerticalScrollBarVisibilityPropertyKey.DependencyProperty;

		/// <summary>
		/// VerticalOffset, ZoomFactor, NeedsNavigator and HorizontalOffset share one pattern: the
		/// public getter returns a private field while the private setter writes only the read-only
		/// property. OnLayoutUpdated therefore assigns the field first and then the property.
		/// </summary>
		private static readonly DependencyPropertyKey VerticalOffsetPropertyKey = DependencyProperty.RegisterReadOnly(
			"VerticalOffset",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: 0.0)
		);

		public static readonly DependencyProperty VerticalOffsetProperty = VerticalOffsetPropertyKey.DependencyProperty;

		/// <summary>
		/// The change callback leads to an instance method with an empty body, so a new zoom factor
		/// causes no side effect through this path.
		/// </summary>
		private static readonly DependencyPropertyKey ZoomFactorPropertyKey = DependencyProperty.RegisterReadOnly(
			"ZoomFactor",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: 1.0,
				propertyChangedCallback: OnZoomFactorChanged)
		);

		public static readonly DependencyProperty ZoomFactorProperty = ZoomFactorPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey NeedsNavigatorPropertyKey = DependencyProperty.RegisterReadOnly(
			"NeedsNavigator",
			typeof(bool),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: false)
		);

		public static readonly DependencyProperty NeedsNavigatorProperty = NeedsNavigatorPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey HorizontalOffsetPropertyKey = DependencyProperty.RegisterReadOnly(
			"HorizontalOffset",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(0.0)
		);

		public static readonly DependencyProperty HorizontalOffsetProperty = HorizontalOffsetPropertyKey.DependencyProperty;

		/// <summary>
		/// OnLayoutUpdated writes ContentVerticalOffset and ContentHorizontalOffset with the same
		/// value as the matching offset; unlike the offsets, their getters read the dependency
		/// property itself.
		/// </summary>
		private static readonly DependencyPropertyKey ContentVerticalOffsetPropertyKey = DependencyProperty.RegisterReadOnly(
			"ContentVerticalOffset",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: 0.0));

		public static readonly DependencyProperty ContentVerticalOffsetProperty = ContentVerticalOffsetPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ContentHorizontalOffsetPropertyKey = DependencyProperty.RegisterReadOnly(
			"ContentHorizontalOffset",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: 0.0)
			);

		public static readonly DependencyProperty ContentHorizontalOffsetProperty = ContentHorizontalOffsetPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ExtentWidthPropertyKey = DependencyProperty.RegisterReadOnly(
			"ExtentWidth",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: 0.0)
		);

		public static readonly DependencyProperty ExtentWidthProperty = ExtentWidthPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ExtentHeightPropertyKey = DependencyProperty.RegisterReadOnly(
			"ExtentHeight",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: 0.0)
		);

		public static readonly DependencyProperty ExtentHeightProperty = ExtentHeightPropertyKey.DependencyProperty;

		/// <summary>
		/// The four scrollable values are the ends of each scroll bar's range, computed in
		/// OnLayoutUpdated from the viewport and the scaled content and template-bound to the bars'
		/// Minimum and Maximum.
		/// </summary>
		private static readonly DependencyPropertyKey ScrollableLeftPropertyKey = DependencyProperty.RegisterReadOnly(
			"ScrollableLeft",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: 0.0)
		);

		public static readonly DependencyProperty ScrollableLeftProperty = ScrollableLeftPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ScrollableUpPropertyKey = DependencyProperty.RegisterReadOnly(
			"ScrollableUp",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: 0.0)
		);

		public static readonly DependencyProperty ScrollableUpProperty = ScrollableUpPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ScrollableRightPropertyKey = DependencyProperty.RegisterReadOnly(
			"ScrollableRight",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: 0.0)
		);

		public static readonly DependencyProperty ScrollableRightProperty = ScrollableRightPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ScrollableDownPropertyKey = DependencyProperty.RegisterReadOnly(
			"ScrollableDown",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: 0.0)
		);

		public static readonly DependencyProperty ScrollableDownProperty = ScrollableDownPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ViewportWidthPropertyKey = DependencyProperty.RegisterReadOnly(
			"ViewportWidth",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: 0.0)
		);

		public static readonly DependencyProperty ViewportWidthProperty = ViewportWidthPropertyKey.DependencyProperty;

		internal static readonly DependencyPropertyKey ViewportHeightPropertyKey = DependencyProperty.RegisterReadOnly(
			"ViewportHeight",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: 0.0)
		);

		public static readonly DependencyProperty ViewportHeightProperty = ViewportHeightPropertyKey.DependencyProperty;
		/// <summary>
		/// Attached flags read by OnQueryCommandStatus: while false, ScrollBar's two deferred
		/// scroll commands and DeferZoomToFactorCommand report CanExecute false and are marked
		/// handled.
		/// </summary>
		public static readonly DependencyProperty IsDeferredScrollingEnabledProperty = DependencyProperty.RegisterAttached(
			"IsDeferredScrollingEnabled",
			typeof(bool),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(defaultValue: false));

		public static readonly DependencyProperty IsDeferredZoomingEnabledProperty = DependencyProperty.RegisterAttached(
			"IsDeferredZoomingEnabled",
			typeof(bool),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: false)
		);

		/// <summary>
		/// Raised by OnLayoutUpdated only after at least one tracked value changed and the new zoom
		/// is above zero; the arguments carry the new offsets, zoom, extent and viewport with their
		/// differences from the values before the sync.
		/// </summary>
		public static readonly RoutedEvent PanAndZoomChangedEvent = EventManager.RegisterRoutedEvent(
			"PanAndZoomChanged",
			RoutingStrategy.Bubble,
			typeof(PanAndZoomChangedEventHandler),
			typeof(PanAndZoomViewer)
		);

		/// <summary>
		/// None leaves touch manipulation as styled; any other value makes
		/// UpdateIsManipulationEnabledProperty set IsManipulationEnabled to true, but only once a
		/// template has been applied.
		/// </summary>
		public static readonly DependencyProperty PanningModeProperty = DependencyProperty.RegisterAttached(
			"PanningMode",
			typeof(PanningMode),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: PanningMode.None,
				propertyChangedCallback: OnPanningModeChanged)
		);

		/// <summary>
		/// Deceleration becomes the inertia TranslationBehavior.DesiredDeceleration in
		/// OnManipulationInertiaStarting; ratio scales finger travel into offset change in
		/// UpdateAndReportOffset. IsValidDoubleValue makes both finite and not below zero.
		/// </summary>
		public static readonly DependencyProperty PanningDecelerationProperty = DependencyProperty.RegisterAttached(
			"PanningDeceleration",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: 0.001),
			IsValidDoubleValue
		);

		public static readonly DependencyProperty PanningRatioProperty = DependencyProperty.RegisterAttached(
			"PanningRatio",
			typeof(double),
			typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(
				defaultValue: 1.0),
			IsValidDoubleValue);

		/// <summary>
		/// The default template is built in code and set as the Template default, so the viewer
		/// gets its scroll bars and PanAndZoomContentPresenter from this type; the class handler
		/// sends bring-into-view requests from descendants through the command queue.
		/// </summary>
		static PanAndZoomViewer()
		{
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(PanAndZoomViewer),
				new FrameworkPropertyMetadata(typeof(PanAndZoomViewer)));

			RegisterCommands();

			var template = CreateDefaultControlTemplate();
			TemplateProperty.OverrideMetadata(typeof(PanAndZoomViewer), new FrameworkPropertyMetadata(template));
			IsTabStopProperty.OverrideMetadata(typeof(PanAndZoomViewer), new FrameworkPropertyMetadata(false));
			// Local directional navigation keeps arrow-key focus moves inside the viewer, and the
			// IsTabStop override keeps the viewer itself out of the tab order.
			KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(PanAndZoomViewer), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));

			EventManager.RegisterClassHandler(typeof(PanAndZoomViewer), RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(OnRequestBringIntoView));
		}

		/// <summary>
		/// zoomFactor starts at 1 so the view reads as unscaled before the first sync from
		/// ScrollInfo; flags starts with only wheel handling switched on.
		/// </summary>
		private double zoomFactor = 1.0;
		private ViewerFlags flags = ViewerFlags.HandlesMouseWheelScrolling;

		private AdornerLayer adornerLayer;
		private Slider zoomSlider;
		private ScrollBar horizontalScrollBar;
		private ScrollBar verticalScrollBar;
		/// <summary>
		/// Device transform taken from an optional PART_DpiDecorator. A default WPF Matrix is
		/// identity, so without that part M11 and M22 are 1 and every DPI scaling in this class
		/// leaves values unchanged.
		/// </summary>
		private Matrix transformToDevice;
		private Visibility computedHorizontalScrollBarVisibility;
		private Visibility computedVerticalScrollBarVisibility;
		private double horizontalOffset;
		private double verticalOffset;
		private bool needsNavigator;
		private double extentWidth;
		private double extentHeight;
		private double viewportWidth;
		private double viewportHeight;
		/// <summary>
		/// Non-null exactly while OnLayoutUpdated is attached to LayoutUpdated; QueueArrange and
		/// RemoveLayoutUpdatedHandler use it to attach at most once and to detach only what was
		/// attached.
		/// </summary>
		private EventHandler layoutUpdatedHandler;
		private IPanAndZoomInfo zoomInfo;
		/// <summary>
		/// Pending view commands; ExecuteNextCommand takes one per layout pass, and
		/// RemoveLayoutUpdatedHandler keeps the layout hook alive while it is not empty.
		/// </summary>
		private CommandQueue commandQueue;
		/// <summary>
		/// Per-gesture touch state, created in OnManipulationStarting only when every touch point
		/// starts inside the presenter; each later manipulation handler returns at once while it is
		/// null.
		/// </summary>
		private DeltaValues deltaValues;
		/// <summary>
		/// Start of the view for an animated command, saved by SaveCurrentViewState before the
		/// command runs; StartViewAnimation rewinds ScrollInfo to these values and animates from
		/// them to the command's result.
		/// </summary>
		private double endZoomFactor;
		private double endHorizontalOffset;
		private double endVerticalOffset;
		/// <summary>
		/// True while OnLayoutUpdated writes the slider value, so OnZoomSliderChanged ignores that
		/// programmatic change instead of zooming ScrollInfo a second time.
		/// </summary>
		private bool updatingZoomSlider;
		private double scrollableLeft;
		private double scrollableUp;
		private double scrollableRight;
		private double scrollableDown;

		public PanAndZoomViewer()
		{
		}

		/// <summary>
		/// Set by OnApplyTemplate; until then UpdateIsManipulationEnabledProperty returns early, so
		/// a PanningMode set before templating takes effect when OnApplyTemplate calls it.
		/// </summary>
		public bool HasTemplateGeneratedSubTree { get; set; }

		/// <summary>
		/// Looked up from the template's content presenter on first use and cached; a null result
		/// is not cached, so later calls look again.
		/// </summary>
		public AdornerLayer AdornerLayer
		{
			get
			{
				if (adornerLayer == null)
				{
					adornerLayer = AdornerLayer.GetAdornerLayer(GetTemplateChild("PART_PanAndZoomContentPresenter") as ContentPresenter);
				}
				return adornerLayer;
			}
		}

		[Category("Action")]
		public event PanAndZoomChangedEventHandler PanAndZoomChanged
		{
			add { AddHandler(PanAndZoomChangedEvent, value); }
			remove { RemoveHandler(PanAndZoomChangedEvent, value); }
		}

		public bool CanContentScroll
		{
			get { return (bool)GetValue(CanContentScrollProperty); }
			set { SetValue(CanContentScrollProperty, value); }
		}

		[Bindable(true)]
		[Category("Appearance")]
		public ScrollBarVisibility HorizontalScrollBarVisibility
		{
			get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
			set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
		}

		[Bindable(true)]
		[Category("Appearance")]
		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
			set { SetValue(VerticalScrollBarVisibilityProperty, value); }
		}

		public Visibility ComputedHorizontalScrollBarVisibility => computedHorizontalScrollBarVisibility;

		public Visibility ComputedVerticalScrollBarVisibility => computedVerticalScrollBarVisibility;

		public double HorizontalOffset
		{
			get => horizontalOffset;
			private set { SetValue(HorizontalOffsetPropertyKey, value); }
		}

		public double VerticalOffset
		{
			get => verticalOffset;
			private set { SetValue(VerticalOffsetPropertyKey, value); }
		}

		/// <summary>
		/// The zoom divided by the horizontal device scale: zoomFactor 3 with M11 of 1.5 gives 2.
		/// With no DPI decorator M11 is 1 and this equals ZoomFactor.
		/// </summary>
		public double DpiAwareZoomFactor => zoomFactor / transformToDevice.M11;

		public double ZoomFactor
		{
			get => zoomFactor;

			private set { SetValue(ZoomFactorPropertyKey, value); }
		}

		public bool NeedsNavigator
		{
			get => needsNavigator;

			private set { SetValue(NeedsNavigatorPropertyKey, value); }
		}

		[Category("Layout")]
		public double ExtentWidth => extentWidth;

		[Category("Layout")]
		public double ExtentHeight => extentHeight;

		[Category("Layout")]
		public double ViewportWidth => viewportWidth;

		[Category("Layout")]
		public double ViewportHeight => viewportHeight;

		public double ContentVerticalOffset
		{
			get { return (double)GetValue(ContentVerticalOffsetProperty); }
			private set { SetValue(ContentVerticalOffsetPropertyKey, value); }
		}

		public double ContentHorizontalOffset
		{
			get { return (double)GetValue(ContentHorizontalOffsetProperty); }
			private set { SetValue(ContentHorizontalOffsetPropertyKey, value); }
		}
		public bool IsDeferredScrollingEnabled
		{
			get { return (bool)GetValue(IsDeferredScrollingEnabledProperty); }
			set { SetValue(IsDeferredScrollingEnabledProperty, BooleanBoxes.Box(value)); }
		}

		public bool IsDeferredZoomingEnabled
		{
			get { return (bool)GetValue(IsDeferredZoomingEnabledProperty); }
			set { SetValue(IsDeferredZoomingEnabledProperty, BooleanBoxes.Box(value)); }
		}

		/// <summary>
		/// Assigning applies the current policy to the new info, where only Disabled turns
		/// scrolling off on an axis, then lets any commands queued before a ScrollInfo existed
		/// start running. After null is assigned, ExecuteNextCommand leaves the queue untouched, so
		/// items wait for the next assignment.
		/// </summary>
		public IPanAndZoomInfo ScrollInfo
		{
			get
			{
				return zoomInfo;
			}
			set
			{
				zoomInfo = value;

				if (zoomInfo == null)
					return;

				zoomInfo.CanHorizontallyScroll = HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled;
				zoomInfo.CanVerticallyScroll = VerticalScrollBarVisibility != ScrollBarVisibility.Disabled;
				OnScrollInfoChanged();
			}
		}

		public PanningMode PanningMode
		{
			get { return (PanningMode)GetValue(PanningModeProperty); }
			set { SetValue(PanningModeProperty, value); }
		}

		public double PanningDeceleration
		{
			get { return (double)GetValue(PanningDecelerationProperty); }
			set { SetValue(PanningDecelerationProperty, value); }
		}

		public double PanningRatio
		{
			get { return (double)GetValue(PanningRatioProperty); }
			set { SetValue(PanningRatioProperty, value); }
		}

		internal bool FlagHandlesMouseWheelScrolling
		{
			get { return (flags & ViewerFlags.HandlesMouseWheelScrolling) == ViewerFlags.HandlesMouseWheelScrolling; }
			set { SetFlags(ViewerFlags.HandlesMouseWheelScrolling, value); }
		}

		/// <summary>
		/// Set just before MeasureOverride invalidates the child for a second or third measure, and
		/// cleared at the start of each MeasureOverride call.
		/// </summary>
		internal bool FlagInChildInvalidateMeasure
		{
			get { return (flags & ViewerFlags.InChildInvalidateMeasure) == ViewerFlags.InChildInvalidateMeasure; }
			set { SetFlags(ViewerFlags.InChildInvalidateMeasure, value); }
		}

		/// <summary>
		/// Set when a gesture ends while its inertia still had velocity and had not reached the
		/// overpan limit; while set, the next gesture's inertia is allowed even if that gesture
		/// never crossed the panning threshold.
		/// </summary>
		private bool FlagInertiaInterrupted
		{
			get { return (flags & ViewerFlags.InertiaInterrupted) == ViewerFlags.InertiaInterrupted; }
			set { SetFlags(ViewerFlags.InertiaInterrupted, value); }
		}

		private bool FlagManipulationBindingsInitialized
		{
			get { return (flags & ViewerFlags.ManipulationBindingsInitialized) == ViewerFlags.ManipulationBindingsInitialized; }
			set { SetFlags(ViewerFlags.ManipulationBindingsInitialized, value); }
		}

		/// <summary>
		/// Set by OnCommandExecuted after any command; an inertial delta that finds it set
		/// completes the manipulation, so a command issued during a fling stops it. Cleared when a
		/// manipulation starts or completes.
		/// </summary>
		private bool FlagCompleteScrollManipulation
		{
			get { return (flags & ViewerFlags.CompleteScrollManipulation) == ViewerFlags.CompleteScrollManipulation; }
			set { SetFlags(ViewerFlags.CompleteScrollManipulation, value); }
		}

		/// <summary>
		/// The MeasurePass3 mask is the MeasurePass1 and MeasurePass2 bits together, so setting it
		/// makes both other getters read true and clearing it clears both; this getter reads true
		/// only when both bits are set.
		/// </summary>
		internal bool FlagMeasurePass1
		{
			get { return (flags & ViewerFlags.MeasurePass1) == ViewerFlags.MeasurePass1; }
			set { SetFlags(ViewerFlags.MeasurePass1, value); }
		}

		internal bool FlagMeasurePass2
		{
			get { return (flags & ViewerFlags.MeasurePass2) == ViewerFlags.MeasurePass2; }
			set { SetFlags(ViewerFlags.MeasurePass2, value); }
		}

		internal bool FlagMeasurePass3
		{
			get { return (flags & ViewerFlags.MeasurePass3) == ViewerFlags.MeasurePass3; }
			set { SetFlags(ViewerFlags.MeasurePass3, value); }
		}

		/// <summary>
		/// Scrolling never happens inside these calls; each queues an item and returns. The number
		/// is unused for line and page items and is the target offset for the ScrollTo items, where
		/// the infinities are passed unchanged to ScrollInfo.
		/// </summary>
		public void LineUp() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.LineUp, 0.0);
		public void LineDown() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.LineDown, 0.0);
		public void LineLeft() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.LineLeft, 0.0);
		public void LineRight() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.LineRight, 0.0);
		public void PageUp() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.PageUp, 0.0);
		public void PageDown() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.PageDown, 0.0);
		public void PageLeft() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.PageLeft, 0.0);
		public void PageRight() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.PageRight, 0.0);
		public void ScrollToLeftEnd() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.HorizontalScrollTo, double.NegativeInfinity);
		public void ScrollToRightEnd() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.HorizontalScrollTo, double.PositiveInfinity);
		public void ScrollToHome()
		{
			EnqueueChanged(HandledCoreDelegateQueueItemCodes.HorizontalScrollTo, double.NegativeInfinity);
			EnqueueChanged(HandledCoreDelegateQueueItemCodes.VerticalScrollTo, double.NegativeInfinity);
		}
		public void ScrollToEnd()
		{
			EnqueueChanged(HandledCoreDelegateQueueItemCodes.HorizontalScrollTo, double.NegativeInfinity);
			EnqueueChanged(HandledCoreDelegateQueueItemCodes.VerticalScrollTo, double.PositiveInfinity);
		}
		public void ScrollToTop() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.VerticalScrollTo, double.NegativeInfinity);
		public void ScrollToBottom() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.VerticalScrollTo, double.PositiveInfinity);
		public void ScrollToHorizontalOffset(double offset) => EnqueueChanged(HandledCoreDelegateQueueItemCodes.HorizontalScrollTo, PanAndZoomContentPresenter.ValidateOffset(offset, "offset"));
		public void ScrollToVerticalOffset(double offset) => EnqueueChanged(HandledCoreDelegateQueueItemCodes.VerticalScrollTo, PanAndZoomContentPresenter.ValidateOffset(offset, "offset"));

		/// <summary>
		/// The zoom buttons use the viewport center as their point; ExecuteNextCommand does not
		/// read the factor field for ZoomIn, ZoomOut and ZoomToFill, and runs ActualSize with a
		/// literal 1.0.
		/// </summary>
		public void ZoomIn() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.ZoomIn, new ZoomToCenterQueueItem(double.NaN, new Point(ViewportWidth * 0.5, ViewportHeight * 0.5), false));
		public void ZoomOut() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.ZoomOut, new ZoomToCenterQueueItem(double.NaN, new Point(ViewportWidth * 0.5, ViewportHeight * 0.5), false));
		public void ActualSize() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.ActualSize, new ZoomToCenterQueueItem(1.0, new Point(ViewportWidth * 0.5, ViewportHeight * 0.5), false));
		public void ZoomToFill() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.ZoomToFill, new ZoomToCenterQueueItem(double.NaN, new Point(ViewportWidth * 0.5, ViewportHeight * 0.5), false));
		/// <summary>
		/// Fit, FitLimited and Center carry no value; they run as ZoomToFit(false), ZoomToFit(true)
		/// and the parameterless ZoomToCenter.
		/// </summary>
		public void Fit() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.Fit, null);
		public void FitLimited() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.FitLimited, null);
		public void Center() => EnqueueChanged(HandledCoreDelegateQueueItemCodes.Center, null);
		public void ZoomToFactor(double factor) => EnqueueChanged(HandledCoreDelegateQueueItemCodes.ZoomToFactor, factor);
		public void SetView(double horizontalOffset, double verticalOffset, double zoomFactor) => EnqueueChanged(HandledCoreDelegateQueueItemCodes.SetView, new SetViewQueueItem(horizontalOffset, verticalOffset, zoomFactor));
		/// <summary>
		/// The view center in content coordinates, read at call time: offset 200, viewport width
		/// 800 and zoom 2 give x = (200 + 400) / 2 = 300. The item is marked as content space so
		/// ExecuteNextCommand passes RelativeCoordinates.Content.
		/// </summary>
		public void ZoomAroundViewCenter(double factor)
		{
			var point = new Point((HorizontalOffset + ViewportWidth * 0.5) / ZoomFactor, (VerticalOffset + ViewportHeight * 0.5) / ZoomFactor);
			EnqueueChanged(
				HandledCoreDelegateQueueItemCodes.ZoomAroundFixedPoint,
				new ZoomToCenterQueueItem(PanAndZoomContentPresenter.ValidateZoom(factor, "factor"), point, true));
		}
		/// <summary>
		/// A viewport rectangle is turned into content coordinates when the item runs, using the
		/// offsets and zoom current at that time rather than at this call.
		/// </summary>
		public void ZoomToRect(Rect targetRect, bool isInContentSpace) => EnqueueChanged(HandledCoreDelegateQueueItemCodes.ZoomToRect, new ZoomToRectQueueItem(targetRect, isInContentSpace));
		/// <summary>
		/// The factor is the ZoomFactor read at this call, so a zoom queued earlier but not yet run
		/// is replaced by this factor when the item executes; both coordinates go through
		/// ValidateOffset before queuing.
		/// </summary>
		public void ScrollToPointOfInterest(Point poi, bool isInContentSpace) => EnqueueChanged(
			HandledCoreDelegateQueueItemCodes.ZoomAroundFixedPoint,
			new ZoomToCenterQueueItem(ZoomFactor, new Point(
				PanAndZoomContentPresenter.ValidateOffset(poi.X, "offset"),
				PanAndZoomContentPresenter.ValidateOffset(poi.Y, "offset")), isInContentSpace));

		public void ZoomAroundFixedPoint(double factor, Point fixedPoint, bool isInContentSpace) => EnqueueChanged(
			HandledCoreDelegateQueueItemCodes.ZoomAroundFixedPoint,
			new ZoomToCenterQueueItem(PanAndZoomContentPresenter.ValidateZoom(factor, "factor"), fixedPoint, isInContentSpace)
		);

		/// <summary>
		/// Queued like every other view change, so the visible rectangle is computed against the
		/// view as it stands when the item runs; OnRequestBringIntoView is the shown caller.
		/// </summary>
		internal void BringIntoView(Visual targetVisual, Rect targetRect) => EnqueueChanged(HandledCoreDelegateQueueItemCodes.BringIntoView, new BringIntoViewQueueItem(targetVisual, targetRect));

		public double AnimatedZoomFactor
		{
			get { return (double)GetValue(AnimatedZoomFactorProperty); }
			set { SetValue(AnimatedZoomFactorProperty, value); }
		}

		private static void OnAnimatedZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PanAndZoomViewer)d).OnAnimatedZoomFactorChanged(
				(double)e.OldValue,
				(double)e.NewValue
			);
		}

		/// <summary>
		/// Each animation frame lands here and goes straight to ScrollInfo; the next
		/// OnLayoutUpdated picks up the new value and raises PanAndZoomChanged.
		/// </summary>
		protected virtual void OnAnimatedZoomFactorChanged(double oldValue, double newValue)
		{
			ScrollInfo?.SetZoomFactor(newValue);
		}

		public double AnimatedHorizontalOffset
		{
			get { return (double)GetValue(AnimatedHorizontalOffsetProperty); }
			set { SetValue(AnimatedHorizontalOffsetProperty, value); }
		}

		private static void OnAnimatedHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PanAndZoomViewer)d).OnAnimatedHorizontalOffsetChanged(
				(double)e.OldValue,
				(double)e.NewValue
			);
		}

		protected virtual void OnAnimatedHorizontalOffsetChanged(double oldValue, double newValue)
		{
			ScrollInfo?.SetHorizontalOffset(newValue);
		}

		public double AnimatedVerticalOffset
		{
			get { return (double)GetValue(AnimatedVerticalOffsetProperty); }
			set { SetValue(AnimatedVerticalOffsetProperty, value); }
		}

		private static void OnAnimatedVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PanAndZoomViewer)d).OnAnimatedVerticalOffsetChanged(
				(double)e.OldValue,
				(double)e.NewValue
			);
		}

		protected virtual void OnAnimatedVerticalOffsetChanged(double oldValue, double newValue)
		{
			ScrollInfo?.SetVerticalOffset(newValue);
		}

		private void CancelAnimations()
		{
			AnimationHelper.CancelAnimation(this, AnimatedZoomFactorProperty);
			AnimationHelper.CancelAnimation(this, AnimatedHorizontalOffsetProperty);
			AnimationHelper.CancelAnimation(this, AnimatedVerticalOffsetProperty);
		}

		/// <summary>
		/// Cancels the running animations, then keeps the view values last synced by
		/// OnLayoutUpdated as the starting point that StartViewAnimation rewinds to.
		/// </summary>
		private void SaveCurrentViewState()
		{
			CancelAnimations();
			endZoomFactor = ZoomFactor;
			endHorizontalOffset = HorizontalOffset;
			endVerticalOffset = VerticalOffset;
		}

		/// <summary>
		/// The command has already changed ScrollInfo, so its ViewState holds the target. This
		/// reads the target, puts ScrollInfo back to the saved start, sets the three animated
		/// properties to that start and animates them to the target. It relies on ScrollInfo being
		/// a PanAndZoomContentPresenter to read ViewState.
		/// </summary>
		private void StartViewAnimation()
		{
			var scrollInfo = ScrollInfo;
			if (scrollInfo == null)
				return;

			double targetZoomFactor = (scrollInfo as PanAndZoomContentPresenter).ViewState.ZoomFactor;
			double targetHorizontalOffset = (scrollInfo as PanAndZoomContentPresenter).ViewState.Offset.X;
			double targetVerticalOffset = (scrollInfo as PanAndZoomContentPresenter).ViewState.Offset.Y;

			scrollInfo.SetZoomFactor(endZoomFactor);
			scrollInfo.SetHorizontalOffset(endHorizontalOffset);
			scrollInfo.SetVerticalOffset(endVerticalOffset);
			AnimatedZoomFactor = endZoomFactor;
			AnimatedHorizontalOffset = endHorizontalOffset;
			AnimatedVerticalOffset = endVerticalOffset;
			AnimationHelper.StartAnimation(this, AnimatedZoomFactorProperty, targetZoomFactor, AnimationDuration);
			AnimationHelper.StartAnimation(this, AnimatedHorizontalOffsetProperty, targetHorizontalOffset, AnimationDuration);
			AnimationHelper.StartAnimation(this, AnimatedVerticalOffsetProperty, targetVerticalOffset, AnimationDuration);
		}

		/// <summary>
		/// Runs the zoom at once on ScrollInfo to learn its result, rewinds to the old view and
		/// animates toward the result. Unlike ZoomIn it bypasses commandQueue and works whether or
		/// not IsAnimated is set; it returns false when there is no ScrollInfo.
		/// </summary>
		public bool AnimatedZoomIn()
		{
			var point = new Point(ViewportWidth * 0.5, ViewportHeight * 0.5);

			var newIZ = ScrollInfo;
			if (newIZ == null)
				return false;

			var oldZoomFactor = ZoomFactor;
			var oldHorizontalOffset = HorizontalOffset;
			var oldVerticalOffset = VerticalOffset;

			newIZ.ZoomIn(point, RelativeCoordinates.Viewport);

			var targetZoomFactor = (newIZ as PanAndZoomContentPresenter).ViewState.ZoomFactor;
			var targetHorizontalOffset = (newIZ as PanAndZoomContentPresenter).ViewState.Offset.X;
			var targetVerticalOffset = (newIZ as PanAndZoomContentPresenter).ViewState.Offset.Y;

			newIZ.SetZoomFactor(oldZoomFactor);
			newIZ.SetHorizontalOffset(oldHorizontalOffset);
			newIZ.SetVerticalOffset(oldVerticalOffset);

			AnimationHelper.CancelAnimation(this, AnimatedZoomFactorProperty);
			AnimationHelper.CancelAnimation(this, AnimatedHorizontalOffsetProperty);
			AnimationHelper.CancelAnimation(this, AnimatedVerticalOffsetProperty);

			AnimatedZoomFactor = oldZoomFactor;
			AnimatedHorizontalOffset = oldHorizontalOffset;
			AnimatedVerticalOffset = oldVerticalOffset;

			AnimationHelper.StartAnimation(this, AnimatedZoomFactorProperty, targetZoomFactor, AnimationDuration);
			AnimationHelper.StartAnimation(this, AnimatedHorizontalOffsetProperty, targetHorizontalOffset, AnimationDuration);
			AnimationHelper.StartAnimation(this, AnimatedVerticalOffsetProperty, targetVerticalOffset, AnimationDuration);

			return true;
		}

		public double AnimationDuration
		{
			get { return (double)GetValue(AnimationDurationProperty); }
			set { SetValue(AnimationDurationProperty, value); }
		}

		/// <summary>
		/// Called when ScrollInfo's numbers may have changed. It re-measures when an Auto bar's
		/// visibility no longer matches the content, then schedules a sync through OnLayoutUpdated
		/// unless every cached value already matches ScrollInfo.
		/// </summary>
		public void InvalidateScrollInfo()
		{
			if (zoomInfo == null)
				return;

			// While MeasureOverride is measuring the child this check is skipped, since
			// MeasureOverride is itself deciding the visibility for that pass.
			if (!FlagMeasurePass1 &&
				!FlagMeasurePass2 &&
				!FlagMeasurePass3)
			{
				// Horizontal scroll bar must be rearranged
				var value = zoomInfo.ExtentWidth * zoomFactor;
				var extent = zoomInfo.ViewportWidth;

				// Example: extent 500 at zoom 2 spans 1000; against a viewport of 800 a collapsed
				// Auto bar must become visible, and at zoom 1 (500) a visible one must collapse.
				// Non-Auto policies never trigger a re-measure here.
				var horizontalInvalidated = HorizontalScrollBarVisibility == ScrollBarVisibility.Auto &&
					((computedHorizontalScrollBarVisibility == Visibility.Collapsed
					&& MathHelper.GreaterThan(value, extent)) ||
					(computedHorizontalScrollBarVisibility == Visibility.Visible
					&& MathHelper.LessThanOrClose(value, extent)));

				if (horizontalInvalidated)
				{
					InvalidateMeasure();
				}
				else
				{
					// Vertical scroll bar must be rearranged
					var verticalValue = zoomInfo.ExtentHeight * zoomFactor;
					var verticalExtent = zoomInfo.ViewportHeight;

					if (VerticalScrollBarVisibility == ScrollBarVisibility.Auto)
					{
						if ((computedVerticalScrollBarVisibility == Visibility.Collapsed
							&& MathHelper.GreaterThan(verticalValue, verticalExtent)) ||
							(computedVerticalScrollBarVisibility == Visibility.Visible
							&& MathHelper.LessThanOrClose(verticalValue, verticalExtent)))
						{
							InvalidateMeasure();
						}
					}
				}
			}

			// Even if scrollbars are not invalidated, the view manipulator still needs to know new viewport rect.
			var zoomInfoIsClean =
				MathHelper.AreClose(HorizontalOffset, zoomInfo.HorizontalOffset) &&
				MathHelper.AreClose(VerticalOffset, zoomInfo.VerticalOffset) &&
				MathHelper.AreClose(ZoomFactor, zoomInfo.ZoomFactor) &&
				MathHelper.AreClose(ViewportWidth, zoomInfo.ViewportWidth) &&
				MathHelper.AreClose(ViewportHeight, zoomInfo.ViewportHeight) &&
				MathHelper.AreClose(ExtentWidth, zoomInfo.ExtentWidth) &&
				MathHelper.AreClose(ExtentHeight, zoomInfo.ExtentHeight);

			if (zoomInfoIsClean)
				return;

			// Attaches OnLayoutUpdated and forces an arrange pass, in which the new values are
			// copied into the fields and properties and the change event is raised.
			QueueArrange();
		}

		//Attached property static called when the CanContentScroll is Set
		public static void SetCanContentScroll(DependencyObject element, bool canContentScroll)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(CanContentScrollProperty, canContentScroll);
		}

		//Attached property static called when the CanContentScroll is Get
		public static bool GetCanContentScroll(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (bool)element.GetValue(CanContentScrollProperty);
		}

		//Attached property static called when the HorizontalScrollBarVisibility is Set
		public static void SetHorizontalScrollBarVisibility(DependencyObject element, ScrollBarVisibility horizontalScrollBarVisibility)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(HorizontalScrollBarVisibilityProperty, horizontalScrollBarVisibility);
		}

		//Attached property static called when the HorizontalScrollBarVisibility is Get
		public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (ScrollBarVisibility)element.GetValue(HorizontalScrollBarVisibilityProperty);
		}

		//Attached property static called when the VerticalScrollBarVisibility is Set
		public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility verticalScrollBarVisibility)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(VerticalScrollBarVisibilityProperty, verticalScrollBarVisibility);
		}

		//Attached property static called when the VerticalScrollBarVisibility is Get
		public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (ScrollBarVisibility)element.GetValue(VerticalScrollBarVisibilityProperty);
		}

		public static bool GetIsDeferredScrollingEnabled(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			return (bool)element.GetValue(IsDeferredScrollingEnabledProperty);
		}

		public static void SetIsDeferredScrollingEnabled(DependencyObject element, bool value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			element.SetValue(IsDeferredScrollingEnabledProperty, BooleanBoxes.Box(value));
		}

		public static bool GetIsDeferredZoomingEnabled(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			return (bool)element.GetValue(IsDeferredZoomingEnabledProperty);
		}

		public static void SetIsDeferredZoomingEnabled(DependencyObject element, bool value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			element.SetValue(IsDeferredZoomingEnabledProperty, BooleanBoxes.Box(value));
		}

		protected virtual void OnPanAndZoomChanged(PanAndZoomChangedEventArgs e)
		{
			RaiseEvent(e);
		}

		/// <summary>
		/// Reports a hit anywhere inside the viewer's bounds, even where nothing is drawn, so wheel
		/// and mouse-button input reach the viewer over empty areas.
		/// </summary>
		protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
		{
			var rect = new Rect(0, 0, ActualWidth, ActualHeight);

			return rect.Contains(hitTestParameters.HitPoint) ? new PointHitTestResult(this, hitTestParameters.HitPoint) : null;
		}

		/// <summary>
		/// Declared with new, not override, so WPF's own KeyDown routing does not call it; it runs
		/// only when called directly. Alt chords are left unhandled, Ctrl moves Home and End to the
		/// vertical axis, and right-to-left flow swaps Left and Right.
		/// </summary>
		internal new void OnKeyDown(KeyEventArgs e)
		{
			var isControlKeyDown = (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0;

			if ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) != 0)
				return;

			var rtl = FlowDirection == FlowDirection.RightToLeft;

			switch (e.Key)
			{
				case Key.Next:           // PageDown
					PageDown();
					e.Handled = true;
					break;

				case Key.Prior:                   // PageUp
					PageUp();
					e.Handled = true;
					break;

				case Key.End:
					if (isControlKeyDown)
						ScrollToBottom();
					else
						ScrollToRightEnd();
					e.Handled = true;
					break;

				case Key.Home:
					if (isControlKeyDown)
					{
						ScrollToTop();
					}
					else
					{
						ScrollToLeftEnd();
					}
					e.Handled = true;
					break;

				case Key.Left:
					if (rtl)
						LineRight();
					else
						LineLeft();
					e.Handled = true;
					break;

				case Key.Up:
					LineUp();
					e.Handled = true;
					break;

				case Key.Right:
					if (rtl)
						LineLeft();
					else
						LineRight();
					e.Handled = true;
					break;

				case Key.Down:
					LineDown();
					e.Handled = true;
					break;
			}
		}

		/// <summary>
		/// The wheel zooms instead of scrolling, by a factor of 1.25 clamped to the first and last
		/// ZoomFactors: at zoom 2 a forward notch gives 2.5 and a backward one 1.6. With Ctrl held,
		/// an already handled event or wheel handling turned off, the event is left alone;
		/// otherwise it is marked handled even when nothing zooms.
		/// </summary>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			if ((Keyboard.Modifiers & ModifierKeys.Control) != 0 ||
				e.Handled ||
				!FlagHandlesMouseWheelScrolling)
			{
				return;
			}

			if (zoomInfo != null && Content != null)
			{
				double zoomFactor;
				if (e.Delta <= 0)
					zoomFactor = Math.Max(ZoomFactor / 1.25, PanAndZoomContentPresenter.ZoomFactors.First());
				else
					zoomFactor = Math.Min(1.25 * ZoomFactor, PanAndZoomContentPresenter.ZoomFactors.Last());

				// Cursor position in the viewer, scaled by the device transform so it matches the
				// device-scaled offsets it is later combined with.
				var zoomPosition = e.GetPosition(this);
				zoomPosition.X *= transformToDevice.M11;
				zoomPosition.Y *= transformToDevice.M22;

				// Cursor position in the unscaled content
				var contentElem = Content as FrameworkElement;
				var contentPos = e.GetPosition(contentElem);
				// Only content with an explicit Width and Height is clamped: a cursor outside it
				// is pulled to the nearest edge, and the anchor is recomputed from that clamped
				// point, so zooming from empty space anchors at the content's border.
				if (contentElem != null && !double.IsNaN(contentElem.Width) && !double.IsNaN(contentElem.Height))
				{
					contentPos.X = Math.Max(0.0, Math.Min(contentPos.X, contentElem.Width));
					contentPos.Y = Math.Max(0.0, Math.Min(contentPos.Y, contentElem.Height));
					zoomPosition = contentElem.TransformToVisual(this).Transform(contentPos);
					zoomPosition.X *= transformToDevice.M11;
					zoomPosition.Y *= transformToDevice.M22;
				}

				// Offsets that keep the content point under the cursor: content point (100, 50) at
				// new zoom 2.5 lands at (250, 125), and with the cursor at (200, 100) the offsets
				// are (50, 25).
				EnqueueChanged(
					HandledCoreDelegateQueueItemCodes.SetView,
					new SetViewQueueItem(
						contentPos.X * zoomFactor - zoomPosition.X,
						contentPos.Y * zoomFactor - zoomPosition.Y,
						zoomFactor));
			}
			e.Handled = true;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			Focus();
			base.OnMouseLeftButtonDown(e);
		}

		/// <summary>
		/// Visible stays visible, while Hidden, Disabled and Auto start collapsed; only an Auto bar
		/// can be turned on by the later measures, when scaled extent exceeds the viewport. Within
		/// one call no bar is collapsed again after that first reset.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			FlagInChildInvalidateMeasure = false;

			var zoomInfo = ScrollInfo;
			var child = VisualChildrenCount > 0 ? GetVisualChild(0) as UIElement : null;
			var verticalScrollBarVisibility = VerticalScrollBarVisibility;
			var horizontalScrollBarVisibility = HorizontalScrollBarVisibility;
			var desiredSize = new Size();

			if (child != null)
			{
				// These locals mean the Auto policy only, while ScrollInfo's CanHorizontallyScroll
				// and CanVerticallyScroll are set true for every policy except Disabled.
				var canVerticallyScroll = verticalScrollBarVisibility == ScrollBarVisibility.Auto;
				var canHorizontallyScroll = horizontalScrollBarVisibility == ScrollBarVisibility.Auto;
				var verticalScrollDisabled = verticalScrollBarVisibility == ScrollBarVisibility.Disabled;
				var horizontalScrollDisabled = horizontalScrollBarVisibility == ScrollBarVisibility.Disabled;
				var computedVerticalScrollBarVisibility = verticalScrollBarVisibility == ScrollBarVisibility.Visible ? Visibility.Visible : Visibility.Collapsed;
				var computedHorizontalScrollBarVisibility = horizontalScrollBarVisibility == ScrollBarVisibility.Visible ? Visibility.Visible : Visibility.Collapsed;

				// Attempt no scrollbars first
				if (this.computedVerticalScrollBarVisibility != computedVerticalScrollBarVisibility)
				{
					this.computedVerticalScrollBarVisibility = computedVerticalScrollBarVisibility;
					SetValue(ComputedVerticalScrollBarVisibilityPropertyKey, this.computedVerticalScrollBarVisibility);
				}
				if (this.computedHorizontalScrollBarVisibility != computedHorizontalScrollBarVisibility)
				{
					this.computedHorizontalScrollBarVisibility = computedHorizontalScrollBarVisibility;
					SetValue(ComputedHorizontalScrollBarVisibilityPropertyKey, this.computedHorizontalScrollBarVisibility);
				}

				if (zoomInfo != null)
				{
					zoomInfo.CanHorizontallyScroll = !horizontalScrollDisabled;
					zoomInfo.CanVerticallyScroll = !verticalScrollDisabled;
				}

				try
				{
					FlagMeasurePass1 = true;
					child.Measure(constraint);
				}
				finally
				{
					FlagMeasurePass1 = false;
				}

				// Read again after the first measure so that a ScrollInfo assigned while the child
				// was measured is the one checked.
				zoomInfo = ScrollInfo;

				if (zoomInfo != null && (canHorizontallyScroll || canVerticallyScroll))
				{
					var newHorizontalScrollability = canHorizontallyScroll && MathHelper.GreaterThan(zoomInfo.ExtentWidth * zoomInfo.ZoomFactor, zoomInfo.ViewportWidth);
					var newVerticalScrollability = canVerticallyScroll && MathHelper.GreaterThan(zoomInfo.ExtentHeight * zoomInfo.ZoomFactor, zoomInfo.ViewportHeight);

					if (newHorizontalScrollability && this.computedHorizontalScrollBarVisibility != Visibility.Visible)
					{
						this.computedHorizontalScrollBarVisibility = Visibility.Visible;
						SetValue(ComputedHorizontalScrollBarVisibilityPropertyKey, this.computedHorizontalScrollBarVisibility);
					}

					if (newVerticalScrollability && this.computedVerticalScrollBarVisibility != Visibility.Visible)
					{
						this.computedVerticalScrollBarVisibility = Visibility.Visible;
						SetValue(ComputedVerticalScrollBarVisibilityPropertyKey, this.computedVerticalScrollBarVisibility);
					}

					// Showing a bar changes the space the child gets, so the child is invalidated
					// and measured a second time with the bar shown.
					if (newHorizontalScrollability || newVerticalScrollability)
					{
						FlagInChildInvalidateMeasure = true;
						child.InvalidateMeasure();

						try
						{
							FlagMeasurePass2 = true;
							child.Measure(constraint);
						}
						finally
						{
							FlagMeasurePass2 = false;
						}
					}

					// When only one axis turned on a bar, the re-measured child can now overflow
					// on the other axis, so that axis is checked once more. Example: horizontal
					// overflows and its bar shows; if the vertical extent now exceeds the smaller
					// viewport, the vertical bar shows and a third measure runs. Only one bar is
					// added here, horizontal first.
					if (canHorizontallyScroll && canVerticallyScroll && newHorizontalScrollability != newVerticalScrollability)
					{
						var shouldRepeatHorizontal = !newHorizontalScrollability && MathHelper.GreaterThan(zoomInfo.ExtentWidth * zoomInfo.ZoomFactor, zoomInfo.ViewportWidth);
						var shouldRepeatVertical = !newVerticalScrollability && MathHelper.GreaterThan(zoomInfo.ExtentHeight * zoomInfo.ZoomFactor, zoomInfo.ViewportHeight);

						if (shouldRepeatHorizontal)
						{
							if (this.computedHorizontalScrollBarVisibility != Visibility.Visible)
							{
								this.computedHorizontalScrollBarVisibility = Visibility.Visible;
								SetValue(ComputedHorizontalScrollBarVisibilityPropertyKey, this.computedHorizontalScrollBarVisibility);
							}
						}
						else if (shouldRepeatVertical && this.computedVerticalScrollBarVisibility != Visibility.Visible)
						{
							this.computedVerticalScrollBarVisibility = Visibility.Visible;
							SetValue(ComputedVerticalScrollBarVisibilityPropertyKey, this.computedVerticalScrollBarVisibility);
						}

						if (shouldRepeatHorizontal || shouldRepeatVertical)
						{
							FlagInChildInvalidateMeasure = true;
							child.InvalidateMeasure();

							try
							{
								FlagMeasurePass3 = true;
								child.Measure(constraint);
							}
							finally
							{
								FlagMeasurePass3 = false;
							}
						}
					}
				}

				desiredSize = child.DesiredSize;
			}
			return desiredSize;
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			return base.ArrangeOverride(arrangeSize);
		}

		/// <summary>
		/// Handlers are removed from the old parts first, so reapplying a template does not leave
		/// handlers on old parts or attach twice. When this viewer sits inside another control's
		/// template, the listed properties are bound to the same properties on that control.
		/// </summary>
		public override void OnApplyTemplate()
		{
			if (horizontalScrollBar != null)
				horizontalScrollBar.Scroll -= OnHorizontalScroll;
			if (verticalScrollBar != null)
				verticalScrollBar.Scroll -= OnVerticalScroll;
			if (zoomSlider != null)
				zoomSlider.ValueChanged -= OnZoomSliderChanged;

			if (TemplatedParent != null)
			{
				VerifyAndUpdateBinding(HorizontalScrollBarVisibilityProperty);
				VerifyAndUpdateBinding(VerticalScrollBarVisibilityProperty);
				VerifyAndUpdateBinding(CanContentScrollProperty);
				VerifyAndUpdateBinding(IsDeferredScrollingEnabledProperty);
				VerifyAndUpdateBinding(IsDeferredZoomingEnabledProperty);
				VerifyAndUpdateBinding(PanningModeProperty);
			}

			base.OnApplyTemplate();

			HasTemplateGeneratedSubTree = true;

			horizontalScrollBar = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBar;
			verticalScrollBar = GetTemplateChild("PART_VerticalScrollBar") as ScrollBar;
			zoomSlider = GetTemplateChild("PART_ZoomSlider") as Slider;
			if (horizontalScrollBar != null)
				horizontalScrollBar.Scroll += OnHorizontalScroll;
			if (verticalScrollBar != null)
				verticalScrollBar.Scroll += OnVerticalScroll;
			if (zoomSlider != null)
			{
				// The slider works on the square root of zoom, so a factor list from 0.25 to 16
				// would give a slider from 0.5 to 4. The value 1 (zoom 1) is set before the
				// listener is attached, so it starts no zoom. The default template has no
				// PART_ZoomSlider or PART_DpiDecorator, so both stay absent unless a custom
				// template supplies them.
				zoomSlider.Minimum = Math.Sqrt(PanAndZoomContentPresenter.ZoomFactors[0]);
				zoomSlider.Maximum = Math.Sqrt(PanAndZoomContentPresenter.ZoomFactors[PanAndZoomContentPresenter.ZoomFactors.Length - 1]);
				zoomSlider.Value = 1.0;
				zoomSlider.ValueChanged += OnZoomSliderChanged;
			}

			var ancestorDpiDecorator = GetTemplateChild("PART_DpiDecorator") as DpiDecorator;
			if (ancestorDpiDecorator != null)
			{
				transformToDevice = ancestorDpiDecorator.TransformToDevice.HasValue ? ancestorDpiDecorator.TransformToDevice.Value : Matrix.Identity;
				ancestorDpiDecorator.DpiChanged += OnDpiChanged;
			}

			UpdateIsManipulationEnabledProperty();
		}

		private void OnDpiChanged(object sender, EventArgs e)
		{
			var dpiDecorator = (DpiDecorator)sender;
			// The handler stays attached, so every DPI change is picked up.
			transformToDevice = dpiDecorator.TransformToDevice.HasValue ? dpiDecorator.TransformToDevice.Value : Matrix.Identity;
		}

		/// <summary>
		/// Squares the slider value back into a zoom factor (slider 2 means zoom 4) and applies it
		/// to ScrollInfo immediately, bypassing commandQueue and animation.
		/// </summary>
		private void OnZoomSliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (updatingZoomSlider || ScrollInfo == null)
				return;

			ScrollInfo.ZoomToCenter(new Point(ViewportWidth * 0.5, ViewportHeight * 0.5), e.NewValue * e.NewValue, RelativeCoordinates.Viewport);
		}

		public bool InScroll { get; set; }
		/// <summary>
		/// InScroll is held true for the whole thumb drag so OnLayoutUpdated leaves the bar's
		/// Minimum and Maximum unchanged; at EndScroll it is cleared and a sync is requested so the
		/// ranges catch up.
		/// </summary>
		private void OnVerticalScroll(object sender, ScrollEventArgs e)
		{
			InScroll = true;
			ScrollToVerticalOffset(e.NewValue);
			if (e.ScrollEventType != ScrollEventType.EndScroll)
				return;

			InScroll = false;
			InvalidateScrollInfo();
		}

		private void OnHorizontalScroll(object sender, ScrollEventArgs e)
		{
			InScroll = true;
			ScrollToHorizontalOffset(e.NewValue);
			if (e.ScrollEventType != ScrollEventType.EndScroll)
				return;

			InScroll = false;
			InvalidateScrollInfo();
		}

		/// <summary>
		/// Binds dp to the same property on the templated parent, replacing any local value or
		/// earlier binding on this viewer.
		/// </summary>
		private void VerifyAndUpdateBinding(DependencyProperty dp)
		{
			SetBinding(dp, new Binding
			{
				RelativeSource = RelativeSource.TemplatedParent,
				Path = new PropertyPath(dp)
			});
		}

		public static void SetPanningMode(DependencyObject element, PanningMode panningMode)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(PanningModeProperty, panningMode);
		}

		public static PanningMode GetPanningMode(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (PanningMode)element.GetValue(PanningModeProperty);
		}

		public static void SetPanningDeceleration(DependencyObject element, double value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(PanningDecelerationProperty, value);
		}

		public static double GetPanningDeceleration(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (double)element.GetValue(PanningDecelerationProperty);
		}

		public static void SetPanningRatio(DependencyObject element, double value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(PanningRatioProperty, value);
		}

		public static double GetPanningRatio(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (double)element.GetValue(PanningRatioProperty);
		}

		/// <summary>
		/// A gesture is taken only when PanningMode is not None and every touch point starts inside
		/// the presenter. The mode fixes the allowed axes: the First modes and Both get both axes,
		/// and ShouldStartPanning later decides the direction. Out-of-bounds gestures are cancelled
		/// and clear FlagInertiaInterrupted.
		/// </summary>
		protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
		{
			deltaValues = null;
			var pm = PanningMode;
			if (pm == PanningMode.None)
			{
				return;
			}

			FlagCompleteScrollManipulation = false;
			var child = GetTemplateChild("PART_PanAndZoomContentPresenter") as PanAndZoomContentPresenter;
			if (IsInBounds(e, child))
			{
				switch (pm)
				{
					case PanningMode.HorizontalOnly:
						e.Mode = ManipulationModes.TranslateX;
						break;
					case PanningMode.VerticalOnly:
						e.Mode = ManipulationModes.TranslateY;
						break;
					default:
						e.Mode = ManipulationModes.Translate;
						break;
				}
				e.ManipulationContainer = this;
				deltaValues = new DeltaValues
				{
					InitialHorizontalOffset = HorizontalOffset,
					InitialVerticalOffset = VerticalOffset,
					InitialZoomFactor = ZoomFactor,
					Mode = pm
				};

				// Ratio of presenter size to viewport size, used to divide finger travel; the
				// added 1 keeps the divisor above zero for an empty viewport. Example: presenter
				// 799 wide, viewport 798, ratio 799 / 799 = 1.
				var viewportWidth = ViewportWidth + 1.0;
				var viewportHeight = ViewportHeight + 1.0;
				if (child != null)
				{
					deltaValues.HorizontalRatio = MathHelper.AreClose(viewportWidth, 0.0) ? 0.0 : child.ActualWidth / viewportWidth;
					deltaValues.VerticalRatio = MathHelper.AreClose(viewportHeight, 0.0) ? 0.0 : child.ActualHeight / viewportHeight;
				}
				else
				{
					deltaValues.HorizontalRatio = MathHelper.AreClose(viewportWidth, 0.0) ? 0.0 : ActualWidth / viewportWidth;
					deltaValues.VerticalRatio = MathHelper.AreClose(viewportHeight, 0.0) ? 0.0 : ActualHeight / viewportHeight;
				}

				// Deceleration and ratio are bound to the templated parent on the first accepted
				// gesture only; the flag keeps later gestures from rebinding.
				if (!FlagManipulationBindingsInitialized)
				{
					VerifyAndUpdateBinding(PanningDecelerationProperty);
					VerifyAndUpdateBinding(PanningRatioProperty);
					FlagManipulationBindingsInitialized = true;
				}
			}
			else
			{
				e.Cancel();
				FlagInertiaInterrupted = false;
			}
			e.Handled = true;
		}

		/// <summary>
		/// A command run during a fling ends it here. Before the drag passes the start threshold
		/// nothing scrolls; once ShouldStartPanning agrees, every delta moves the view, and a drag
		/// in the wrong direction for a First mode cancels the gesture.
		/// </summary>
		protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
		{
			if (deltaValues == null)
				return;

			if (e.IsInertial && FlagCompleteScrollManipulation)
			{
				e.Complete();
			}
			else
			{
				var cancelManipulation = false;
				if (deltaValues.IsPanning)
				{
					UpdateAndReportDelta(e);
				}
				else if (ShouldStartPanning(e.CumulativeManipulation.Translation, out cancelManipulation))
				{
					deltaValues.IsPanning = true;
					UpdateAndReportDelta(e);
				}
				else if (cancelManipulation)
				{
					e.Cancel();
					deltaValues = null;
				}
			}

			e.Handled = true;
		}

		/// <summary>
		/// A release without any panning and no interrupted fling before it gets no inertia;
		/// otherwise the fling uses PanningDeceleration.
		/// </summary>
		protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e)
		{
			if (deltaValues == null)
				return;

			if (!deltaValues.IsPanning && !FlagInertiaInterrupted)
			{
				e.Cancel();
				deltaValues = null;
			}
			else
			{
				e.TranslationBehavior.DesiredDeceleration = PanningDeceleration;
			}
			e.Handled = true;
		}

		/// <summary>
		/// An inertial end that still had velocity and had not reached the overpan limit counts as
		/// an interrupted fling. A plain release that never panned, with no such fling pending,
		/// cancels the manipulation. The gesture state and the command flag are always cleared.
		/// </summary>
		protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
		{
			if (deltaValues == null)
				return;

			if (!e.IsInertial || !FlagCompleteScrollManipulation)
			{
				if (e.IsInertial &&
					!MathHelper.AreClose(e.FinalVelocities.LinearVelocity, new Vector()) &&
					!IsOverpanLimitReached())
				{
					FlagInertiaInterrupted = true;
				}
				else
				{
					if (!e.IsInertial && !deltaValues.IsPanning && !FlagInertiaInterrupted)
						e.Cancel();

					FlagInertiaInterrupted = false;
				}
			}

			deltaValues = null;
			FlagCompleteScrollManipulation = false;
			e.Handled = true;
		}

		/// <summary>
		/// No ScrollInfo is needed to queue; OnScrollInfoChanged only schedules a layout pass, and
		/// items wait there until ScrollInfo exists.
		/// </summary>
		private void EnqueueChanged(HandledCoreDelegateQueueItemCodes queueItemCode, object value)
		{
			commandQueue.Enqueue(new CoreDelegateQueueItem(queueItemCode, value));
			OnScrollInfoChanged();
		}

		private void SetFlags(ViewerFlags flag, bool value)
		{
			if (value)
				flags |= flag;
			else
				flags &= ~flag;
		}

		private void SetDeferredHorizontalOffset(double offset)
		{
			HorizontalOffset = PanAndZoomContentPresenter.ValidateOffset(offset, "offset");
		}

		private void SetDeferredVerticalOffset(double offset)
		{
			VerticalOffset = PanAndZoomContentPresenter.ValidateOffset(offset, "offset");
		}

		private void SetDeferredZoomFactor(double factor)
		{
			ZoomFactor = PanAndZoomContentPresenter.ValidateZoom(factor, "factor");
		}

		/// <summary>
		/// Attaches OnLayoutUpdated at most once, then invalidates arrange so that a layout pass,
		/// and with it LayoutUpdated, is sure to follow.
		/// </summary>
		private void QueueArrange()
		{
			if (layoutUpdatedHandler == null)
			{
				layoutUpdatedHandler = new EventHandler(OnLayoutUpdated);
				LayoutUpdated += layoutUpdatedHandler;
			}
			InvalidateArrange();
		}

		/// <summary>
		/// Keeps the handler while commands remain, so the loop in OnLayoutUpdated continues until
		/// the queue is drained.
		/// </summary>
		private void RemoveLayoutUpdatedHandler()
		{
			if (layoutUpdatedHandler == null || !commandQueue.IsEmpty)
				return;

			LayoutUpdated -= layoutUpdatedHandler;
			layoutUpdatedHandler = null;
		}

		private static void OnPanningModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			(o as PanAndZoomViewer)?.UpdateIsManipulationEnabledProperty();
		}

		private static void OnZoomFactorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			(o as PanAndZoomViewer)?.OnZoomFactorChanged();
		}

		/// <summary>
		/// InvalidateProperty drops the local value so IsManipulationEnabled falls back to its
		/// style or default; only a PanningMode other than None sets it true again, so switching to
		/// None removes an earlier local true.
		/// </summary>
		private void UpdateIsManipulationEnabledProperty()
		{
			if (!HasTemplateGeneratedSubTree)
				return;

			var pm = PanningMode;

			InvalidateProperty(IsManipulationEnabledProperty);

			if (pm == PanningMode.None)
				return;

			IsManipulationEnabled = true;
		}

		private void OnZoomFactorChanged()
		{
		}

		public double DpiScale => transformToDevice.M11;

		/// <summary>
		/// Accepts zero and positive finite values; the closeness test also lets through tiny
		/// negative values within MathHelper's tolerance of zero.
		/// </summary>
		private static bool IsValidDoubleValue(object o)
		{
			var value = (double)o;
			return MathHelper.GreaterThanOrClose(value, 0.0) && !double.IsInfinity(value);
		}

		/// <summary>
		/// Each touch point is converted into the presenter's coordinates and must lie within its
		/// actual size; a single point outside fails the gesture. Without a presenter part every
		/// gesture counts as in bounds.
		/// </summary>
		private bool IsInBounds(ManipulationStartingEventArgs e, PanAndZoomContentPresenter child)
		{
			if (child == null)
				return true;

			var vt = TransformToDescendant(child);
			var actualWidth = child.ActualWidth;
			var actualHeight = child.ActualHeight;

			foreach (var mt in e.Manipulators)
			{
				var r = vt.Transform(mt.GetPosition(this));
				if (MathHelper.LessThan(r.X, 0.0) ||
					MathHelper.LessThan(r.Y, 0.0) ||
					MathHelper.GreaterThan(r.X, actualWidth) ||
					MathHelper.GreaterThan(r.Y, actualHeight))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Applies the delta on the allowed axes, then ends a fling once it has pushed far enough
		/// past an edge, and otherwise reports the overpan as boundary feedback for the window.
		/// </summary>
		private void UpdateAndReportDelta(ManipulationDeltaEventArgs e)
		{
			var pm = deltaValues.Mode;

			if (pm != PanningMode.VerticalOnly)
			{
				var translationX = e.DeltaManipulation.Translation.X;
				var cumulativeTranslationX = e.CumulativeManipulation.Translation.X;
				UpdateAndReportOffset(translationX, cumulativeTranslationX, true);
			}

			if (pm != PanningMode.HorizontalOnly)
			{
				var translationY = e.DeltaManipulation.Translation.Y;
				var cumulativeTranslationY = e.CumulativeManipulation.Translation.Y;
				UpdateAndReportOffset(translationY, cumulativeTranslationY, false);
			}

			if (e.IsInertial && IsOverpanLimitReached())
			{
				e.Complete();
				return;
			}

			// Thresholds for activating boundary feedbacks
			var overpanX = deltaValues.CumulativeMotion.X;
			// Overpan starts being reported only once it reaches 8 horizontally or 5 vertically;
			// after reporting has begun, smaller values keep being reported until overpan returns
			// to zero.
			if (!deltaValues.ReportTranslateXDelta && MathHelper.LessThan(Math.Abs(overpanX), 8.0))
			{
				overpanX = 0.0;
			}
			deltaValues.ReportTranslateXDelta = !MathHelper.AreClose(overpanX, 0.0);

			var overpanY = deltaValues.CumulativeMotion.Y;
			if (!deltaValues.ReportTranslateYDelta && MathHelper.LessThan(Math.Abs(overpanY), 5.0))
			{
				overpanY = 0.0;
			}
			deltaValues.ReportTranslateYDelta = !MathHelper.AreClose(overpanY, 0.0);

			if (!deltaValues.ReportTranslateXDelta && !deltaValues.ReportTranslateYDelta)
				return;

			e.ReportBoundaryFeedback(new ManipulationDelta(new Vector(overpanX, overpanY), 0.0, new Vector(1.0, 1.0), new Vector()));

			// The timestamp is taken only once per gesture, at the first inertial frame that
			// reports feedback; IsOverpanLimitReached measures its wait from it.
			if (!e.IsInertial || deltaValues.LastManipulationEventTimestampInTicks != 0)
				return;

			// Mark the time when the inertial pan first hit the boundary.
			deltaValues.LastManipulationEventTimestampInTicks = Environment.TickCount;
		}

		/// <summary>
		/// Splits one axis of finger travel into scrolling and overpan. At an edge the travel is
		/// stored as overpan: offset 0 and a drag of +5 gives overpan 5 and no scroll. Moving back
		/// first spends the overpan: a drag of -8 with overpan 5 leaves overpan 0 and scrolls -3.
		/// With no scrollable range on the axis, both are zeroed.
		/// </summary>
		private void UpdateAndReportOffset(double translation, double cumulativeTranslation, bool isHorizontal)
		{
			var overpan = isHorizontal ? deltaValues.CumulativeMotion.X : deltaValues.CumulativeMotion.Y;
			var offset = isHorizontal ? HorizontalOffset : VerticalOffset;
			var scrollableEnd = isHorizontal ? ScrollableRight : ScrollableDown;

			if (MathHelper.AreClose(scrollableEnd, 0.0))
			{
				overpan = 0.0;
				translation = 0.0;
			}
			else if (MathHelper.GreaterThan(translation, 0.0) &&
				MathHelper.AreClose(offset, 0.0) ||
				MathHelper.LessThan(translation, 0.0) &&
				MathHelper.AreClose(offset, scrollableEnd))
			{
				overpan += translation;
				translation = 0.0;
			}
			else if (MathHelper.LessThan(translation, 0.0) && MathHelper.GreaterThan(overpan, 0.0))
			{
				var newOverpan = Math.Max(overpan + translation, 0.0);
				translation += overpan - newOverpan;
				overpan = newOverpan;
			}
			else if (MathHelper.GreaterThan(translation, 0.0) && MathHelper.LessThan(overpan, 0.0))
			{
				var newOverpan = Math.Min(overpan + translation, 0.0);
				translation += overpan - newOverpan;
				overpan = newOverpan;
			}

			if (isHorizontal)
			{
				if (!MathHelper.AreClose(translation, 0.0))
				{
					// The new offset comes from the whole drag, not the last step: initial offset
					// 100, ratio 1, cumulative travel -40 and HorizontalRatio 1 give 100 - (-40) =
					// 140. The cumulative value includes overpanned travel.
					ScrollToHorizontalOffset(deltaValues.InitialHorizontalOffset - Math.Round(PanningRatio * cumulativeTranslation / deltaValues.HorizontalRatio));
				}
				deltaValues.CumulativeMotion = new Vector(overpan, deltaValues.CumulativeMotion.Y);
				return;
			}

			if (!MathHelper.AreClose(translation, 0.0))
			{
				ScrollToVerticalOffset(deltaValues.InitialVerticalOffset - Math.Round(PanningRatio * cumulativeTranslation / deltaValues.VerticalRatio));
			}
			deltaValues.CumulativeMotion = new Vector(deltaValues.CumulativeMotion.X, overpan);
		}

		/// <summary>
		/// Returns false for 100 ms after the first inertial boundary hit, then true once overpan
		/// on either axis reaches 50. With no timestamp recorded (0) the difference is the raw tick
		/// count, so in practice only the 50 check applies.
		/// </summary>
		private bool IsOverpanLimitReached()
		{
			if (Math.Abs(Environment.TickCount - deltaValues.LastManipulationEventTimestampInTicks) < 100)
				return false;

			return MathHelper.GreaterThanOrClose(Math.Abs(deltaValues.CumulativeMotion.X), 50.0) ||
				MathHelper.GreaterThanOrClose(Math.Abs(deltaValues.CumulativeMotion.Y), 50.0);
		}

		/// <summary>
		/// Travel must exceed 3 on an allowed axis to start panning. For HorizontalFirst, (5, 4)
		/// starts panning, since X exceeds 3 and is the larger; (2, 4) cancels, since vertical
		/// travel passed the threshold first. VerticalFirst mirrors this, and below both thresholds
		/// the decision waits.
		/// </summary>
		private bool ShouldStartPanning(Vector translation, out bool cancelManipulation)
		{
			cancelManipulation = false;
			var pm = deltaValues.Mode;
			if (pm == PanningMode.None)
			{
				cancelManipulation = true;
				return false;
			}

			var exceedsHorizontal = MathHelper.GreaterThan(Math.Abs(translation.X), 3.0);
			var exceedsVertical = MathHelper.GreaterThan(Math.Abs(translation.Y), 3.0);

			if (pm == PanningMode.Both && (exceedsHorizontal || exceedsVertical) ||
				pm == PanningMode.HorizontalOnly && exceedsHorizontal ||
				pm == PanningMode.VerticalOnly && exceedsVertical)
			{
				return true;
			}

			switch (pm)
			{
				case PanningMode.HorizontalFirst:
					var mostlyHorizontal = MathHelper.GreaterThanOrClose(Math.Abs(translation.X), Math.Abs(translation.Y));
					if (exceedsHorizontal && mostlyHorizontal)
						return true;
					if (exceedsVertical)
					{
						cancelManipulation = true;
						return false;
					}
					break;

				case PanningMode.VerticalFirst:
					var mostlyVertical = MathHelper.GreaterThanOrClose(Math.Abs(translation.Y), Math.Abs(translation.X));
					if (exceedsVertical && mostlyVertical)
						return true;
					if (exceedsHorizontal)
					{
						cancelManipulation = true;
						return false;
					}
					break;
			}
			return false;
		}

		public bool IsAnimated
		{
			get { return (bool)GetValue(IsAnimatedProperty); }
			set { SetValue(IsAnimatedProperty, value); }
		}

		/// <summary>
		/// Runs one queued item against ScrollInfo and reports whether it did; with no ScrollInfo
		/// the queue is left untouched. A None item returns false without touching the view or
		/// starting an animation.
		/// </summary>
		private bool ExecuteNextCommand()
		{
			var scrollInfo = ScrollInfo;
			if (scrollInfo == null)
				return false;

			var item = commandQueue.Dequeue();

			if (IsAnimated && item.Code != HandledCoreDelegateQueueItemCodes.None)
				SaveCurrentViewState();

			switch (item.Code)
			{
				case HandledCoreDelegateQueueItemCodes.None:
					return false;
				case HandledCoreDelegateQueueItemCodes.LineUp:
					scrollInfo.LineUp();
					break;
				case HandledCoreDelegateQueueItemCodes.LineDown:
					scrollInfo.LineDown();
					break;
				case HandledCoreDelegateQueueItemCodes.LineLeft:
					scrollInfo.LineLeft();
					break;
				case HandledCoreDelegateQueueItemCodes.LineRight:
					scrollInfo.LineRight();
					break;
				case HandledCoreDelegateQueueItemCodes.PageUp:
					scrollInfo.PageUp();
					break;
				case HandledCoreDelegateQueueItemCodes.PageDown:
					scrollInfo.PageDown();
					break;
				case HandledCoreDelegateQueueItemCodes.PageLeft:
					scrollInfo.PageLeft();
					break;
				case HandledCoreDelegateQueueItemCodes.PageRight:
					scrollInfo.PageRight();
					break;
				case HandledCoreDelegateQueueItemCodes.HorizontalScrollTo:
					scrollInfo.SetHorizontalOffset((double)item.Value);
					break;
				case HandledCoreDelegateQueueItemCodes.VerticalScrollTo:
					scrollInfo.SetVerticalOffset((double)item.Value);
					break;
				case HandledCoreDelegateQueueItemCodes.ZoomToFactor:
					scrollInfo.SetZoomFactor((double)item.Value);
					break;
				case HandledCoreDelegateQueueItemCodes.ZoomAroundFixedPoint:
					scrollInfo.ZoomToCenter(
						item.ZoomToCenterItem.Point,
						item.ZoomToCenterItem.Factor,
						item.ZoomToCenterItem.IsInContentSpace ? RelativeCoordinates.Content : RelativeCoordinates.Viewport);
					break;
				case HandledCoreDelegateQueueItemCodes.ZoomToRect:
					// The second argument is enlargeToFit, not the space, so a viewport rectangle is
					// first turned into content coordinates, as in ZoomAroundViewCenter.
					var zoomRect = item.ZoomToRectItem.TargetRect;
					if (!item.ZoomToRectItem.IsInContentSpace)
					{
						zoomRect.Offset(scrollInfo.HorizontalOffset, scrollInfo.VerticalOffset);
						zoomRect.Scale(1.0 / scrollInfo.ZoomFactor, 1.0 / scrollInfo.ZoomFactor);
					}
					scrollInfo.ZoomToRect(zoomRect, true);
					break;
				case HandledCoreDelegateQueueItemCodes.ZoomIn:
					scrollInfo.ZoomIn(
						item.ZoomToCenterItem.Point,
						item.ZoomToCenterItem.IsInContentSpace ? RelativeCoordinates.Content : RelativeCoordinates.Viewport);
					break;
				case HandledCoreDelegateQueueItemCodes.ZoomOut:
					scrollInfo.ZoomOut(
						item.ZoomToCenterItem.Point,
						item.ZoomToCenterItem.IsInContentSpace ? RelativeCoordinates.Content : RelativeCoordinates.Viewport);
					break;
				case HandledCoreDelegateQueueItemCodes.ActualSize:
					scrollInfo.ZoomToCenter(
						item.ZoomToCenterItem.Point,
						1.0,
						item.ZoomToCenterItem.IsInContentSpace ? RelativeCoordinates.Content : RelativeCoordinates.Viewport);
					break;
				case HandledCoreDelegateQueueItemCodes.Fit:
					scrollInfo.ZoomToFit(false);
					break;
				case HandledCoreDelegateQueueItemCodes.FitLimited:
					scrollInfo.ZoomToFit(true);
					break;
				case HandledCoreDelegateQueueItemCodes.ZoomToFill:
					scrollInfo.ZoomToFill(
						item.ZoomToCenterItem.Point,
						item.ZoomToCenterItem.IsInContentSpace ? RelativeCoordinates.Content : RelativeCoordinates.Viewport);
					break;
				case HandledCoreDelegateQueueItemCodes.Center:
					scrollInfo.ZoomToCenter();
					break;
				case HandledCoreDelegateQueueItemCodes.SetView:
					scrollInfo.SetView(item.SetViewItem.HorizontalOffset, item.SetViewItem.VerticalOffset, item.SetViewItem.ZoomFactor);
					break;
				// Acts only when the target is the scroll visual or inside it and the scroll
				// visual is inside this viewer; an empty target rectangle means the element's
				// whole render size. The visible part is then passed up in this viewer's
				// coordinates, so enclosing scrollers can bring it into view too.
				case HandledCoreDelegateQueueItemCodes.BringIntoView:
					var targetVisual = item.BringIntoViewItem.TargetVisual;
					var scrollVisual = scrollInfo as Visual;
					if (targetVisual != null && scrollVisual != null &&
						(scrollVisual == targetVisual || scrollVisual.IsAncestorOf(targetVisual)) &&
						IsAncestorOf(scrollVisual))
					{
						var targetRect = item.BringIntoViewItem.TargetRect;
						if (targetRect.IsEmpty)
						{
							targetRect = targetVisual is UIElement targetElement ? new Rect(targetElement.RenderSize) : new Rect();
						}

						// A plain PanAndZoomContentPresenter is asked through ComputeVisibleRect
						// with false; any other IPanAndZoomInfo, including presenter subclasses,
						// goes through MakeVisible.
						var visibleRect = scrollInfo.GetType() != typeof(PanAndZoomContentPresenter)
							? scrollInfo.MakeVisible(targetVisual, targetRect)
							: ((PanAndZoomContentPresenter)scrollInfo).ComputeVisibleRect(targetVisual, targetRect, false);

						if (!visibleRect.IsEmpty)
							visibleRect = scrollVisual.TransformToAncestor(this).TransformBounds(visibleRect);

						base.BringIntoView(visibleRect);
					}
					break;
			}

			if (IsAnimated && item.Code != HandledCoreDelegateQueueItemCodes.None)
				StartViewAnimation();

			return true;
		}

		/// <summary>
		/// Schedules a layout pass only when there is work queued; with an empty queue nothing is
		/// attached.
		/// </summary>
		private void OnScrollInfoChanged()
		{
			if (commandQueue.IsEmpty)
				return;

			QueueArrange();
		}

		/// <summary>
		/// Content rectangle in viewport coordinates: each point is scaled by the zoom and then
		/// shifted by minus the offsets. Extent 1000 at zoom 1 with offset 100 spans -100 to 900.
		/// </summary>
		private Rect GetContentBounds()
		{
			var matrix = new Matrix();
			matrix.Scale(ZoomFactor, ZoomFactor);
			matrix.Translate(-HorizontalOffset, -VerticalOffset);
			var extentRect = new Rect(0.0, 0.0, ExtentWidth, ExtentHeight);
			return new MatrixTransform(matrix).TransformBounds(extentRect);
		}

		public double ScrollableUp => scrollableUp;

		public double ScrollableLeft => scrollableLeft;

		public double ScrollableDown => scrollableDown;

		public double ScrollableRight => scrollableRight;

		/// <summary>
		/// Each pass runs at most one queued item and forces another arrange, so a queue of three
		/// items takes three passes before the sync below runs. The sync copies whatever differs
		/// from ScrollInfo, recomputes the bar ranges and raises the event once for the combined
		/// change.
		/// </summary>
		private void OnLayoutUpdated(object sender, EventArgs e)
		{
			if (ExecuteNextCommand())
			{
				InvalidateArrange();
				return;
			}

			var oldHorizontalOffset = HorizontalOffset;
			var oldVerticalOffset = VerticalOffset;
			var oldZoomFactor = ZoomFactor;
			var oldViewportWidth = ViewportWidth;
			var oldViewportHeight = ViewportHeight;
			var oldExtentWidth = ExtentWidth;
			var oldExtentHeight = ExtentHeight;
			var oldScrollableLeft = ScrollableLeft;
			var oldScrollableUp = ScrollableUp;
			var oldScrollableRight = ScrollableRight;
			var oldScrollableDown = ScrollableDown;
			var changed = false;

			// The field is assigned first because the public getter reads the field and the
			// property setter writes only the read-only dependency property.
			if (ScrollInfo != null && !MathHelper.AreClose(oldHorizontalOffset, ScrollInfo.HorizontalOffset))
			{
				horizontalOffset = ScrollInfo.HorizontalOffset;
				HorizontalOffset = horizontalOffset;
				ContentHorizontalOffset = horizontalOffset;
				changed = true;
			}

			if (ScrollInfo != null && !MathHelper.AreClose(oldVerticalOffset, ScrollInfo.VerticalOffset))
			{
				verticalOffset = ScrollInfo.VerticalOffset;
				VerticalOffset = verticalOffset;
				ContentVerticalOffset = verticalOffset;
				changed = true;
			}

			if (ScrollInfo != null && !MathHelper.AreClose(oldZoomFactor, ScrollInfo.ZoomFactor))
			{
				zoomFactor = ScrollInfo.ZoomFactor;
				ZoomFactor = zoomFactor;
				needsNavigator = ScrollInfo.NeedsNavigator;
				NeedsNavigator = needsNavigator;
				changed = true;
			}

			if (ScrollInfo != null && !MathHelper.AreClose(oldViewportWidth, ScrollInfo.ViewportWidth))
			{
				viewportWidth = ScrollInfo.ViewportWidth;
				SetValue(ViewportWidthPropertyKey, viewportWidth);
				changed = true;
			}

			if (ScrollInfo != null && !MathHelper.AreClose(oldViewportHeight, ScrollInfo.ViewportHeight))
			{
				viewportHeight = ScrollInfo.ViewportHeight;
				SetValue(ViewportHeightPropertyKey, viewportHeight);
				changed = true;
			}

			if (ScrollInfo != null && !MathHelper.AreClose(oldExtentWidth, ScrollInfo.ExtentWidth))
			{
				extentWidth = ScrollInfo.ExtentWidth;
				SetValue(ExtentWidthPropertyKey, extentWidth);
				changed = true;
			}

			if (ScrollInfo != null && !MathHelper.AreClose(oldExtentHeight, ScrollInfo.ExtentHeight))
			{
				extentHeight = ScrollInfo.ExtentHeight;
				SetValue(ExtentHeightPropertyKey, extentHeight);
				changed = true;
			}

			// Skipped during a thumb drag so the bar's range does not move under the pointer;
			// OnVerticalScroll and OnHorizontalScroll request a sync when the drag ends.
			if (!InScroll)
			{
				var viewport = new Rect(0.0, 0.0, ViewportWidth, ViewportHeight);
				var content = GetContentBounds();
				// Each end is the offset pushed out by any space the viewport shows beyond the
				// content. Viewport 800 and content from -100 to 900 at offset 100 give left 100 -
				// 100 = 0 and right 100 + 100 = 200, so the bar runs 0 to 200 with viewport size
				// 800.
				var newScrollableLeft = HorizontalOffset - Math.Max(Math.Max(0.0, viewport.Right - content.Right), Math.Max(0.0, viewport.Left - content.Left));
				var newScrollableUp = VerticalOffset - Math.Max(Math.Max(0.0, viewport.Bottom - content.Bottom), Math.Max(0.0, viewport.Top - content.Top));
				var newScrollableRight = HorizontalOffset + Math.Max(Math.Max(0.0, content.Left - viewport.Left), Math.Max(0.0, content.Right - viewport.Right));
				var newScrollableDown = VerticalOffset + Math.Max(Math.Max(0.0, content.Top - viewport.Top), Math.Max(0.0, content.Bottom - viewport.Bottom));

				if (!MathHelper.AreClose(newScrollableLeft, oldScrollableLeft))
				{
					scrollableLeft = newScrollableLeft;
					SetValue(ScrollableLeftPropertyKey, newScrollableLeft);
					changed = true;
				}

				if (!MathHelper.AreClose(newScrollableRight, oldScrollableRight))
				{
					scrollableRight = newScrollableRight;
					SetValue(ScrollableRightPropertyKey, newScrollableRight);
					changed = true;
				}

				if (!MathHelper.AreClose(newScrollableUp, oldScrollableUp))
				{
					scrollableUp = newScrollableUp;
					SetValue(ScrollableUpPropertyKey, newScrollableUp);
					changed = true;
				}

				if (!MathHelper.AreClose(newScrollableDown, oldScrollableDown))
				{
					scrollableDown = newScrollableDown;
					SetValue(ScrollableDownPropertyKey, newScrollableDown);
					changed = true;
				}
			}

			// Written on every sync, guarded so OnZoomSliderChanged does not zoom again; zoom 4
			// puts the slider at 2.
			if (zoomSlider != null)
			{
				updatingZoomSlider = true;
				zoomSlider.Value = Math.Sqrt(ZoomFactor);
				updatingZoomSlider = false;
			}

			if (changed)
			{
				var args = new PanAndZoomChangedEventArgs(
					new Vector(HorizontalOffset, VerticalOffset),
					new Vector(HorizontalOffset - oldHorizontalOffset, VerticalOffset - oldVerticalOffset),
					ZoomFactor,
					ZoomFactor - oldZoomFactor,
					new Size(ExtentWidth, ExtentHeight),
					new Vector(ExtentWidth - oldExtentWidth, ExtentHeight - oldExtentHeight),
					new Size(ViewportWidth, ViewportHeight),
					new Vector(ViewportWidth - oldViewportWidth, ViewportHeight - oldViewportHeight));

				// The event is raised only for a positive zoom; command CanExecute states are
				// requeried first so zoom buttons reflect the new limits.
				if (args.Zoom > 0.0)
				{
					args.RoutedEvent = PanAndZoomChangedEvent;
					args.Source = this;
					CommandManager.InvalidateRequerySuggested();
					try
					{
						OnPanAndZoomChanged(args);
					}
					finally
					{
						RemoveLayoutUpdatedHandler();
					}
				}
			}

			// Detaches only when the queue is empty; commands queued by event handlers keep the
			// loop running.
			RemoveLayoutUpdatedHandler();
		}

		/// <summary>
		/// Only requests from real descendants are taken; marking them handled stops other class
		/// and instance handlers on the route, and the queued item later raises a new request from
		/// this viewer.
		/// </summary>
		private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			var viewer = sender as PanAndZoomViewer;
			var targetVisual = e.TargetObject as Visual;

			if (targetVisual == null || targetVisual == viewer || !targetVisual.IsDescendantOf(viewer))
				return;

			e.Handled = true;
			viewer.BringIntoView(targetVisual, e.TargetRect);
		}

		/// <summary>
		/// Maps each registered command to the public method of the same effect; deferred commands
		/// go through the validating SetDeferred methods, and commands whose parameter is not a
		/// double do nothing.
		/// </summary>
		private static void OnCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var viewer = (PanAndZoomViewer)sender;

			if (e.Command == ScrollBar.DeferScrollToHorizontalOffsetCommand)
			{
				if (e.Parameter is double horizontalOffset)
					viewer.SetDeferredHorizontalOffset(horizontalOffset);
			}
			else if (e.Command == ScrollBar.DeferScrollToVerticalOffsetCommand)
			{
				if (e.Parameter is double verticalOffset)
					viewer.SetDeferredVerticalOffset(verticalOffset);
			}
			else if (e.Command == DeferZoomToFactorCommand)
			{
				if (e.Parameter is double factor)
					viewer.SetDeferredZoomFactor(factor);
			}
			else if (e.Command == ScrollBar.LineLeftCommand)
			{
				viewer.LineLeft();
			}
			else if (e.Command == ScrollBar.LineRightCommand)
			{
				viewer.LineRight();
			}
			else if (e.Command == ScrollBar.PageLeftCommand)
			{
				viewer.PageLeft();
			}
			else if (e.Command == ScrollBar.PageRightCommand)
			{
				viewer.PageRight();
			}
			else if (e.Command == ScrollBar.LineUpCommand)
			{
				viewer.LineUp();
			}
			else if (e.Command == ScrollBar.LineDownCommand)
			{
				viewer.LineDown();
			}
			else if (e.Command == ScrollBar.PageUpCommand || e.Command == ComponentCommands.ScrollPageUp)
			{
				viewer.PageUp();
			}
			else if (e.Command == ScrollBar.PageDownCommand || e.Command == ComponentCommands.ScrollPageDown)
			{
				viewer.PageDown();
			}
			else if (e.Command == ScrollBar.ScrollToEndCommand)
			{
				viewer.ScrollToEnd();
			}
			else if (e.Command == ScrollBar.ScrollToHomeCommand)
			{
				viewer.ScrollToHome();
			}
			else if (e.Command == ScrollBar.ScrollToLeftEndCommand)
			{
				viewer.ScrollToLeftEnd();
			}
			else if (e.Command == ScrollBar.ScrollToRightEndCommand)
			{
				viewer.ScrollToRightEnd();
			}
			else if (e.Command == ScrollBar.ScrollToTopCommand)
			{
				viewer.ScrollToTop();
			}
			else if (e.Command == ScrollBar.ScrollToBottomCommand)
			{
				viewer.ScrollToBottom();
			}
			else if (e.Command == ScrollBar.ScrollToHorizontalOffsetCommand)
			{
				if (e.Parameter is double horizontalOffset)
					viewer.ScrollToHorizontalOffset(horizontalOffset);
			}
			else if (e.Command == ScrollBar.ScrollToVerticalOffsetCommand && e.Parameter is double verticalOffset)
			{
				viewer.ScrollToVerticalOffset(verticalOffset);
			}
			else if (e.Command == ZoomInCommand)
			{
				viewer.ZoomIn();
			}
			else if (e.Command == ZoomOutCommand)
			{
				viewer.ZoomOut();
			}
			else if (e.Command == ActualSizeCommand)
			{
				viewer.ActualSize();
			}
			else if (e.Command == ZoomToFillCommand)
			{
				viewer.ZoomToFill();
			}
			else if (e.Command == FitCommand)
			{
				viewer.Fit();
			}
			else if (e.Command == FitLimitedCommand)
			{
				viewer.FitLimited();
			}
			else if (e.Command == CenterCommand)
			{
				viewer.Center();
			}

			// Set after any command, including ones without a branch, so an inertial fling in
			// progress ends on its next delta.
			viewer.FlagCompleteScrollManipulation = true;
		}

		/// <summary>
		/// Enabled while the zoom is below the last ZoomFactors entry, matching the upper clamp
		/// used by the wheel.
		/// </summary>
		public virtual bool CanZoomIn()
		{
			return MathHelper.LessThan(ZoomFactor, PanAndZoomContentPresenter.ZoomFactors[PanAndZoomContentPresenter.ZoomFactors.Length - 1]);
		}

		public virtual bool CanZoomOut()
		{
			return MathHelper.GreaterThan(ZoomFactor, PanAndZoomContentPresenter.ZoomFactors[0]);
		}

		public virtual bool CanActualSize()
		{
			return !MathHelper.AreClose(ZoomFactor, 1.0);
		}

		public virtual bool CanZoomToFill()
		{
			var scrollInfo = ScrollInfo;
			if (scrollInfo == null)
				return false;

			return !scrollInfo.Fill;
		}

		public virtual bool CanFit()
		{
			var scrollInfo = ScrollInfo;
			if (scrollInfo == null)
				return false;

			return !scrollInfo.Fit;
		}

		/// <summary>
		/// Disabled only when ScrollInfo reports both Fit and FitLimited.
		/// </summary>
		public virtual bool CanFitLimited()
		{
			var scrollInfo = ScrollInfo;
			if (scrollInfo == null)
				return false;

			return !scrollInfo.Fit || !scrollInfo.FitLimited;
		}

		public virtual bool CanCenter()
		{
			var scrollInfo = ScrollInfo;
			if (scrollInfo == null)
				return false;

			return !scrollInfo.Center;
		}

		/// <summary>
		/// Every command starts as executable. The zoom commands ask the matching Can method and
		/// are marked handled; unhandled cases keep routing with CanExecute true.
		/// </summary>
		private static void OnQueryCommandStatus(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
			var viewer = sender as PanAndZoomViewer;

			// When this viewer is part of another control's template, page scrolling is declined
			// and routing continues so that control can handle it; otherwise it stays executable
			// here.
			if (e.Command == ComponentCommands.ScrollPageUp || e.Command == ComponentCommands.ScrollPageDown)
			{
				if (!(viewer?.TemplatedParent is Control))
					return;

				e.CanExecute = false;
				e.ContinueRouting = true;
				e.Handled = true;
				return;
			}

			if (e.Command == ZoomInCommand)
			{
				e.CanExecute = viewer.CanZoomIn();
				e.Handled = true;
				return;
			}

			if (e.Command == ZoomOutCommand)
			{
				e.CanExecute = viewer.CanZoomOut();
				e.Handled = true;
				return;
			}

			if (e.Command == ActualSizeCommand)
			{
				e.CanExecute = viewer.CanActualSize();
				e.Handled = true;
				return;
			}

			if (e.Command == ZoomToFillCommand)
			{
				e.CanExecute = viewer.CanZoomToFill();
				e.Handled = true;
				return;
			}

			if (e.Command == FitCommand)
			{
				e.CanExecute = viewer.CanFit();
				e.Handled = true;
				return;
			}

			if (e.Command == FitLimitedCommand)
			{
				e.CanExecute = viewer.CanFitLimited();
				e.Handled = true;
				return;
			}

			if (e.Command == ZoomCommand)
			{
				e.CanExecute = false;
				e.Handled = true;
				return;
			}

			if (e.Command == CenterCommand)
			{
				e.CanExecute = viewer.CanCenter();
				e.Handled = true;
				return;
			}

			if (e.Command == RefreshCommand)
			{
				e.CanExecute = false;
				e.Handled = true;
				return;
			}

			if (e.Command == ScrollBar.DeferScrollToHorizontalOffsetCommand || e.Command == ScrollBar.DeferScrollToVerticalOffsetCommand)
			{
				if (viewer == null || viewer.IsDeferredScrollingEnabled)
					return;

				e.CanExecute = false;
				e.Handled = true;
				return;
			}

			if (e.Command != DeferZoomToFactorCommand || viewer == null || viewer.IsDeferredZoomingEnabled)
				return;

			e.CanExecute = false;
			e.Handled = true;
		}

		public static RoutedCommand ZoomCommand => zoomCommand;

		public static RoutedCommand ZoomInCommand => zoomInCommand;

		public static RoutedCommand ZoomOutCommand => zoomOutCommand;

		public static RoutedCommand ActualSizeCommand => actualSizeCommand;

		public static RoutedCommand ZoomToFillCommand => zoomToFillCommand;

		public static RoutedCommand FitCommand => fitCommand;

		public static RoutedCommand FitLimitedCommand => fitLimitedCommand;

		public static RoutedCommand CenterCommand => centerCommand;

		public static RoutedCommand RefreshCommand => refreshCommand;

		public static RoutedCommand DeferZoomToFactorCommand => deferZoomToFactorCommand;

		/// <summary>
		/// Every command, including ZoomCommand and RefreshCommand, is registered with the same
		/// pair of handlers, which tell commands apart by comparing e.Command.
		/// </summary>
		private static void RegisterCommands()
		{
			var executedHandler = new ExecutedRoutedEventHandler(OnCommandExecuted);
			var canExecuteHandler = new CanExecuteRoutedEventHandler(OnQueryCommandStatus);

			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ZoomCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ZoomInCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ZoomOutCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ActualSizeCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ZoomToFillCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), FitCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), FitLimitedCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), CenterCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), RefreshCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), DeferZoomToFactorCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.LineLeftCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.LineRightCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.PageLeftCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.PageRightCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.LineUpCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.LineDownCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.PageUpCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.PageDownCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.ScrollToLeftEndCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.ScrollToRightEndCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.ScrollToEndCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.ScrollToHomeCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.ScrollToTopCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.ScrollToBottomCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.ScrollToHorizontalOffsetCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.ScrollToVerticalOffsetCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.DeferScrollToHorizontalOffsetCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ScrollBar.DeferScrollToVerticalOffsetCommand, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ComponentCommands.ScrollPageUp, executedHandler, canExecuteHandler);
			CommandHelpers.RegisterCommandHandler(typeof(PanAndZoomViewer), ComponentCommands.ScrollPageDown, executedHandler, canExecuteHandler);
		}

		/// <summary>
		/// Builds a 2 by 2 grid: content in the star cell, the vertical bar in the auto column, the
		/// horizontal bar in the auto row and a corner rectangle where they meet. The adorner
		/// decorator wraps the presenter so AdornerLayer finds a layer above it. The template is
		/// sealed before it becomes the shared default.
		/// </summary>
		private static ControlTemplate CreateDefaultControlTemplate()
		{
			var grid = new FrameworkElementFactory(typeof(Grid));
			var contentColumn = new FrameworkElementFactory(typeof(ColumnDefinition));
			var scrollBarColumn = new FrameworkElementFactory(typeof(ColumnDefinition));
			var contentRow = new FrameworkElementFactory(typeof(RowDefinition));
			var scrollBarRow = new FrameworkElementFactory(typeof(RowDefinition));
			var verticalScrollBar = new FrameworkElementFactory(typeof(ScrollBar), "PART_VerticalScrollBar");
			var horizontalScrollBar = new FrameworkElementFactory(typeof(ScrollBar), "PART_HorizontalScrollBar");
			var contentPresenter = new FrameworkElementFactory(typeof(PanAndZoomContentPresenter), "PART_PanAndZoomContentPresenter");
			var corner = new FrameworkElementFactory(typeof(Rectangle));
			var adornerDecorator = new FrameworkElementFactory(typeof(AdornerDecorator));

			// One-way because the offsets are read-only properties; user drags come back through
			// the bars' Scroll events, which OnApplyTemplate wires to ScrollToHorizontalOffset and
			// ScrollToVerticalOffset.
			var horizontalOffsetBinding = new Binding("HorizontalOffset")
			{
				Mode = BindingMode.OneWay,
				RelativeSource = RelativeSource.TemplatedParent
			};
			var verticalOffsetBinding = new Binding("VerticalOffset")
			{
				Mode = BindingMode.OneWay,
				RelativeSource = RelativeSource.TemplatedParent
			};

			grid.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
			grid.AppendChild(contentColumn);
			grid.AppendChild(scrollBarColumn);
			grid.AppendChild(contentRow);
			grid.AppendChild(scrollBarRow);
			grid.AppendChild(adornerDecorator);
			adornerDecorator.AppendChild(contentPresenter);
			grid.AppendChild(corner);
			grid.AppendChild(verticalScrollBar);
			grid.AppendChild(horizontalScrollBar);

			contentColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(1.0, GridUnitType.Star));
			scrollBarColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(1.0, GridUnitType.Auto));
			contentRow.SetValue(RowDefinition.HeightProperty, new GridLength(1.0, GridUnitType.Star));
			scrollBarRow.SetValue(RowDefinition.HeightProperty, new GridLength(1.0, GridUnitType.Auto));

			adornerDecorator.SetValue(Grid.ColumnProperty, 0);
			adornerDecorator.SetValue(Grid.RowProperty, 0);

			contentPresenter.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ContentControl.ContentProperty));
			contentPresenter.SetValue(ContentControl.ContentTemplateProperty, new TemplateBindingExtension(ContentControl.ContentTemplateProperty));
			contentPresenter.SetValue(CanContentScrollProperty, new TemplateBindingExtension(CanContentScrollProperty));

			horizontalScrollBar.SetValue(ScrollBar.OrientationProperty, Orientation.Horizontal);
			horizontalScrollBar.SetValue(Grid.ColumnProperty, 0);
			horizontalScrollBar.SetValue(Grid.RowProperty, 1);
			// Range, thumb size and visibility are bound to values OnLayoutUpdated and
			// MeasureOverride maintain, so the bars only display state and never compute it.
			horizontalScrollBar.SetValue(RangeBase.MinimumProperty, new TemplateBindingExtension(ScrollableLeftProperty));
			horizontalScrollBar.SetValue(RangeBase.MaximumProperty, new TemplateBindingExtension(ScrollableRightProperty));
			horizontalScrollBar.SetValue(ScrollBar.ViewportSizeProperty, new TemplateBindingExtension(ViewportWidthProperty));
			horizontalScrollBar.SetBinding(RangeBase.ValueProperty, horizontalOffsetBinding);
			horizontalScrollBar.SetValue(VisibilityProperty, new TemplateBindingExtension(ComputedHorizontalScrollBarVisibilityProperty));
			horizontalScrollBar.SetValue(CursorProperty, Cursors.Arrow);
			horizontalScrollBar.SetValue(AutomationProperties.AutomationIdProperty, "HorizontalScrollBar");

			verticalScrollBar.SetValue(Grid.ColumnProperty, 1);
			verticalScrollBar.SetValue(Grid.RowProperty, 0);
			verticalScrollBar.SetValue(RangeBase.MinimumProperty, new TemplateBindingExtension(ScrollableUpProperty));
			verticalScrollBar.SetValue(RangeBase.MaximumProperty, new TemplateBindingExtension(ScrollableDownProperty));
			verticalScrollBar.SetValue(ScrollBar.ViewportSizeProperty, new TemplateBindingExtension(ViewportHeightProperty));
			verticalScrollBar.SetBinding(RangeBase.ValueProperty, verticalOffsetBinding);
			verticalScrollBar.SetValue(VisibilityProperty, new TemplateBindingExtension(ComputedVerticalScrollBarVisibilityProperty));
			verticalScrollBar.SetValue(CursorProperty, Cursors.Arrow);
			verticalScrollBar.SetValue(AutomationProperties.AutomationIdProperty, "VerticalScrollBar");

			corner.SetValue(Grid.ColumnProperty, 1);
			corner.SetValue(Grid.RowProperty, 1);
			corner.SetResourceReference(Shape.FillProperty, SystemColors.ControlBrushKey);

			var template = new ControlTemplate(typeof(PanAndZoomViewer))
			{
				VisualTree = grid
			};
			template.Seal();
			return template;
		}

		/// <summary>
		/// Rejects integer values cast to ScrollBarVisibility that are not among its four members.
		/// </summary>
		private static bool IsValidScrollBarVisibility(object o)
		{
			var value = (ScrollBarVisibility)o;
			return value == ScrollBarVisibility.Disabled ||
				value == ScrollBarVisibility.Auto ||
				value == ScrollBarVisibility.Hidden ||
				value == ScrollBarVisibility.Visible;
		}

		public bool HasNavigation
		{
			get { return (bool)GetValue(HasNavigationProperty); }
			set { SetValue(HasNavigationProperty, value); }
		}

		public double DesiredZoomFactor
		{
			get { return (double)GetValue(DesiredZoomFactorProperty); }
			set { SetValue(DesiredZoomFactorProperty, value); }
		}

		private static void OnDesiredZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PanAndZoomViewer)d).OnDesiredZoomFactorChanged(
				(double)e.OldValue,
				(double)e.NewValue
			);
		}

		protected virtual void OnDesiredZoomFactorChanged(double oldValue, double newValue)
		{
		}

		public bool IsDesiredZoom
		{
			get { return (bool)GetValue(IsDesiredZoomProperty); }
			set { SetValue(IsDesiredZoomProperty, value); }
		}

		private static void OnIsDesiredZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PanAndZoomViewer)d).OnIsDesiredZoomChanged(
				(bool)e.OldValue,
				(bool)e.NewValue
			);
		}

		protected virtual void OnIsDesiredZoomChanged(bool oldValue, bool newValue)
		{
		}

		public ImageSource Logo
		{
			get { return (ImageSource)GetValue(LogoProperty); }
			set { SetValue(LogoProperty, value); }
		}

		private static void OnLogoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PanAndZoomViewer)d).OnLogoChanged(
				(ImageSource)e.OldValue,
				(ImageSource)e.NewValue
			);
		}

		protected virtual void OnLogoChanged(ImageSource oldValue, ImageSource newValue)
		{
		}

		/// <summary>
		/// MeasurePass3 is the union of MeasurePass1 and MeasurePass2 rather than its own bit,
		/// which is why its getter and setter act on both of those bits.
		/// </summary>
		[Flags]
		private enum ViewerFlags
		{
			None = 0,
			InChildInvalidateMeasure = 2,
			HandlesMouseWheelScrolling = 4,
			InertiaInterrupted = 8,
			ManipulationBindingsInitialized = 16,
			CompleteScrollManipulation = 32,
			MeasurePass1 = 64,
			MeasurePass2 = 128,
			MeasurePass3 = MeasurePass1 | MeasurePass2,
		}

		/// <summary>
		/// Codes ExecuteNextCommand switches on; None makes it return false without changing the
		/// view.
		/// </summary>
		private enum HandledCoreDelegateQueueItemCodes
		{
			None = 0,
			LineUp = 1,
			LineDown = 2,
			LineLeft = 3,
			LineRight = 4,
			PageUp = 5,
			PageDown = 6,
			PageLeft = 7,
			PageRight = 8,
			HorizontalScrollTo = 9,
			VerticalScrollTo = 10,
			ZoomToFactor = 11,
			ZoomAroundFixedPoint = 12,
			ZoomToRect = 13,
			ZoomIn = 14,
			ZoomOut = 15,
			ActualSize = 16,
			Fit = 17,
			FitLimited = 18,
			ZoomToFill = 19,
			Center = 20,
			SetView = 23,
			BringIntoView = 24,
		}

		/// <summary>
		/// Holds raw offsets and zoom; neither SetView nor the wheel handler validates them before
		/// queuing, unlike the zoom and scroll methods that call ValidateZoom or ValidateOffset.
		/// </summary>
		private sealed class SetViewQueueItem
		{
			internal double HorizontalOffset;
			internal double VerticalOffset;
			internal double ZoomFactor;

			internal SetViewQueueItem(double horizontalOffset, double verticalOffset, double zoomFactor)
			{
				ZoomFactor = zoomFactor;
				HorizontalOffset = horizontalOffset;
				VerticalOffset = verticalOffset;
			}
		}

		private sealed class BringIntoViewQueueItem
		{
			internal Visual TargetVisual;
			internal Rect TargetRect;

			internal BringIntoViewQueueItem(Visual targetVisual, Rect targetRect)
			{
				TargetVisual = targetVisual;
				TargetRect = targetRect;
			}
		}

		/// <summary>
		/// IsInContentSpace tells ExecuteNextCommand whether TargetRect must first be converted
		/// from viewport to content coordinates.
		/// </summary>
		private sealed class ZoomToRectQueueItem
		{
			internal Rect TargetRect;
			internal bool IsInContentSpace;

			internal ZoomToRectQueueItem(Rect targetRect, bool isInContentSpace)
			{
				TargetRect = targetRect;
				IsInContentSpace = isInContentSpace;
			}
		}

		private sealed partial class DeltaValues
		{
			private PanningMode mode;
			private double initialHorizontalOffset;
			private double initialVerticalOffset;
			private double initialZoomFactor;
			/// <summary>
			/// Presenter size over viewport size plus one, fixed at gesture start;
			/// UpdateAndReportOffset divides the scaled finger travel by it.
			/// </summary>
			private double horizontalRatio;
			private double verticalRatio;
			private bool isPanning;
			private bool reportBoundaryFeedback;
			/// <summary>
			/// Overpan per axis, not total travel: the part of the drag spent beyond an edge, which
			/// drives boundary feedback and the overpan limit.
			/// </summary>
			private Vector cumulativeMotion;
			private bool reportTranslateXDelta;
			private bool reportTranslateYDelta;
			/// <summary>
			/// Environment.TickCount at the first inertial boundary feedback of the gesture; 0
			/// means none has been recorded yet.
			/// </summary>
			private int lastManipulationEventTimestampInTicks;
		}

		private partial struct CoreDelegateQueueItem
		{
			/// <summary>
			/// Value is a boxed double, null or one of the item classes here, depending on Code;
			/// ExecuteNextCommand casts by Code, so a mismatched pair fails only when the item
			/// runs.
			/// </summary>
			internal HandledCoreDelegateQueueItemCodes Code;
			internal object Value;

			internal CoreDelegateQueueItem(HandledCoreDelegateQueueItemCodes code, object value)
			{
				Code = code;
				Value = value;
			}
		}

		private sealed class ZoomToCenterQueueItem
		{
			internal double Factor;
			internal Point Point;
			internal bool IsInContentSpace;

			/// <summary>
			/// IsInContentSpace selects RelativeCoordinates.Content or RelativeCoordinates.Viewport
			/// when the item runs; Factor is read only for ZoomAroundFixedPoint items.
			/// </summary>
			internal ZoomToCenterQueueItem(double factor, Point point, bool isInContentSpace)
			{
				Factor = factor;
				Point = point;
				IsInContentSpace = isInContentSpace;
			}
		}

		private partial struct CommandQueue
		{
			private int head;
			private int tail;
			private CoreDelegateQueueItem[] items;
		}
	}
}
