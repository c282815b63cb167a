/*
 * Holds the home page's display state as bindable fields: six caption strings for Picasa and
 * Phototeca counts and seven visibility switches. The toolkit's generator turns each
 * [ObservableProperty] field into a property that raises change notifications, so setting the
 * generated property rather than the field updates bound XAML.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;

namespace Calretec.WinUI;

public partial class HomeViewModel : ObservableObject
{
    [ObservableProperty]
    public string? captionPicasaFiles;

    [ObservableProperty]
    public string? captionPicasaAlbums;

    [ObservableProperty]
    public string? captionPicasaPersons;

    [ObservableProperty]
    public string? captionPhototecaFiles;

    [ObservableProperty]
    public string? captionPhototecaAlbums;

    [ObservableProperty]
    public string? captionPhototecaPersons;

    /// <summary>
    /// Every visibility starts Collapsed, so a section shows only after code sets it to Visible.
    /// </summary>
    [ObservableProperty]
    public Microsoft.UI.Xaml.Visibility welcomeVisibility = Visibility.Collapsed;

    [ObservableProperty]
    public Microsoft.UI.Xaml.Visibility loadingVisibility = Visibility.Collapsed;

    [ObservableProperty]
    public Microsoft.UI.Xaml.Visibility picasaVisibility = Visibility.Collapsed;

    [ObservableProperty]
    public Microsoft.UI.Xaml.Visibility picasaStatsVisibility = Visibility.Collapsed;

    [ObservableProperty]
    public Microsoft.UI.Xaml.Visibility phototecaVisibility = Visibility.Collapsed;

    [ObservableProperty]
    public Microsoft.UI.Xaml.Visibility phototecaStatsVisibility = Visibility.Collapsed;

    [ObservableProperty]
    public Microsoft.UI.Xaml.Visibility wlpgVisibility = Visibility.Collapsed;
}
