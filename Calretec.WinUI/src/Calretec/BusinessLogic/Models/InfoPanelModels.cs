using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;

namespace Calretec.BusinessLogic.Models
{
    /// <summary>What the info panel shows: the object (a picture, an album…) and its caption and description.</summary>
    public partial class InfoPanel2ViewModel : ObservableObject
    {
        [ObservableProperty]
        public partial object Model { get; set; }

        [ObservableProperty]
        public partial string Caption { get; set; }

        [ObservableProperty]
        public partial string Description { get; set; }

        /// <summary>One object is shown (not a multiple selection).</summary>
        [ObservableProperty]
        public partial bool IsSingle { get; set; }
    }

    /// <summary>The camera data line of the info panel.</summary>
    public partial class LcdViewmodel : ObservableObject
    {
        [ObservableProperty]
        public partial string Camera { get; set; }

        [ObservableProperty]
        public partial string Exposure { get; set; }
    }

    /// <summary>The places of the shown pictures and their GPS points, for the location pad.</summary>
    public partial class LocationsModel : ObservableObject
    {
        public List<uStorage.Data.Location> locations = new();

        public List<GraphicProcessor.MetaData_GPS> gpsPoints = new();

        /// <summary>The places can be changed (the pictures are not read-only).</summary>
        public bool CanChangeLocation { get; set; } = true;

        [ObservableProperty]
        public partial string LocationTitle { get; set; }

        [ObservableProperty]
        public partial Visibility BtnEditVisibility { get; set; } = Visibility.Collapsed;

        [ObservableProperty]
        public partial bool BtnEditEnabled { get; set; }
    }
}
