using System;
using System.Windows.Media.Imaging;

namespace Engine.ViewModels;

/// <summary>
/// An image file in the lister; its thumbnail is decoded at 64 pixels wide on first read.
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
            {
                try
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(FullName);
                    image.DecodePixelWidth = 64;
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    image.EndInit();
                    image.Freeze();
                    m_Thumbnail = image;
                }
                catch (Exception)
                {
                    // An unreadable file shows no thumbnail.
                }
            }
            return m_Thumbnail;
        }
    }
}
