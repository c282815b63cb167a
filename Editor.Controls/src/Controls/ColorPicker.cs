/*
 * Hosts a nullable Color Value with a ValueChanged event, plus style, mode and header template
 * properties, for a templated drop-down control. When the template is applied, it looks up a list
 * box, a picker and a toggle button by part name. Any selection change in the list box unchecks
 * the toggle button and closes the picker's drop-down. Value is not set by that path; it only
 * raises ValueChanged when it changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Calretec.Controls;

public partial class ColorPicker : Control
{
    /// <summary>
    /// Color? with a null default, so "no color" is a state distinct from every Color. ValueChanged
    /// reports changes to and from null.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof (Value), typeof (Color?), typeof (ColorPicker), new FrameworkPropertyMetadata (null, ValueChangedCallback));
    public static readonly DependencyProperty DropDownStyleProperty = DependencyProperty.Register(nameof(DropDownStyle), typeof(Style), typeof(ColorPicker), new PropertyMetadata(null));
    public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof (Mode), typeof (ColorPickerMode), typeof (ColorPicker), new PropertyMetadata (ColorPickerMode.Full));
    public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(nameof(HeaderTemplate), typeof(DataTemplate), typeof(ColorPicker), new PropertyMetadata(null, HeaderTemplateChangedCallback));


    static ColorPicker ()
    {
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata (typeof (ColorPicker), new FrameworkPropertyMetadata (typeof (ColorPicker)));
    }

    private ColorListBox? _listBox;
    private Picker? _picker;
    private ToggleButton? _tb;

    /// <summary>
    /// Unsubscribes from the old list box before the new lookups, so re-templating never leaves two
    /// subscriptions. The picker and toggle button need no unhooking because no handlers are
    /// attached to them.
    /// </summary>
    public override void OnApplyTemplate ()
    {
        if (_listBox != null)
        {
            _listBox.SelectionChanged -= OnSelectionChanged;
        }

        base.OnApplyTemplate ();
        _listBox = GetTemplateChild("PART_ListBox") as ColorListBox;
        _picker = GetTemplateChild("PART_Picker") as Picker;
        _tb = GetTemplateChild("PART_ToggleButton") as ToggleButton;

        // Without the list box, nothing closes the drop-down on selection; the picker and toggle
        // button fields may still be set.
        if (_listBox == null) return;
        _listBox.SelectionChanged += OnSelectionChanged;
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Each part is checked on its own because a custom template may omit any of them.
        if (_tb != null)
            _tb.IsChecked = false;

        if (_picker == null) return;
        _picker.IsDropDownOpen = false;
    }

    public event RoutedPropertyChangedEventHandler<Color?>? ValueChanged;

    public Color? Value
    {
        get => (Color?) GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    private static void ValueChangedCallback (DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as ColorPicker)?.OnValueChanged ((Color?) e.OldValue, (Color?) e.NewValue);
    }

    protected virtual void OnValueChanged(Color? oldValue, Color? newValue)
    {
        ValueChanged?.Invoke (this, new RoutedPropertyChangedEventArgs<Color?> (oldValue, newValue));
    }

    public Style DropDownStyle
    {
        get => (Style) GetValue(DropDownStyleProperty);
        set => SetValue(DropDownStyleProperty, value);
    }

    public ColorPickerMode Mode
    {
        get => (ColorPickerMode) GetValue (ModeProperty);
        set => SetValue (ModeProperty, value);
    }
    public DataTemplate HeaderTemplate
    {
        get => (DataTemplate) GetValue(HeaderTemplateProperty);
        set => SetValue(HeaderTemplateProperty, value);
    }

    private static void HeaderTemplateChangedCallback (DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ColorPicker) d).OnHeaderTemplateChanged ((DataTemplate) e.OldValue, (DataTemplate) e.NewValue);
    }

    /// <summary>
    /// Empty virtual hook that derived classes can override to react when HeaderTemplate changes.
    /// </summary>
    protected virtual void OnHeaderTemplateChanged(DataTemplate? oldValue, DataTemplate? newValue)
    {
    }
}
