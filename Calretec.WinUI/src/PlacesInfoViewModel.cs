using CommunityToolkit.Mvvm.ComponentModel;

namespace Calretec.WinUI;

/// <summary>
/// Simple view model for the "Photos with GPS" breakdown. Holds formatted strings
/// so the view doesn't need to know about the counts' exact shape.
/// </summary>
public partial class PlacesInfoViewModel : ObservableObject
{
    /// <summary>
    /// Each field generates a public property such as GpsYesLabel that raises PropertyChanged when
    /// set. The empty default leaves the labels blank until Init runs.
    /// </summary>
    [ObservableProperty] private string _gpsYesLabel = string.Empty;
    [ObservableProperty] private string _gpsNoLabel = string.Empty;
    [ObservableProperty] private string _iptcYesLabel = string.Empty;
    [ObservableProperty] private string _iptcNoLabel = string.Empty;
    [ObservableProperty] private string _totalLabel = string.Empty;

    /// <summary>
    /// Populate the labels from absolute counts. Labels are pre-formatted with
    /// the localised resource strings.
    /// </summary>
    public void Init(int gpsYes, int gpsNo, int iptcYes, int iptcNo, int total)
    {
        // The counts are appended with plain int formatting, so there is no digit grouping: 12345
        // appears as "caption: 12345". The counts are never checked against total or each other.
        GpsYesLabel = ResourceStrings.Places.Photos_with_GPS_tag + ": " + gpsYes;
        GpsNoLabel = ResourceStrings.Places.Photos_without_GPS_tag + ": " + gpsNo;
        IptcYesLabel = ResourceStrings.Places.Photos_with_IPTC_data + ": " + iptcYes;
        IptcNoLabel = ResourceStrings.Places.Photos_without_IPTC_data + ": " + iptcNo;
        TotalLabel = ResourceStrings.Places.Photos_in_the_Library + ": " + total;
    }
}
