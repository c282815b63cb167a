/*
 * Blurs the source region under a blur mask, optionally lifting bright values so they dominate the
 * blur. A zero sigma returns the base pixels. Otherwise the region is loaded with a
 * DesiredBorder-pixel border, and the mask is fetched over the source rectangle inflated by the
 * border held in memory. Without mask data the requested area is copied unblurred. With it, the
 * pixels are raised to bokehBrightness, lens-blurred into a second image, and raised to the
 * inverse power into the caller's buffer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class TiltShiftedBitmap3 : MaskedBitmapEx
{
    private float sigma;
    private float bokehBrightness;
    private float[] kernel;
    protected TiltShiftedBitmap3() { }
    public TiltShiftedBitmap3(BitmapSource source, double sigma, double bokehBrightness) : base(source)
    {
        this.sigma = (float)sigma;
        // The argument is clamped to [-1, 1] and used as a power of ten, giving an exponent in
        // [0.1, 10]; 0 yields 1, which CopyPixelsCore treats as no lift.
        this.bokehBrightness = (float)Math.Pow(10, bokehBrightness.Clamp(-1, 1));
        EnsureKernel();
    }

    private void EnsureKernel()
    {
        if(kernel != null)
        {
            return;
        }
        Gaussian gaussian = new Gaussian(sigma);
        // Kernel length is 1 + 2*max(1, ceil(3*sigma)): sigma 2.5 gives ceil(7.5) = 8 and 17 taps,
        // while sigma 0.1 still gets 3 taps.
        kernel = gaussian.KernelFloat(1 + (int)Math.Ceiling(sigma * 3d).Max(1d) * 2, false);
    }
    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        List<LocalAdjustment> list = [];
        if(MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Blur))
        {
            list.Add(new LocalAdjustment
            {
                Region = sourceRect,
                Semantics = MaskSemantic.Blur
            });
        }
        return list;
    }

    /// <summary>
    /// One pixel more than ceil(sigma), matching the radius passed to the lens blur; sigma 2.5
    /// gives 4.
    /// </summary>
    public override int DesiredBorder => (int)Math.Ceiling(sigma) + 1;

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        if(sigma.IsZero())
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            return;
        }
        int radius = (int)Math.Ceiling(sigma);
        var border = DesiredBorder;
        var ippImage = new IppImage(Source, sourceRect, border);
        var inMem = ippImage.BorderInMem;
        var rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
        var borderedRect = rect.Inflate(inMem);
        Int32Rect source = sourceRect.Inflate(inMem);
        nint maskBuffer = System.IntPtr.Zero;
        int maskStride = 0;
        // The mask is requested for the inflated source rectangle so that it also covers the
        // border pixels; a zero stride, including when MaskHelper is null, skips the blur.
        MaskHelper?.GetMaskRoi(source, MaskSemantic.Blur, out maskBuffer, out maskStride);
        if(maskStride > 0)
        {
            var inMem2 = ippImage.BorderInMem;
            // Byte offset that skips the border's left columns at four bytes each and its top
            // rows; a border of 4 with a mask stride of 4096 gives 16 + 16384 = 16400.
            var maskOffset = inMem2.Left * 4 + inMem2.Top * maskStride;
            // Has the same size, format and border as the loaded image; it first holds the lifted
            // pixels, then the blur output.
            var blurredImage = new IppImage(ippImage.Width, ippImage.Height, ippImage.Format, ippImage.BorderInMem);
            if(!bokehBrightness.IsOne())
            {
                // The inflated rectangle is lifted, border included. All four
                // channels, alpha included, are saturated and raised to bokehBrightness.
                for(int i = borderedRect.Y; i < borderedRect.Y + borderedRect.Height; i++)
                {
                    var ptr = (float*)ippImage.GetBuffer(borderedRect.X, i);
                    var liftedPtr = (float*)blurredImage.GetBuffer(borderedRect.X, i);
                    for(int j = 0; j < borderedRect.Width; j++)
                    {
                        *liftedPtr++ = (float)Math.Pow(((float)(*ptr)).Saturate(), bokehBrightness);
                        ptr++;
                        *liftedPtr++ = (float)Math.Pow(((float)(*ptr)).Saturate(), bokehBrightness);
                        ptr++;
                        *liftedPtr++ = (float)Math.Pow(((float)(*ptr)).Saturate(), bokehBrightness);
                        ptr++;
                        *liftedPtr++ = (float)Math.Pow(((float)(*ptr)).Saturate(), bokehBrightness);
                        ptr++;
                    }
                }
                // The lifted pixels are copied back so the blur reads them from ippImage, leaving
                // blurredImage free as its destination.
                IPP.Copy_32f_C4R((nint)blurredImage, blurredImage.Stride, (nint)ippImage, ippImage.Stride, borderedRect);
            }
            // Blurs the whole bordered rectangle with radius ceil(sigma) + 1; the loaded image is
            // not read afterwards and is released.
            IPP.LensBlur_32f_AC4MR(ippImage.Buffer, ippImage.Stride, (nint)blurredImage, blurredImage.Stride, maskBuffer + maskOffset, maskStride, borderedRect, radius + 1);
            ippImage.Dispose();
            if(!bokehBrightness.IsOne())
            {
                // With bokehBrightness ≈ 3.162 (argument 0.5), a flat 0.5 goes through the blur as
                // 0.5^3.162 ≈ 0.112 and returns as 0.112^0.316 ≈ 0.5, so flat areas keep their
                // value.
                var inverseBrightness = 1f / bokehBrightness;
                for(int k = 0; k < rect.Height; k++)
                {
                    var blurredPtr = (float*)blurredImage.GetBuffer(0, k);
                    var destinationPtr = (float*)(buffer + k * stride);
                    for(int l = 0; l < rect.Width; l++)
                    {
                        *destinationPtr++ = (float)Math.Pow(((float)(*blurredPtr)).Saturate(), inverseBrightness);
                        blurredPtr++;
                        *destinationPtr++ = (float)Math.Pow(((float)(*blurredPtr)).Saturate(), inverseBrightness);
                        blurredPtr++;
                        *destinationPtr++ = (float)Math.Pow(((float)(*blurredPtr)).Saturate(), inverseBrightness);
                        blurredPtr++;
                        *destinationPtr++ = (float)Math.Pow(((float)(*blurredPtr)).Saturate(), inverseBrightness);
                        blurredPtr++;
                    }
                }
            }
            else
            {
                IPP.Copy_32f_C4R((nint)blurredImage, blurredImage.Stride, buffer, stride, rect);
            }
            blurredImage.Dispose();
            return;
        }
        // With no mask, the requested area is copied from the bordered image without blurring.
        IPP.Copy_32f_C4R((nint)ippImage, ippImage.Stride, buffer, stride, rect);
        ippImage.Dispose();
    }

    /// <summary>
    /// Creates a modifiable clone of this <see cref="Calretec.Imaging.BitmapSources.TiltShiftedBitmap3" /> object, making deep copies of this object's values.
    ///             When copying dependency properties, this method copies resource references
    ///             and data bindings (but they might no longer resolve) but not animations or their current values.
    /// </summary>
    /// 
    /// <returns>
    /// A modifiable clone of the current object. The cloned object is a  <see cref="Calretec.Imaging.BitmapSources.TiltShiftedBitmap3" /> object.
    /// </returns>
    public new TiltShiftedBitmap3 Clone()
    {
        return (TiltShiftedBitmap3)base.Clone();
    }

    /// <summary>
    /// Creates a modifiable clone, making deep copies of this object's current values.
    ///             Resource references, data bindings, and animations are not copied, but
    ///             their current values are.
    /// </summary>
    /// 
    /// <returns>
    /// A modifiable clone of the current object. The cloned object is a  <see cref="Calretec.Imaging.BitmapSources.TiltShiftedBitmap3" /> object.
    /// </returns>
    public new TiltShiftedBitmap3 CloneCurrentValue()
    {
        return (TiltShiftedBitmap3)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        sigma = ((TiltShiftedBitmap3)sourceBitmap).sigma;
        bokehBrightness = ((TiltShiftedBitmap3)sourceBitmap).bokehBrightness;
        EnsureKernel();
    }
}
