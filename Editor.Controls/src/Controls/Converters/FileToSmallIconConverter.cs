/*
 * Turns a bound file path into a shell icon, returned either as a bare BitmapImage or, when
 * AutoGenerateVisual is set, wrapped in a sized Image element. Convert picks the icon size from
 * the converter parameter and reads the icon through ReadIcon, which hands off to ShellHelper.
 * Icons for paths that have an extension are kept in the static cache and reused by later calls.
 * Paths without an extension are read again on every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Controls.Converters;

public class FileToSmallIconConverter : IValueConverter
{
    /// <summary>
    /// When false, Convert returns the bitmap itself. When true, it returns an Image element whose
    /// size depends on the parameter.
    /// </summary>
    private bool autoGenerateVisual;

    public FileToSmallIconConverter()
    {
    }

    /// <summary>
    /// Shared by every instance and keyed by icon size and path, so an icon is read once for each
    /// path and size.
    /// </summary>
    private static Dictionary<string, BitmapImage> cache = new Dictionary<string, BitmapImage>();

    private BitmapImage ReadIcon(string path, bool isLargeIcon)
    {
        return isLargeIcon ? ShellHelper.GetLargeIconImage(path) : ShellHelper.GetSmallIconImage(path);
    }

    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        if (value == null)
        {
            value = "";
        }

        if (!(value is string))
        {
            return null;
        }

        BitmapImage bitmapImage;
        var path = (string)value;
        // An empty path gets a null extension, which sends it down the uncached branch below.
        var extension = path == "" ? null : Path.GetExtension(path);
        // Parameter matching ignores case. Both "list" and "large" pick the large icon, but only
        // "list" also gives the fixed 24 by 24 Image further down.
        var isList = parameter is string && string.Compare((string)parameter, "list", true) == 0;
        var isLarge = parameter is string && string.Compare((string)parameter, "large", true) == 0;
        if (!string.IsNullOrEmpty(extension))
        {
            BitmapImage? result;
            // For example, parameter "List" and path "a.txt" give the key "large|a.txt", so the
            // large and small icons for one path never collide.
            var key = ((isList || isLarge) ? "large|" : "small|") + path;
            if (!cache.TryGetValue(key, out result))
            {
                result = ReadIcon(path, (isList || isLarge));
                cache.Add(key, result);
            }
            bitmapImage = result;
        }
        else
        {
            bitmapImage = ReadIcon(path, (isList || isLarge));
        }

        if (!AutoGenerateVisual)
        {
            return bitmapImage;
        }
        else if (bitmapImage == null)
        {
            // When visuals are requested, a missing icon still yields an empty Image rather than
            // null.
            return new Image();
        }
        else if (isList)
        {
            return new Image() { Source = bitmapImage, Width = 24.0, Height = 24.0, Stretch = Stretch.Fill };
        }
        else
        {
            // Any other parameter gives an Image at the bitmap's own pixel size, without
            // stretching.
            return new Image()
            {
                Source = bitmapImage,
                Width = bitmapImage.PixelWidth,
                Height = bitmapImage.PixelHeight,
                Stretch = Stretch.None
            };
        }
    }

    public object ConvertBack(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    public bool AutoGenerateVisual
    {
        get
        {
            return this.autoGenerateVisual;
        }
        set
        {
            this.autoGenerateVisual = value;
        }
    }
}
