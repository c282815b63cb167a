/*
 * A drop-down brush picker that keeps two brushes: Value, kept in step with a templated
 * BrushControl, and SelectedValue, the last committed choice. Template parts are looked up by name
 * in OnApplyTemplate, and handlers are moved from any previous parts to the new ones. Edits in the
 * BrushControl are copied into both Value and SelectedValue. Changes to Value are pushed back into
 * the BrushControl as a clone, and the preventUpdate flag stops the two directions from feeding
 * each other. A static field carries the latest SelectedValue across instances, so a newly created
 * picker starts with whatever was picked last.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class FontColorPicker : Control
    {
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(nameof(IsDropDownOpen),
            typeof(bool), typeof(FontColorPicker),
            new PropertyMetadata(false, OnIsDropDownOpenChanged));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value),
            typeof(Brush), typeof(FontColorPicker),
            new PropertyMetadata(null, OnValueChanged));

        public static readonly DependencyProperty IsSolidProperty =
            DependencyProperty.Register(nameof(IsSolid),
            typeof(bool), typeof(FontColorPicker),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty DropDownStyleProperty =
            DependencyProperty.Register(nameof(DropDownStyle),
            typeof(Style), typeof(FontColorPicker),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(nameof(Mode),
            typeof(BrushPickerMode), typeof(FontColorPicker),
            new PropertyMetadata(BrushPickerMode.Full));

        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register(nameof(HeaderTemplate),
            typeof(DataTemplate), typeof(FontColorPicker),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register(nameof(SelectedValue),
            typeof(Brush), typeof(FontColorPicker),
            new PropertyMetadata(null, OnSelectedValueChanged));

        /// <summary>
        /// Shared by every instance; OnSelectedValueChanged overwrites it with a clone of each new
        /// SelectedValue, and the constructor reads it.
        /// </summary>
        private static Brush lastValue = new SolidColorBrush(Colors.Black);

        private BrushControl brushControl;
        private PickerButton pickerButton;
        /// <summary>
        /// Snapshot of SelectedValue taken when the drop-down opens; it is restored if the
        /// BrushControl reports a null brush.
        /// </summary>
        private Brush initValue;
        /// <summary>
        /// Re-entrancy guard between the routed BrushControl handler and the Value property
        /// callback.
        /// </summary>
        private bool preventUpdate;

        static FontColorPicker()
        {
            // Points the control at its default style keyed by this type; without it no template,
            // and so no parts, would be applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FontColorPicker),
                new FrameworkPropertyMetadata(typeof(FontColorPicker)));
        }

        public FontColorPicker()
        {
            // Raises OnSelectedValueChanged, which stores a fresh clone back into lastValue.
            SelectedValue = lastValue;
        }

        public override void OnApplyTemplate()
        {
            if (brushControl != null)
            {
                brushControl.Picked -= OnPicked;
                brushControl.ValueChanged -= OnValueChanged;
            }

            if (pickerButton != null)
            {
                pickerButton.DropDownOpened -= OnOpened;
                pickerButton.DropDownClosed -= OnClosed;
                pickerButton.Click -= OnClick;
                // Drops the old binding to the previous button before a new one is set below.
                ClearValue(IsDropDownOpenProperty);
            }

            base.OnApplyTemplate();

            // nameof yields the field names, so the template parts must be named "pickerButton"
            // and "brushControl".
            pickerButton = GetTemplateChild(nameof(pickerButton)) as PickerButton;
            brushControl = GetTemplateChild(nameof(brushControl)) as BrushControl;

            if (brushControl != null)
            {
                // The clone keeps edits in the BrushControl from changing the brush that Value
                // holds.
                brushControl.Value = Value?.CloneCurrentValue();
                brushControl.Picked += OnPicked;
                brushControl.ValueChanged += OnValueChanged;
            }

            if (pickerButton == null)
                return;

            pickerButton.DropDownOpened += OnOpened;
            pickerButton.DropDownClosed += OnClosed;
            pickerButton.Click += OnClick;
            // IsDropDownOpen mirrors the button's state, and IsDropDownOpenChanged then fires from
            // this control.
            SetBinding(IsDropDownOpenProperty, new System.Windows.Data.Binding(nameof(IsDropDownOpen)) { Source = pickerButton });
        }

        private void OnClosed(object sender, EventArgs e)
        {
        }

        private void OnOpened(object sender, EventArgs e)
        {
            initValue = SelectedValue;
        }

        /// <summary>
        /// The right side is assigned to Value first, then to SelectedValue. While the guard is
        /// set, the Value callback still raises ValueChanged but skips writing back into the
        /// BrushControl. Example: after the drop-down opens on red and the control reports null,
        /// both properties return to red.
        /// </summary>
        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<Brush> e)
        {
            if (preventUpdate)
                return;

            preventUpdate = true;
            var brush = e.NewValue;
            SelectedValue = Value = brush == null ? initValue : brush.CloneCurrentValue();
            preventUpdate = false;
        }

        public event RoutedEventHandler Click;

        private void OnClick(object sender, RoutedEventArgs e)
        {
            Click?.Invoke(this, e);
            // Re-applies the committed choice, which matters when Value was set from outside and
            // differs from SelectedValue.
            Value = SelectedValue;
        }

        public event RoutedPropertyChangedEventHandler<bool> IsDropDownOpenChanged;

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        private static void OnIsDropDownOpenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
            ((FontColorPicker)sender).OnIsDropDownOpenChanged((bool)e.OldValue, (bool)e.NewValue);

        protected virtual void OnIsDropDownOpenChanged(bool oldValue, bool newValue) =>
            IsDropDownOpenChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));

        private void OnPicked(object sender, EventArgs e)
        {
            if (pickerButton == null)
                return;

            // A completed pick closes the drop-down through the button.
            pickerButton.IsDropDownOpen = false;
        }

        public event RoutedPropertyChangedEventHandler<Brush> ValueChanged;

        public Brush Value
        {
            get => (Brush)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
            ((FontColorPicker)sender).OnValueChanged((Brush)e.OldValue, (Brush)e.NewValue);

        protected virtual void OnValueChanged(Brush oldValue, Brush newValue)
        {
            // The event fires even while the guard is set, so listeners also see changes that came
            // from the BrushControl.
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue));

            if (preventUpdate)
                return;

            preventUpdate = true;
            if (brushControl != null)
                brushControl.Value = Value == null ? null : Value.CloneCurrentValue();
            preventUpdate = false;
        }

        public bool IsSolid
        {
            get => (bool)GetValue(IsSolidProperty);
            set => SetValue(IsSolidProperty, value);
        }

        public Style DropDownStyle
        {
            get => (Style)GetValue(DropDownStyleProperty);
            set => SetValue(DropDownStyleProperty, value);
        }

        public BrushPickerMode Mode
        {
            get => (BrushPickerMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public DataTemplate HeaderTemplate
        {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set => SetValue(HeaderTemplateProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<Brush> SelectedValueChanged;

        public Brush SelectedValue
        {
            get => (Brush)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        private static void OnSelectedValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) =>
            ((FontColorPicker)sender).OnSelectedValueChanged((Brush)e.OldValue, (Brush)e.NewValue);

        protected virtual void OnSelectedValueChanged(Brush oldValue, Brush newValue)
        {
            SelectedValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue));

            // A null selection leaves lastValue null, so the next new picker starts with no brush.
            lastValue = newValue?.CloneCurrentValue();
        }
    }
}
