using System.Windows.Media.Imaging;
using System.Colorimetry;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Converts pixels from an ICC profile's space to one of the working colour
/// spaces (ProPhoto RGB or sRGB).
/// </summary>
public class ColorTransformedBitmap : ColorSpaceConvertedBitmap
{
    protected ColorTransformedBitmap()
    {
    }

    public ColorTransformedBitmap(BitmapSource source, ICCProfile sourceICCProfile, ColorSpace targetSpace, PixelFormat format)
        : base(source, sourceICCProfile, ToDngSpace(targetSpace), format)
    {
    }

    static dng_color_space ToDngSpace(ColorSpace space)
    {
        if (space.Equals(ColorSpaces.sRGB))
            return dng_space_sRGB.Instance;
        return dng_space_ProPhoto.Instance;
    }
}
