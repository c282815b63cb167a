/*
 * Bridges WPF PixelFormat values and this imaging code's own channel model. A static table maps
 * pixel-format GUIDs to PixelFormat instances, and Guid() maps back with a switch. Most queries
 * first read one of two non-public PixelFormat properties through reflection: the format's kind
 * number, cast to PixelFormatKind, or its flag set, cast to PixelFormatFlags. Channel layout
 * questions funnel through ChannelOrder(), which GetChannelIndex turns into array positions used
 * by the ColorFromValues and ColorToValues conversions. ChannelCount, ChannelFormat, BitDepth and
 * the Is8/16/32Bit tests rest on the per-kind BytesPerChannel table, and every kind switch throws
 * ArgumentException for kinds it does not list.
 */
using System.Collections.Generic;
using System.Reflection;

namespace System.Windows.Media;

public static partial class PixelFormatExtensions
{
    /// <summary>
    /// Filled once by the static constructor and only read afterwards, through CreatePixelFormat.
    /// </summary>
    private static Dictionary<Guid, PixelFormat> _availablePixelFormats;

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each GUID may appear only once here. A throw
    /// from a static constructor leaves the whole class unusable for the rest of the process,
    /// because every later call raises TypeInitializationException. Guid() performs the reverse
    /// lookup with a switch, so a format added here needs a matching case there.
    /// </summary>
    static PixelFormatExtensions()
    {
        _availablePixelFormats = new Dictionary<Guid, PixelFormat>();

        _availablePixelFormats.Add(PixelFormatIdentifiers.Format128bppPRGBAFloatGUID, PixelFormats.Prgba128Float);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format128bppRGBAFloatGUID, PixelFormats.Rgba128Float);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format128bppRGBFloatGUID, PixelFormats.Rgb128Float);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format16bppBGR555GUID, PixelFormats.Bgr555);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format16bppBGR565GUID, PixelFormats.Bgr565);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format16bppGrayGUID, PixelFormats.Gray16);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format1bppIndexedGUID, PixelFormats.Indexed1);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format24bppBGRGUID, PixelFormats.Bgr24);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format24bppRGBGUID, PixelFormats.Rgb24);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format2bppGrayGUID, PixelFormats.Gray2);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format2bppIndexedGUID, PixelFormats.Indexed2);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format32bppBGRGUID, PixelFormats.Bgr32);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format32bppBGR101010GUID, PixelFormats.Bgr101010);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format32bppBGRAGUID, PixelFormats.Bgra32);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format32bppCMYKGUID, PixelFormats.Cmyk32);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format32bppGrayFloatGUID, PixelFormats.Gray32Float);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format32bppPBGRAGUID, PixelFormats.Pbgra32);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format48bppRGBGUID, PixelFormats.Rgb48);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format4bppGrayGUID, PixelFormats.Gray4);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format4bppIndexedGUID, PixelFormats.Indexed4);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format64bppPRGBAGUID, PixelFormats.Prgba64);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format64bppRGBAGUID, PixelFormats.Rgba64);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format8bppGrayGUID, PixelFormats.Gray8);
        _availablePixelFormats.Add(PixelFormatIdentifiers.Format8bppIndexedGUID, PixelFormats.Indexed8);
        _availablePixelFormats.Add(PixelFormatIdentifiers.FormatBlackWhiteGUID, PixelFormats.BlackWhite);
        // The catch-all identifier maps to PixelFormats.Default, and Guid() returns it for
        // PixelFormatKind.Default.
        _availablePixelFormats.Add(PixelFormatIdentifiers.FormatDontCareGUID, PixelFormats.Default);
    }

    /// <summary>
    /// Uses the dictionary indexer, so a GUID missing from the table throws KeyNotFoundException
    /// rather than returning a fallback format.
    /// </summary>
    public static PixelFormat CreatePixelFormat(Guid guidPixelFormat)
    {
        return _availablePixelFormats[guidPixelFormat];
    }

    /// <summary>
    /// Reads the non-public instance property "PixelFormatEnum" by name. GetProperty returns null
    /// if no such property exists, and the following GetValue call then throws
    /// NullReferenceException. The direct cast assumes the stored number uses the same values as
    /// PixelFormatKind.
    /// </summary>
    internal static PixelFormatKind PixelFormatEnum(this PixelFormat b)
    {
        return (PixelFormatKind)b.GetType()
            .GetProperty("PixelFormatEnum", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(b, null);
    }

    internal static PixelFormatFlags pixelFormatFlags(this PixelFormat b)
    {
        return (PixelFormatFlags)b.GetType()
            .GetProperty("pixelFormatFlags", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(b, null);
    }

    /// <summary>
    /// Returns a new list each call, giving the channels in memory order for the format's kind. For
    /// example, Bgr24 yields Blue, Green, Red, and Rgb24 yields Red, Green, Blue.
    /// </summary>
    public static IList<Channel> GetChannels(this PixelFormat pixelFormat)
    {
        var channels = new List<Channel>();

        var pixelFormatEnum = pixelFormat.PixelFormatEnum();

        switch (pixelFormatEnum)
        {
            // Default and Extended share the value 0, so this label also covers Extended.
            case PixelFormatKind.Default:
                channels.Add(Channel.Undefined);
                break;
            // Palette indices are reported as a single Gray channel, which matches GetChannelIndex
            // returning 0 for palettized formats.
            case PixelFormatKind.Indexed1:
            case PixelFormatKind.Indexed2:
            case PixelFormatKind.Indexed4:
            case PixelFormatKind.Indexed8:
                channels.Add(Channel.Gray);
                break;
            case PixelFormatKind.BlackWhite:
            case PixelFormatKind.Gray2:
            case PixelFormatKind.Gray4:
            case PixelFormatKind.Gray8:
            case PixelFormatKind.Gray16:
            case PixelFormatKind.Gray32Float:
                channels.Add(Channel.Gray);
                break;
            case PixelFormatKind.Bgr555:
            case PixelFormatKind.Bgr565:
            case PixelFormatKind.Bgr24:
            case PixelFormatKind.Bgr101010:
                channels.Add(Channel.Blue);
                channels.Add(Channel.Green);
                channels.Add(Channel.Red);
                break;
            case PixelFormatKind.Rgb24:
            case PixelFormatKind.Rgb48:
                channels.Add(Channel.Red);
                channels.Add(Channel.Green);
                channels.Add(Channel.Blue);
                break;
            // The fourth byte of Bgr32 is listed as Unused, so the list still has one entry per
            // byte slot.
            case PixelFormatKind.Bgr32:
                channels.Add(Channel.Blue);
                channels.Add(Channel.Green);
                channels.Add(Channel.Red);
                channels.Add(Channel.Unused);
                break;
            case PixelFormatKind.Bgra32:
                channels.Add(Channel.Blue);
                channels.Add(Channel.Green);
                channels.Add(Channel.Red);
                channels.Add(Channel.Alpha);
                break;
            case PixelFormatKind.Pbgra32:
                channels.Add(Channel.Blue);
                channels.Add(Channel.Green);
                channels.Add(Channel.Red);
                channels.Add(Channel.Alpha);
                break;
            case PixelFormatKind.Rgba64:
            case PixelFormatKind.Rgba128Float:
                channels.Add(Channel.Red);
                channels.Add(Channel.Green);
                channels.Add(Channel.Blue);
                channels.Add(Channel.Alpha);
                break;
            case PixelFormatKind.Prgba64:
            case PixelFormatKind.Prgba128Float:
                channels.Add(Channel.Red);
                channels.Add(Channel.Green);
                channels.Add(Channel.Blue);
                channels.Add(Channel.Alpha);
                break;
            case PixelFormatKind.Rgb128Float:
                channels.Add(Channel.Red);
                channels.Add(Channel.Green);
                channels.Add(Channel.Blue);
                channels.Add(Channel.Unused);
                break;
            case PixelFormatKind.Cmyk32:
                channels.Add(Channel.Cyan);
                channels.Add(Channel.Magenta);
                channels.Add(Channel.Yellow);
                channels.Add(Channel.Black);
                break;
            // Kinds missing from the enum's listed cases, and any listed kind without a case here,
            // end up in this branch.
            default:
                throw new ArgumentException("Unhandled PixelFormat value: " + pixelFormatEnum, "pixelFormat");
        }

        return channels;
    }

    /// <summary>
    /// Reverse of the static table. Each listed kind maps to exactly one identifier, and Default
    /// maps to the catch-all identifier.
    /// </summary>
    public static Guid Guid(this PixelFormat pixelFormat)
    {
        var pixelFormatEnum = pixelFormat.PixelFormatEnum();

        switch (pixelFormatEnum)
        {
            case PixelFormatKind.Default:
                return PixelFormatIdentifiers.FormatDontCareGUID;
            case PixelFormatKind.Indexed1:
                return PixelFormatIdentifiers.Format1bppIndexedGUID;
            case PixelFormatKind.Indexed2:
                return PixelFormatIdentifiers.Format2bppIndexedGUID;
            case PixelFormatKind.Indexed4:
                return PixelFormatIdentifiers.Format4bppIndexedGUID;
            case PixelFormatKind.Indexed8:
                return PixelFormatIdentifiers.Format8bppIndexedGUID;
            case PixelFormatKind.BlackWhite:
                return PixelFormatIdentifiers.FormatBlackWhiteGUID;
            case PixelFormatKind.Gray2:
                return PixelFormatIdentifiers.Format2bppGrayGUID;
            case PixelFormatKind.Gray4:
                return PixelFormatIdentifiers.Format4bppGrayGUID;
            case PixelFormatKind.Gray8:
                return PixelFormatIdentifiers.Format8bppGrayGUID;
            case PixelFormatKind.Bgr555:
                return PixelFormatIdentifiers.Format16bppBGR555GUID;
            case PixelFormatKind.Bgr565:
                return PixelFormatIdentifiers.Format16bppBGR565GUID;
            case PixelFormatKind.Gray16:
                return PixelFormatIdentifiers.Format16bppGrayGUID;
            case PixelFormatKind.Bgr24:
                return PixelFormatIdentifiers.Format24bppBGRGUID;
            case PixelFormatKind.Rgb24:
                return PixelFormatIdentifiers.Format24bppRGBGUID;
            case PixelFormatKind.Bgr32:
                return PixelFormatIdentifiers.Format32bppBGRGUID;
            case PixelFormatKind.Bgra32:
                return PixelFormatIdentifiers.Format32bppBGRAGUID;
            case PixelFormatKind.Pbgra32:
                return PixelFormatIdentifiers.Format32bppPBGRAGUID;
            case PixelFormatKind.Gray32Float:
                return PixelFormatIdentifiers.Format32bppGrayFloatGUID;
            case PixelFormatKind.Bgr101010:
                return PixelFormatIdentifiers.Format32bppBGR101010GUID;
            case PixelFormatKind.Rgb48:
                return PixelFormatIdentifiers.Format48bppRGBGUID;
            case PixelFormatKind.Rgba64:
                return PixelFormatIdentifiers.Format64bppRGBAGUID;
            case PixelFormatKind.Prgba64:
                return PixelFormatIdentifiers.Format64bppPRGBAGUID;
            case PixelFormatKind.Rgba128Float:
                return PixelFormatIdentifiers.Format128bppRGBAFloatGUID;
            case PixelFormatKind.Prgba128Float:
                return PixelFormatIdentifiers.Format128bppPRGBAFloatGUID;
            case PixelFormatKind.Rgb128Float:
                return PixelFormatIdentifiers.Format128bppRGBFloatGUID;
            case PixelFormatKind.Cmyk32:
                return PixelFormatIdentifiers.Format32bppCMYKGUID;
            default:
                throw new ArgumentException("Unhandled PixelFormat value: " + pixelFormatEnum, "pixelFormat");
        }
    }

    /// <summary>
    /// Any of the two four-channel orders or the N-channel alpha flag counts as alpha. Formats
    /// whose only alpha information lies in other flags report false.
    /// </summary>
    public static bool HasAlpha(this PixelFormat pixelFormat)
    {
        var flags = pixelFormat.pixelFormatFlags();
        return (flags & PixelFormatFlags.ChannelOrderABGR) != 0 ||
               (flags & PixelFormatFlags.ChannelOrderARGB) != 0 ||
               (flags & PixelFormatFlags.NChannelAlpha) != 0;
    }

    /// <summary>
    /// The checks run in priority order, so a flag set containing both the ABGR and BGR bits
    /// reports ChannelOrderBGRA. The ABGR and ARGB flags map to the BGRA and RGBA enum members as
    /// written.
    /// </summary>
    public static ChannelOrder ChannelOrder(this PixelFormat pixelFormat)
    {
        var flags = pixelFormat.pixelFormatFlags();

        if ((flags & PixelFormatFlags.ChannelOrderABGR) != 0)
        {
            return System.Windows.Media.ChannelOrder.ChannelOrderBGRA;
        }

        if ((flags & PixelFormatFlags.ChannelOrderARGB) != 0)
        {
            return System.Windows.Media.ChannelOrder.ChannelOrderRGBA;
        }

        if ((flags & PixelFormatFlags.ChannelOrderBGR) != 0)
        {
            return System.Windows.Media.ChannelOrder.ChannelOrderBGR;
        }

        if ((flags & PixelFormatFlags.ChannelOrderRGB) != 0)
        {
            return System.Windows.Media.ChannelOrder.ChannelOrderRGB;
        }

        // No bit inside the channel-order mask means the format carries no order at all, so the
        // result is Undefined.
        if ((flags & PixelFormatFlags.ChannelOrderMask) == 0)
        {
            return System.Windows.Media.ChannelOrder.Undefined;
        }

        // Reached only when some bit inside the mask is set but none of the four checks above
        // matched. The mask value itself is then returned as a marker.
        return System.Windows.Media.ChannelOrder.ChannelOrderMask;
    }

    /// <summary>
    /// Uses GetChannelIndex's ArgumentOutOfRangeException as the "absent" signal; other exception
    /// types propagate. Channel.First, and any channel on a palettized format, always report true
    /// because GetChannelIndex returns 0 for them.
    /// </summary>
    public static bool HasChannel(this PixelFormat pixelFormat, Channel channel)
    {
        try
        {
            pixelFormat.GetChannelIndex(channel);
            return true;
        }
        catch (ArgumentOutOfRangeException)
        {
            return false;
        }
    }

    /// <summary>
    /// Computed as whole bytes per pixel divided by bytes per channel. For example, Bgra32 gives 4
    /// / 1 = 4 and Rgb48 gives 6 / 2 = 3. Kinds not listed in BytesPerChannel throw.
    /// </summary>
    public static int ChannelCount(this PixelFormat pixelFormat)
    {
        return pixelFormat.BytesPerPixel() / pixelFormat.BytesPerChannel();
    }

    /// <summary>
    /// Picks the single-channel gray format with the same per-channel depth, for example Rgba64
    /// maps to Gray16. Gray and indexed formats come back unchanged. Default, Bgr555, Bgr565 and
    /// Bgr101010 have no case and throw.
    /// </summary>
    public static PixelFormat ChannelFormat(this PixelFormat pixelFormat)
    {
        var pixelFormatEnum = pixelFormat.PixelFormatEnum();

        switch (pixelFormatEnum)
        {
            case PixelFormatKind.Indexed1:
            case PixelFormatKind.Indexed2:
            case PixelFormatKind.Indexed4:
            case PixelFormatKind.Indexed8:
            case PixelFormatKind.BlackWhite:
            case PixelFormatKind.Gray2:
            case PixelFormatKind.Gray4:
            case PixelFormatKind.Gray8:
            case PixelFormatKind.Gray16:
            case PixelFormatKind.Gray32Float:
                return pixelFormat;
            case PixelFormatKind.Bgr24:
            case PixelFormatKind.Rgb24:
            case PixelFormatKind.Bgr32:
            case PixelFormatKind.Bgra32:
            case PixelFormatKind.Pbgra32:
            case PixelFormatKind.Cmyk32:
                return PixelFormats.Gray8;
            case PixelFormatKind.Rgb48:
            case PixelFormatKind.Rgba64:
            case PixelFormatKind.Prgba64:
                return PixelFormats.Gray16;
            case PixelFormatKind.Rgba128Float:
            case PixelFormatKind.Prgba128Float:
            case PixelFormatKind.Rgb128Float:
                return PixelFormats.Gray32Float;
            default:
                throw new ArgumentException("Unhandled PixelFormat value: " + pixelFormatEnum, "pixelFormat");
        }
    }

    /// <summary>
    /// Rounds the bit count up to whole bytes. For example, 1 bpp and 4 bpp both give 1, and 24 bpp
    /// gives 3.
    /// </summary>
    public static int BytesPerPixel(this PixelFormat pixelFormat)
    {
        return (pixelFormat.BitsPerPixel + 7) / 8;
    }

    /// <summary>
    /// Computes unpadded row bytes, rounded up. For example, 5 pixels of a 4 bpp format give 20
    /// bits, and (20 + 7) / 8 = 3. The product uses int arithmetic, so very large widths can
    /// overflow.
    /// </summary>
    public static int WidthInBytes(this PixelFormat pixelFormat, int width)
    {
        return (width * pixelFormat.BitsPerPixel + 7) / 8;
    }

    /// <summary>
    /// Uses the same formula as WidthInBytes.
    /// </summary>
    public static int ByteWidth(this PixelFormat pixelFormat, int width)
    {
        return (width * pixelFormat.BitsPerPixel + 7) / 8;
    }

    /// <summary>
    /// Delegates to ComputeStride, so the row is padded to a multiple of padBytes.
    /// </summary>
    public static int ByteWidth(this PixelFormat pixelFormat, int width, int padBytes)
    {
        return pixelFormat.ComputeStride(width, padBytes);
    }

    /// <summary>
    /// Returns bytes per channel for each kind, with sub-byte and 16-bit packed formats counted as
    /// 1. ChannelCount, ChannelFormat, BitDepth and the Is8/16/32Bit tests all depend on these
    /// values.
    /// </summary>
    public static int BytesPerChannel(this PixelFormat pixelFormat)
    {
        var pixelFormatEnum = pixelFormat.PixelFormatEnum();

        switch (pixelFormatEnum)
        {
            case PixelFormatKind.Indexed1:
            case PixelFormatKind.Indexed2:
            case PixelFormatKind.Indexed4:
            case PixelFormatKind.BlackWhite:
            case PixelFormatKind.Gray2:
            case PixelFormatKind.Gray4:
            case PixelFormatKind.Bgr555:
            case PixelFormatKind.Bgr565:
                return 1;
            case PixelFormatKind.Indexed8:
            case PixelFormatKind.Gray8:
            case PixelFormatKind.Bgr24:
            case PixelFormatKind.Rgb24:
            case PixelFormatKind.Bgr32:
            case PixelFormatKind.Bgra32:
            case PixelFormatKind.Pbgra32:
            case PixelFormatKind.Cmyk32:
                return 1;
            case PixelFormatKind.Gray16:
            case PixelFormatKind.Rgb48:
            case PixelFormatKind.Rgba64:
            case PixelFormatKind.Prgba64:
                return 2;
            case PixelFormatKind.Gray32Float:
            case PixelFormatKind.Rgba128Float:
            case PixelFormatKind.Prgba128Float:
            case PixelFormatKind.Rgb128Float:
                return 4;
            case PixelFormatKind.Bgr101010:
                return 2;
            default:
                throw new ArgumentException("Unhandled PixelFormat value: " + pixelFormatEnum, "pixelFormat");
        }
    }

    public static int ComputeStride(this PixelFormat pixelFormat, int pixelWidth, int padBytes)
    {
        // Converts the pad unit to bits so that the rounding below happens on the total bit count.
        // A padBytes of 0 leads to a division by zero in the next line.
        int padBits = padBytes << 3;
        // Rounds the row's bit count up to a multiple of the pad unit and then converts it to
        // bytes. For example, Bgr24 with width 5 and padBytes 4 gives 120 bits, then (120 + 31) /
        // 32 = 4 units, times 4 = 16 bytes.
        return (pixelFormat.BitsPerPixel * pixelWidth + padBits - 1) / padBits * padBytes;
    }

    /// <summary>
    /// Every per-channel size other than 1 or 2 bytes falls to ThirtyTwoBit. Kinds that
    /// BytesPerChannel rejects throw before this switch is reached.
    /// </summary>
    public static Calretec.Imaging.GrayBitDepth BitDepth(this PixelFormat pixelFormat)
    {
        switch (pixelFormat.BytesPerChannel())
        {
            case 1:
                return Calretec.Imaging.GrayBitDepth.EightBit;
            case 2:
                return Calretec.Imaging.GrayBitDepth.SixteenBit;
            default:
                return Calretec.Imaging.GrayBitDepth.ThirtyTwoBit;
        }
    }

    /// <summary>
    /// Returns false only for the two BGR orders. Gray, CMYK and undefined orders therefore all
    /// report true.
    /// </summary>
    public static bool IsRGB(this PixelFormat pixelFormat)
    {
        ChannelOrder order = pixelFormat.ChannelOrder();
        return order != System.Windows.Media.ChannelOrder.ChannelOrderBGR &&
               order != System.Windows.Media.ChannelOrder.ChannelOrderBGRA;
    }

    public static int GetChannelIndex(this PixelFormat pixelFormat, Channel channel)
    {
        // Checked before any flags are read, so Channel.First is 0 for every format, including
        // those with an undefined order.
        if (channel == Channel.First)
        {
            return 0;
        }

        ChannelOrder order = pixelFormat.ChannelOrder();

        switch (channel)
        {
            case Channel.Red:
                switch (order)
                {
                    case System.Windows.Media.ChannelOrder.ChannelOrderRGB:
                    case System.Windows.Media.ChannelOrder.ChannelOrderRGBA:
                        return 0;
                    case System.Windows.Media.ChannelOrder.ChannelOrderBGR:
                    case System.Windows.Media.ChannelOrder.ChannelOrderBGRA:
                        return 2;
                }
                break;
            case Channel.Green:
                switch (order)
                {
                    case System.Windows.Media.ChannelOrder.ChannelOrderRGB:
                    case System.Windows.Media.ChannelOrder.ChannelOrderBGR:
                    case System.Windows.Media.ChannelOrder.ChannelOrderRGBA:
                    case System.Windows.Media.ChannelOrder.ChannelOrderBGRA:
                        return 1;
                }
                break;
            case Channel.Blue:
                switch (order)
                {
                    case System.Windows.Media.ChannelOrder.ChannelOrderRGB:
                    case System.Windows.Media.ChannelOrder.ChannelOrderRGBA:
                        return 2;
                    case System.Windows.Media.ChannelOrder.ChannelOrderBGR:
                    case System.Windows.Media.ChannelOrder.ChannelOrderBGRA:
                        return 0;
                }
                break;
            case Channel.Alpha:
                if (order == System.Windows.Media.ChannelOrder.ChannelOrderRGBA ||
                    order == System.Windows.Media.ChannelOrder.ChannelOrderBGRA)
                {
                    return 3;
                }
                break;
            // Gray formats keep their single channel at index 0. Palettized formats are accepted
            // here as well.
            case Channel.Gray:
                if (pixelFormat.IsGray() || pixelFormat.IsPalettized())
                {
                    return 0;
                }
                break;
        }

        // Any channel not matched above resolves to index 0 on a palettized format, so colour
        // channels of an indexed image all point at the index byte.
        if (pixelFormat.IsPalettized())
        {
            return 0;
        }

        // HasChannel relies on this exact exception type. Changing it would make HasChannel throw
        // instead of returning false.
        throw new ArgumentOutOfRangeException(nameof(channel));
    }

    /// <summary>
    /// Treats the values as scRGB floats in the format's channel order. The array must reach the
    /// highest channel index in use, which is 3 when alpha is present.
    /// </summary>
    public static Color ColorFromValues(this PixelFormat pixelFormat, float[] values)
    {
        if (pixelFormat.IsGray() || pixelFormat.IsPalettized())
        {
            // A single gray or index value is copied into all three colour components with full
            // alpha.
            return Color.FromScRgb(1f, values[0], values[0], values[0]);
        }

        int redIndex = pixelFormat.GetChannelIndex(Channel.Red);
        int greenIndex = pixelFormat.GetChannelIndex(Channel.Green);
        int blueIndex = pixelFormat.GetChannelIndex(Channel.Blue);

        // Without alpha the colour is opaque (1), and any fourth slot such as Bgr32's unused byte
        // is ignored.
        if (!pixelFormat.HasAlpha())
        {
            return Color.FromScRgb(1f, values[redIndex], values[greenIndex], values[blueIndex]);
        }

        int alphaIndex = pixelFormat.GetChannelIndex(Channel.Alpha);
        return Color.FromScRgb(values[alphaIndex], values[redIndex], values[greenIndex], values[blueIndex]);
    }

    /// <summary>
    /// Reduces each 16-bit sample to 8 bits and then reuses the byte overload, so 16-bit precision
    /// is lost.
    /// </summary>
    public static Color ColorFromValues(this PixelFormat pixelFormat, ushort[] values)
    {
        byte[] bytes = new byte[values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            // Divides by 256, rounds, and clamps to 255. For example, 65535 / 256 = 255.996, which
            // rounds to 256 and is clamped to 255, and 32768 becomes 128. Math.Round's default
            // midpoint rule rounds to even, so 384 (1.5) becomes 2 and 640 (2.5) also becomes 2.
            bytes[i] = (byte)Math.Min(255d, Math.Round(values[i] / 256d));
        }

        return pixelFormat.ColorFromValues(bytes);
    }

    /// <summary>
    /// Byte counterpart of the float overload, with the same index lookup and the same array-length
    /// requirement.
    /// </summary>
    public static Color ColorFromValues(this PixelFormat pixelFormat, byte[] values)
    {
        if (pixelFormat.IsGray() || pixelFormat.IsPalettized())
        {
            // FromRgb yields an opaque colour, with the single sample used for R, G and B.
            return Color.FromRgb(values[0], values[0], values[0]);
        }

        int redIndex = pixelFormat.GetChannelIndex(Channel.Red);
        int greenIndex = pixelFormat.GetChannelIndex(Channel.Green);
        int blueIndex = pixelFormat.GetChannelIndex(Channel.Blue);

        if (!pixelFormat.HasAlpha())
        {
            // Without alpha the result is opaque and any extra slot is ignored.
            return Color.FromRgb(values[redIndex], values[greenIndex], values[blueIndex]);
        }

        int alphaIndex = pixelFormat.GetChannelIndex(Channel.Alpha);
        return Color.FromArgb(values[alphaIndex], values[redIndex], values[greenIndex], values[blueIndex]);
    }

    /// <summary>
    /// Returns a byte[] typed as Array, sized by the format's channel mask count. Slots that are
    /// not written, such as an unused padding channel, stay 0.
    /// </summary>
    public static Array ColorToValues(this PixelFormat pixelFormat, Color color)
    {
        // The array's length depends on Masks.Count, while the indexes come from GetChannelIndex,
        // so a format whose masks list is shorter than index 3 would overflow when alpha is
        // written.
        byte[] values = new byte[pixelFormat.Masks.Count];

        if (pixelFormat.IsGray() || pixelFormat.IsPalettized())
        {
            // Gray and palettized formats get one converted value in slot 0. For palettized data
            // this is a gray level, not a palette lookup.
            values[0] = (byte)Calretec.Imaging.Helpers.ColorHelper.RGBToGray(color.R, color.G, color.B);
        }
        else
        {
            int redIndex = pixelFormat.GetChannelIndex(Channel.Red);
            int greenIndex = pixelFormat.GetChannelIndex(Channel.Green);
            int blueIndex = pixelFormat.GetChannelIndex(Channel.Blue);

            values[redIndex] = color.R;
            values[greenIndex] = color.G;
            values[blueIndex] = color.B;

            // The alpha slot is filled only when HasAlpha is true, so RGB-only formats never touch
            // index 3.
            if (pixelFormat.HasAlpha())
            {
                int alphaIndex = pixelFormat.GetChannelIndex(Channel.Alpha);
                values[alphaIndex] = color.A;
            }
        }

        return values;
    }

    /// <summary>
    /// These three tests inherit BytesPerChannel's table, so they throw for kinds it does not list,
    /// such as Default.
    /// </summary>
    public static bool Is8Bit(this PixelFormat pixelFormat)
    {
        return pixelFormat.BytesPerChannel() == 1;
    }

    public static bool Is16Bit(this PixelFormat pixelFormat)
    {
        return pixelFormat.BytesPerChannel() == 2;
    }

    public static bool Is32Bit(this PixelFormat pixelFormat)
    {
        return pixelFormat.BytesPerChannel() == 4;
    }

    /// <summary>
    /// The remaining predicates each test a single bit of the reflected flag set.
    /// </summary>
    public static bool IsPalettized(this PixelFormat pixelFormat)
    {
        return (pixelFormat.pixelFormatFlags() & PixelFormatFlags.Palettized) != 0;
    }

    public static bool IsPremultiplied(this PixelFormat pixelFormat)
    {
        return (pixelFormat.pixelFormatFlags() & PixelFormatFlags.Premultiplied) != 0;
    }

    public static bool IsSRGB(this PixelFormat pixelFormat)
    {
        return (pixelFormat.pixelFormatFlags() & PixelFormatFlags.IsSRGB) != 0;
    }

    public static bool IsScRGB(this PixelFormat pixelFormat)
    {
        return (pixelFormat.pixelFormatFlags() & PixelFormatFlags.IsScRGB) != 0;
    }

    public static bool IsGray(this PixelFormat pixelFormat)
    {
        return (pixelFormat.pixelFormatFlags() & PixelFormatFlags.IsGray) != 0;
    }

    public static bool IsCMYK(this PixelFormat pixelFormat)
    {
        return (pixelFormat.pixelFormatFlags() & PixelFormatFlags.IsCMYK) != 0;
    }

    /// <summary>
    /// Compares only total bit size and mask count, not channel order or meaning. Bgra32 and
    /// Pbgra32 therefore count as castable either way, and so do Bgr24 and Rgb24.
    /// </summary>
    public static bool CanCastTo(this PixelFormat pixelFormat, PixelFormat destinationPixelFormat)
    {
        return pixelFormat.BitsPerPixel == destinationPixelFormat.BitsPerPixel &&
               pixelFormat.Masks.Count == destinationPixelFormat.Masks.Count;
    }

    /// <summary>
    /// Lookup keys for the static table and the return values of Guid(). Both places must stay in
    /// step with this list.
    /// </summary>
    internal static class PixelFormatIdentifiers
    {
        internal static readonly Guid Format128bppPRGBAFloatGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x1a);
        internal static readonly Guid Format128bppRGBAFloatGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x19);
        internal static readonly Guid Format128bppRGBFloatGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x1b);
        internal static readonly Guid Format16bppBGR555GUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x09);
        internal static readonly Guid Format16bppBGR565GUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x0a);
        internal static readonly Guid Format16bppGrayGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x0b);
        internal static readonly Guid Format1bppIndexedGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x01);
        internal static readonly Guid Format24bppBGRGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x0c);
        internal static readonly Guid Format24bppRGBGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x0d);
        internal static readonly Guid Format2bppGrayGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x06);
        internal static readonly Guid Format2bppIndexedGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x02);
        internal static readonly Guid Format32bppBGRGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x0e);
        internal static readonly Guid Format32bppBGR101010GUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x14);
        internal static readonly Guid Format32bppBGRAGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x0f);
        internal static readonly Guid Format32bppCMYKGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x1c);
        internal static readonly Guid Format32bppGrayFloatGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x11);
        internal static readonly Guid Format32bppPBGRAGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x10);
        internal static readonly Guid Format48bppRGBGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x15);
        internal static readonly Guid Format4bppGrayGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x07);
        internal static readonly Guid Format4bppIndexedGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x03);
        internal static readonly Guid Format64bppPRGBAGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x17);
        internal static readonly Guid Format64bppRGBAGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x16);
        internal static readonly Guid Format8bppGrayGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x08);
        internal static readonly Guid Format8bppIndexedGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x04);
        internal static readonly Guid FormatBlackWhiteGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x05);
        internal static readonly Guid FormatDontCareGUID = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x00);
    }

    /// <summary>
    /// The numbers are cast directly from the reflected property, so they must match its values
    /// exactly. Default and Extended share 0, and unlisted numbers such as 18, 19 or 24 still cast
    /// but hit the default branches and throw.
    /// </summary>
    internal enum PixelFormatKind : int
    {
        Default = 0,
        Extended = 0,
        Indexed1 = 1,
        Indexed2 = 2,
        Indexed4 = 3,
        Indexed8 = 4,
        BlackWhite = 5,
        Gray2 = 6,
        Gray4 = 7,
        Gray8 = 8,
        Bgr555 = 9,
        Bgr565 = 10,
        Gray16 = 11,
        Bgr24 = 12,
        Rgb24 = 13,
        Bgr32 = 14,
        Bgra32 = 15,
        Pbgra32 = 16,
        Gray32Float = 17,
        Bgr101010 = 20,
        Rgb48 = 21,
        Rgba64 = 22,
        Prgba64 = 23,
        Rgba128Float = 25,
        Prgba128Float = 26,
        Rgb128Float = 27,
        Cmyk32 = 28,
    }
}
