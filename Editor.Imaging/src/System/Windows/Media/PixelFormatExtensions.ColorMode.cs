namespace System.Windows.Media;

public static partial class PixelFormatExtensions
{
    /// <summary>
    /// The layouts that colour management tells apart.
    /// </summary>
    public enum ColorMode
    {
        /// <summary>
        /// Unknown is first, so default(ColorMode) is Unknown. Members are numbered implicitly, so
        /// inserting one shifts the values of the members after it.
        /// </summary>
        Unknown,
        Gray8,
        Gray16,
        Gray32Float,
        Bgr24,
        Rgb24,
        Bgr32,
        Bgra32,
        Pbgra32,
        Rgb48,
        Rgba64,
        Prgba64,
        Rgb128Float,
        Rgba128Float,
        Prgba128Float,
        Cmyk32,
    }

    /// <summary>
    /// This compares by equality against each known format. Every other format maps to Unknown.
    /// </summary>
    public static ColorMode GetColorMode(this PixelFormat pixelFormat)
    {
        if (pixelFormat == PixelFormats.Gray8) return ColorMode.Gray8;
        if (pixelFormat == PixelFormats.Gray16) return ColorMode.Gray16;
        if (pixelFormat == PixelFormats.Gray32Float) return ColorMode.Gray32Float;
        if (pixelFormat == PixelFormats.Bgr24) return ColorMode.Bgr24;
        if (pixelFormat == PixelFormats.Rgb24) return ColorMode.Rgb24;
        if (pixelFormat == PixelFormats.Bgr32) return ColorMode.Bgr32;
        if (pixelFormat == PixelFormats.Bgra32) return ColorMode.Bgra32;
        if (pixelFormat == PixelFormats.Pbgra32) return ColorMode.Pbgra32;
        if (pixelFormat == PixelFormats.Rgb48) return ColorMode.Rgb48;
        if (pixelFormat == PixelFormats.Rgba64) return ColorMode.Rgba64;
        if (pixelFormat == PixelFormats.Prgba64) return ColorMode.Prgba64;
        if (pixelFormat == PixelFormats.Rgb128Float) return ColorMode.Rgb128Float;
        if (pixelFormat == PixelFormats.Rgba128Float) return ColorMode.Rgba128Float;
        if (pixelFormat == PixelFormats.Prgba128Float) return ColorMode.Prgba128Float;
        if (pixelFormat == PixelFormats.Cmyk32) return ColorMode.Cmyk32;
        return ColorMode.Unknown;
    }
}
