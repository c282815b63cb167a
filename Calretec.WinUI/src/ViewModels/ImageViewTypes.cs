using System.Drawing;
using uStorage.ViewModel;

namespace Calretec.WinUI.ViewModels
{
    /// <summary>What the single-photo view shows: a photo or a video.</summary>
    public enum ImageViewMode
    {
        Photo,
        Video,
    }

    /// <summary>A face frame drawn over the photo: the face, its name and its rectangle (0..1 of the photo).</summary>
    public class GLRect
    {
        public FaceViewModel ViewModel { get; set; }

        public string Text { get; set; }

        public RectangleF Rectangle { get; set; }

        public bool Visible { get; set; }
    }

    /// <summary>The drop-down of persons shown while a face is named.</summary>
    public class PersonsDropdown
    {
    }
}
