using Calretec.BusinessLogic;
using uCoreServices.Interfaces;
using Windows.Foundation;

namespace uCoreServices
{
    public sealed partial class DataContext
    {
        /// <summary>The area of the page shown now (null before it is shown).</summary>
        public Rect? GetVirtualRect()
        {
            if (CurrentState?.View is Microsoft.UI.Xaml.FrameworkElement view)
            {
                return new Rect(0, 0, view.ActualWidth, view.ActualHeight);
            }
            return null;
        }

        /// <summary>
        /// Lays the items of a list object out in one row inside the area, starting at x, y, with
        /// the given spacing: each item gets a square as high as what is left of the area.
        /// </summary>
        public void GetListRectOnVirtual(AtAssetsList list, List<IThumbObject> thumbs, Rect area, int x, double y, int spacing)
        {
            list.Rects.Clear();
            double side = Math.Max(0, area.Height - y);
            double left = area.X + x;
            foreach (IThumbObject thumb in thumbs)
            {
                if (left + side > area.X + area.Width)
                {
                    break;
                }
                list.Rects[thumb] = new Rect(left, area.Y + y, side, side);
                left += side + spacing;
            }
        }
    }
}

namespace Calretec.BusinessLogic
{
    /// <summary>A list of library items shown as one object, with the place of each item in the view.</summary>
    public class AtAssetsList : List<IThumbObject>
    {
        public Dictionary<IThumbObject, Rect> Rects { get; } = new Dictionary<IThumbObject, Rect>();
    }
}
