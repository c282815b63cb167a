using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging;

/// <summary>
/// A link of the lazy pipeline: it describes itself as its Source does and, unless a subclass
/// computes something, hands pixel requests on to the Source.
/// </summary>
public class ChainedBitmap : CustomBitmap
{
    private BitmapSource _source;

    protected ChainedBitmap()
    {
    }

    public ChainedBitmap(BitmapSource source)
    {
        _source = source;
    }

    public BitmapSource Source
    {
        get
        {
            ReadPreamble();
            return _source;
        }
        set
        {
            WritePreamble();
            if (!ReferenceEquals(_source, value))
            {
                _source = value;
                WritePostscript();
            }
        }
    }

    public override int PixelWidth => _source?.PixelWidth ?? 0;

    public override int PixelHeight => _source?.PixelHeight ?? 0;

    public override PixelFormat Format => _source?.Format ?? PixelFormats.Default;

    public override double DpiX => _source?.DpiX ?? 96;

    public override double DpiY => _source?.DpiY ?? 96;

    public override BitmapPalette Palette => _source?.Palette;

    public override ImageMetadata Metadata => _source?.Metadata;

    public override bool IsDownloading => _source != null && _source.IsDownloading;

    public override int CumulatedDesiredBorder => DesiredBorder + ((_source as CustomBitmap)?.CumulatedDesiredBorder ?? 0);

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        _source?.CopyPixels(sourceRect, buffer, bufferSize, stride);
    }

    /// <summary>
    /// A copy that will be frozen needs a frozen source; otherwise the source is shared.
    /// </summary>
    protected override void CopyCore(CustomBitmap source, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(source, useCurrentValue, willBeFrozen);
        BitmapSource chained = ((ChainedBitmap)source)._source;
        if (willBeFrozen && chained != null && !chained.IsFrozen)
            chained = (BitmapSource)(useCurrentValue ? chained.GetCurrentValueAsFrozen() : chained.GetAsFrozen());
        _source = chained;
    }
}
