/*
 * Renders an image with clone and heal patches painted over the chained base output, each patch
 * copying its SourceRect area onto its DestRect area. CopyPixelsCore lets the base fill the buffer
 * first. It then takes each patch that overlaps the requested rectangle, clips it against the
 * mask, the buffer and the bitmap, builds a feathered brush mask, and blends patch pixels into the
 * buffer through that mask. Heal mode blends raw Source pixels. The other modes use PrepareBitmap
 * to split both areas into a Gaussian base and a detail layer, then join the base of one area with
 * the detail of the other. BoxBlur and BoxBlurScanline are a separate fractional-radius horizontal
 * box blur over four-float pixels.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class DustCleanedBitmap : ChainedBitmap
{
    /// <summary>
    /// Patches that passed the constructor's filter, blended in list order, so a later patch paints
    /// over an earlier one. CopyCore gives each clone its own list, but the DustModel objects in it
    /// are shared.
    /// </summary>
    private List<DustModel> _dusts;
    /// <summary>
    /// Gaussian sigma passed to PrepareBitmap as lambda. It sets both the base blur and the read
    /// border, which is ceil(3 * sigma).
    /// </summary>
    private double _sigma;
    /// <summary>
    /// Stored scaled by 255, so the default 1 becomes 255.
    /// </summary>
    private double _sigmaColor;

    protected DustCleanedBitmap()
    {
    }

    public DustCleanedBitmap(BitmapSource source, IEnumerable<DustModel> dusts, double sigma, double sigmaColor = 1d) :
        base(source)
    {
        _sigma = sigma;
        _sigmaColor = sigmaColor * 255;
        // Drops patches with an empty source rectangle, a radius of 1 or less, or a feather or
        // opacity of 0 or below. Later code can then assume a non-empty mask and a real brush; for
        // example, a patch with Radius 1 never renders.
        _dusts = [.. dusts
            .Where(x => x.SourceRect.Width > 0 && x.SourceRect.Height > 0 &&
                x.Radius > 1 && x.Feather > 0 && x.Opacity > 0)];
    }

    /// <summary>
    /// Blurs only along rows. Each row of roiRect is handled on its own at the same ROI offset in
    /// source and destination, with no vertical pass.
    /// </summary>
    public unsafe void BoxBlur(nint pSrc, int srcStep, nint pDst, int dstStep,
        Int32Rect roiRect, float radius)
    {
        var pSrcPixel = pSrc + roiRect.Y * srcStep + roiRect.X * sizeof(float4);
        var pDstPixel = pDst + roiRect.Y * dstStep + roiRect.X * sizeof(float4);
        var size = new Int32Size(roiRect.Width, roiRect.Height);

        for (int y = 0; y < size.Height; y++)
        {
            var pSrcPixelY = pSrcPixel + y * srcStep;
            BoxBlurScanline(pDstPixel + y * dstStep, pSrcPixelY, radius, size.Width);
        }
    }

    /// <summary>
    /// Kernel-weighted sum centred on index n. Taps that fall outside the array are skipped, and ct
    /// returns the weight actually used, so res / ct is a normalised average even at the ends.
    /// Example: a kernel of length 5 with n = 0 uses only pixels 0 to 2, and ct = kernel[2] +
    /// kernel[3] + kernel[4].
    /// </summary>
    public float4 Sum(float4[] pixels, float[] kernel, int n, out float ct)
    {
        ct = 0;
        var res = new float4(0);
        var filterLength = kernel.Length;
        var HalfWidth = filterLength / 2;
        for (int i = -HalfWidth; i <= HalfWidth; i++)
        {
            var p = n + i;
            if (p >= 0 && p < pixels.Length)
            {
                var ki = HalfWidth + i;
                res += pixels[p] * kernel[ki];
                ct += kernel[ki];
            }
        }
        return res;
    }

    /// <summary>
    /// Running-sum box average whose window holds widthTrunc whole pixels on each side plus
    /// widthFrac of the next pixel. The scan has three phases: a left edge where the window grows
    /// and ct counts its weight, a middle with a full window of weight 2r+1, and a right edge where
    /// the window shrinks. Reads reach index 2*widthTrunc+2 and up to count-1, so count must exceed
    /// 2*widthTrunc+2.
    /// </summary>
    public unsafe void BoxBlurScanline(nint pDstBuf, nint pSrcBuf, float radius, int count)
    {
        var pSrc = new float4[count];
        for (int i = 0; i < count; i++)
        {
            pSrc[i] = ((float4*)pSrcBuf)[i];
        }
        var pDst = new float4[count];
        // One over the full window weight. For radius 2.5 this is 1/6.
        float reciprocalWindowSize = (float)(1d / ((2d * radius) + 1));
        var widthTrunc = (int)radius;
        var widthFrac = radius - widthTrunc;
        // Kernel width including the two fractional end taps. For radius 2.5: widthTrunc 2,
        // widthFrac 0.5, w = 7, and norm is [0.5,1,1,1,1,1,0.5], which sums to 6 = 2r+1.
        var w = widthTrunc * 2 + 1 + 2;
        var w2 = w / 2;

        int i0 = 0, i1 = w - 1;
        var norm = new float[w];

        for (var k = 1; k < w - 1; k++)
            norm[k] = 1;
        norm[0] = norm[norm.Length - 1] = widthFrac;

        int backIndex, currentIndex;
        // Seeds the right half of the window centred on pixel 0. For radius 2.5 this is
        // p0+p1+p2+0.5*p3, with weight 3.5 = 1 + radius, which is the starting ct.
        var ym1input = pSrc[0];

        for (currentIndex = 1; currentIndex <= widthTrunc; currentIndex++)
        {
            ym1input += pSrc[currentIndex];
        }
        var sum = ym1input + pSrc[widthTrunc + 1] * widthFrac;
        var ct = 1f + radius;
        // Left edge: each step divides by the current weight, then widens the window by a Lerp of
        // the next two pixels by widthFrac and adds 1 to ct.
        for (currentIndex = 0; currentIndex < widthTrunc; currentIndex++)
        {
            var div = 1f / ct;
            pDst[currentIndex] = sum * div;
            var test = pDst[currentIndex];
            var s = Sum(pSrc, norm, currentIndex, out var ct2);
            var r = s / ct2;
            test.IsClose(r, 0.001f);
            sum += pSrc[currentIndex + widthTrunc + 1].Lerp(pSrc[currentIndex + widthTrunc + 2], widthFrac);
            ct++;
        }

        // region where current is at least width less that count (right hand side is beyond bounds)
        {
            // First position where the left side of the window is full (currentIndex ==
            // widthTrunc). Here currentPix moves to the next position by adding the incoming
            // pixels and removing the (1 - widthFrac) part of pixel 0.
            var div = 1f / ct;
            pDst[currentIndex] = sum * div;
            var ss = Sum(pSrc, norm, currentIndex, out var ct3);
            var currentPix = sum + pSrc[currentIndex + widthTrunc + 1].Lerp(pSrc[currentIndex + widthTrunc + 2], widthFrac)
                - pSrc[currentIndex - widthTrunc] * (1f - widthFrac);

            //Remaining pixels just add the missing pixel values back in then subtract as they're
            //dealt with.
            for (backIndex = currentIndex + 1; backIndex < count - widthTrunc - 2;)
            {
                // Middle: each step is constant work. It writes the full-window average, removes
                // the trailing pair, advances, and adds the leading pair. The loop stops at count
                // - widthTrunc - 2 so the leading read stays inside the row.
                pDst[backIndex] = currentPix * reciprocalWindowSize;
                var tmp = currentPix - pSrc[backIndex - widthTrunc].Lerp(pSrc[backIndex - widthTrunc - 1], widthFrac);
                backIndex++;
                currentPix = tmp + pSrc[backIndex + widthTrunc].Lerp(pSrc[backIndex + widthTrunc + 1], widthFrac);
            }
            {
                // Last full-window pixel. Past it only the (1 - widthFrac) part of the final pixel
                // can be added, because no pixel exists beyond it.
                var div2 = reciprocalWindowSize;
                pDst[backIndex] = currentPix * div2;
                var sss = Sum(pSrc, norm, backIndex, out var ct4);
                currentPix = currentPix - pSrc[backIndex - widthTrunc].Lerp(pSrc[backIndex - widthTrunc - 1], widthFrac)
                    + pSrc[backIndex + widthTrunc + 1] * (1f - widthFrac);

            }

            // Right edge: the window only loses pixels, and ct counts down from the value the
            // left-edge loop left, mirroring that loop.
            for (currentIndex = backIndex + 1; currentIndex < count; currentIndex++)
            {
                var div2 = 1f / ct;
                pDst[currentIndex] = currentPix * div2;

                currentPix -= pSrc[currentIndex - widthTrunc].Lerp(pSrc[currentIndex - widthTrunc - 1], widthFrac);
                ct--;
            }
        }
        // Writes the managed result back to the destination row.
        for (int i = 0; i < count; i++)
        {
            ((float4*)pDstBuf)[i] = pDst[i];
        }
    }

    /// <summary>
    /// Splits sourceRect of Source into a Gaussian base and a detail layer equal to source minus
    /// base. The source is read with a border of ceil(3 * lambda) (lambda 2 gives 6), and the blur
    /// runs over the ROI plus that border, so edge pixels blur against real neighbours.
    /// Sub_32f_C4IR subtracts the base from src in place, and src becomes detailImg. The caller
    /// owns both images and must dispose them.
    /// </summary>
    public void PrepareBitmap(Int32Rect sourceRect, double lambda, out IppImage baseImg, out IppImage detailImg)
    {
        var baseSize = (int)Math.Ceiling(lambda * 3);
        var src = new IppImage(Source, sourceRect, baseSize);
        var roiSize = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
        var subSize = roiSize.Inflate(src.BorderInMem);
        var baseImageData = new IppImage(sourceRect.Width, sourceRect.Height, src.Format, src.BorderInMem, true);
        IPP.GaussianBlurEst_32f_C4R((IntPtr)src, src.Stride, (IntPtr)baseImageData,
            baseImageData.Stride, subSize, (float)lambda);
        IPP.Sub_32f_C4IR((IntPtr)baseImageData, baseImageData.Stride, (IntPtr)src, src.Stride, roiSize);
        detailImg = src;
        baseImg = baseImageData;
    }



    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        var bufferRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
        var bpp = Format.BytesPerPixel();
        var sigma = _sigma.AsIntCeiling();
        // The base output goes down first, and patches are blended over it.
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        // Keeps patches whose DestRect strictly overlaps the requested rectangle; a patch that
        // only touches its edge is skipped.
        foreach (var dust in _dusts.Where(x =>
            x.DestRect.X < sourceRect.X + sourceRect.Width && x.DestRect.X + x.DestRect.Width > sourceRect.X &&
            x.DestRect.Y < sourceRect.Y + sourceRect.Height && x.DestRect.Y + x.DestRect.Height > sourceRect.Y))
        {
            var size = new Int32Size(dust.SourceRect.Width, dust.SourceRect.Height);
            int w = dust.SourceRect.Width;
            int h = dust.SourceRect.Height;
            // pSrc is in Source coordinates, pDst is relative to the buffer origin, and p is the
            // offset into the mask. All three move together while clipping.
            var pSrc = dust.SourceRect.TopLeft();
            var pDst = new Int32Point(dust.DestRect.X - sourceRect.X, dust.DestRect.Y - sourceRect.Y);
            var p = new Int32Point();
            // If the source or destination starts before 0, all three origins shift by the
            // overhang and the width shrinks. Example: pDst.X = -3 and pSrc.X = 10 give pSrc.X 13,
            // pDst.X 0, p.X 3, and w reduced by 3.
            var left = Math.Min(pSrc.X, pDst.X);
            var top = Math.Min(pSrc.Y, pDst.Y);
            if (left < 0)
            {
                pSrc.X -= left;
                pDst.X -= left;
                p.X -= left;
                w += left;
            }
            if (top < 0)
            {
                pSrc.Y -= top;
                pDst.Y -= top;
                p.Y -= top;
                h += top;
            }
            if (w > 0 && h > 0)
            {
                // Largest overhang past the mask width, the buffer width or the bitmap width, then
                // trimmed from w. Example: p.X 0 with mask 20, pDst.X 90 with buffer 100, and w 20
                // give right = -10 + 20 = 10, leaving w = 10.
                var right = Math.Max(p.X - size.Width, Math.Max(pDst.X - sourceRect.Width, pSrc.X - bufferRect.Width)) + w;
                var bottom = Math.Max(p.Y - size.Height, Math.Max(pDst.Y - sourceRect.Height, pSrc.Y - bufferRect.Height)) + h;
                if (right > 0) w -= right;
                if (bottom > 0) h -= bottom;
                if (w > 0 && h > 0)
                {
                    var roi = new Int32Rect(0, 0, w, h);
                    // The mask covers the whole patch, using a brush diameter of Radius*2 and the
                    // patch Feather. Clipping only moves the starting point into it, through
                    // pMask.
                    var mask = new IppImage(size.Width, size.Height, IppFormat.ippFormat_32f_C1, default, true);
                    SSE.CreateBrush_32f_C1R(mask, mask.Stride, mask.Size, (float)dust.Radius * 2f, (float)dust.Feather, true);
                    var pBuffer = buffer + pDst.X * bpp + pDst.Y * stride;
                    var pMask = mask.GetBuffer(p.X, p.Y);

                    // Heal: Source pixels from the source area are lerped into the buffer through
                    // the mask.
                    if (dust.Mode == CloneMode.Heal)
                    {
                        // just heal, and keep brightness of destination source
                        var src = new IppImage(Source, new Int32Rect(pSrc.X, pSrc.Y, w, h), 0);
                        IPP.Lerp_32f_C4IMR((IntPtr)src, src.Stride, pBuffer, stride, pMask, mask.Stride, roi);
                        src.Dispose();
                    }
                    else
                    {
                        // Both areas are read from Source, not from the buffer, so earlier patches
                        // do not feed into later ones. The destination uses absolute coordinates,
                        // sourceRect origin plus pDst.
                        PrepareBitmap(new Int32Rect(pSrc.X, pSrc.Y, w, h), _sigma, out var baseImage1, out var detailImage1);
                        PrepareBitmap(new Int32Rect(sourceRect.X + pDst.X, sourceRect.Y + pDst.Y, w, h), _sigma, out var baseImage2, out var detailImage2);
                        // Color mode joins the source area's base with the destination's detail.
                        // Other modes join the destination's base with the source's detail. The
                        // unused halves are disposed first, and the Add writes in place into the
                        // detail image, which is then blended.
                        if (dust.Mode == CloneMode.Color)
                        {
                            detailImage1.Dispose();
                            baseImage2.Dispose();
                            IPP.Add_32f_C4IR((IntPtr)baseImage1, baseImage1.Stride, (IntPtr)detailImage2, detailImage2.Stride, roi);
                            baseImage1.Dispose();
                            IPP.Lerp_32f_C4IMR((IntPtr)detailImage2, detailImage2.Stride, pBuffer, stride, pMask, mask.Stride, roi);
                            detailImage2.Dispose();
                        }
                        else
                        {
                            // blur base image and replace detail image at source. repeat
                            // between source and destination
                            baseImage1.Dispose();
                            detailImage2.Dispose();
                            IPP.Add_32f_C4IR((IntPtr)baseImage2, baseImage2.Stride, (IntPtr)detailImage1, detailImage1.Stride, roi);
                            baseImage2.Dispose();
                            IPP.Lerp_32f_C4IMR((IntPtr)detailImage1, detailImage1.Stride, pBuffer, stride, pMask, mask.Stride, roi);
                            detailImage1.Dispose();
                        }
                    }
                    mask.Dispose();
                }
            }
        }
    }

    public new DustCleanedBitmap Clone()
    {
        return (DustCleanedBitmap)base.Clone();
    }

    public new DustCleanedBitmap CloneCurrentValue()
    {
        return (DustCleanedBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// The list is rebuilt, so editing one instance's patches does not change another's.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        _dusts = [.. ((DustCleanedBitmap)sourceBitmap)._dusts];
        _sigma = ((DustCleanedBitmap)sourceBitmap)._sigma;
        _sigmaColor = ((DustCleanedBitmap)sourceBitmap)._sigmaColor;
    }
}

/// <summary>
/// Patch geometry. SourceRect and DestRect are computed only in the constructor, so later changes
/// to Center, Source, Radius or Feather do not move them unless the rectangles are set again.
/// </summary>
public class DustModel
{
    private double _opacity;
    private Point _center;
    private Point _source;
    private double _radius;
    private double _feather;
    private Int32Rect _sourceRect;
    private Int32Rect _destRect;

    public DustModel(Point center, double radius, Point source, double opacity, double feather)
    {
        _opacity = opacity;
        _center = center;
        _radius = radius;
        _source = source;
        _feather = feather;
        // The square is sized by the feather-widened radius. Example: Radius 10 and Feather 0.5
        // give ActualRadius 10 + 10*0.65*0.5 = 13.25. The square is then offset by the centre and
        // source points, truncated to int.
        var actualRadius = ActualRadius;
        var rect = new Rect(-actualRadius, -actualRadius, 2 * actualRadius, 2 * actualRadius);
        DestRect = rect.AsInt32RectRoundOut().Offset((int)center.X, (int)center.Y);
        SourceRect = rect.AsInt32RectRoundOut().Offset((int)source.X, (int)source.Y);
    }

    public Int32Rect SourceRect
    {
        get => _sourceRect; set => _sourceRect = value;
    }
    public Int32Rect DestRect
    {
        get => _destRect; set => _destRect = value;
    }

    /// <summary>
    /// Defaults for a new patch: Lambda 30, SigmaColor 0.03.
    /// </summary>
    private double _lambda = 30;
    private double _sigmaColor = 0.03;
    private CloneMode _mode;

    public double Lambda
    {
        get => _lambda;
        set => _lambda = value;
    }
    public double SigmaColor
    {
        get => _sigmaColor;
        set => _sigmaColor = value;
    }



    public double Hardness => 1 - Feather;
    public double BrushSize => Radius * 2;
    /// <summary>
    /// Feather widens the radius by up to 65 percent, at Feather 1 (Hardness 0).
    /// </summary>
    public double ActualRadius => Radius + Radius * 0.65 * (1 - Hardness);
    public double ActualSize => BrushSize + BrushSize * 0.65 * (1 - Hardness);

    public Point Center
    {
        get => _center;
        set => _center = value;
    }
    public Point Source
    {
        get => _source;
        set => _source = value;
    }
    public double Radius
    {
        get => _radius;
        set => _radius = value;
    }
    public double Opacity
    {
        get => _opacity;
        set => _opacity = value;
    }
    public double Feather
    {
        get => _feather;
        set => _feather = value;
    }
    public CloneMode Mode
    {
        get => _mode;
        set => _mode = value;
    }
}
