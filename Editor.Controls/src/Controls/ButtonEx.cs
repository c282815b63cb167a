/*
 * Adds an Icon and a shortcut label to Button and fills both from the assigned command. When
 * Command is set to a RoutedCommand, InputGestureText takes the current-culture display text of
 * the command's key gestures. A RoutedUICommand also supplies its Text as the button's Content if
 * Content is still null. ButtonClickedEventArgs is a routed event argument that carries a command
 * name fixed at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calretec.Controls
{
    public class ButtonClickedEventArgs : RoutedEventArgs
    {
        private string _commandName;

        public ButtonClickedEventArgs(string commandName)
        {
            _commandName = commandName;
        }

        public string CommandName
        {
            get
            {
                return _commandName;
            }
        }
    }

    public class ButtonEx : Button
    {
        static ButtonEx()
        {
            IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(ButtonEx), new PropertyMetadata(null));
            InputGestureTextProperty = DependencyProperty.Register("InputGestureText", typeof(string), typeof(ButtonEx), new PropertyMetadata(null));
            // Overrides Command's metadata so that every change reaches this class's handler,
            // which derives the gesture text and content.
            CommandProperty.OverrideMetadata(typeof(ButtonEx), new FrameworkPropertyMetadata(null, OnCommandChanged));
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

        public static readonly DependencyProperty InputGestureTextProperty;

        public string InputGestureText
        {
            get
            {
                return (string)GetValue(InputGestureTextProperty);
            }
            set
            {
                SetValue(InputGestureTextProperty, value);
            }
        }

        private static void OnCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((ButtonEx)obj).OnCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        private void OnCommandChanged(ICommand oldValue, ICommand newValue)
        {
            // The null-conditional Invoke means that if GetMethod finds no match, nothing is
            // called and the gesture and content logic below still runs.
            typeof(Button).GetType().GetMethod("OnCommandChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.Invoke(this, new object[] { oldValue, newValue });

            if (newValue != null)
            {
                RoutedCommand command = newValue as RoutedCommand;
                if (command != null)
                {
                    InputGestureCollection gestures = command.InputGestures;
                    // Only KeyGesture entries count; other gesture types are skipped.
                    if (gestures != null && gestures.Count >= 1)
                    {
                        // Each KeyGesture overwrites the text, so the last one wins. For gestures
                        // [Ctrl+C, Ctrl+Insert], the label comes from Ctrl+Insert. If there is no
                        // KeyGesture, InputGestureText keeps its previous value.
                        for (int i = 0; i < gestures.Count; i++)
                        {
                            KeyGesture gesture = gestures[i] as KeyGesture;
                            if (gesture != null)
                            {
                                InputGestureText = gesture.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentCulture);
                            }
                        }
                    }
                    RoutedUICommand uiCommand = newValue as RoutedUICommand;
                    // Content is filled only while null. Explicit Content wins, and when commands
                    // are swapped, the first command's Text stays.
                    if (uiCommand != null && Content == null)
                    {
                        Content = uiCommand.Text;
                    }
                }
            }
        }
    }
}
