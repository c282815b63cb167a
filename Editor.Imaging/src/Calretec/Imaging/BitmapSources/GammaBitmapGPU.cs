/*
 * Copies the source pixels, then passes each row to CppAMP.PowArray together with the stored
 * gamma, one call per row.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Applies gamma correction to floating-point pixels using an accelerated routine.
/// </summary>
public class GammaBitmapGPU : ChainedBitmap
{
    private float _opacity;

    protected GammaBitmapGPU()
    {
    }

    public GammaBitmapGPU(BitmapSource source, float gamma)
        : base(source)
    {
        _opacity = gamma;
    }

    public GammaBitmapGPU Clone()
    {
        return (GammaBitmapGPU)base.Clone();
    }

    public GammaBitmapGPU CloneCurrentValue()
    {
        return (GammaBitmapGPU)base.CloneCurrentValue();
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        for (var i = 0; i < sourceRect.Height; i++)
        {
            // Passing Width * 4 floats per row assumes four float channels per pixel, so the
            // fourth channel goes through the same call as the other three.
            CppAMP.PowArray((float*)(buffer + i * stride), sourceRect.Width * 4, _opacity);
        }
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        _opacity = ((GammaBitmapGPU)sourceBitmap)._opacity;
    }
}
