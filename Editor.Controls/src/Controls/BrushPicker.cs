/*
 * A control for choosing a brush that wires two named template parts together. A Picker called
 * "DropDown" has its IsDropDownOpen bound two-way to this control's IsDropDownOpen. A BrushControl
 * called "BrushControl" raises Picked, which closes the drop-down. Both parts are looked up again,
 * and the old hooks released, each time a template is applied. Value, IsSolid, Icon,
 * DropDownStyle, Mode and HeaderTemplate are stored for the template and for callers; Value and
 * IsDropDownOpen also raise change events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    public class BrushPicker : Control
    {
        static BrushPicker()
        {
            // Only IsDropDownOpen and Value have change callbacks, which raise the matching
            // events; the remaining properties have none.
            IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(BrushPicker), new PropertyMetadata(false, IsDropDownOpenPropertyChanged));
            ValueProperty = DependencyProperty.Register("Value", typeof(Brush), typeof(BrushPicker), new PropertyMetadata(null, ValuePropertyChanged));
            IsSolidProperty = DependencyProperty.Register("IsSolid", typeof(bool), typeof(BrushPicker), new FrameworkPropertyMetadata(false));
            IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(BrushPicker), new FrameworkPropertyMetadata(null));
            DropDownStyleProperty = DependencyProperty.Register("DropDownStyle", typeof(System.Windows.Style), typeof(BrushPicker), new PropertyMetadata(null));
            // With no Mode set, the picker reports BrushPickerMode.Full.
            ModeProperty = DependencyProperty.Register("Mode", typeof(BrushPickerMode), typeof(BrushPicker), new PropertyMetadata(BrushPickerMode.Full));
            HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(BrushPicker), new PropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BrushPicker), new FrameworkPropertyMetadata(typeof(BrushPicker)));
        }

        /// <summary>
        /// Template part that signals a pick; it is replaced on each OnApplyTemplate.
        /// </summary>
        private BrushControl _brushControl;
        /// <summary>
        /// Template part that owns the open or closed drop-down state.
        /// </summary>
        private Picker _dropDown;

        public override void OnApplyTemplate()
        {
            if (_brushControl != null)
            {
                // Unhooks the previous template's BrushControl so a discarded part can no longer
                // close the drop-down.
                _brushControl.Picked -= _OnPicked;
            }
            if (_dropDown != null)
            {
                // Clearing the local value also removes the binding to the old Picker, so
                // IsDropDownOpen returns to its default of false until the new binding is set.
                ClearValue(IsDropDownOpenProperty);
            }

            base.OnApplyTemplate();

            // The "as" casts give null when a part is missing or has the wrong type, and the
            // matching wiring below is then skipped.
            _dropDown = GetTemplateChild("DropDown") as Picker;
            _brushControl = GetTemplateChild("BrushControl") as BrushControl;
            if (_brushControl != null)
            {
                _brushControl.Picked += _OnPicked;
            }
            if (_dropDown != null)
            {
                // TwoWay means that setting IsDropDownOpen here opens or closes the Picker, and
                // opening the Picker by hand flows back here and raises IsDropDownOpenChanged.
                SetBinding(IsDropDownOpenProperty, new Binding("IsDropDownOpen") { Source = _dropDown, Mode = BindingMode.TwoWay });
            }
        }

        public event RoutedPropertyChangedEventHandler<bool> IsDropDownOpenChanged;

        public static readonly DependencyProperty IsDropDownOpenProperty;

        public bool IsDropDownOpen
        {
            get
            {
                return (bool)GetValue(IsDropDownOpenProperty);
            }
            set
            {
                SetValue(IsDropDownOpenProperty, value);
            }
        }

        private static void IsDropDownOpenPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((BrushPicker)obj).OnIsDropDownOpenChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsDropDownOpenChanged(bool oldValue, bool newValue)
        {
            if (IsDropDownOpenChanged == null)
            {
                return;
            }
            IsDropDownOpenChanged(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        /// <summary>
        /// Closes the drop-down after a pick by setting the Picker directly. The binding then
        /// carries false back into IsDropDownOpen.
        /// </summary>
        private void _OnPicked(object sender, EventArgs e)
        {
            if (_dropDown == null)
            {
                return;
            }
            _dropDown.IsDropDownOpen = false;
        }

        public event RoutedPropertyChangedEventHandler<Brush> ValueChanged;

        public static readonly DependencyProperty ValueProperty;

        public Brush Value
        {
            get
            {
                return (Brush)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private static void ValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((BrushPicker)obj).OnValueChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        /// <summary>
        /// Nothing in this class copies Value to or from the template parts; this handler only
        /// raises ValueChanged.
        /// </summary>
        protected virtual void OnValueChanged(Brush oldValue, Brush newValue)
        {
            if (ValueChanged == null)
            {
                return;
            }
            ValueChanged(this, new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue));
        }

        public static readonly DependencyProperty IsSolidProperty;

        public bool IsSolid
        {
            get
            {
                return (bool)GetValue(IsSolidProperty);
            }
            set
            {
                SetValue(IsSolidProperty, value);
            }
        }

        public static readonly DependencyProperty IconProperty;

        public object Icon
        {
            get
            {
                return GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        public static readonly DependencyProperty DropDownStyleProperty;

        public System.Windows.Style DropDownStyle
        {
            get
            {
                return (System.Windows.Style)GetValue(DropDownStyleProperty);
            }
            set
            {
                SetValue(DropDownStyleProperty, value);
            }
        }

        public static readonly DependencyProperty ModeProperty;

        public BrushPickerMode Mode
        {
            get
            {
                return (BrushPickerMode)GetValue(ModeProperty);
            }
            set
            {
                SetValue(ModeProperty, value);
            }
        }

        public static readonly DependencyProperty HeaderTemplateProperty;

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
    }
}
