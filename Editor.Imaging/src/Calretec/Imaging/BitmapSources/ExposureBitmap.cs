/*
 * Applies an exposure adjustment on top of the pixels of the source chain. The constructor builds
 * one 4096-entry lookup table from the exposure and shadow values. Each pixel request copies the
 * source pixels, removes gamma, maps red, green and blue through the table, then restores gamma.
 * CopyCore takes the exposure, shadow and table from the bitmap being copied.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Filters;

namespace Calretec.Imaging.BitmapSources;

public class ExposureBitmap : ChainedBitmap
{
    private double _exp;
    private double _shadow;
    private dng_1d_table _gammaTable = new(4096);
    private dng_1d_table _exposureTable = new(4096);
    private dng_1d_table _exposureInverseTable = new(4096);

    protected ExposureBitmap()
    {
    }

    public ExposureBitmap(BitmapSource source, double exp, double shadow) :
        base(source)
    {
        _exp = exp;
        _shadow = shadow;

        double white;
        double black;

        var baselineExposure = 1;
        var shadowScale = 1;

        // Positive exposure builds a ramp whose white point is 2^-exp, with black equal to
        // shadow/1000; non-positive exposure uses the tone function.
        if (exp > 0.0)
        {
            white = 1 / Math.Pow(2, Math.Max(0, _exp));
            // For example, exp 1 gives a white point of 0.5, and shadow 5 gives a black of 0.005,
            // since both scales are 1.
            black = (_shadow * shadowScale * baselineExposure) * 0.001;

            var s1 = new dng_function_exposure_ramp(white, black, black);
            var max = Math.Min(black, 0.99 * white);
            _exposureTable.Initialize(   s1);
        }
        else
        {
            // Exposure of zero or below reaches this branch and is shaped by the tone function
            // instead of a ramp.
            var toneFunc = new dng_function_exposure_tone(exp);
            _exposureTable.Initialize(toneFunc);
            return;
        }
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        // The source pixels must be in the buffer first, because every later step edits the buffer
        // in place.
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        var roi = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
        // The table is applied in linear space, between the inverse and forward gamma; alpha is
        // left untouched.
        IPP.GammaInv_32f_AC4IR(buffer, stride, roi, 0f, 1f);

        for (int i = 0; i < sourceRect.Height; i++)
        {
            // Each row starts at its own stride offset, and the pointer then moves one four-float
            // pixel at a time.
            var pDst = (float4*)(buffer + i * stride);
            for (int j = 0; j < sourceRect.Width; j++)
            {
                var r = _exposureTable.Interpolate((*pDst).X);
                var g = _exposureTable.Interpolate((*pDst).Y);
                var b = _exposureTable.Interpolate((*pDst).Z);
                // Alpha is carried over unchanged; only the three colour channels go through the
                // table.
                var a = (*pDst).W;
                *(pDst++) = new float4(r, g, b, a);
            }
        }

        IPP.GammaFwd_32f_AC4IR(buffer, stride, roi, 0f, 1f);
    }

    public new ExposureBitmap Clone()
    {
        return (ExposureBitmap)base.Clone();
    }

    public new ExposureBitmap CloneCurrentValue()
    {
        return (ExposureBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// The exposure and shadow values and the exposure table are copied from the source.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap,
        bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        var src = (ExposureBitmap)sourceBitmap;
        _exp = src._exp;
        _shadow = src._shadow;
        _exposureTable = src._exposureTable;
    }
}
