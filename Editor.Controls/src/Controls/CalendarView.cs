using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calendar = System.Globalization.Calendar;

namespace Calretec.Controls;

/// <summary>
/// Represents a calendar UI control.
/// </summary>
public class CalendarView : Control
{
	/// <summary>
	/// Identifies the <see cref="FirstDayOfWeek"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty FirstDayOfWeekProperty =
		DependencyProperty.Register(
			"FirstDayOfWeek",
			typeof(DayOfWeek),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: DayOfWeek.Monday,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnFirstDayOfWeekChanged((DayOfWeek)e.OldValue, (DayOfWeek)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="Month"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty MonthProperty =
		DependencyProperty.Register(
			"Month",
			typeof(int),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: 0,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnMonthChanged((int)e.OldValue, (int)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="Year"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty YearProperty =
		DependencyProperty.Register(
			"Year",
			typeof(int),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: 0,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnYearChanged((int)e.OldValue, (int)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="Title"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty TitleProperty =
		DependencyProperty.Register(
			"Title",
			typeof(string),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null
			)
		);

	/// <summary>
	/// Identifies the <see cref="CalendarItemBackground"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty CalendarItemBackgroundProperty =
		DependencyProperty.Register(
			"CalendarItemBackground",
			typeof(Brush),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnCalendarItemBackgroundChanged((Brush)e.OldValue, (Brush)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="CalendarItemBorderBrush"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty CalendarItemBorderBrushProperty =
		DependencyProperty.Register(
			"CalendarItemBorderBrush",
			typeof(Brush),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnCalendarItemBorderBrushChanged((Brush)e.OldValue, (Brush)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="CalendarItemForeground"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty CalendarItemForegroundProperty =
		DependencyProperty.Register(
			"CalendarItemForeground",
			typeof(Brush),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnCalendarItemForegroundChanged((Brush)e.OldValue, (Brush)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="CalendarItemBorderThickness"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty CalendarItemBorderThicknessProperty =
		DependencyProperty.Register(
			"CalendarItemBorderThickness",
			typeof(Thickness),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(Thickness),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnCalendarItemBorderThicknessChanged((Thickness)e.OldValue, (Thickness)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="CalendarItemPadding"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty CalendarItemPaddingProperty =
		DependencyProperty.Register(
			"CalendarItemPadding",
			typeof(Thickness),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(Thickness),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnCalendarItemPaddingChanged((Thickness)e.OldValue, (Thickness)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="OutOfScopeBackground"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty OutOfScopeBackgroundProperty =
		DependencyProperty.Register(
			"OutOfScopeBackground",
			typeof(Brush),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnOutOfScopeBackgroundChanged((Brush)e.OldValue, (Brush)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="OutOfScopeForeground"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty OutOfScopeForegroundProperty =
		DependencyProperty.Register(
			"OutOfScopeForeground",
			typeof(Brush),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnOutOfScopeForegroundChanged((Brush)e.OldValue, (Brush)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="DayItemFontFamily"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty DayItemFontFamilyProperty =
		DependencyProperty.Register(
			"DayItemFontFamily",
			typeof(FontFamily),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnDayItemFontFamilyChanged((FontFamily)e.OldValue, (FontFamily)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="DayItemHorizontalAlignment"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty DayItemHorizontalAlignmentProperty =
		DependencyProperty.Register(
			"DayItemHorizontalAlignment",
			typeof(HorizontalAlignment),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(HorizontalAlignment),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnDayItemHorizontalAlignmentChanged((HorizontalAlignment)e.OldValue, (HorizontalAlignment)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="DayItemVerticalAlignment"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty DayItemVerticalAlignmentProperty =
		DependencyProperty.Register(
			"DayItemVerticalAlignment",
			typeof(VerticalAlignment),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(VerticalAlignment),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnDayItemVerticalAlignmentChanged((VerticalAlignment)e.OldValue, (VerticalAlignment)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="DayItemFontSize"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty DayItemFontSizeProperty =
		DependencyProperty.Register(
			"DayItemFontSize",
			typeof(double),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(double),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnDayItemFontSizeChanged((double)e.OldValue, (double)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="DayItemFontWeight"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty DayItemFontWeightProperty =
		DependencyProperty.Register(
			"DayItemFontWeight",
			typeof(FontWeight),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(FontWeight),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnDayItemFontWeightChanged((FontWeight)e.OldValue, (FontWeight)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="DayItemFontStyle"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty DayItemFontStyleProperty =
		DependencyProperty.Register(
			"DayItemFontStyle",
			typeof(FontStyle),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(FontStyle),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnDayItemFontStyleChanged((FontStyle)e.OldValue, (FontStyle)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="HeaderBackground"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty HeaderBackgroundProperty =
		DependencyProperty.Register(
			"HeaderBackground",
			typeof(Brush),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnHeaderBackgroundChanged((Brush)e.OldValue, (Brush)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="HeaderForeground"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty HeaderForegroundProperty =
		DependencyProperty.Register(
			"HeaderForeground",
			typeof(Brush),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnHeaderForegroundChanged((Brush)e.OldValue, (Brush)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="HeaderFontFamily"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty HeaderFontFamilyProperty =
		DependencyProperty.Register(
			"HeaderFontFamily",
			typeof(FontFamily),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: null,
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnHeaderFontFamilyChanged((FontFamily)e.OldValue, (FontFamily)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="HeaderHorizontalAlignment"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty HeaderHorizontalAlignmentProperty =
		DependencyProperty.Register(
			"HeaderHorizontalAlignment",
			typeof(HorizontalAlignment),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(HorizontalAlignment),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnHeaderHorizontalAlignmentChanged((HorizontalAlignment)e.OldValue, (HorizontalAlignment)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="HeaderFontSize"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty HeaderFontSizeProperty =
		DependencyProperty.Register(
			"HeaderFontSize",
			typeof(double),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(double),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnHeaderFontSizeChanged((double)e.OldValue, (double)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="HeaderFontWeight"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty HeaderFontWeightProperty =
		DependencyProperty.Register(
			"HeaderFontWeight",
			typeof(FontWeight),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(FontWeight),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnHeaderFontWeightChanged((FontWeight)e.OldValue, (FontWeight)e.NewValue)
			)
		);

	/// <summary>
	/// Identifies the <see cref="HeaderFontStyle"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty HeaderFontStyleProperty =
		DependencyProperty.Register(
			"HeaderFontStyle",
			typeof(FontStyle),
			typeof(CalendarView),
			new PropertyMetadata(
				defaultValue: default(FontStyle),
				propertyChangedCallback: (d, e) => ((CalendarView)d).OnHeaderFontStyleChanged((FontStyle)e.OldValue, (FontStyle)e.NewValue)
			)
		);

	/// <summary>
	/// Makes the control look up its default style by its own type, so a theme style keyed to
	/// CalendarView supplies the template that holds the named parts.
	/// </summary>
	static CalendarView()
		=> DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarView), new FrameworkPropertyMetadata(typeof(CalendarView)));

	/// <summary>
	/// Both collections are created once and never replaced. The template's ItemsControls keep the
	/// same source, and rebuilds only edit, add or remove entries in place.
	/// </summary>
	private readonly ObservableCollection<CalendarViewDayNameItem> _dayNameItems = [];
	private readonly ObservableCollection<CalendarViewDayItem> _dayItems = [];

	/// <summary>
	/// Either field is null until a template is applied, or if the template lacks the matching
	/// named part.
	/// </summary>
	private ItemsControl? _daysRootItemControl;
	private ItemsControl? _daysOfWeekItemControl;

	/// <summary>
	/// While true, BuildDays returns without doing anything. The constructor uses this to skip a
	/// rebuild while Month and Year are only half set.
	/// </summary>
	private bool _userViewUpdating;

	/// <summary>
	/// Occurs when the value of the <see cref="Month"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<int>? MonthChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="Year"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<int>? YearChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="CalendarItemBackground"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<Brush>? CalendarItemBackgroundChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="CalendarItemBorderBrush"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<Brush>? CalendarItemBorderBrushChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="CalendarItemForeground"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<Brush>? CalendarItemForegroundChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="CalendarItemPadding"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<Thickness>? CalendarItemPaddingChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="OutOfScopeBackground"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<Brush>? OutOfScopeBackgroundChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="OutOfScopeForeground"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<Brush>? OutOfScopeForegroundChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="DayItemFontFamily"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<FontFamily>? DayItemFontFamilyChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="DayItemHorizontalAlignment"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<HorizontalAlignment>? DayItemHorizontalAlignmentChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="DayItemVerticalAlignment"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<VerticalAlignment>? DayItemVerticalAlignmentChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="DayItemFontSize"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<double>? DayItemFontSizeChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="DayItemFontWeight"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<FontWeight>? DayItemFontWeightChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="HeaderBackground"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<Brush>? HeaderBackgroundChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="HeaderForeground"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<Brush>? HeaderForegroundChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="HeaderFontFamily"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<FontFamily>? HeaderFontFamilyChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="HeaderHorizontalAlignment"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<HorizontalAlignment>? HeaderHorizontalAlignmentChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="HeaderFontSize"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<double>? HeaderFontSizeChanged;

	/// <summary>
	/// Occurs when the value of the <see cref="HeaderFontWeight"/> property changes.
	/// </summary>
	public event RoutedPropertyChangedEventHandler<FontWeight>? HeaderFontWeightChanged;

	/// <summary>
	/// Initializes a new instance of the <see cref="CalendarView"/> class.
	/// </summary>
	public CalendarView()
	{
		// Month is set while the flag is up because Year still holds its default of 0 at this
		// point. A rebuild now would ask for a month of year 0, which neither Calendar nor
		// DateTimeOffset accepts.
		_userViewUpdating = true;
		// The current month (1 to 12) always differs from the default of 0, so the change callback
		// and MonthChanged still fire. BuildDays is skipped.
		Month = DateTimeOffset.Now.Month;
		// The flag must be cleared before Year is set, because the Year change is the one that
		// builds the first grid.
		_userViewUpdating = false;
		// The current year always differs from the default of 0, so this triggers the first full
		// BuildDays with both values valid.
		Year = DateTimeOffset.Now.Year;
	}

	/// <summary>
	/// Gets or sets a value that represents the first day of the week.
	/// </summary>
	public DayOfWeek FirstDayOfWeek
	{
		get => (DayOfWeek)GetValue(FirstDayOfWeekProperty);
		set => SetValue(FirstDayOfWeekProperty, value);
	}

	/// <summary>
	/// Gets or sets a value that represents the month of the calendar.
	/// </summary>
	public int Month
	{
		get => (int)GetValue(MonthProperty);
		set => SetValue(MonthProperty, value);
	}

	/// <summary>
	/// Gets or sets a value that represents the year of the calendar.
	/// </summary>
	public int Year
	{
		get => (int)GetValue(YearProperty);
		set => SetValue(YearProperty, value);
	}

	/// <summary>
	/// Gets or sets the month name and year value of the calendar.
	/// </summary>
	public string? Title
	{
		get => (string?)GetValue(TitleProperty);
		set => SetValue(TitleProperty, value);
	}

	/// <summary>
	/// Gets or sets the brush that paints the calendar item background.
	/// </summary>
	public Brush? CalendarItemBackground
	{
		get => (Brush?)GetValue(CalendarItemBackgroundProperty);
		set => SetValue(CalendarItemBackgroundProperty, value);
	}

	/// <summary>
	/// Gets or sets the brush that paints the calendar item border.
	/// </summary>
	public Brush? CalendarItemBorderBrush
	{
		get => (Brush?)GetValue(CalendarItemBorderBrushProperty);
		set => SetValue(CalendarItemBorderBrushProperty, value);
	}

	/// <summary>
	/// Gets or sets the brush that paints the calendar item foreground.
	/// </summary>
	public Brush? CalendarItemForeground
	{
		get => (Brush?)GetValue(CalendarItemForegroundProperty);
		set => SetValue(CalendarItemForegroundProperty, value);
	}

	/// <summary>
	/// Gets or sets the thickness of the calendar item border.
	/// </summary>
	public Thickness CalendarItemBorderThickness
	{
		get => (Thickness)GetValue(CalendarItemBorderThicknessProperty);
		set => SetValue(CalendarItemBorderThicknessProperty, value);
	}

	/// <summary>
	/// Gets or sets the padding applied to the calendar item.
	/// </summary>
	public Thickness CalendarItemPadding
	{
		get => (Thickness)GetValue(CalendarItemPaddingProperty);
		set => SetValue(CalendarItemPaddingProperty, value);
	}

	/// <summary>
	/// Gets or sets the brush to use when drawing item that no belongs to a specific month
	/// but is displayed for application flow.
	/// </summary>
	public Brush? OutOfScopeBackground
	{
		get => (Brush?)GetValue(OutOfScopeBackgroundProperty);
		set => SetValue(OutOfScopeBackgroundProperty, value);
	}

	/// <summary>
	/// Gets or sets the brush to use when drawing item foreground that no belongs to a specific month
	/// but is displayed for application flow.
	/// </summary>
	public Brush? OutOfScopeForeground
	{
		get => (Brush?)GetValue(OutOfScopeForegroundProperty);
		set => SetValue(OutOfScopeForegroundProperty, value);
	}

	/// <summary>
	/// Gets or sets the font family of the day item.
	/// </summary>
	public FontFamily? DayItemFontFamily
	{
		get => (FontFamily?)GetValue(DayItemFontFamilyProperty);
		set => SetValue(DayItemFontFamilyProperty, value);
	}

	/// <summary>
	/// Gets or sets the horizontal alignment of the day item.
	/// </summary>
	public HorizontalAlignment DayItemHorizontalAlignment
	{
		get => (HorizontalAlignment)GetValue(DayItemHorizontalAlignmentProperty);
		set => SetValue(DayItemHorizontalAlignmentProperty, value);
	}

	/// <summary>
	/// Gets or sets the vertical alignment of the day item.
	/// </summary>
	public VerticalAlignment DayItemVerticalAlignment
	{
		get => (VerticalAlignment)GetValue(DayItemVerticalAlignmentProperty);
		set => SetValue(DayItemVerticalAlignmentProperty, value);
	}

	/// <summary>
	/// Gets or sets the font size of the day item.
	/// </summary>
	public double DayItemFontSize
	{
		get => (double)GetValue(DayItemFontSizeProperty);
		set => SetValue(DayItemFontSizeProperty, value);
	}

	/// <summary>
	/// Gets or sets the weight of the day item font.
	/// </summary>
	public FontWeight DayItemFontWeight
	{
		get => (FontWeight)GetValue(DayItemFontWeightProperty);
		set => SetValue(DayItemFontWeightProperty, value);
	}

	/// <summary>
	/// Gets or sets the style of the day item font.
	/// </summary>
	public FontStyle DayItemFontStyle
	{
		get => (FontStyle)GetValue(DayItemFontStyleProperty);
		set => SetValue(DayItemFontStyleProperty, value);
	}

	/// <summary>
	/// Gets or sets the brush that paints the background of the header control.
	/// </summary>
	public Brush? HeaderBackground
	{
		get => (Brush?)GetValue(HeaderBackgroundProperty);
		set => SetValue(HeaderBackgroundProperty, value);
	}

	/// <summary>
	/// Gets or sets the brush that paints the foreground of the header control.
	/// </summary>
	public Brush? HeaderForeground
	{
		get => (Brush?)GetValue(HeaderForegroundProperty);
		set => SetValue(HeaderForegroundProperty, value);
	}

	/// <summary>
	/// Gets or sets the font family of the header control.
	/// </summary>
	public FontFamily? HeaderFontFamily
	{
		get => (FontFamily?)GetValue(HeaderFontFamilyProperty);
		set => SetValue(HeaderFontFamilyProperty, value);
	}

	/// <summary>
	/// Gets or sets the horizontal alignment of the header control.
	/// </summary>
	public HorizontalAlignment HeaderHorizontalAlignment
	{
		get => (HorizontalAlignment)GetValue(HeaderHorizontalAlignmentProperty);
		set => SetValue(HeaderHorizontalAlignmentProperty, value);
	}

	/// <summary>
	/// Gets or sets the font size of the header control.
	/// </summary>
	public double HeaderFontSize
	{
		get => (double)GetValue(HeaderFontSizeProperty);
		set => SetValue(HeaderFontSizeProperty, value);
	}

	/// <summary>
	/// Gets or sets the font weight of the header control.
	/// </summary>
	public FontWeight HeaderFontWeight
	{
		get => (FontWeight)GetValue(HeaderFontWeightProperty);
		set => SetValue(HeaderFontWeightProperty, value);
	}

	/// <summary>
	/// Gets or sets the font style of the header control.
	/// </summary>
	public FontStyle HeaderFontStyle
	{
		get => (FontStyle)GetValue(HeaderFontStyleProperty);
		set => SetValue(HeaderFontStyleProperty, value);
	}

	/// <inheritdoc />
	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();

		// A missing part, or one that is not an ItemsControl, gives null instead of throwing. The
		// control then still builds its data, but nothing displays it.
		_daysRootItemControl = GetTemplateChild("PART_DaysRootItemsControl") as ItemsControl;
		_daysOfWeekItemControl = GetTemplateChild("PART_DaysOfWeekItemsControl") as ItemsControl;

		// The same collection instance is attached on every template application, so items built
		// before this point show up at once.
		if (_daysRootItemControl is not null)
			_daysRootItemControl.ItemsSource = _dayItems;

		if (_daysOfWeekItemControl is not null)
			_daysOfWeekItemControl.ItemsSource = _dayNameItems;

		// Both lists are rebuilt here because property changes made before the template existed
		// had nothing to display them.
		BuildDayNames();
		BuildDays();
	}

	/// <summary>
	/// Called when the value of the <see cref="FirstDayOfWeek"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old <see cref="DayOfWeek"/>. </param>
	/// <param name="newValue"> The new <see cref="DayOfWeek"/>. </param>
	protected virtual void OnFirstDayOfWeekChanged(DayOfWeek oldValue, DayOfWeek newValue)
	{
		// Both the headings and the grid depend on the first day. The number of leading days from
		// the previous month changes with it, so both must be rebuilt.
		BuildDayNames();
		BuildDays();
	}

	/// <summary>
	/// Fills _dayItems with whole weeks: the days that lead in from the previous month, every day
	/// of the current month, then days of the next month up to the end of the last week. Existing
	/// items are reused by index and any surplus is removed from the end, so the list always ends
	/// up exactly as long as the grid. Month must be in 1 to 12 and Year must be a year the
	/// Gregorian calendar and DateTimeOffset both accept, otherwise the lookups below throw.
	/// </summary>
	private void BuildDays()
	{
		// Only the constructor sets this flag.
		if (_userViewUpdating)
			return;

		// The month name follows the current culture when the grid is built. A culture change
		// later does not refresh it until Month, Year, FirstDayOfWeek or the template changes.
		// Year and Month are Gregorian, so the day count uses the Gregorian calendar.
		DateTimeFormatInfo formatinfo = CultureInfo.CurrentCulture.DateTimeFormat;
		Calendar calendar = new GregorianCalendar();

		// MonthNames is zero-based, so Month 1 reads index 0.
		Title = string.Concat(formatinfo.MonthNames[Month - 1], " ", Year.ToString());

		int daysCount = calendar.GetDaysInMonth(Year, Month);
		// The DayOfWeek enum runs from 0 for Sunday to 6 for Saturday. Every date in this method
		// is built at 12:00 with a zero offset, so all items carry the same time of day.
		int startDay = (int)new DateTimeOffset(Year, Month, 1, 12, 0, 0, TimeSpan.Zero).DayOfWeek;

		// This is the number of leading days from the previous month, counted from the chosen
		// first day to the weekday of the 1st. The +7 keeps the value non-negative before the
		// modulo. For example, a month that starts on Wednesday (3) with Monday (1) first gives (3
		// - 1 + 7) % 7 = 2. A month that starts on Sunday (0) with Monday first gives (0 - 1 + 7)
		// % 7 = 6.
		int startIndexForNextMonth = (startDay - (int)FirstDayOfWeek + 7) % 7;
		// This is the running index into _dayItems, shared by all three loops, so each section
		// continues where the previous one stopped.
		int counter = 0;

		for (int n = 0; n < startIndexForNextMonth; n++)
		{
			if (counter < _dayItems.Count)
			{
				// Steps back from the 1st by (count - n) days, so n = 0 is the earliest leading
				// day and the last one is the day before the 1st. With 2 leading days this yields
				// 1st minus 2, then 1st minus 1.
				_dayItems[counter].Date = new DateTimeOffset(Year, Month, 1, 12, 0, 0, TimeSpan.Zero).AddDays(-startIndexForNextMonth + n);
				// Leading and trailing days are marked both as blackout and as out of scope. The
				// days of the month itself clear both flags, so a reused item never keeps a state
				// from an earlier month.
				_dayItems[counter].IsBlackout = true;
				_dayItems[counter].IsOutOfScope = true;
			}
			else
			{
				// The list only grows when the new month needs more cells than any earlier build.
				_dayItems.Add(new CalendarViewDayItem
				{
					Date = new DateTimeOffset(Year, Month, 1, 12, 0, 0, TimeSpan.Zero).AddDays(-startIndexForNextMonth + n),
					IsBlackout = true,
					IsOutOfScope = true
				});
			}

			counter++;
		}

		// daysCount comes from the Gregorian calendar, so this loop covers every day the month
		// has there.
		for (int n = 0; n < daysCount; n++)
		{
			if (counter < _dayItems.Count)
			{
				_dayItems[counter].Date = new DateTimeOffset(Year, Month, n + 1, 12, 0, 0, TimeSpan.Zero);
				_dayItems[counter].IsBlackout = false;
				_dayItems[counter].IsOutOfScope = false;
			}
			else
			{
				_dayItems.Add(new CalendarViewDayItem
				{
					Date = new DateTimeOffset(Year, Month, n + 1, 12, 0, 0, TimeSpan.Zero),
					IsBlackout = false,
					IsOutOfScope = false
				});
			}

			counter++;
		}

		// This pads the last row to seven cells. For example, 2 leading days plus 31 days gives
		// 33, 33 % 7 = 5, so 2 more days are added. The outer % 7 turns an exact fit, such as 35,
		// into 0 instead of adding a full extra week.
		int remainingCount = (7 - (counter % 7)) % 7;

		for (int n = 0; n < remainingCount; n++)
		{
			if (counter < _dayItems.Count)
			{
				// Day n + 1 of this month, moved forward one month, becomes day n + 1 of the next
				// month. n is at most 5, so the day always exists in both months.
				_dayItems[counter].Date = new DateTimeOffset(Year, Month, n + 1, 12, 0, 0, TimeSpan.Zero).AddMonths(1);
				_dayItems[counter].IsBlackout = true;
				_dayItems[counter].IsOutOfScope = true;
			}
			else
			{
				_dayItems.Add(new CalendarViewDayItem
				{
					Date = new DateTimeOffset(Year, Month, n + 1, 12, 0, 0, TimeSpan.Zero).AddMonths(1),
					IsBlackout = true,
					IsOutOfScope = true
				});
			}

			counter++;
		}

		// Removes cells left over from a longer earlier grid. After this, the count equals
		// counter, which is always a multiple of 7.
		while (_dayItems.Count > counter)
			_dayItems.RemoveAt(_dayItems.Count - 1);
	}

	/// <summary>
	/// Keeps exactly seven heading items in order, starting at FirstDayOfWeek. Existing items are
	/// updated in place, so the collection is only ever added to, up to seven.
	/// </summary>
	private void BuildDayNames()
	{
		for (int n = 0; n < 7; n++)
		{
			// Wraps past Saturday back to Sunday. For example, with Saturday (6) first, n = 1
			// gives (6 + 1) % 7 = 0, which is Sunday. This only holds for FirstDayOfWeek values 0
			// to 6.
			DayOfWeek d = (DayOfWeek)(((int)FirstDayOfWeek + n) % 7);
			if (n < _dayNameItems.Count)
			{
				_dayNameItems[n].DayOfWeek = d;
			}
			else
			{
				_dayNameItems.Add(new CalendarViewDayNameItem
				{
					DayOfWeek = d
				});
			}
		}
	}

	/// <summary>
	/// Called when the value of the <see cref="Month"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old month value. </param>
	/// <param name="newValue"> The new month value. </param>
	protected virtual void OnMonthChanged(int oldValue, int newValue)
	{
		// The event is raised before the rebuild, so handlers still see the previous month's Title
		// and day items.
		MonthChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<int>(oldValue, newValue));

		// During construction this returns early, because the flag is still set.
		BuildDays();
	}

	/// <summary>
	/// Called when the value of the <see cref="Year"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old year value. </param>
	/// <param name="newValue"> The new year value. </param>
	protected virtual void OnYearChanged(int oldValue, int newValue)
	{
		// As with Month, handlers run before the grid and Title reflect the new year.
		YearChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<int>(oldValue, newValue));

		// Changing Month and Year one after the other rebuilds twice, and the intermediate
		// combination must also be valid.
		BuildDays();
	}

	/// <summary>
	/// Called when the value of the <see cref="CalendarItemBackground"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old brush. </param>
	/// <param name="newValue"> The new brush. </param>
	protected virtual void OnCalendarItemBackgroundChanged(Brush? oldValue, Brush? newValue)
		=> CalendarItemBackgroundChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush?>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="CalendarItemBorderBrush"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old brush. </param>
	/// <param name="newValue"> The new brush. </param>
	protected virtual void OnCalendarItemBorderBrushChanged(Brush? oldValue, Brush? newValue)
		=> CalendarItemBorderBrushChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush?>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="CalendarItemForeground"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old brush. </param>
	/// <param name="newValue"> The new brush. </param>
	protected virtual void OnCalendarItemForegroundChanged(Brush? oldValue, Brush? newValue)
		=> CalendarItemForegroundChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush?>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="CalendarItemBorderThickness"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old value. </param>
	/// <param name="newValue"> The new value. </param>
	protected virtual void OnCalendarItemBorderThicknessChanged(Thickness oldValue, Thickness newValue)
	{

	}

	/// <summary>
	/// Called when the value of the <see cref="CalendarItemPadding"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old padding value. </param>
	/// <param name="newValue"> The new padding value. </param>
	protected virtual void OnCalendarItemPaddingChanged(Thickness oldValue, Thickness newValue)
		=> CalendarItemPaddingChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Thickness>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="OutOfScopeBackground"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old brush. </param>
	/// <param name="newValue"> The new brush. </param>
	protected virtual void OnOutOfScopeBackgroundChanged(Brush? oldValue, Brush? newValue)
		=> OutOfScopeBackgroundChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush?>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="OutOfScopeForeground"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old brush. </param>
	/// <param name="newValue"> The new brush. </param>
	protected virtual void OnOutOfScopeForegroundChanged(Brush? oldValue, Brush? newValue)
		=> OutOfScopeForegroundChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush?>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="DayItemFontFamily"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old font family. </param>
	/// <param name="newValue"> The new font family. </param>
	protected virtual void OnDayItemFontFamilyChanged(FontFamily? oldValue, FontFamily? newValue)
		=> DayItemFontFamilyChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<FontFamily?>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="DayItemHorizontalAlignmentProperty"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old horizontal alignment. </param>
	/// <param name="newValue"> The new horizontal alignment. </param>
	protected virtual void OnDayItemHorizontalAlignmentChanged(HorizontalAlignment oldValue, HorizontalAlignment newValue)
		=> DayItemHorizontalAlignmentChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<HorizontalAlignment>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="DayItemVerticalAlignment"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old vertical alignment. </param>
	/// <param name="newValue"> The new vertical alignment. </param>
	protected virtual void OnDayItemVerticalAlignmentChanged(VerticalAlignment oldValue, VerticalAlignment newValue)
		=> DayItemVerticalAlignmentChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<VerticalAlignment>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="DayItemFontSize"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old font size. </param>
	/// <param name="newValue"> The new font size. </param>
	protected virtual void OnDayItemFontSizeChanged(double oldValue, double newValue)
		=> DayItemFontSizeChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="DayItemFontWeight"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old font weight. </param>
	/// <param name="newValue"> The new font weight. </param>
	protected virtual void OnDayItemFontWeightChanged(FontWeight oldValue, FontWeight newValue)
		=> DayItemFontWeightChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<FontWeight>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="DayItemFontStyle"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old font style. </param>
	/// <param name="newValue"> The new font style. </param>
	protected virtual void OnDayItemFontStyleChanged(FontStyle oldValue, FontStyle newValue)
	{

	}

	/// <summary>
	/// Called when the value of the <see cref="HeaderBackground"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old brush. </param>
	/// <param name="newValue"> The new brush. </param>
	protected virtual void OnHeaderBackgroundChanged(Brush? oldValue, Brush? newValue)
		=> HeaderBackgroundChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush?>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="HeaderForeground"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old brush. </param>
	/// <param name="newValue"> The new brush. </param>
	protected virtual void OnHeaderForegroundChanged(Brush? oldValue, Brush? newValue)
		=> HeaderForegroundChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush?>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="HeaderFontFamily"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old font family. </param>
	/// <param name="newValue"> The new font family. </param>
	protected virtual void OnHeaderFontFamilyChanged(FontFamily? oldValue, FontFamily? newValue)
		=> HeaderFontFamilyChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<FontFamily?>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="HeaderHorizontalAlignment"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old horizontal alignment. </param>
	/// <param name="newValue"> The new horizontal alignment. </param>
	protected virtual void OnHeaderHorizontalAlignmentChanged(HorizontalAlignment oldValue, HorizontalAlignment newValue)
		=> HeaderHorizontalAlignmentChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<HorizontalAlignment>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="HeaderFontSize"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old font size. </param>
	/// <param name="newValue"> The new font size. </param>
	protected virtual void OnHeaderFontSizeChanged(double oldValue, double newValue)
		=> HeaderFontSizeChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="HeaderFontWeight"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old font weight. </param>
	/// <param name="newValue"> The new font weight. </param>
	protected virtual void OnHeaderFontWeightChanged(FontWeight oldValue, FontWeight newValue)
		=> HeaderFontWeightChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<FontWeight>(oldValue, newValue));

	/// <summary>
	/// Called when the value of the <see cref="HeaderFontStyle"/> property changes.
	/// </summary>
	/// <param name="oldValue"> The old font style. </param>
	/// <param name="newValue"> The new font style. </param>
	protected virtual void OnHeaderFontStyleChanged(FontStyle oldValue, FontStyle newValue)
	{

	}
}
