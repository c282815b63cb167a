using System.Windows.Media.Imaging;
using Calretec.Imaging;

namespace Engine.ViewModels;

/// <summary>
/// An image file in the lister; its thumbnail (64 pixels wide, or the file's own) is read on
/// first use.
/// </summary>
public class ListerPhoto : ListerEntry
{
    private BitmapSource m_Thumbnail;

    public ListerPhoto(string path)
        : base(path)
    {
    }

    public override object Thumbnail
    {
        get
        {
            if (m_Thumbnail == null)
                m_Thumbnail = ThumbnailHelper.LoadThumbnail(FullName, 64, BitmapCreateOptions.None, true);
            return m_Thumbnail;
        }
    }
}
