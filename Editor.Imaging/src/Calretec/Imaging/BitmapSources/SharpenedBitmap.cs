
/*
 * Sharpens the source by unsharp masking: a Gaussian blur of each colour channel is computed, and
 * the channel is pushed away from that blur by the amount, while alpha is copied through. The
 * kernel is built once from sigma and the precision flag, and every later CopyPixelsCore call
 * reuses it. 128-bit float pixels go to a native SSE routine, which also gets the Sharpness mask
 * and the luminosity flag, unless CodePath selects the managed loop. 64-bit pixels always use the
 * managed loop, 32-bit pixels pass through unchanged, and a zero sigma skips the filter. Both
 * managed loops run a separable blur that keeps a rolling cache of horizontally blurred rows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class SharpenedBitmap : MaskedBitmapEx {
    private float sigma;
    private float amount;
    private float mask;
    /// <summary>
    /// Gaussian taps of odd length 2·radius + 1, with the centre tap at index radius. It is null
    /// until EnsureKernel runs. The managed loops divide by the sum of the taps they actually use,
    /// so they do not depend on the weights summing to 1.
    /// </summary>
    private float[] kernel;
    private bool morePrecise;
    private bool luminosityOnlyI;
    /// <summary>
    /// Defaults to SSE, so 128-bit images take the native routine unless a caller changes this.
    /// </summary>
    private CodePath _CodePath = CodePath.SSE;

    protected SharpenedBitmap() { }

    public SharpenedBitmap(BitmapSource source, float sigma, float amount, float mask, bool morePrecise, bool luminosityOnly)
        : base(source) {
        this.morePrecise = morePrecise;
        luminosityOnlyI = luminosityOnly;
        this.sigma = sigma;
        this.amount = amount;
        this.mask = mask;
        EnsureKernel();
    }

    /// <summary>
    /// Builds the kernel only when none exists, so repeated calls cost nothing. The length is 1 +
    /// 2·ceil(3·sigma): sigma 1.2 gives ceil(3.6) = 4, so 9 taps and radius 4. The non-precise
    /// branch forces the radius to at least 1, so a tiny sigma still gets three taps. The precise
    /// branch gives a single tap when sigma is 0.
    /// </summary>
    private void EnsureKernel() {
        if (kernel is not null)
            return;
        if (morePrecise)
            kernel = new Gaussian(sigma).KernelFloatPrecise(1 + (int)Math.Ceiling(sigma * 3d) * 2);
        else
            kernel = new Gaussian(sigma).KernelFloat(1 + (int)Math.Ceiling(sigma * 3d).Max(1) * 2, true);
    }

    public CodePath CodePath {
        get => _CodePath;
        set => _CodePath = value;
    }

    /// <summary>
    /// Separable blur plus unsharp blend over pixels of four 16-bit channels. The source is read
    /// with as much border around sourceRect as the image allows, up to the kernel radius. Each
    /// needed row is blurred horizontally into a ring of kernel.Length float rows that hold B, G
    /// and R only, and each output row is then blurred vertically across that ring.
    /// verticalBufferPointers[ky + radius] points at the cached row for j + ky, or is null when
    /// that row still has to be computed.
    /// </summary>
    private unsafe void CopyPixelsCommon64(Int32Rect sourceRect, nint buffer, int stride) {
        float factor = 1 + amount;
        int kernelRadius = (kernel.Length - 1) / 2;
        // Border actually available on each side: the kernel radius, cut short where sourceRect
        // touches the image edge. For radius 4 and sourceRect.X = 2, the left border is 2.
        int kernelPointerX = Math.Min(kernelRadius, sourceRect.X);
        int kernelPointerY = Math.Min(kernelRadius, sourceRect.Y);
        int kernelPointerRight = Math.Min(kernelRadius, PixelWidth - sourceRect.Right());
        int kernelPointerBottom = Math.Min(kernelRadius, PixelHeight - sourceRect.Bottom());
        Int32Rect region = sourceRect.Inflate(kernelPointerX, kernelPointerY, kernelPointerRight, kernelPointerBottom);
        int bufferStride = region.Width * 8;
        int bufferSize2 = bufferStride * region.Height;
        using var bufferMemory = new AlignedMemory(bufferSize2, 16);
        nint bufferMem = bufferMemory.DangerousGetHandle();
        base.CopyPixelsCore(region, bufferMem, bufferSize2, bufferStride);
        // cbuffer addresses the top-left pixel of sourceRect inside the inflated buffer, so row
        // and column offsets from it may go negative, down to -kernelPointerY and -kernelPointerX.
        nint cbuffer = bufferMem + kernelPointerY * bufferStride + kernelPointerX * 8;
        int verticalBufferStride = sourceRect.Width * 12;
        using var verticalMemory = new AlignedMemory(verticalBufferStride * kernel.Length, 16);
        nint verticalBuffer = verticalMemory.DangerousGetHandle();
        float*[] verticalBufferPointers = new float*[kernel.Length];
        // Last valid row and column index relative to the origin of sourceRect, counting the
        // bottom and right border. The kernel is clipped so it never reads past them.
        int sourceRectBottom = sourceRect.Height + kernelPointerBottom - 1;
        int sourceRectRight = sourceRect.Width + kernelPointerRight - 1;
        for (int j = 0; j < sourceRect.Height; j++) {
            ushort* pBuffer = (ushort*)(buffer + j * stride);
            // Vertical taps are clipped to the rows that exist. At j = 0 with no border above,
            // kyTop is 0 and only taps 0..radius apply.
            int kyTop = Math.Min(kernelRadius, j + kernelPointerY);
            int kyBottom = Math.Min(kernelRadius, sourceRectBottom - j);
            for (int ky = -kyTop; ky <= kyBottom; ky++) {
                // Only rows not yet cached are blurred. After the first output row this is just
                // the new bottom row, because the pointer array is shifted at the end of each row.
                if (verticalBufferPointers[ky + kernelRadius] == null) {
                    // Ring slot for row j + ky. Since j + ky is at least -radius, adding
                    // kernel.Length keeps the operand non-negative, and the kernel.Length
                    // consecutive rows of one window never share a slot.
                    int j2 = (j + ky + kernel.Length) % kernel.Length;
                    ushort* pBuffer2 = (ushort*)(cbuffer + (j + ky) * bufferStride);
                    float* row = (float*)(verticalBuffer + j2 * verticalBufferStride);
                    verticalBufferPointers[ky + kernelRadius] = row;
                    for (int i = 0; i < sourceRect.Width; i++) {
                        int kxLeft = Math.Min(kernelRadius, i + kernelPointerX);
                        int kxRight = Math.Min(kernelRadius, sourceRectRight - i);
                        float b = 0f, g = 0f, r = 0f, sum = 0f;
                        for (int kx = -kxLeft, kernelPointer = -kxLeft + kernelRadius; kx <= kxRight; kx++, kernelPointer++) {
                            float k = kernel[kernelPointer];
                            sum += k;
                            b += pBuffer2[kx << 2] * k;
                            g += pBuffer2[(kx << 2) + 1] * k;
                            r += pBuffer2[(kx << 2) + 2] * k;
                        }
                        // Dividing by the sum of the taps actually used renormalizes a kernel
                        // clipped at an image edge, so edge pixels are not darkened.
                        float reciprocal = 1 / sum;
                        *row++ = (float)(b * reciprocal);
                        *row++ = (float)(g * reciprocal);
                        *row++ = (float)(r * reciprocal);
                        // Moves one pixel of four channels; alpha is never blurred.
                        pBuffer2 += 4;
                    }
                }
            }
            ushort* pSource = (ushort*)(cbuffer + j * bufferStride);
            for (int i = 0; i < sourceRect.Width; i++) {
                float sumB = 0f, sumG = 0f, sumR = 0f, sum = 0f;
                for (int ky = -kyTop, kernelPointer = -kyTop + kernelRadius; ky <= kyBottom; ky++, kernelPointer++) {
                    float k = kernel[kernelPointer];
                    sum += k;
                    // Each cached row pointer moves three floats per output pixel, which is why
                    // the pointers are rewound after the row.
                    sumB += *verticalBufferPointers[ky + kernelRadius]++ * k;
                    sumG += *verticalBufferPointers[ky + kernelRadius]++ * k;
                    sumR += *verticalBufferPointers[ky + kernelRadius]++ * k;
                }
                // The vertical taps are renormalized the same way, then blended with t = 1 +
                // amount, outside 0..1. As a linear interpolation this gives source +
                // amount·(source − blurred): blurred 1000, source 1200 and amount 0.5 give 1300.
                // The result is clamped to the 16-bit range.
                float reciprocal = 1 / sum;
                float b = sumB * reciprocal;
                float g = sumG * reciprocal;
                float r = sumR * reciprocal;
                *pBuffer = (ushort)MathHelper.Lerp(b, pSource[0], factor).Clamp(0, ushort.MaxValue);
                pBuffer[1] = (ushort)MathHelper.Lerp(g, pSource[1], factor).Clamp(0, ushort.MaxValue);
                pBuffer[2] = (ushort)MathHelper.Lerp(r, pSource[2], factor).Clamp(0, ushort.MaxValue);
                // Alpha is copied from the source pixel without blurring.
                pBuffer[3] = pSource[3];
                pBuffer += 4;
                pSource += 4;
            }
            // Rewinds the pointers moved during the row back to their row starts.
            for (int ky = -kyTop; ky <= kyBottom; ky++) {
                verticalBufferPointers[ky + kernelRadius] -= sourceRect.Width * 3;
            }
            // Slides the window down one row: the row cached for tap ky becomes the entry for ky -
            // 1 at the next j. The freed bottom entry is set to null, so the next row blurs only
            // that one row.
            for (int k = 1; k < kernel.Length; k++) {
                verticalBufferPointers[k - 1] = verticalBufferPointers[k];
            }
            verticalBufferPointers[^1] = null;
        }
    }

    /// <summary>
    /// Same algorithm as CopyPixelsCommon64, but for four 32-bit floats per pixel. The read buffer
    /// uses 16-byte pixels, and the blended channels are clamped to 0..1 instead of the 16-bit
    /// range.
    /// </summary>
    private unsafe void CopyPixelsCommon128(Int32Rect sourceRect, nint buffer, int stride) {
        float factor = 1 + amount;
        int kernelRadius = (kernel.Length - 1) / 2;
        int kernelPointerX = Math.Min(kernelRadius, sourceRect.X);
        int kernelPointerY = Math.Min(kernelRadius, sourceRect.Y);
        int kernelPointerRight = Math.Min(kernelRadius, PixelWidth - sourceRect.Right());
        int kernelPointerBottom = Math.Min(kernelRadius, PixelHeight - sourceRect.Bottom());
        Int32Rect region = sourceRect.Inflate(kernelPointerX, kernelPointerY, kernelPointerRight, kernelPointerBottom);
        int bufferStride = region.Width * 16;
        int bufferSize2 = bufferStride * region.Height;
        using var bufferMemory = new AlignedMemory(bufferSize2, 16);
        nint bufferMem = bufferMemory.DangerousGetHandle();
        base.CopyPixelsCore(region, bufferMem, bufferSize2, bufferStride);
        nint cbuffer = bufferMem + kernelPointerY * bufferStride + kernelPointerX * 16;
        int verticalBufferStride = sourceRect.Width * 12;
        using var verticalMemory = new AlignedMemory(verticalBufferStride * kernel.Length, 16);
        nint verticalBuffer = verticalMemory.DangerousGetHandle();
        float*[] verticalBufferPointers = new float*[kernel.Length];
        int sourceRectBottom = sourceRect.Height + kernelPointerBottom - 1;
        int sourceRectRight = sourceRect.Width + kernelPointerRight - 1;
        for (int j = 0; j < sourceRect.Height; j++) {
            float* pBuffer = (float*)(buffer + j * stride);
            int kyTop = Math.Min(kernelRadius, j + kernelPointerY);
            int kyBottom = Math.Min(kernelRadius, sourceRectBottom - j);
            for (int ky = -kyTop; ky <= kyBottom; ky++) {
                if (verticalBufferPointers[ky + kernelRadius] == null) {
                    int j2 = (j + ky + kernel.Length) % kernel.Length;
                    float* pBuffer2 = (float*)(cbuffer + (j + ky) * bufferStride);
                    float* row = (float*)(verticalBuffer + j2 * verticalBufferStride);
                    verticalBufferPointers[ky + kernelRadius] = row;
                    for (int i = 0; i < sourceRect.Width; i++) {
                        int kxLeft = Math.Min(kernelRadius, i + kernelPointerX);
                        int kxRight = Math.Min(kernelRadius, sourceRectRight - i);
                        float b = 0f, g = 0f, r = 0f, sum = 0f;
                        for (int kx = -kxLeft, kernelPointer = -kxLeft + kernelRadius; kx <= kxRight; kx++, kernelPointer++) {
                            float k = kernel[kernelPointer];
                            sum += k;
                            b += pBuffer2[kx << 2] * k;
                            g += pBuffer2[(kx << 2) + 1] * k;
                            r += pBuffer2[(kx << 2) + 2] * k;
                        }
                        float reciprocal = 1 / sum;
                        *row++ = (float)(b * reciprocal);
                        *row++ = (float)(g * reciprocal);
                        *row++ = (float)(r * reciprocal);
                        pBuffer2 += 4;
                    }
                }
            }
            float* pSource = (float*)(cbuffer + j * bufferStride);
            for (int i = 0; i < sourceRect.Width; i++) {
                float sumB = 0f, sumG = 0f, sumR = 0f, sum = 0f;
                for (int ky = -kyTop, kernelPointer = -kyTop + kernelRadius; ky <= kyBottom; ky++, kernelPointer++) {
                    float k = kernel[kernelPointer];
                    sum += k;
                    sumB += *verticalBufferPointers[ky + kernelRadius]++ * k;
                    sumG += *verticalBufferPointers[ky + kernelRadius]++ * k;
                    sumR += *verticalBufferPointers[ky + kernelRadius]++ * k;
                }
                float reciprocal = 1 / sum;
                float b = sumB * reciprocal;
                float g = sumG * reciprocal;
                float r = sumR * reciprocal;
                *pBuffer = (float)MathHelper.Lerp(b, pSource[0], factor).Clamp(0f, 1f);
                pBuffer[1] = (float)MathHelper.Lerp(g, pSource[1], factor).Clamp(0f, 1f);
                pBuffer[2] = (float)MathHelper.Lerp(r, pSource[2], factor).Clamp(0f, 1f);
                pBuffer[3] = pSource[3];
                pBuffer += 4;
                pSource += 4;
            }
            for (int ky = -kyTop; ky <= kyBottom; ky++) {
                verticalBufferPointers[ky + kernelRadius] -= sourceRect.Width * 3;
            }
            for (int k = 1; k < kernel.Length; k++) {
                verticalBufferPointers[k - 1] = verticalBufferPointers[k];
            }
            verticalBufferPointers[^1] = null;
        }
    }

    /// <summary>
    /// Reports one Sharpness adjustment covering sourceRect, but only when a mask helper exists and
    /// its mask is not an identity over that rect. Otherwise the list is empty.
    /// </summary>
    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect) {
        List<LocalAdjustment> result = [];
        if (MaskHelper is not null) {
            MaskSemantic semantics = MaskSemantic.Sharpness;
            if (!MaskHelper.IsIdentity(sourceRect, semantics)) {
                result.Add(new() { Region = sourceRect, Semantics = semantics });
            }
        }
        return result;
    }

    /// <summary>
    /// Border the blur needs on each side, equal to the kernel radius: 4 for a 9-tap kernel.
    /// </summary>
    public override int DesiredBorder => (kernel.Length - 1) / 2;

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride) {
        // A zero sigma means no blur, so the base pixels are returned unfiltered.
        if (sigma.IsZero()) {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            return;
        }
        if (Format.BitsPerPixel == 128) {
            if (CodePath != CodePath.SSE) {
                CopyPixelsCommon128(sourceRect, buffer, stride);
            } else {
                // The native path asks for one pixel more border than the kernel radius, e.g. 5
                // for a 9-tap kernel.
                int kernelRadius = (kernel.Length - 1) / 2 + 1;
                MemoryBitmap image = new(Source, sourceRect, 64, new(4, 1), new(kernelRadius, kernelRadius));
                Int32Rect region = sourceRect.Inflate(kernelRadius);
                // The border passed to the native routine comes from the four side values that
                // Intersect reports after clipping the inflated region to the image bounds.
                region.Intersect(new Int32Rect(0, 0, PixelWidth, PixelHeight), out int x, out int y, out int right, out int bottom);
                XMThickness border = new(kernelRadius - x, kernelRadius - y, kernelRadius - right, kernelRadius - bottom);
                AdjustParameter adjust = new();
                // Mask data is fetched over the inflated region, not sourceRect alone, so it lines
                // up with the bordered image.
                if (MaskHelper is not null) {
                    MaskHelper.GetMaskRoi(region, MaskSemantic.Sharpness, out adjust.MaskBuffer, out adjust.MaskStride);
                }
                // The native routine gets amount as the base value, plus sigma, mask and both
                // flags directly; it does not receive the managed kernel.
                adjust.BaseValue = amount;
                Int32Size size = new(sourceRect.Width, sourceRect.Height);
                SSE.ImageAdjustSharpness_Rgba128F_SSE2(image.Buffer, image.Stride,
                    buffer, stride, ref size, ref border, ref adjust,
                    sigma, mask, morePrecise, luminosityOnlyI);
                image.Dispose();
            }
        } else {
            // 32-bit formats come back unsharpened, and 64-bit formats use the managed loop
            // whatever CodePath is set to.
            if (Format.BitsPerPixel == 32) {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            } else if (Format.BitsPerPixel == 64) {
                CopyPixelsCommon64(sourceRect, buffer, stride);
            }
        }
    }

    /// <summary>
    /// Typed wrappers that hide the base clone methods and cast their result.
    /// </summary>
    new public SharpenedBitmap Clone() => (SharpenedBitmap)base.Clone();

    new public SharpenedBitmap CloneCurrentValue() => (SharpenedBitmap)base.CloneCurrentValue();

    /// <summary>
    /// Copies the filter parameters after the base state. The kernel array is not copied;
    /// EnsureKernel builds one from the copied sigma and precision flag if this instance has none.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen) {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        SharpenedBitmap bitmap = (SharpenedBitmap)sourceBitmap;
        sigma = bitmap.sigma;
        amount = bitmap.amount;
        mask = bitmap.mask;
        morePrecise = bitmap.morePrecise;
        luminosityOnlyI = bitmap.luminosityOnlyI;
        EnsureKernel();
    }
}
