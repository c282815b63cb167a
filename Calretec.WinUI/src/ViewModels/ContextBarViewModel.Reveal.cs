namespace Calretec.WinUI.ViewModels
{
    public partial class ContextBarViewModel
    {
        /// <summary>
        /// Shows the date range and the place of what the view shows (runs on a pool thread; the
        /// texts are set on the view's thread). Without a date range, the count of the selected
        /// folder, album or node is shown in its place.
        /// </summary>
        private void Reveal(ViewPortState s)
        {
            object nodeState = uCoreServices.DataContext.Instance.CurrentState?.SelectedObject;
            string date = GetDateTextWebsite(s.Selected, s.SelectedObject, s.SelectedGroup, s.Selection, s.VisibleThumbs, s.Thumbs);
            if (string.IsNullOrEmpty(date))
            {
                date = GetDateTextFor(s.Selected, s.SelectedObject, s.SelectedGroup, s.Selection, s.VisibleThumbs, s.Thumbs);
            }
            string location = GetLocationTextWebsite(s.Selected, s.SelectedObject, s.SelectedGroup, s.Selection, s.VisibleThumbs, s.Thumbs, nodeState);
            if (string.IsNullOrEmpty(location))
            {
                location = s.SelectedGroup?.Location ?? string.Empty;
            }
            (View as Microsoft.UI.Xaml.UIElement)?.DispatcherQueue.TryEnqueue(() =>
            {
                DateText = date;
                LocationText = location;
            });
        }
    }
}
