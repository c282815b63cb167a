/*
 * Shows how many photos have or lack GPS and IPTC location data, with the counts supplied by a
 * caller through Populate and held by the view-model. The page's buttons ask for the matching
 * photos by publishing a message through the shared message hub, rather than loading the photos
 * here.
 */
namespace Calretec.WinUI
{
    using global::Calretec.BusinessLogic;
    using global::uPhoto;

    /// <summary>
    /// GPS availability info page.
    /// </summary>
    public sealed partial class PlacesInfoView : Microsoft.UI.Xaml.Controls.Page
    {
        public PlacesInfoView()
            => InitializeComponent();

        /// <summary>
        /// Exposes the underlying view-model.
        /// </summary>
        public PlacesInfoViewModel ViewModel { get; } = new PlacesInfoViewModel();

        #region Title

        private string GetPageTitle()
            => ResourceStrings.Places.View_All;

        #endregion Title

        #region Interface

        public void Populate(
                int gpsYes,
                int gpsNo,
                int iptcYes,
                int iptcNo,
                int total)
        {
            // The arguments are passed by name because the five counts share one type and could
            // otherwise be swapped silently.
            this.ViewModel.Init(
                    gpsYes: gpsYes,
                    gpsNo: gpsNo,
                    iptcYes: iptcYes,
                    iptcNo: iptcNo,
                    total: total);
        }

        #endregion Interface

        #region Privates

        private void Go_Click(
                object sender,
                Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // Each button's Tag carries its photo status as text. The cast fails if the sender is
            // not a Button, and int.Parse throws if the Tag is not a whole number.
            var photoStatus = int.Parse((string)((Microsoft.UI.Xaml.Controls.Button)sender).Tag);
            Messages.Instance.Publish(new PlacesInfoShowPhotos(photoStatus));
        }

        #endregion Privates
    }
}
