

/*
 * Smooths the coarse structure of the image while keeping its fine detail. The source is read with
 * a border wide enough for two Gaussian blurs and split into a sigma1 blur plus the residual above
 * it. That blur is blurred again with sigma2, and the residual is added back. All IPP calls are
 * the 32-bit float four-channel variants, and their status results are discarded.
 */
using System;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class SmoothColorBitmap : MaskedBitmapEx {
    // Gaussian blur parameters
    private float sigma1;
    /// <summary>
    /// sigma1 blurs the source; sigma2 blurs that blurred result again.
    /// </summary>
    private float sigma2;
    protected SmoothColorBitmap() { }

    public SmoothColorBitmap(BitmapSource source, double sigma1, double sigma2) : base(source) {
        this.sigma1 = (float)sigma1;
        this.sigma2 = (float)sigma2;
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride) {
        // Border wide enough for the 3-sigma reach of both blurs: sigma1 2 and sigma2 1.5 give
        // ceil(10.5) = 11 pixels.
        int radius = (int)Math.Ceiling(((double)sigma1 + sigma2) * 3);
        IppImage border = new(Source, sourceRect, radius);
        IppImage spatialAndRangeFilteredImage = new(border.Width, border.Height, border.Format, border.BorderInMem, true);
        IppImage detail = new(border.Width, border.Height, border.Format, border.BorderInMem, true);
        Int32Rect rect = new(0, 0, sourceRect.Width, sourceRect.Height);
        Int32Rect region = rect.Inflate(border.BorderInMem);
        _ = IPP.GaussianBlurEst_32f_C4R((nint)border, border.Stride, (nint)spatialAndRangeFilteredImage, spatialAndRangeFilteredImage.Stride, region, sigma1);
        // In-place IPP subtract: border becomes the source minus its sigma1 blur, so it now holds
        // only detail, while the blurred copy stays in spatialAndRangeFilteredImage.
        _ = IPP.Sub_32f_C4IR((nint)spatialAndRangeFilteredImage, spatialAndRangeFilteredImage.Stride, (nint)border, border.Stride, region);
        _ = IPP.GaussianBlurEst_32f_C4R((nint)spatialAndRangeFilteredImage, spatialAndRangeFilteredImage.Stride, (nint)detail, detail.Stride, region, sigma2);
        // Only the final add is limited to the size of sourceRect; it writes the twice-blurred
        // base plus the detail straight into the caller's buffer.
        _ = IPP.Add_32f_C4R((nint)detail, detail.Stride, (nint)border, border.Stride, buffer, stride, rect);
        border.Dispose(); spatialAndRangeFilteredImage.Dispose(); detail.Dispose();
    }

    /// <summary>
    /// Returns one SmoothColor entry for sourceRect when a mask helper exists and its mask is not
    /// an identity there; otherwise the list is empty.
    /// </summary>
    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect) {
        List<LocalAdjustment> result = [];
        if (MaskHelper is not null) {
            foreach (var semantics in stackalloc MaskSemantic[] { MaskSemantic.SmoothColor }) {
                if (!MaskHelper.IsIdentity(sourceRect, semantics)) {
                    result.Add(new() { Region = sourceRect, Semantics = semantics });
                }
            }
        }
        return result;
    }
}
