/*
 * Recolours copied pixels with two colours, each built from a hue and saturation pair. Each
 * CopyPixelsCore call converts the hues to RGB, then runs a native SSE kernel only when three
 * checks pass: CodePath is SSE, the support and alignment check succeeds, and the format has 128
 * bits per pixel. Otherwise the buffer keeps the plain copy. mIsLinear selects either a kernel for
 * linear values, fed colours converted by sRgbToScRgb, or a kernel for sRGB values.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.BitmapSources;

public class DoubleColorizedBitmap : ChainedBitmap
{
    private          float      mHue1;
    private          float      mSaturation1;
    private          float      mHue2;
    private          float      mSaturation2;
    private          bool       mIsLinear;
    private          bool       mPreserveLuminosity;
    /// <summary>
    /// Defaults to SSE; any other value leaves the copied pixels unchanged.
    /// </summary>
    private          CodePath   _codePath              = CodePath.SSE;
    
    protected DoubleColorizedBitmap()
    {
    }

    public DoubleColorizedBitmap(BitmapSource source, double hue1, double saturation1, double hue2, double saturation2, bool preserveLuminosity, bool isLinear = false) : base(source)
    {
        mHue1                = (float) hue1;
        mSaturation1         = (float) saturation1;
        mHue2                = (float) hue2;
        mSaturation2         = (float) saturation2;
        mIsLinear            = isLinear;
        mPreserveLuminosity = preserveLuminosity;
    }

    public CodePath CodePath
    {
        get { return _codePath; }
        set { _codePath = value; }
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        // Hue in degrees is divided by 360 for HSB, so 180 becomes 0.5; brightness is fixed at 1.
        var hsb1 = new HSB(mHue1 / 360.0f, mSaturation1, 1.0f);
        var hsb2 = new HSB(mHue2 / 360.0f, mSaturation2, 1.0f);

        var c1 = new RGB();
        RGB c2;        
        c2 = new RGB();

        ColorUtility.HsbToRgb(hsb1, ref c1);
        ColorUtility.HsbToRgb(hsb2, ref c2);
        
        if (CodePath!=CodePath.SSE)
            return;

        if (!SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride))
            return;

        if (Format.BitsPerPixel != 128)
            return;

        // For linear pixel data, each channel of both colours goes through sRgbToScRgb before the
        // linear kernel runs; the sRGB kernel takes the colours unconverted.
        if (mIsLinear)
        {
            c1.Red = ColorHelper.sRgbToScRgb(c1.Red);
            c1.Green = ColorHelper.sRgbToScRgb(c1.Green);
            c1.Blue = ColorHelper.sRgbToScRgb(c1.Blue);
            c2.Red = ColorHelper.sRgbToScRgb(c2.Red);
            c2.Green = ColorHelper.sRgbToScRgb(c2.Green);
            c2.Blue = ColorHelper.sRgbToScRgb(c2.Blue);
            SSE.SSE_DoubleColorize_Rgba128F(buffer, stride, sourceRect.Width, sourceRect.Height, c1.Red, c1.Green, c1.Blue, c2.Red, c2.Green, c2.Blue, mPreserveLuminosity);
        }
        else
            SSE.SSE_DoubleColorize_Rgba128F_sRGB(buffer, stride, sourceRect.Width, sourceRect.Height, c1.Red, c1.Green, c1.Blue, c2.Red, c2.Green, c2.Blue, mPreserveLuminosity);
    }

    public new DoubleColorizedBitmap Clone()
    {
        return (DoubleColorizedBitmap) base.Clone();
    }

    public new DoubleColorizedBitmap CloneCurrentValue()
    {
        return (DoubleColorizedBitmap) base.CloneCurrentValue();
    }

    /// <summary>
    /// Copies both hue and saturation pairs and both flags from the source after the base state has
    /// been copied.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var t = (DoubleColorizedBitmap) sourceBitmap;
        mHue1 = t.mHue1;
        mSaturation1 = t.mSaturation1;
        mHue2 = t.mHue2;
        mSaturation2 = t.mSaturation2;
        mIsLinear = t.mIsLinear;
        mPreserveLuminosity = t.mPreserveLuminosity;
    }
}
