/*
 * Static helpers for strip bindings: they choose the alignment from the item count, build the
 * thumbnail Uri of a photo, and give the border thickness and brush of a frame depending on
 * whether it is the current one.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System.Collections.Generic;
using uPhoto.Controls;

namespace Calretec.WinUI
{
    public static class FilmStripHelper
    {
        static SolidColorBrush? _borderBrush;
        static readonly Thickness _borderThickness = new(2d);
        static readonly Thickness _borderlessThickness = new(0d);
        static readonly SolidColorBrush _borderlessBrush = new(Microsoft.UI.Colors.Transparent);

        public static HorizontalAlignment CenterWhenFew(IList<ThumbInfo> items)
        {
            // One to 19 items are centred; null, empty or 20 or more items align left.
            return (items != null && items.Count > 0 && items.Count < 20) ? HorizontalAlignment.Center : HorizontalAlignment.Left;
        }

        /// <summary>The thumbnail file of a photo of the strip.</summary>
        public static Uri ThumbnailOf(uCoreServices.Interfaces.IThumbObject item) => new Uri(item.ThumbnailUrl);

        public static Thickness GetBorderThickness(bool isCurrentFrame)
        {
            return isCurrentFrame ? _borderThickness : _borderlessThickness;
        }

        public static Brush GetBorderBrush(bool isCurrentFrame)
        {
            if (isCurrentFrame)
            {
                // The application brush is looked up on the first request for a current frame and
                // reused for all later ones.
                _borderBrush ??= (SolidColorBrush)Application.Current.Resources["PhotoFrameBorderBrush"];
                return _borderBrush;
            }
            return _borderlessBrush;
        }
    }
}
