using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public partial class ExitScreenDialog
    {
        private static Style _buttonStyle;

        private static Style _defaultButtonStyle;

        private static string _applicationName;

        /// <summary>
        /// Static, so the value is shared by every dialog for the life of the process. Show only
        /// overwrites it when the check box was displayed.
        /// </summary>
        private static bool _dontShowAgain;

        private MessageDialogResult _result;

        /// <summary>
        /// Construct only through Show, which fills in the labels and visibility before the dialog
        /// is displayed.
        /// </summary>
        private ExitScreenDialog()
        {
            InitializeComponent();

            // Starts as Cancel so that closing by the title bar, Escape or the cancel button still
            // reports Cancel. cancelButton has no Click handler and never changes the result.
            SetResult(MessageDialogResult.Cancel);
        }

        /// <summary>
        /// The callback runs only when the value changes. Show passing the default YesNoCancel
        /// therefore keeps the XAML order, which includes maybeButton.
        /// </summary>
        public static readonly DependencyProperty ButtonsOrderProperty = DependencyProperty.Register(
            nameof(ButtonsOrder), typeof(ButtonsOrder), typeof(ExitScreenDialog), new PropertyMetadata(ButtonsOrder.YesNoCancel, (sender, args) => ((ExitScreenDialog)sender).OnButtonsOrderChanged((ButtonsOrder)args.OldValue, (ButtonsOrder)args.NewValue)));

        /// <summary>
        /// The style used by the dialogs buttons.
        /// </summary>
        public static Style ButtonStyle
        {
            get { return _buttonStyle; }
            set { _buttonStyle = value; }
        }

        /// <summary>
        /// The default style for button presented in the dialog.
        /// </summary>
        public static Style DefaultButtonStyle
        {
            get { return _defaultButtonStyle; }
            set { _defaultButtonStyle = value; }
        }

        /// <summary>
        /// The application name used as the dialog title when no title is given.
        /// </summary>
        public static string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            SetResult(MessageDialogResult.Yes);
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            SetResult(MessageDialogResult.No);
            Close();
        }

        private void btnMaybe_Click(object sender, RoutedEventArgs e)
        {
            SetResult(MessageDialogResult.Maybe);
            Close();
        }

        /// <summary>
        /// Gets or sets wether the DontShowAgain checkbox is checked.
        /// </summary>
        public static bool DontShowAgain
        {
            get
            {
                return _dontShowAgain;
            }
            set
            {
                _dontShowAgain = value;
            }
        }

        /// <summary>
        /// Shows the dialog as modal.
        /// </summary>
        /// <param name="parent">The dialog parent window.</param>
        /// <param name="message">The dialog message.</param>
        /// <param name="title">The window title.</param>
        /// <param name="yesLabel">The text displayed on the yes button.</param>
        /// <param name="noLabel">The text displayed on the no button or null if no button is required.</param>
        /// <param name="cancelLabel">The text displayed on the cancel button or null if no button is required.</param>
        /// <param name="details">The dialog details.</param>
        /// <param name="header">The dialog header.</param>
        /// <param name="content">The dialog content.</param>
        /// <param name="order">The dialog buttons order.</param>
        /// <param name="maybeLabel">The text displayed on the maybe button.</param>
        /// <param name="dontShowAgain">Whether the dialog should display the check box to disable the dialog.</param>
        /// <returns>The result chosen by the user.</returns>
        public static MessageDialogResult Show(Window parent, string message, string title, string yesLabel,
            string noLabel, string cancelLabel, string details = null, string header = null, object content = null, ButtonsOrder order = ButtonsOrder.YesNoCancel,
            string maybeLabel = null, bool dontShowAgain = false)
        {
            var dialog = new ExitScreenDialog();

            // Falls back to the application name, then to an empty title, so Title is never null.
            dialog.Title = title ?? ApplicationName ?? string.Empty;

            if (parent != null)
            {
                dialog.Owner = parent;
            }

            if (!string.IsNullOrEmpty(header))
            {
                dialog.headerText.Text = header;
                dialog.headerText.Visibility = Visibility.Visible;
            }

            if (dontShowAgain)
            {
                dialog.dontShowCheckBox.Visibility = Visibility.Visible;
            }

            if (content != null)
            {
                dialog.contentHolder.Content = content;
                dialog.contentHolder.Visibility = Visibility.Visible;
            }

            if (string.IsNullOrEmpty(message))
            {
                dialog.messageText.Visibility = Visibility.Collapsed;
            }
            else
            {
                dialog.messageText.Text = message;
            }

            dialog.yesButton.Content = yesLabel;
            // With no "no" label the dialog is a single-button notice. Yes also becomes the cancel
            // button, so Escape clicks it and reports Yes.
            if (string.IsNullOrEmpty(noLabel))
            {
                dialog.yesButton.IsCancel = true;

                dialog.noButton.Visibility = Visibility.Collapsed;
                dialog.cancelButton.Visibility = Visibility.Collapsed;
                dialog.maybeButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                dialog.noButton.Content = noLabel;

                // Without a cancel label, "no" takes over as the cancel button, and Escape reports
                // No.
                if (string.IsNullOrEmpty(cancelLabel))
                {
                    dialog.noButton.IsCancel = true;

                    dialog.cancelButton.Visibility = Visibility.Collapsed;
                    dialog.maybeButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    dialog.cancelButton.Content = cancelLabel;

                    // Maybe is offered only when both "no" and cancel are present.
                    if (string.IsNullOrEmpty(maybeLabel))
                    {
                        dialog.maybeButton.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        dialog.maybeButton.Content = maybeLabel;
                    }
                }
            }

            // Set after the buttons are configured. A non-default order rebuilds the panel from
            // the same button instances.
            dialog.ButtonsOrder = order;

            dialog.ShowDialog();

            // When the check box was hidden, the shared flag keeps its previous value.
            if (dontShowAgain)
            {
                DontShowAgain = dialog.dontShowCheckBox.IsChecked == true;
            }

            return dialog.Result;
        }

        public ButtonsOrder ButtonsOrder
        {
            get { return (ButtonsOrder)GetValue(ButtonsOrderProperty); }
            set { SetValue(ButtonsOrderProperty, value); }
        }

        protected virtual void OnButtonsOrderChanged(ButtonsOrder oldValue, ButtonsOrder newValue)
        {
            // Clearing first is required, because a button is still a child of the panel and
            // cannot be added twice. The rebuild adds yes, no, maybe and cancel. Any order value not
            // listed leaves the panel empty.
            buttonPanel.Children.Clear();

            switch (newValue)
            {
                case ButtonsOrder.CancelNoYes:

                    buttonPanel.Children.Add(cancelButton);
                    buttonPanel.Children.Add(maybeButton);
                    buttonPanel.Children.Add(noButton);
                    buttonPanel.Children.Add(yesButton);
                    break;
                case ButtonsOrder.YesNoCancel:

                    buttonPanel.Children.Add(yesButton);
                    buttonPanel.Children.Add(noButton);
                    buttonPanel.Children.Add(maybeButton);
                    buttonPanel.Children.Add(cancelButton);
                    break;
            }
        }

        /// <summary>
        /// Gets the dialog result.
        /// </summary>
        public MessageDialogResult Result
        {
            get { return _result; }
        }

        private void SetResult(MessageDialogResult result)
        {
            _result = result;
        }
    }

}
