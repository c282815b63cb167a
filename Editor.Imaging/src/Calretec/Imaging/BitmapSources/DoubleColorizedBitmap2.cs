/*
 * Recolours copied pixels with two colours. Hue and saturation are converted to RGB once, in the
 * constructor, and only the resulting components are stored. CopyPixelsCore then always calls the
 * native DoubleColorize_32f_AC4IR routine on the copied region, with no code-path, alignment or
 * format check.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class DoubleColorizedBitmap2 : ChainedBitmap
{
    private          bool      mPreserveLuminosity;
    private          float     mHue1R;
    private          float     mHue1G;
    private          float     mHue1B;
    private          float     mHue2R;
    private          float     mHue2G;
    private          float     mHue2B;

    protected DoubleColorizedBitmap2()
    {
    }

    public DoubleColorizedBitmap2(BitmapSource source, double hue1, double saturation1, double hue2, double saturation2, bool preserveLuminosity) : base(source)
    {
        mPreserveLuminosity = preserveLuminosity;


        // Hue in degrees is scaled to 0..1 and brightness is fixed at 1. c1 is reused for the
        // second colour, whose components overwrite it after the first colour's components have
        // been saved.
        var hsb1      = new HSB((float) hue1 / 360.0f, (float) saturation1, 1.0f);
        RGB c1;
        c1                = new RGB();
        ColorUtility.HsbToRgb(hsb1, ref c1);

        mHue1R = c1.Red;
        mHue1G = c1.Green;
        mHue1B = c1.Blue;

        var hsb2 = new HSB((float) hue2 / 360.0f, (float) saturation2, 1.0f);
        ColorUtility.HsbToRgb(hsb2, ref c1);

        mHue2R = c1.Red;
        mHue2G = c1.Green;
        mHue2B = c1.Blue;
    }


    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        // The rectangle starts at 0,0 because the buffer holds only the copied region, which has
        // sourceRect's size.
        var size = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
        SSE.DoubleColorize_32f_AC4IR(buffer, stride, size, new[] {mHue1R, mHue1G, mHue1B}, new[] {mHue2R, mHue2G, mHue2B},
            mPreserveLuminosity != false);
    }


    public new DoubleColorizedBitmap2 Clone()
    {
        return (DoubleColorizedBitmap2) base.Clone();
    }

    public new DoubleColorizedBitmap2 CloneCurrentValue()
    {
        return (DoubleColorizedBitmap2) base.CloneCurrentValue();
    }

    /// <summary>
    /// Copies the six stored colour components and the luminosity flag from the source.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var t = (DoubleColorizedBitmap2) sourceBitmap;
        mHue1R = t.mHue1R;
        mHue1G = t.mHue1G;
        mHue1B = t.mHue1B;
        mHue2R = t.mHue2R;
        mHue2G = t.mHue2G;
        mHue2B = t.mHue2B;
        mPreserveLuminosity = t.mPreserveLuminosity;
    }
}
