/*
 * A WinUI control that shows an info panel view model's keywords as wrapped tags and lets the user
 * add, change or delete them. Init must run after construction: it stores the view model, makes it
 * the data context, binds the repeater to its Keywords and hides the add editor. Tapping opens an
 * inline editor, and tap handlers or keyboard accelerators then either pass its text to AddKeyword
 * or just hide it. A context flyout is rebuilt on each opening from its target's Tag, and its
 * items forward that keyword to ChangeKeyword or DeleteKeyword.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Calretec.WinUI.ViewModels;
using uPhoto;

namespace Calretec.WinUI.InfoPanel;

public sealed partial class KeywordsPad : UserControl
{
    /// <summary>
    /// Instance strings read from the resource tables when the control is created.
    /// </summary>
    private   string                CounterPlaceholder = ResourceStrings.Keyword.Add_a_keyword;
    private   string                OkText             = ResourceStrings.Buttons.Ok;
    private   string                CancelText         = ResourceStrings.Buttons.Cancel;

    public InfoPanelViewModel       ViewModel { get; private set; }

    public KeywordsPad()
    {
        InitializeComponent();

        KeywordsRepeater.Layout = new WrapLayout()
        {
            HorizontalSpacing = 10,
            VerticalSpacing   = 10,
            Orientation       = Microsoft.UI.Xaml.Controls.Orientation.Horizontal,
        };
    }

    /// <summary>
    /// ViewModel stays null until this runs, and the add, change and delete handlers dereference
    /// it, so Init must come before any user interaction.
    /// </summary>
    public void Init(InfoPanelViewModel vm)
    {
        ViewModel        = vm;
        DataContext      = ViewModel;
        // The keywords of the shown pictures (bound by x:Bind as well where it is compiled).
        KeywordsRepeater.ItemsSource = ViewModel.Keywords;
        // The control starts with the add editor hidden.
        VisualStateManager.GoToState(this, "HideAdd", true);
    }

    #region Keyword editing visual states

    /// <summary>
    /// Set to true whenever the editor closes, by either save or cancel.
    /// </summary>
    private bool _canReset = false;
    /// <summary>
    /// Looked up once from application resources and shared by every instance. The direct casts
    /// throw if a key is missing or its resource is not a SolidColorBrush.
    /// </summary>
    private static readonly SolidColorBrush _keyword_background_exited  = (SolidColorBrush)Application.Current.Resources["KeywordBorderBackBrush"];
    private static readonly SolidColorBrush _keyword_background_entered = (SolidColorBrush)Application.Current.Resources["SelectionHighlightColor"];

    #endregion

    private void ShowAudioEditor(object sender, TappedRoutedEventArgs e)
    {
        // Clearing first keeps the previous entry from reappearing, and programmatic focus lets
        // typing go straight into the box.
        NewKeyword.Text = string.Empty;
        VisualStateManager.GoToState(this, "ShowAdd", true);
        NewKeyword.Focus(Microsoft.UI.Xaml.FocusState.Programmatic);
    }

    private void AudioEditor_ResetEdit(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        _canReset = true;
        VisualStateManager.GoToState(this, "HideAdd", true);
    }

    private void AudioEditor_SaveEdit(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        // The text is passed as typed, with no trimming or empty check here.
        ViewModel.AddKeyword(NewKeyword.Text);

        _canReset = true;
        VisualStateManager.GoToState(this, "HideAdd", true);
    }

    private void SaveEdit(object sender, TappedRoutedEventArgs e)
    {
        // Null sender and args are safe here because the accelerator handlers read neither.
        AudioEditor_SaveEdit(null, null);
    }

    private void ResetEdit(object sender, TappedRoutedEventArgs e)
    {
        AudioEditor_ResetEdit(null, null);
    }

    private void Keyword_FlayoutOpening(object sender, object e)
    {
        // If the sender is not a MenuFlyout or the target's Tag is not a string, the flyout keeps
        // whatever items it had from its last opening.
        if (sender is MenuFlyout flyout)
        {
            //The MenuFlyout.Target property has changed.
            //https://learn.microsoft.com/en-us/windows/windows-app-sdk/api/winrt/microsoft.ui.xaml.controls.menuflyout.target?view=winrt-26100#improvements-in-winui-3-windows-app-sdk-14
            //https://github.com/microsoft/WindowsAppSDK/issues/2520
            if (flyout.Target?.Tag is string kw)
            {
                // The flyout is rebuilt on every opening so its items carry the current target's
                // keyword. For example, opening it on a tag whose Tag is "beach" yields two items,
                // each tagged "beach", after clearing the previous pair.
                flyout.Items.Clear();

                var change_item = new MenuFlyoutItem()
                {
                    Text  = string.Format(ResourceStrings.Keyword.ContextMenu_ChangeKeyword, kw),
                    Tag   = kw,
                    Icon  = new FontIcon() { Glyph = "\uE104", FontFamily = Theme.IconFont(Theme.SegoeFluentIconsName)  },
                };
                change_item.Click += ChangeKeywordItem_Click;
                flyout.Items.Add(change_item);

                var delete_item = new MenuFlyoutItem()
                {
                    Text = string.Format(ResourceStrings.Keyword.ContextMenu_DeleteKeyword, kw),
                    Tag = kw,
                    Icon = new FontIcon() { Glyph = "\uE107", FontFamily = Theme.IconFont(Theme.SegoeFluentIconsName) }
                };
                delete_item.Click += DeleteKeywordItem_Click;
                flyout.Items.Add(delete_item);
            }
        }
    }

    private void ChangeKeywordItem_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // The item's Tag holds the keyword string set when the flyout opened, so ToString returns
        // that keyword unchanged.
        ViewModel.ChangeKeyword((sender as MenuFlyoutItem).Tag.ToString());
    }

    private void DeleteKeywordItem_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        ViewModel.DeleteKeyword((sender as MenuFlyoutItem).Tag.ToString());
    }

    /// <summary>
    /// The entered and exited handlers swap a tag's border between the two shared brushes as the
    /// pointer moves over it.
    /// </summary>
    private void Background_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (sender is Border border)
        {
            border.Background = _keyword_background_entered;
        }
    }
    private void Background_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (sender is Border border)
        {
            border.Background = _keyword_background_exited;
        }
    }
}
