/*
 * A text box that adds template-driven clear and drop-down buttons, a placeholder, an optional
 * icon and extra content items, plus control over when the Text binding writes back to its source.
 * The source update can happen on Enter, on losing focus, or after typing stops for a throttle
 * interval. OnApplyTemplate finds the named template parts and wires their clicks. The clear
 * button empties the text, and the toggle opens the DropDown menu, whose IsOpen flows back into
 * IsDropDownOpen. OnTextChanged keeps the read-only HasText in step with the text and starts the
 * throttled update when that is enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace Calretec.Controls;

/// <summary>
/// Children written inside the element in XAML go into Items.
/// </summary>
[ContentProperty(nameof(Items))]
public class TextBoxEx : TextBox
{
    static TextBoxEx() => DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxEx),
        new FrameworkPropertyMetadata(typeof(TextBoxEx)));

    /// <summary>
    /// Setting this rebinds IsDropDownOpen to the menu's IsOpen, so the toggle button's checked
    /// state follows the menu.
    /// </summary>
    public static readonly DependencyProperty DropDownProperty = DependencyProperty.Register(
        nameof(DropDown), typeof(ContextMenu), typeof(TextBoxEx), new PropertyMetadata(default(ContextMenu),
            OnDropDownChanged));

    public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
        nameof(IsDropDownOpen), typeof(bool), typeof(TextBoxEx), new PropertyMetadata(false));

    public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
        nameof(PlaceholderText), typeof(string), typeof(TextBoxEx), new PropertyMetadata(default(string),
            OnPlaceholderTextChanged));

    public static readonly DependencyProperty HideDeleteButtonProperty = DependencyProperty.Register(
        nameof(HideDeleteButton), typeof(bool), typeof(TextBoxEx), new PropertyMetadata(default(bool)));

    /// <summary>
    /// Defaults to true, but the select-all in OnGotFocus also requires single-line (NoWrap) text.
    /// </summary>
    public static readonly DependencyProperty SelectAllOnFocusProperty = DependencyProperty.Register(
        nameof(SelectAllOnFocus), typeof(bool), typeof(TextBoxEx), new PropertyMetadata(true));

    public static readonly DependencyProperty ClearFocusOnEnterKeyDownProperty = DependencyProperty.Register(
        nameof(ClearFocusOnEnterKeyDown), typeof(bool), typeof(TextBoxEx), new PropertyMetadata(true));

    /// <summary>
    /// Each UpdateText flag makes the control call UpdateSource on the Text binding at that moment.
    /// With no binding, GetBindingExpression returns null and nothing happens.
    /// </summary>
    public static readonly DependencyProperty UpdateTextOnEnterKeyDownProperty = DependencyProperty.Register(
        nameof(UpdateTextOnEnterKeyDown), typeof(bool), typeof(TextBoxEx), new PropertyMetadata(true));

    public static readonly DependencyProperty UpdateTextOnLostFocusProperty = DependencyProperty.Register(
        nameof(UpdateTextOnLostFocus), typeof(bool), typeof(TextBoxEx), new PropertyMetadata(true));

    /// <summary>
    /// Off by default; when on, edits are pushed through ThrottleUpdateTextProperty rather than
    /// immediately.
    /// </summary>
    public static readonly DependencyProperty UpdateTextOnTextChangedProperty = DependencyProperty.Register(
        nameof(UpdateTextOnTextChanged), typeof(bool), typeof(TextBoxEx), new PropertyMetadata(false));

    /// <summary>
    /// Defaults to one second of quiet before the source is updated; TimeSpan.Zero updates on every
    /// edit.
    /// </summary>
    public static readonly DependencyProperty ThrottleTimeoutProperty = DependencyProperty.Register(
        nameof(ThrottleTimeout), typeof(TimeSpan), typeof(TextBoxEx),
        new PropertyMetadata(new TimeSpan(0, 0, 1), OnThrottleTimeoutChanged));

    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
        nameof(Command), typeof(ICommand), typeof(TextBoxEx), new PropertyMetadata(default(ICommand),
            OnCommandChanged));

    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
        nameof(CommandParameter), typeof(object), typeof(TextBoxEx), new PropertyMetadata(default(object),
            OnCommandParameterChanged));

    public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register(
        nameof(CommandTarget), typeof(IInputElement), typeof(TextBoxEx), new PropertyMetadata(default(IInputElement),
            OnCommandTargetChanged));

    /// <summary>
    /// CoerceIcon turns a string into a drawn Path, keeps a UIElement as it is, and coerces
    /// anything else to null.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(object), typeof(TextBoxEx), new PropertyMetadata(default(object), OnIconChanged,
            CoerceIcon));

    /// <summary>
    /// Registered read-only, so only this class can set HasText, through the key in OnTextChanged.
    /// </summary>
    private static readonly DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterReadOnly(
        nameof(HasText), typeof(bool), typeof(TextBoxEx), new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

    private ToggleButton? _toggleButton;
    private Button? _clearButton;
    /// <summary>
    /// Created on the first throttled edit and reused afterwards, so its Tick handler is attached
    /// only once.
    /// </summary>
    private DispatcherTimer? _throttleTimer;
    /// <summary>
    /// Backing store for Items, created on first access.
    /// </summary>
    private ObservableCollection<UIElement>? _items;

    /// <summary>
    /// Handlers and the binding on the previous template's parts are removed before the new parts
    /// are fetched, so a re-applied template leaves no old part still clearing text or holding a
    /// binding.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        if (_clearButton != null)
            _clearButton.Click -= Button_OnClick;

        if (_toggleButton != null)
        {
            // Removes the IsDropDownOpen binding set below on the outgoing toggle.
            _toggleButton.ClearValue(ToggleButton.IsCheckedProperty);
            _toggleButton.Click -= ToggleButton_OnClick;
        }

        _clearButton = GetTemplateChild("PART_ClearButton") as Button;

        _toggleButton = GetTemplateChild("PART_ToggleButton") as ToggleButton;

        if (_toggleButton != null)
        {
            // The binding is OneWay, so the checked state only reflects IsDropDownOpen. Opening
            // happens in the click handler, and the menu's IsOpen then flows back here.
            _toggleButton.SetBinding(ToggleButton.IsCheckedProperty,
                new Binding(nameof(IsDropDownOpen)) { Source = this, Mode = BindingMode.OneWay });
            _toggleButton.Click += ToggleButton_OnClick;
        }

        if (_clearButton == null)
            return;
        _clearButton.Click += Button_OnClick;
    }

    /// <summary>
    /// Focuses the box, then shows DropDown directly below this control. With no DropDown set, the
    /// click only moves focus.
    /// </summary>
    private void ToggleButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (!Focus())
            Focus();

        if (DropDown == null)
            return;
        DropDown.PlacementTarget = this;
        DropDown.Placement = PlacementMode.Bottom;
        DropDown.IsOpen = true;
    }

    public ContextMenu? DropDown
    {
        get => (ContextMenu)GetValue(DropDownProperty);
        set => SetValue(DropDownProperty, value);
    }

    private static void OnDropDownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
        ((TextBoxEx)sender).OnDropDownChanged((ContextMenu)e.OldValue, (ContextMenu)e.NewValue);

    /// <summary>
    /// nameof(newValue.IsOpen) yields "IsOpen", so IsDropDownOpen tracks the new menu. Clearing it
    /// when the menu is removed returns the property to its default of false.
    /// </summary>
    protected virtual void OnDropDownChanged(ContextMenu? oldValue, ContextMenu? newValue)
    {
        if (newValue != null)
            SetBinding(IsDropDownOpenProperty, new Binding(nameof(newValue.IsOpen)) { Source = newValue });
        else
            ClearValue(IsDropDownOpenProperty);
    }

    public bool IsDropDownOpen
    {
        get => (bool)GetValue(IsDropDownOpenProperty);
        set => SetValue(IsDropDownOpenProperty, value);
    }

    /// <summary>
    /// Clear changes Text, so OnTextChanged runs afterwards and updates HasText and any throttled
    /// source update.
    /// </summary>
    private void Button_OnClick(object sender, RoutedEventArgs e) => Clear();

    public string? PlaceholderText
    {
        get => (string?)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }

    private static void OnPlaceholderTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
        ((TextBoxEx)sender).OnPlaceholderTextChanged((string)e.OldValue, (string)e.NewValue);

    protected virtual void OnPlaceholderTextChanged(string? oldValue, string? newValue)
    {
    }

    public bool HideDeleteButton
    {
        get => (bool)GetValue(HideDeleteButtonProperty);
        set => SetValue(HideDeleteButtonProperty, value);
    }

    public bool SelectAllOnFocus
    {
        get => (bool)GetValue(SelectAllOnFocusProperty);
        set => SetValue(SelectAllOnFocusProperty, value);
    }

    protected override void OnGotFocus(RoutedEventArgs e)
    {
        base.OnGotFocus(e);
        // Selection is skipped if another handler already handled the event, or if the text wraps.
        if (e.Handled || TextWrapping != TextWrapping.NoWrap || !SelectAllOnFocus)
            return;
        SelectAll();
    }

    /// <summary>
    /// A handled Enter stops here, so the base TextBox never sees that key.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Return)
            OnEnterKeyDown(e);
        if (e.Handled)
            return;
        base.OnKeyDown(e);
    }

    /// <summary>
    /// The binding update runs before focus is cleared, so the new text reaches the source first.
    /// Clearing focus then triggers OnLostFocus, which may update the source again. When
    /// UpdateTextOnEnterKeyDown is off, the key stays unhandled but focus is still cleared if
    /// ClearFocusOnEnterKeyDown is on.
    /// </summary>
    private void OnEnterKeyDown(KeyEventArgs args)
    {
        if (UpdateTextOnEnterKeyDown)
        {
            args.Handled = true;
            GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        if (!ClearFocusOnEnterKeyDown)
            return;
        Keyboard.ClearFocus();
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        base.OnLostFocus(e);

        if (!UpdateTextOnLostFocus)
            return;
        GetBindingExpression(TextProperty)?.UpdateSource();
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);

        // HasText is set only when it actually flips, so typing a second character does not
        // reassign it.
        var hasText = !string.IsNullOrEmpty(Text);
        if (hasText != HasText)
            SetValue(HasTextPropertyKey, hasText);

        if (!UpdateTextOnTextChanged)
            return;
        ThrottleUpdateTextProperty();
    }

    /// <summary>
    /// Each edit restarts the timer, so the source is updated once after typing pauses. For
    /// example, with a 1 s timeout and keystrokes at 0, 0.4 and 0.8 s, one update runs at about 1.8
    /// s. A zero timeout stops any pending tick and updates at once.
    /// </summary>
    private void ThrottleUpdateTextProperty()
    {
        if (ThrottleTimeout == TimeSpan.Zero)
        {
            if (_throttleTimer != null)
                _throttleTimer.Stop();
            GetBindingExpression(TextProperty)?.UpdateSource();
        }
        else
        {
            if (_throttleTimer == null)
            {
                // Background priority lets pending input and rendering run before the tick.
                _throttleTimer = new DispatcherTimer(DispatcherPriority.Background);
                _throttleTimer.Interval = ThrottleTimeout;
                _throttleTimer.Tick += _throttleTimerTick;
            }
            else
            {
                _throttleTimer.Stop();
            }

            _throttleTimer.Start();
        }
    }

    private void _throttleTimerTick(object? sender, EventArgs e)
    {
        // Stopping the timer makes it fire once per pause rather than repeating every interval.
        _throttleTimer!.Stop();
        GetBindingExpression(TextProperty)?.UpdateSource();
    }

    public bool ClearFocusOnEnterKeyDown
    {
        get => (bool)GetValue(ClearFocusOnEnterKeyDownProperty);
        set => SetValue(ClearFocusOnEnterKeyDownProperty, value);
    }

    public bool UpdateTextOnEnterKeyDown
    {
        get => (bool)GetValue(UpdateTextOnEnterKeyDownProperty);
        set => SetValue(UpdateTextOnEnterKeyDownProperty, value);
    }

    public bool UpdateTextOnLostFocus
    {
        get => (bool)GetValue(UpdateTextOnLostFocusProperty);
        set => SetValue(UpdateTextOnLostFocusProperty, value);
    }

    public bool UpdateTextOnTextChanged
    {
        get => (bool)GetValue(UpdateTextOnTextChangedProperty);
        set => SetValue(UpdateTextOnTextChangedProperty, value);
    }

    public bool HasText => (bool)GetValue(HasTextProperty);

    public TimeSpan ThrottleTimeout
    {
        get => (TimeSpan)GetValue(ThrottleTimeoutProperty);
        set => SetValue(ThrottleTimeoutProperty, value);
    }

    private static void OnThrottleTimeoutChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
        ((TextBoxEx)sender).OnThrottleTimeoutChanged((TimeSpan)e.OldValue, (TimeSpan)e.NewValue);

    /// <summary>
    /// Only an existing timer needs its interval changed. A timer created later reads
    /// ThrottleTimeout when it is built.
    /// </summary>
    protected virtual void OnThrottleTimeoutChanged(TimeSpan oldValue, TimeSpan newValue)
    {
        if (_throttleTimer == null)
            return;
        _throttleTimer.Interval = newValue;
    }

    public ICommand? Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    private static void OnCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
        ((TextBoxEx)sender).OnCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);

    protected virtual void OnCommandChanged(ICommand? oldValue, ICommand? newValue)
    {
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    private static void OnCommandParameterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
        ((TextBoxEx)sender).OnCommandParameterChanged(e.OldValue, e.NewValue);

    protected virtual void OnCommandParameterChanged(object? oldValue, object? newValue)
    {
    }

    public IInputElement? CommandTarget
    {
        get => (IInputElement)GetValue(CommandTargetProperty);
        set => SetValue(CommandTargetProperty, value);
    }

    private static void OnCommandTargetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
        ((TextBoxEx)sender).OnCommandTargetChanged((IInputElement)e.OldValue, (IInputElement)e.NewValue);

    protected virtual void OnCommandTargetChanged(IInputElement? oldValue, IInputElement? newValue)
    {
    }

    public object? Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    private static void OnIconChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
        ((TextBoxEx)sender).OnIconChanged(e.OldValue, e.NewValue);

    protected virtual void OnIconChanged(object? oldValue, object? newValue)
    {
    }

    /// <summary>
    /// A string is parsed as path markup into a frozen PathGeometry and drawn as a 12 by 12
    /// uniformly stretched Path. If parsing throws, the exception is swallowed and the icon is
    /// coerced to null.
    /// </summary>
    private static object? CoerceIcon(DependencyObject d, object baseValue)
    {
        switch (baseValue)
        {
            case UIElement:
                return baseValue;
            case string:
                try
                {
                    var pathData = (string)baseValue;
                    if (pathData.StartsWith("Fx="))
                        pathData = pathData[2..];
                    var pathFigures =
                        (PathFigureCollection)new PathFigureCollectionConverter().ConvertFromInvariantString(pathData);
                    var pathGeometry = new PathGeometry();
                    foreach (var pathFigure in pathFigures!)
                        pathGeometry.Figures!.Add(pathFigure);
                    // Freezing makes the geometry unmodifiable, so it can be shared without change
                    // notifications.
                    pathGeometry.Freeze();
                    var path = new Path { Data = pathGeometry };
                    double size;
                    path.Height = size = 12.0;
                    path.Width = size;
                    path.Stretch = System.Windows.Media.Stretch.Uniform;
                    path.HorizontalAlignment = HorizontalAlignment.Center;
                    path.VerticalAlignment = VerticalAlignment.Center;
                    // Fill follows the Foreground of the nearest enclosing Button. Outside a
                    // Button the binding finds no source, and the path keeps its default fill.
                    var binding = new Binding(nameof(Foreground))
                    {
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Button), 1)
                    };
                    path.SetBinding(Shape.FillProperty, binding);
                    return path;
                }
                catch (Exception)
                {
                }

                break;
        }

        return null;
    }

    public ObservableCollection<UIElement> Items =>
        _items ?? (_items = new ObservableCollection<UIElement>());

    /// <summary>
    /// Walks upward and returns the first element of type T, checking the starting element first.
    /// FrameworkContentElement nodes use their logical Parent, because they have no visual parent,
    /// and all other nodes use VisualTreeHelper.
    /// </summary>
    private static T? FindAncestor<T>(
        DependencyObject? current)
        where T : DependencyObject
    {
        if (current == null)
            return default;
        do
        {
            if (current is T obj)
                return obj;
            var parent = current is FrameworkContentElement contentElement
                ? contentElement.Parent
                : VisualTreeHelper.GetParent(current);
            current = parent;
        } while (current != null);

        return default;
    }
}
