/*
 * Produces a bitmap whose color comes from the source and whose alpha channel comes from a
 * segmentation mask held by a SuperGrabCutCache. The constructor picks an output format matching
 * the source's channel depth. It also prebuilds a tone curve for the mask from edge contrast, edge
 * shift and overlay opacity: a 512-entry float table for the 16-bit path, or a 256-byte lookup
 * table otherwise. CopyPixelsCore writes the converted source pixels and fetches the mask for the
 * same region. It optionally refines the mask with a guided filter that uses the source as guide,
 * reshapes it through the curve, and writes it into alpha.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class ApplyGrabCutBitmap : ChainedBitmap
{
    private SuperGrabCutCache _cache;

    private PixelFormat _format;

    private int _radius;

    private int _minBorderSize;

    private float _epsilon;

    private bool _is16bit;

    public byte[]? _edgeContrast;

    private dng_1d_table? edgeContrastCache;

    private int borderWidth = 1;

    public ApplyGrabCutBitmap(BitmapSource source, SuperGrabCutCache cache, double edgeContrast, double edgeShift, double overlayOpacity, bool is16bit, int guidedFilterRadius, double epsilon = 0.01) : base(source)
    {
        _cache = cache;
        _radius = guidedFilterRadius;
        _epsilon = (float)epsilon;
        _is16bit = is16bit;
        // Edge contrast and edge shift only shape the mask when a guided filter runs; with radius
        // 0, only overlay opacity is applied, in the branch further below.
        if (_radius > 0)
        {
            if (!edgeContrast.IsZero() || !edgeShift.IsZero() || !overlayOpacity.IsOne())
            {
                // The 16-bit path filters in float, so its curve is a float table sampled from
                // EdgeFunc rather than a byte table.
                if (_is16bit)
                {
                    EdgeFunc func = new EdgeFunc(edgeContrast, edgeShift, overlayOpacity);

                    edgeContrastCache = new dng_1d_table(512);
                    edgeContrastCache.Initialize(func, subSample: false);
                }
                else
                {
                    double[] weights = new double[256];
                    for (int i = 0; i < 256; i++)
                    {
                        // Starts from an identity ramp, with entry i holding i / 255.
                        weights[i] = i / 255.0;
                    }

                    if (_radius > 0 && !edgeContrast.IsZero())
                    {
                        for (int i = 0; i < 256; i++)
                        {
                            // Stretches around the midpoint 0.5 and clamps: with edgeContrast 1,
                            // entry 192 (0.753) would become 1.006 and is clamped to 1.
                            weights[i] -= 0.5;
                            weights[i] *= 1 + edgeContrast;
                            weights[i] += 0.5;

                            weights[i] = weights[i].Clamp(0, 1);
                        }
                    }

                    if (_radius > 0 && !edgeShift.IsZero())
                    {
                        // Raises each weight to the power 10^-edgeShift. For example, edgeShift 1
                        // gives power 0.1, so 0.5 becomes about 0.933, pushing the mask toward
                        // opaque; negative shifts push it the other way.
                        double power = Math.Pow(10, -edgeShift);
                        for (int i = 0; i < 256; i++)
                        {
                            weights[i] = Math.Pow(weights[i], power);
                        }
                    }

                    if (!overlayOpacity.IsOne())
                    {
                        for (int i = 0; i < 256; i++)
                        {
                            // The blend amount grows as the weight falls: weight 0.25 with opacity
                            // 0.5 gives 0.375, which Lerp uses to move between 1 and the weight.
                            double roiOpacity = (1 - weights[i]) * overlayOpacity;
                            weights[i] = MathHelper.Lerp(1, weights[i], roiOpacity);
                        }
                    }

                    _edgeContrast = new byte[256];
                    for (int i = 0; i < 256; i++)
                    {
                        // Adding 0.5 before truncation rounds to the nearest byte, so weight 0.75
                        // (191.25) stores 191.
                        _edgeContrast[i] = (byte)(weights[i] * 255 + 0.5);
                    }
                }
            }
        }
        else if (!overlayOpacity.IsOne())
        {
            _edgeContrast = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                double weight = i / 255.0;
                double roiOpacity = (1 - weight) * overlayOpacity;
                double weight2 = MathHelper.Lerp(1, weight, roiOpacity);
                _edgeContrast[i] = (byte)(weight2 * 255 + 0.5);
            }
        }

        // The output keeps the source's channel depth but always has four channels, so the mask
        // has an alpha slot to land in.
        switch (source.Format.BytesPerChannel())
        {
            case 1:
                _format = PixelFormats.Bgra32;
                break;
            case 2:
                _format = PixelFormats.Rgba64;
                break;
            case 4:
                _format = PixelFormats.Rgba128Float;
                break;
        }
    }

    public override PixelFormat Format => _format;

    protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        Int32Rect roi = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
        if (_radius > 0)
        {
            // The border is twice the filter radius, or _minBorderSize if that is larger, so the
            // filter has real pixels to read at the edges of the requested rectangle.
            int borderSize = Math.Max(_radius * 2, _minBorderSize);
            IppImage sourceImage = new IppImage(Source, sourceRect, borderSize);
            // Color goes straight into the output buffer for the unbordered rectangle, swapping
            // channel order when the source and output disagree on RGB versus BGR.
            IPP.Convert(sourceImage, sourceImage.Stride, sourceImage.Format, buffer, stride, IPP.GetIppFormat(Format), roi, sourceImage.IsRGB != Format.IsRGB());

            // borderedRoi includes the border, so the mask copy, conversions and filter below also
            // process border pixels; the curve and the alpha write use only roi.
            Int32Rect borderedRoi = roi.Inflate(sourceImage.BorderInMem);
            IppImage maskImage = new IppImage(sourceImage.Width, sourceImage.Height, IppFormat.ippFormat_8u_C1, sourceImage.BorderInMem, true);
            // The mask is written from the border's top-left corner, reached by a negative offset
            // from the interior origin, for the source rectangle grown by the same border.
            _cache.Copy(new Int32Size(PixelWidth, PixelHeight), sourceRect.Inflate(sourceImage.BorderInMem), maskImage.GetBuffer(-sourceImage.BorderInMem.Left, -sourceImage.BorderInMem.Top), maskImage.Stride, borderWidth);
            if (_is16bit)
            {
                IppImage guideImage = new IppImage(sourceImage.Width, sourceImage.Height, IppFormat.ippFormat_32f_C3, sourceImage.BorderInMem, true);
                IPP.Convert(sourceImage, sourceImage.Stride, sourceImage.Format, guideImage, guideImage.Stride, guideImage.Format, borderedRoi, !sourceImage.IsRGB);
                sourceImage.Dispose();
                IppImage floatMask = new IppImage(sourceImage.Width, sourceImage.Height, IppFormat.ippFormat_32f_C1, sourceImage.BorderInMem, true);
                IPP.Scale_8u32f_C1R(maskImage, maskImage.Stride, floatMask, floatMask.Stride, borderedRoi, 0f, 1f);
                maskImage.Dispose();
                // Filters in place, with the mask as both input and output; epsilon is squared, so
                // the default 0.01 becomes 0.0001.
                CV.GuidedFilter_32f_C3C1R(guideImage, guideImage.Stride, floatMask, floatMask.Stride, floatMask, floatMask.Stride, borderedRoi, _radius, (double)_epsilon * (double)_epsilon);
                guideImage.Dispose();

                if (edgeContrastCache != null)
                {
                    SSE.Curve_32f_C1IR(floatMask, floatMask.Stride, roi, edgeContrastCache.Table, edgeContrastCache.Count);
                }

                // The alpha channel sits at byte offset 3 for Bgra32, 6 for Rgba64 and 12 for
                // Rgba128Float, and each call writes one mask value per four-channel pixel.
                if (Format == PixelFormats.Bgra32)
                {
                    IPP.Scale_32f8u_C1C4R(floatMask, floatMask.Stride, (nint)((byte*)buffer + 3), stride, roi);
                }
                else if (Format == PixelFormats.Rgba64)
                {
                    IPP.Scale_32f16u_C1C4R(floatMask, floatMask.Stride, (nint)((byte*)buffer + 6), stride, roi);
                }
                else
                {
                    IPP.Copy_32f_C1C4R(floatMask, floatMask.Stride, (nint)((byte*)buffer + 12), stride, roi);
                }
                floatMask.Dispose();
            }
            else
            {
                IppImage guideImage;
                // An 8-bit three-channel source is reused as the guide and swapped in place to RGB
                // order if needed; otherwise a converted copy is made and the source is released.
                // Either way, disposing the guide after filtering releases the last image built
                // from the source.
                if (sourceImage.Format == IppFormat.ippFormat_8u_C3)
                {
                    guideImage = sourceImage;
                    if (!sourceImage.IsRGB)
                    {
                        IPP.SwapChannels_8u_C3IR(guideImage, guideImage.Stride, borderedRoi, [ 2, 1, 0 ]);
                    }
                }
                else
                {
                    guideImage = new IppImage(sourceImage.Width, sourceImage.Height, IppFormat.ippFormat_8u_C3, sourceImage.BorderInMem, true);
                    IPP.Convert(sourceImage, sourceImage.Stride, sourceImage.Format, guideImage, guideImage.Stride, guideImage.Format, borderedRoi, !sourceImage.IsRGB);
                    sourceImage.Dispose();
                }

                CV.GuidedFilter_8u_C3C1R(guideImage, guideImage.Stride, maskImage, maskImage.Stride, maskImage, maskImage.Stride, borderedRoi, _radius, (double)_epsilon * (double)_epsilon);
                guideImage.Dispose();

                // Maps every mask byte through the lookup table in place.
                if (_edgeContrast != null)
                {
                    for (int j = 0; j < maskImage.Height; j++)
                    {
                        byte* small = (byte*)maskImage.GetBuffer(0, j);
                        for (int i = 0; i < maskImage.Width; i++)
                        {
                            *small = _edgeContrast[*small];
                            small++;
                        }
                    }
                }

                if (Format == PixelFormats.Bgra32)
                {
                    IPP.Copy_8u_C1C4R(maskImage, maskImage.Stride, (nint)((byte*)buffer + 3), stride, roi);
                }
                else if (Format == PixelFormats.Rgba64)
                {
                    IPP.Scale_8u16u_C1C4R(maskImage, maskImage.Stride, (nint)((byte*)buffer + 6), stride, roi);
                }
                else
                {
                    IPP.Scale_8u32f_C1C4R(maskImage, maskImage.Stride, (nint)((byte*)buffer + 12), stride, roi);
                }

                maskImage.Dispose();
            }
            return;
        }

        // With no filter, the source converts straight into the buffer and the mask is fetched
        // without a border.
        Source.ConvertPixels(sourceRect, buffer, bufferSize, stride, IPP.GetIppFormat(Format), Format.IsRGB());

        IppImage image = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C1, default(Int32Thickness), true);
        _cache.Copy(new Int32Size(PixelWidth, PixelHeight), sourceRect, image, image.Stride, borderWidth);

        if (_edgeContrast != null)
        {
            for (int j = 0; j < image.Height; j++)
            {
                byte* small = (byte*)image.GetBuffer(0, j);
                for (int i = 0; i < image.Width; i++)
                {
                    *small = _edgeContrast[*small];
                    small++;
                }
            }
        }

        if (Format == PixelFormats.Bgra32)
        {
            IPP.Copy_8u_C1C4R(image, image.Stride, (nint)((byte*)buffer + 3), stride, roi);
        }
        else if (Format == PixelFormats.Rgba64)
        {
            IPP.Scale_8u16u_C1C4R(image, image.Stride, (nint)((byte*)buffer + 6), stride, roi);
        }
        else
        {
            IPP.Scale_8u32f_C1C4R(image, image.Stride, (nint)((byte*)buffer + 12), stride, roi);
        }

        image.Dispose();
    }
}
