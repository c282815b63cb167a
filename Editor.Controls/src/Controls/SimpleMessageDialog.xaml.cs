/*
 * Shows a modal message dialog with up to four buttons and returns the choice that closed it.
 * Callers use a static Show overload. The short overload finds an owner window and forwards to the
 * full one. The full one fills a new window's texts, decides which buttons are visible and which
 * one reacts to Escape, applies the button order, then blocks in ShowDialog. Each button handler
 * stores a MessageDialogResult and closes the window, and Show reads Result afterwards. Static
 * ApplicationName supplies a fallback title, and static DontShowAgain keeps the checkbox choice
 * across calls.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Calretec.Controls
{
    public partial class SimpleMessageDialog
    {
        /// <summary>
        /// Registers ButtonsOrder with the default YesNoCancel. WPF calls the change callback only
        /// when the value really changes, so assigning YesNoCancel to a fresh dialog leaves the
        /// grid's children as they are, and only CancelNoYes rebuilds them.
        /// </summary>
        static SimpleMessageDialog()
        {
            PropertyMetadata metadata = new PropertyMetadata(
                defaultValue: Controls.ButtonsOrder.YesNoCancel,
                propertyChangedCallback: OnButtonsOrderChanged
            );

            ButtonsOrderProperty = DependencyProperty.Register(
                name: nameof(ButtonsOrder),
                propertyType: typeof(ButtonsOrder),
                ownerType: typeof(SimpleMessageDialog),
                typeMetadata: metadata);
        }
        /// <summary>
        /// Private, so dialogs are built only inside Show. Result starts as Cancel, so closing the
        /// window by any route other than the Yes, No or Maybe handlers reports Cancel.
        /// </summary>
        private SimpleMessageDialog()
        {
            InitializeComponent();

            Result = MessageDialogResult.Cancel;
        }

        private static string applicationName;
        /// <summary>
        /// Fallback for both the window title and the heading when Show gets a null title; if this
        /// is null too, the title is empty. An empty title is kept, since only null falls through.
        /// </summary>
        public static string ApplicationName
        {
            get => applicationName;
            set => applicationName = value;
        }

        public static readonly DependencyProperty ButtonsOrderProperty;

        /// <summary>
        /// Backing field of DontShowAgain; being static, its value is shared by every dialog for
        /// the life of the process.
        /// </summary>
        private static bool dontShowAgain;
        private void OnYesButtonClick(object sender, RoutedEventArgs e)
        {
            Result = MessageDialogResult.Yes;
            Close();
        }

        private void OnNoButtonClick(object sender, RoutedEventArgs e)
        {
            Result = MessageDialogResult.No;
            Close();
        }
        private void OnMaybeButtonClick(object sender, RoutedEventArgs e)
        {
            Result = MessageDialogResult.Maybe;
            Close();
        }

        /// <summary>
        /// Resolves the process's main window handle to a WPF Window through HwndSource, and falls
        /// back to Application.Current.MainWindow when that yields none. A null owner is accepted,
        /// because the full overload sets Owner only when it is non-null. No header and no checkbox
        /// are shown on this path.
        /// </summary>
        public static MessageDialogResult Show(string message, string title,
            string yesLabel, string noLabel, string cancelLabel, ButtonsOrder order = ButtonsOrder.YesNoCancel, string maybeLabel = null)
        {
                Window owner = HwndSource.FromHwnd(Process.GetCurrentProcess().MainWindowHandle)?.RootVisual as Window
                    ?? Application.Current?.MainWindow;

                return Show(owner, message, title, yesLabel, noLabel, cancelLabel, null, null, null, order, maybeLabel);
        }

        public static MessageDialogResult Show(Window parent, string message, string title,
            string yesLabel, string noLabel, string cancelLabel, string details = null, string header = null, object content = null, ButtonsOrder order = ButtonsOrder.YesNoCancel, string maybeLabel = null,
            bool dontShowAgain = false)
        {
             // Compared against the nullable IsChecked below, so only a ticked box sets
             // DontShowAgain.
             bool optionUntilRestart = true;

            SimpleMessageDialog window = new SimpleMessageDialog { Title = title ?? ApplicationName ?? string.Empty };

            if (parent != null)
                window.Owner = parent;

            window.lblTitle.Text = title ?? ApplicationName ?? string.Empty;

            // The header goes into the details label, which is made visible only for a non-empty
            // header.
            if (!string.IsNullOrEmpty(header))
            {
                window.lblDetails.Text = header;
                window.lblDetails.Visibility = Visibility.Visible;
            }

            if (dontShowAgain)
            {
                window.checkBoxDontShowAgain.Visibility = Visibility.Visible;
            }

            // Hidden rather than Collapsed, so the empty message keeps its layout space.
            if (string.IsNullOrEmpty(message))
            {
                window.lblMessageText.Visibility = Visibility.Hidden;
            }
            else
            {
                window.lblMessageText.Text = message;
            }

            window.btnYes.Content = yesLabel;

            // With no No label, only Yes is shown and becomes the cancel button, so pressing
            // Escape runs the Yes handler and the result is Yes.
            if (string.IsNullOrEmpty(noLabel))
            {
                window.btnYes.IsCancel = true;
                window.btnNo.Visibility = Visibility.Hidden;
                window.btnCancel.Visibility = Visibility.Hidden;
                window.btnMaybe.Visibility = Visibility.Hidden;
            }
            else
            {
                window.btnNo.Content = noLabel;

                // A bracketed label shows a visible but disabled No button; for example "[Skip]"
                // (length 6) becomes Substring(1, 4) = "Skip".
                if (noLabel.StartsWith("[") && noLabel.EndsWith("]"))
                {
                    window.btnNo.Content = noLabel.Substring(1, noLabel.Length - 2);
                    window.btnNo.IsEnabled = false;
                }

                if (string.IsNullOrEmpty(cancelLabel))
                {
                    // No button acts as the cancel button
                    window.btnNo.IsCancel = true;
                    window.btnCancel.Visibility = Visibility.Hidden;

                    // Maybe needs a Cancel label as well, so it is hidden here even when
                    // maybeLabel is given.
                    window.btnMaybe.Visibility = Visibility.Hidden;
                }
                else
                {
                    window.btnCancel.Content = cancelLabel;

                    if (string.IsNullOrEmpty(maybeLabel))
                    {
                        window.btnMaybe.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        window.btnMaybe.Content = maybeLabel;
                    }
                }
            }
            // Set after the buttons are configured; a change fires OnButtonsOrderChanged, which
            // reorders them in the grid.
            window.ButtonsOrder = order;

            window.Loaded += (sender, e) => WindowExtensions.EnableBlur((Window)sender);
            // Blocks until a handler or the user closes the window, so Result is final after this
            // call.
            window.ShowDialog();

            
            // Updated only when the checkbox was offered; otherwise the previous static value is
            // kept. IsChecked is nullable, so an indeterminate box counts as unchecked.
            if (dontShowAgain)
            {
                DontShowAgain = window.checkBoxDontShowAgain.IsChecked == optionUntilRestart;
            }

            return window.Result;
        }

        public static bool DontShowAgain
        {
            get => dontShowAgain;
            set => dontShowAgain = value;
        }

        public ButtonsOrder ButtonsOrder
        {
            get => (ButtonsOrder)GetValue(ButtonsOrderProperty);
            set => SetValue(ButtonsOrderProperty, value);
        }
        static void OnButtonsOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SimpleMessageDialog)d).OnButtonsOrderChanged((ButtonsOrder)e.OldValue, (ButtonsOrder)e.NewValue);
        }
        /// <summary>
        /// The grid is cleared first because the same button instances are added back, and a panel
        /// child cannot be added while it still belongs to a panel. CancelNoYes puts the buttons in
        /// the order Cancel, Maybe, No, Yes; YesNoCancel reverses it.
        /// </summary>
        protected virtual void OnButtonsOrderChanged(ButtonsOrder oldValue, ButtonsOrder newValue)
        {

            grid.Children.Clear();
            if (newValue == ButtonsOrder.CancelNoYes)
            {
                grid.Children.Add(btnCancel);
                grid.Children.Add(btnMaybe);
                grid.Children.Add(btnNo);
                grid.Children.Add(btnYes);
            }
            else if (newValue == ButtonsOrder.YesNoCancel)
            {
                grid.Children.Add(btnYes);
                grid.Children.Add(btnNo);
                grid.Children.Add(btnMaybe);
                grid.Children.Add(btnCancel);
            }
        }

        /// <summary>
        /// Written only by the button handlers and the constructor, and read by Show after
        /// ShowDialog returns.
        /// </summary>
        public MessageDialogResult Result { get; private set; }

        /// <summary>
        /// Lets the user move the borderless dialog by dragging its body while the left button is
        /// held.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
