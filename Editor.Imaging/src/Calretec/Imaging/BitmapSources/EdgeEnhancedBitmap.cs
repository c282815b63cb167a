/*
 * Bitmap stage that discards the base output and runs EdgeEnhancement on the requested region of
 * Source, then copies the result into the caller's buffer. The nine settings are mutable
 * properties that are read again on each CopyPixelsCore call, so changing one affects the next
 * render. CopyCore carries them to clones.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Filters;
using Calretec.Imaging.Helpers;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources;

public class EdgeEnhancedBitmap : ChainedBitmap
{
    private bool _showEdge;
    private bool _isNormalizeContrast;
    private float _lowThreshold;
    private float _highThreshold;
    private float _gaussianKernelRadius;
    private int _gaussianKernelWidth;
    private float _blurSharpen;
    private float _blurRadius;
    private float _contrast;

    /// <summary>
    /// Thresholds, kernel and blur settings are stored as given, and the defaults apply when the
    /// caller omits them. No range checks are made.
    /// </summary>
    public EdgeEnhancedBitmap(BitmapSource source,
        bool showEdge,
        bool isNormalizeContrast = false,
        float lowThreshold = 2.5f,
        float highThreshold = 7.5f,
        float gaussianKernelRadius = 2f,
        int gaussianKernelWidth = 16,
        float blurSharpen = 3f,
        float blurRadius = 5f,
        float contrast = 0f) : base(source)
    {
        ShowEdge = showEdge;
        IsNormalizeContrast = isNormalizeContrast;
        LowThreshold = lowThreshold;
        HighThreshold = highThreshold;
        GaussianKernelRadius = gaussianKernelRadius;
        GaussianKernelWidth = gaussianKernelWidth;
        BlurSharpen = blurSharpen;
        BlurRadius = blurRadius;
        Contrast = contrast;
    }

    public bool ShowEdge
    {
        get => _showEdge;
        set => _showEdge = value;
    }
    public bool IsNormalizeContrast
    {
        get => _isNormalizeContrast;
        set => _isNormalizeContrast = value;
    }
    public float LowThreshold
    {
        get => _lowThreshold;
        set => _lowThreshold = value;
    }
    public float HighThreshold
    {
        get => _highThreshold;
        set => _highThreshold = value;
    }
    public float GaussianKernelRadius
    {
        get => _gaussianKernelRadius;
        set => _gaussianKernelRadius = value;
    }
    public int GaussianKernelWidth
    {
        get => _gaussianKernelWidth;
        set => _gaussianKernelWidth = value;
    }
    public float BlurSharpen
    {
        get => _blurSharpen;
        set => _blurSharpen = value;
    }
    public float BlurRadius
    {
        get => _blurRadius;
        set => _blurRadius = value;
    }
    public float Contrast
    {
        get => _contrast;
        set => _contrast = value;
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        // Rejects any format other than 128-bit float RGBA or RGB before doing any work.
        if (Format != PixelFormats.Rgba128Float && Format != PixelFormats.Rgb128Float)
            throw new NotSupportedException($"Only {PixelFormats.Rgba128Float} and {PixelFormats.Rgb128Float} formats are supported.");

        // Reads sourceRect of Source with no border and processes it with the current property
        // values. The base CopyPixelsCore is not called, so whatever sits earlier in the chain
        // beyond Source has no effect here.
        new EdgeEnhancement(BitmapData.CreateFromBitmapSource(Source, sourceRect, 0))
            .Process(ShowEdge, IsNormalizeContrast, LowThreshold, HighThreshold,
            GaussianKernelRadius, GaussianKernelWidth, BlurSharpen, BlurRadius, Contrast)
            .CopyTo(buffer, bufferSize, stride);
    }

    public new EdgeEnhancedBitmap Clone()
    {
        return (EdgeEnhancedBitmap)base.Clone();
    }

    public new EdgeEnhancedBitmap CloneCurrentValue()
    {
        return (EdgeEnhancedBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// Copies every setting through the properties, so a clone renders the same way until one of
    /// them is changed.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap,
        bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        var src = (EdgeEnhancedBitmap)sourceBitmap;
        ShowEdge = src.ShowEdge;
        IsNormalizeContrast = src.IsNormalizeContrast;
        LowThreshold = src.LowThreshold;
        HighThreshold = src.HighThreshold;
        GaussianKernelRadius = src.GaussianKernelRadius;
        GaussianKernelWidth = src.GaussianKernelWidth;
        BlurSharpen = src.BlurSharpen;
        BlurRadius = src.BlurRadius;
        Contrast = src.Contrast;
    }
}
