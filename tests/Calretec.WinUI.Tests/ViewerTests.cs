using System.Drawing;
using Calretec.WinUI.ViewModels;
using Xunit;

namespace Calretec.WinUI.Tests;

/// <summary>
/// Where the viewer draws the decoded picture (the decode and the drawing are WPF and Win2D, which
/// do not run here): the scale and shift of its view model, from the middle of the view.
/// </summary>
public class ViewerTests
{
    [Fact]
    public void The_picture_is_drawn_fitted_until_zoom_100_shows_it_pixel_for_pixel_from_the_middle()
    {
        var picture = new Size(4000, 3000);

        // A viewer opens with the scale 0 (as "zoom to fit" sets it): the whole picture, centred.
        Assert.Equal(new RectangleF(0, 50, 800, 600), ImageViewModel.PictureRect(picture, 0, Point.Empty, 800, 700));

        // 100 %: a picture pixel to a view pixel, its middle in the view's, moved by the shift.
        Assert.Equal(new RectangleF(-1590, -1170, 4000, 3000), ImageViewModel.PictureRect(picture, 1, new Point(10, -20), 800, 700));
    }
}
