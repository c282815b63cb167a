/*
 * Copies the window backdrop, animation and thumbnail-badge values from ProjectSettings into the
 * tab's controls in Init and writes them back in Apply. Apply must follow Init, because settings
 * is only assigned there.
 */
using Microsoft.UI.Xaml.Controls;
using uCoreServices;

namespace Calretec.WinUI.SettingsUI;

/// <summary>
/// Settings "Appearance" tab: window backdrop (acrylic/mica/solid), animation toggle, and the
/// thumbnail-viewer badges option.
/// </summary>
public sealed partial class AppearanceSettingsView : UserControl, ISettingsSection
{
    /// <summary>
    /// Assigned in Init; Apply dereferences it without a check.
    /// </summary>
    ProjectSettings settings = null!;

    public AppearanceSettingsView()
    {
        InitializeComponent();
        txbBackdrop.Text = ResourceStrings.Settings.Window_backdrop;
        rdoAcrylic.Content = ResourceStrings.Settings.Backdrop_Acrylic;
        rdoMica.Content = ResourceStrings.Settings.Backdrop_Mica;
        rdoSolid.Content = ResourceStrings.Settings.Backdrop_Solid;
        chkAnimation.Content = ResourceStrings.Settings.Animation_effect;
        txbBadges.Text = ResourceStrings.Settings.HDR_and_Portrait_badges;
        chkBadges.Content = ResourceStrings.Settings.Show_badges_over_thumbnails;
    }

    public void Init(SettingsContext context)
    {
        settings = context.Settings;
        rdoAcrylic.IsChecked = settings.MainWindow.Backdrop == WindowBackdrop.Acrylic;
        rdoMica.IsChecked = settings.MainWindow.Backdrop == WindowBackdrop.Mica;
        rdoSolid.IsChecked = settings.MainWindow.Backdrop == WindowBackdrop.Solid;
        chkAnimation.IsChecked = settings.MainWindow.AnimationEffect;
        chkBadges.IsChecked = settings.ThumbViewer.Thumbnails_ShowBadges;
    }

    public void Apply()
    {
        // Checks Solid first, then Mica, and falls back to Acrylic, so Acrylic is written whenever
        // neither Solid nor Mica is checked, including when no radio is checked at all.
        settings.MainWindow.Backdrop = rdoSolid.IsChecked == true ? WindowBackdrop.Solid
            : rdoMica.IsChecked == true ? WindowBackdrop.Mica
            : WindowBackdrop.Acrylic;
        // IsChecked is a nullable bool; comparing with true turns the null (indeterminate) state
        // into false.
        settings.MainWindow.AnimationEffect = chkAnimation.IsChecked == true;
        settings.ThumbViewer.Thumbnails_ShowBadges = chkBadges.IsChecked == true;
    }
}
