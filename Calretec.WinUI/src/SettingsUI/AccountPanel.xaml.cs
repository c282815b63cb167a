/*
 * Shows one account connector's status and drives its sign-in flow. Bind attaches a connector and
 * subscribes to its Changed event. Refresh copies the connector's status into the text blocks and
 * panel visibility. The button handlers start authentication, submit a verifier code, or remove
 * the account after confirmation. Each async handler keeps the connector it started with and
 * compares it after awaiting, so a result that arrives after a rebind is ignored. Both dialog
 * helpers share the processing flag, so only one dialog opens at a time.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Threading.Tasks;
using uPhoto;

namespace Calretec.WinUI.SettingsUI
{
    public sealed partial class AccountPanel : UserControl
    {
        /// <summary>
        /// Null before Bind and after Unbind. The handlers dereference it with !, so they rely on a
        /// connector being bound when a button is clicked.
        /// </summary>
        private IAccountConnector? connector;

        /// <summary>
        /// True while a dialog is open. A second dialog request made then shows nothing, and a
        /// confirmation request made then counts as declined.
        /// </summary>
        private bool processing;

        public AccountPanel()
        {
            InitializeComponent();
            this.AuthButton.Content = ResourceStrings.Buttons.Authenticate;
            this.CompleteButton.Content = ResourceStrings.Buttons.Complete;
            this.RemoveButton.Content = ResourceStrings.Buttons.Remove;
        }

        public void Bind(IAccountConnector connector)
        {
            // Detaches the previous connector's Changed handler first, so events from the old
            // account stop reaching this panel.
            Unbind();
            this.connector = connector;
            this.connector.Changed += OnAccountChanged;
            // Code entry is shown only for connectors that use a verifier code. The input and
            // Complete button stay disabled until authentication starts successfully.
            this.CompletePanel.Visibility = connector.UsesVerifierCode ? Visibility.Visible : Visibility.Collapsed;
            this.CodeInput.Text = string.Empty;
            this.CodeInput.IsEnabled = false;
            this.CompleteButton.IsEnabled = false;
            Refresh();
        }

        public void Unbind()
        {
            if (this.connector != null)
                this.connector.Changed -= OnAccountChanged;
            this.connector = null;
        }

        private void Refresh()
        {
            // Requires a bound connector. Every caller runs while one is set.
            var status = connector!.GetStatus();
            this.StateText.Text = status.State;
            this.HintText.Text = status.Hint;
            this.InfoText.Text = status.Info;
            this.PendingPanel.Visibility = status.Connected ? Visibility.Collapsed : Visibility.Visible;
            this.ConnectedPanel.Visibility = status.Connected ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnAccountChanged(object? sender, AccountChangedEventArgs args)
        {
            // Changed may be raised off the UI thread, so the handler re-posts itself to the
            // dispatcher before touching any controls.
            if (!DispatcherQueue.HasThreadAccess)
            {
                DispatcherQueue.TryEnqueue(() => OnAccountChanged(sender, args));
                return;
            }

            // Drops events from any other sender, including a connector unbound while the
            // re-posted call waited in the queue.
            if (sender != connector)
                return;

            Refresh();
            // The dialog is not awaited, so the handler returns while it is still open.
            if (args.Error != null)
                _ = ShowTextDialogAsync(connector!.Title, args.Error);
        }

        private async void Authenticate_Click(object? sender, RoutedEventArgs args)
        {
            // A local copy lets the code after the await detect that Bind switched connectors in
            // the meantime.
            var connector = this.connector!;
            try
            {
                await connector.StartAuthenticationAsync();
            }
            catch (Exception exception)
            {
                await ShowTextDialogAsync(connector.Title, exception.Message);
                return;
            }
            // Enables code entry only if the same connector is still bound.
            if (connector.UsesVerifierCode && connector == this.connector)
            {
                this.CodeInput.IsEnabled = true;
                this.CompleteButton.IsEnabled = true;
                this.CodeInput.Focus(FocusState.Programmatic);
            }
        }

        private async void Complete_Click(object? sender, RoutedEventArgs args)
        {
            var connector = this.connector!;
            if (string.IsNullOrEmpty(this.CodeInput.Text))
            {
                await ShowTextDialogAsync(connector.Title, ResourceStrings.Settings.You_must_paste_the_verifier_code);
                return;
            }
            // A null result means success. A non-null message is shown and the typed code is kept
            // so the user can correct it.
            string? message = await connector.CompleteAsync(this.CodeInput.Text);
            if (connector != this.connector)
                return;

            if (message != null)
                await ShowTextDialogAsync(connector.Title, message);
            else
            {
                this.CodeInput.Text = string.Empty;
                this.CodeInput.IsEnabled = false;
                this.CompleteButton.IsEnabled = false;
                Refresh();
            }
        }

        private async void Remove_Click(object? sender, RoutedEventArgs args)
        {
            var connector = this.connector!;
            bool removeConfirmed = await ShowConfirmationDialogAsync(
                connector.Title,
                connector.RemoveConfirmation);
            // Removal is skipped if the user cancels, if the dialog was blocked by another one, or
            // if the panel was rebound while the dialog was open.
            if (!removeConfirmed || connector != this.connector)
                return;

            connector.Remove();
            Refresh();
        }

        private async Task ShowTextDialogAsync(string title, string message)
        {
            if (processing)
                return;
            processing = true;
            try
            {
                var dialog = new ContentDialog
                {
                    XamlRoot = XamlRoot,
                    Title = title,
                    Content = new TextBlock
                    {
                        Text = message,
                        TextWrapping = TextWrapping.Wrap
                    },
                    CloseButtonText = ResourceStrings.Buttons.Close,
                    DefaultButton = ContentDialogButton.Close,
                };
                await dialog.ShowAsync();
            }
            finally
            {
                processing = false;
            }
        }

        private async Task<bool> ShowConfirmationDialogAsync(string title, string message)
        {
            if (processing)
                return false;
            processing = true;
            try
            {
                var dialog = new ContentDialog
                {
                    XamlRoot = XamlRoot,
                    Title = title,
                    Content = new TextBlock
                    {
                        Text = message,
                        TextWrapping = TextWrapping.Wrap
                    },
                    PrimaryButtonText = ResourceStrings.Buttons.Remove,
                    CloseButtonText = ResourceStrings.Buttons.Cancel,
                    DefaultButton = ContentDialogButton.Close,
                };
                // Only the primary Remove button confirms. Closing the dialog any other way
                // returns false.
                return (await dialog.ShowAsync()) == ContentDialogResult.Primary;
            }
            finally
            {
                processing = false;
            }
        }
    }

    /// <summary>
    /// Snapshot that GetStatus returns and Refresh displays. String properties that are never set
    /// default to empty.
    /// </summary>
    public sealed class AccountStatus
    {
        public bool Connected { get; init; }
        public string State { get; init; } = string.Empty;
        public string Info { get; init; } = string.Empty;
        public string Hint { get; init; } = string.Empty;
    }
}
