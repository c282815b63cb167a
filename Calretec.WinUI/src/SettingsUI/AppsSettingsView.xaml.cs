/*
 * Keeps an editable list of executable applications on a settings page. Init turns each stored
 * path into a descriptor and drops any path that resolves to null. Fill then draws one row per
 * descriptor. The remove and browse handlers change _appsList and call Fill again. Apply writes
 * the remaining paths and the checkbox state back to settings. Init must run first, because
 * Browse_Click needs the context's window handle and Apply needs _settings.
 */
using Calretec.Platform.FileExtentions;
using Calretec.Platform.Win;
using static Calretec.Platform.Win.FileAssociations;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using uCoreServices;
using uCoreServices.IO;
using uPhoto;
using Windows.Storage.Streams;
using WinRT.Interop;

namespace Calretec.WinUI.SettingsUI;

public sealed partial class AppsSettingsView : UserControl, ISettingsSection
{
    #region Private fields

    private ProjectSettings _settings;
    private SettingsContext _context;
    /// <summary>
    /// Working copy that the remove and browse handlers edit; settings see these changes only when
    /// Apply runs.
    /// </summary>
    private readonly List<AssociationDescriptor> _appsList = [];

    #endregion

    #region Constructors

    public AppsSettingsView()
    {
        this.InitializeComponent();

        this.Text_tbox.Text = TR.General.Add_Change_applications_list;
        this.Applications_tbox.Text = TR.General.Applications;
        this.Browse_btn.Content = TR.Buttons.Add___;
        this.HideDefaultPrograms_cbox.Content = TR.General.Hide_default_Windows_programs;
    }

    #endregion

    #region ISettingsSection implementations

    public void Init(SettingsContext context)
    {
        _context = context;
        _settings = context.Settings;

        // Clearing first means a repeated Init reloads the list instead of appending to it.
        _appsList.Clear();
        foreach (var path in _settings.ApplicationsToEdit.ApplicationPaths)
        {
            var descriptor = FileAssociations.GetApplicationDescriptor(path);
            // A path whose descriptor comes back null is skipped, so the next Apply removes it
            // from the saved paths.
            if (descriptor != null) _appsList.Add(descriptor);
        }

        this.HideDefaultPrograms_cbox.IsChecked = _settings.ApplicationsToEdit.HideDefaultPrograms;

        this.Fill();
    }

    public void Apply()
    {
        _settings.ApplicationsToEdit.ApplicationPaths = _appsList.Select(a => a.AppPath).ToList();
        _settings.ApplicationsToEdit.HideDefaultPrograms = this.HideDefaultPrograms_cbox.IsChecked.GetValueOrDefault();
    }

    #endregion

    #region Private methods

    private void Fill()
    {
        // Every row is rebuilt from scratch, so after any change the view matches _appsList.
        this.AppsList_plane.Children.Clear();

        foreach (var item in _appsList)
        {
            var imgIcon = new Image
            {
                Width = 20,
                Height = 20,
                VerticalAlignment = VerticalAlignment.Center,
            };

            // When no icon is found, the row keeps an empty 20x20 Image, so the name column stays
            // aligned.
            if (FileAssociations.Icons.TryGetValue(item.AppName, out var iconImage) && iconImage != null)
            {
                // Not awaited: the row is added at once and its image source is set when the
                // conversion finishes.
                _ = LoadIconAsync(imgIcon, iconImage);
            }

            var txtApp = new TextBlock
            {
                Text = item.AppName,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };

            // Tag holds the descriptor so Remove_Click knows which entry to delete.
            var btnRemove = new Button { Content = TR.General.Remove, MinWidth = 100, Tag = item };
            btnRemove.Click += this.Remove_Click;

            // Column 0 (default) holds the icon, column 1 the name, which fills the remaining
            // width and trims with an ellipsis, and column 2 the button.
            var buttonsPlane = new Grid { ColumnSpacing = 12 };
            buttonsPlane.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            buttonsPlane.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonsPlane.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Grid.SetColumn(txtApp, 1);
            Grid.SetColumn(btnRemove, 2);

            buttonsPlane.Children.Add(imgIcon);
            buttonsPlane.Children.Add(txtApp);
            buttonsPlane.Children.Add(btnRemove);
            this.AppsList_plane.Children.Add(buttonsPlane);
        }
    }

    private static async Task LoadIconAsync(Image imageControl, System.Drawing.Bitmap icon)
    {
        imageControl.Source = await icon.ToWinUISourceAsync();
    }

    private void Remove_Click(object sender, RoutedEventArgs e)
    {
        _appsList.Remove((AssociationDescriptor)((Button)sender).Tag);
        this.Fill();
    }

    private async void Browse_Click(object sender, RoutedEventArgs e)
    {
        var picker = new Windows.Storage.Pickers.FileOpenPicker();

        // A desktop WinUI picker must be tied to an owner window handle before it is shown.
        InitializeWithWindow.Initialize(picker, _context.WindowHandle);
        picker.FileTypeFilter.Add(".exe");

        var app = await picker.PickSingleFileAsync();
        // PickSingleFileAsync returns null when the user cancels.
        if (app == null || !FileSystem.IsFileExists(app.Path)) return;

        var newApp = FileAssociations.GetApplicationDescriptor(app.Path);
        // Duplicates are found by comparing AppPath strings with ==, which is case-sensitive.
        if (newApp == null || _appsList.Any(a => a.AppPath == newApp.AppPath)) return;

        _appsList.Add(newApp);
        this.Fill();
    }

    #endregion
}
