/*
 * Extends Picker with a primary button template part whose clicks are raised again as this
 * control's Click event. Command and CommandParameter are registered as dependency properties;
 * this class stores them but does not read them itself.
 */
using System.Windows;
using System.Windows.Controls; 
using System.Windows.Input; 
namespace Calretec.Controls
{
    public class PickerButton : Picker
    {
        static PickerButton()
        {
            CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(PickerButton), new PropertyMetadata(null));
            CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(PickerButton), new PropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PickerButton), new FrameworkPropertyMetadata(typeof(PickerButton)));
        }

        public static readonly DependencyProperty CommandProperty;
        public static readonly DependencyProperty CommandParameterProperty;
        private Button _button;

        public PickerButton()
            : base()
        {
        }

        /// <summary>
        /// Unhooks before base.OnApplyTemplate and the new lookup, so a replaced template leaves no
        /// handler on the previous button.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_button != null)
                _button.Click -= new RoutedEventHandler(this.PrimaryButton_Click);

            base.OnApplyTemplate();
            this._button = base.GetTemplateChild("PART_PrimaryButton") as Button;
            // Without PART_PrimaryButton, Click is never raised.
            if (_button == null)
                return;

            _button.Click += new RoutedEventHandler(this.PrimaryButton_Click);
        }

        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventHandler handler = this.Click;
            if (handler == null)
                return;

            // Passes the inner button's event args on unchanged, so the sender is this
            // PickerButton while the args keep the inner click's routing data.
            handler(this, e);
        }

        public event RoutedEventHandler Click;

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

    }
}
