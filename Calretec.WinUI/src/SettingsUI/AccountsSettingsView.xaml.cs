/*
 * Lists the account connectors that the settings context creates in the left list and binds the
 * selected one to the management panel on the right. Connectors are handed a function that queues
 * their callbacks on this view's dispatcher queue. Init must run first, since it sets the context
 * and subscribes to each connector's Activate event. Release unbinds the panel, then unsubscribes
 * from and cancels every connector. When a connector raises Activate, the settings window is
 * brought to the foreground through the Win32 SetForegroundWindow call.
 */
using Microsoft.UI.Xaml.Controls;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Calretec.WinUI.SettingsUI;

/// <summary>
/// Settings "Accounts" tab: left rail of accounts (from IAccountConnector plugins) + right
/// management panel that is shown once an account is selected.
/// </summary>
public sealed partial class AccountsSettingsView : UserControl, ISettingsSection
{
    SettingsContext? context;
    IReadOnlyList<IAccountConnector> connectors = [];

    public AccountsSettingsView()
    {
        InitializeComponent();
        txbAccounts.Text = ResourceStrings.Settings.Accounts;
        txbSelectAccounts.Text = ResourceStrings.Settings.Select_an_account_on_the_left_to_manage;
    }

    public void Init(SettingsContext context)
    {
        this.context = context;
        // Without a factory, connectors stays the empty list, so the rail shows nothing and
        // Release loops over nothing.
        if (context.CreateAccountConnectors != null)
            connectors = context.CreateAccountConnectors(callback => DispatcherQueue.TryEnqueue(() => callback()));

        foreach (var connector in connectors)
            connector.Activate += OnAccountActivated;

        lvAccounts.ItemsSource = connectors;

        // Preselects the first connector whose Kind matches; if none matches, FirstOrDefault
        // yields null and nothing is selected.
        if (context.InitialAccount is { } initialAccount)
            lvAccounts.SelectedItem = connectors.FirstOrDefault(c => c.Kind == initialAccount);
    }

    public void Apply() { } // nothing buffered on this tab

    public void Release()
    {
        accountPanel.Unbind();
        // Each connector is unsubscribed before it is cancelled.
        foreach (var connector in connectors)
        {
            connector.Activate -= OnAccountActivated;
            connector.Cancel();
        }
    }

    void OnAccountSelected(object? sender, SelectionChangedEventArgs e)
    {
        // A cleared selection (null) returns early and leaves the panel showing the last bound
        // account.
        if (lvAccounts.SelectedItem is not IAccountConnector connector) return;

        txbAccount.Text = connector.Title;
        accountPanel.Bind(connector);
        txbSelectAccounts.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
        accountDetailsPanel.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
    }

    /// <summary>
    /// Safe to dereference context here only because Activate handlers are attached in Init, after
    /// context is set.
    /// </summary>
    void OnAccountActivated(object? sender, EventArgs e) =>
        SetForegroundWindow(context!.WindowHandle);

    [DllImport("user32.dll")]
    static extern bool SetForegroundWindow(nint hWnd);
}
