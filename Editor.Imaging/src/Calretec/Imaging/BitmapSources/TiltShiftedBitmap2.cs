/*
 * Renders a masked lens blur of the source region, with an optional brightness lift. The region is
 * loaded with a border of ceil(sigma) pixels. When lifted, it is converted with RGBToYUV_Rgb128F
 * and its first channel is raised to brightness before the blur. The blur writes into the caller's
 * buffer, then the inverse power and YUVToRGB_Rgb128F undo the lift in that order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class TiltShiftedBitmap2 : MaskedBitmapEx
{
    private float sigma;
    private float[] kernel1D;
    private float[] kernel2D;
    private int kernelRadius;
    private int kernelSize;
    private float brightness;
    private float rotation;
    private IppImage lookupTable;
    public float DX = (float)Math.Cos(-Math.PI / 6);
    public float DY = (float)Math.Sin(-Math.PI / 6);
    public float DX2 = (float)Math.Cos(-Math.PI * 5 / 6);
    public float DY2 = (float)Math.Sin(-Math.PI * 5 / 6);
    protected TiltShiftedBitmap2() { }
    public TiltShiftedBitmap2(BitmapSource source, double sigma, double brightness = 0, double rotation = 0) : base(source)
    {
        this.sigma = (float)sigma;
        this.rotation = (float)rotation;
        // The argument is clamped to [-1, 1] and used as a power of ten, so brightness lies in
        // [0.1, 10]; an argument of 0 gives 1, which skips the lift entirely.
        this.brightness = (float)Math.Pow(10, brightness.Clamp(-1, 1));
        GaussianHelper gaussianHelper = new GaussianHelper(this.sigma, 1000);
        kernelRadius = gaussianHelper.KernelRadius;
        kernelSize = gaussianHelper.KernelSize;
        kernel1D = gaussianHelper.GaussianKernel1D;
        kernel2D = gaussianHelper.GaussianKernel2D;
        BuildLookupTable();
    }
    protected override void DisposeUnmanagedResources()
    {
        base.DisposeUnmanagedResources();
        lookupTable?.Dispose();
    }
    private unsafe void BuildLookupTable()
    {
        // Entry (row i, column j) is sqrt(u² + v²) with v = min(1, i/255) and u = sigma*(1 -
        // min(1, j/255)); with sigma 4, row 255 column 0 holds sqrt(17) ≈ 4.123.
        lookupTable = new IppImage(258, 258, IppFormat.ippFormat_32f_C1);
        for(int i = 0; i < lookupTable.Height; i++)
        {
            int j;
            var v = Math.Min(1.0, i / 255.0);
            var ptr = (float*)lookupTable.GetBuffer(0, i);
            for(j = 0; j < lookupTable.Width; j++)
            {
                var u = sigma * (1.0 - Math.Min(1.0, j / 255.0));
                *ptr++ = (float)Math.Sqrt(u * u + v * v);
            }
        }
    }

    public bool InsideHexagon(float x, float y)
    {

        float r2 = (float)((double)x * x + (double)y * y);
        if(r2 > 1)
        {
            return false;
        }
        if(r2 < 0.75)
        {
            return true;
        }
        // Example: x = 0.9, y = 0.3 passes the radius tests with r2 = 0.9, but s2 ≈ 1.039 rejects
        // it; x = 0, y = 0.9 gives s2 = 0 and d = 0.9 and is accepted.
        float s2 = x * 1.154701f;
        if(s2 > 1 || s2 < -1)
        {
            return false;
        }
        float d = 0.5f * s2 + y;
        return d <= 1 && d >= -1 && ((double)s2 - d) <= 1 && ((double)s2 - d) >= -1;
    }
    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        nint maskBuffer = System.IntPtr.Zero;
        int maskStride = 0;
        // A zero stride, including when MaskHelper is null, means there is no mask, and the
        // unblurred pixels are copied through.
        MaskHelper?.GetMaskRoi(sourceRect, MaskSemantic.Blur, out maskBuffer, out maskStride);
        if(maskStride == 0)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            return;
        }
        var ippImage = new IppImage(Source, sourceRect, (int)Math.Ceiling(sigma));
        Int32Rect rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
        // Inflating by the border actually held in memory lets the lift reach the border pixels
        // that the blur reads.
        Int32Rect borderedRect = rect.Inflate(ippImage.BorderInMem);
        if(!brightness.IsOne())
        {
            SSE.RGBToYUV_Rgb128F((nint)ippImage, ippImage.Stride, borderedRect);
            for(int i = 0; i < borderedRect.Height; i++)
            {
                int x;
                var ptr = (float*)ippImage.GetBuffer(borderedRect.X, borderedRect.Y + i);
                for(x = 0; x < borderedRect.Width; x++)
                {
                    *ptr = (float)Math.Pow(*ptr, brightness);
                    // Pixels are four floats wide, and only the first channel of each is lifted.
                    ptr += 4;
                }
            }
        }
        IPP.LensBlur_32f_C4MR((nint)ippImage, ippImage.Stride, buffer, stride, maskBuffer, maskStride, rect.Size(), sigma, ippImage.BorderInMem);
        ippImage.Dispose();
        if(brightness.IsOne())
        {
            return;
        }
        // With brightness ≈ 3.162, a flat 0.5 becomes 0.5^3.162 ≈ 0.112 before the blur and
        // 0.112^0.316 ≈ 0.5 after it, so flat areas keep their value.
        var inverseBrightness = 1f / brightness;
        for(int j = 0; j < rect.Height; j++)
        {
            int x;
            var ptr = (float*)(buffer + j * stride);
            for(x = 0; x < rect.Width; x++)
            {
                *ptr = (float)Math.Pow(((float)(*ptr)).Saturate(), inverseBrightness);
                ptr += 4;
            }
        }
        SSE.YUVToRGB_Rgb128F(buffer, stride, rect);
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
}
