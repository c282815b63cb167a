using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class TextAlignmentControl : Control
    {
        static TextAlignmentControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TextAlignmentControl), new FrameworkPropertyMetadata(typeof(TextAlignmentControl)));
        }

        #region Events

        /// <summary>
        /// Occurs when the value changes
        /// </summary>
        public event RoutedPropertyChangedEventHandler<TextAlignment?>? ValueChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Sets or gets the current value of this control
        /// </summary>
        public TextAlignment? Value
        {
            get => (TextAlignment?)GetValue(ValueProperty);
            // A null assignment is ignored, so the value can never be reset to null through this
            // setter; SetValue or ClearValue still can.
            set { if (value == null) return; SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(TextAlignment?), typeof(TextAlignmentControl), new FrameworkPropertyMetadata(default(TextAlignment?), OnValuePropertyChanged));

        /// <summary>
        /// Forwards to the instance method so subclasses can override the change handling.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) => ((TextAlignmentControl)sender).OnValueChanged((TextAlignment?)e.OldValue, (TextAlignment?)e.NewValue);

        /// <summary>
        /// Handles the change of the <see cref="ValueProperty"/>
        /// </summary>
        protected virtual void OnValueChanged(TextAlignment? oldValue, TextAlignment? newValue)
        {
            // Raised directly rather than routed, so only handlers attached to this instance
            // receive it.
            if (ValueChanged == null)
                return;
            ValueChanged(this, new RoutedPropertyChangedEventArgs<TextAlignment?>(oldValue, newValue));
        }

        #endregion
    }
}
