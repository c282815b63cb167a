/*
 * Tones an image in place by mapping each pixel's L value through a 256-entry colour table that
 * runs from a shadow colour towards a highlight colour. Both FilterInPlace overloads build this
 * table the same way from ShadowHue and HighlightHue, each converted from HSL at full saturation
 * and 0.25 luminosity. With a mask, the toned colour is blended into the first three bytes of each
 * ROI pixel, weighted by the mask value. Without a mask, whole pixels are replaced by their table
 * entries.
 */
using Calretec.Imaging.Helpers;
using Calretec.Imaging.Primitives;
using System.Windows;

namespace Calretec.Imaging.SpacialFiltering;

public class SplitToningFilter : OperatorBase
{
    private int _shadowHue;
    private int _shadowSaturation;
    private int _highlightHue;
    private int _highlightSaturation;
    private int _balance;

    /// <summary>
    /// These default hues apply until the properties are set; the saturation and balance fields
    /// start at zero.
    /// </summary>
    public SplitToningFilter()
    {
        HighlightHue = 0;
        ShadowHue = 122;
    }

    public int ShadowHue
    {
        get { return _shadowHue; }
        set { _shadowHue = value; }
    }

    public int ShadowSaturation
    {
        get { return _shadowSaturation; }
        set { _shadowSaturation = value; }
    }


    public int HighlightHue
    {
        get { return _highlightHue; }
        set { _highlightHue = value; }
    }


    public int HighlightSaturation
    {
        get { return _highlightSaturation; }
        set { _highlightSaturation = value; }
    }

    public int Balance
    {
        get { return _balance; }
        set { _balance = value; }
    }

    public unsafe override void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
    {
        byte* pBuffer = (byte*)sourceData.Buffer;
        int bufferStride = sourceData.BufferStride();
        int pixelSize = sourceData.Format.BytesPerPixel();

        // A null region means the whole image, so the ROI becomes (0, 0, PixelWidth, PixelHeight).
        Int32Rect _roi = regionOfInterest.HasValue ? regionOfInterest.Value : new(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
        // Points at the ROI's top-left pixel: X advances by the pixel size and Y by the stride.
        byte* pSource = pBuffer + _roi.X * pixelSize + _roi.Y * bufferStride;
        // This is added after each masked row to skip the columns outside the ROI width; for
        // example, a 1000-pixel-wide image with a 600-pixel ROI in a 4-byte format gives 1600
        // bytes.
        int step = (sourceData.PixelWidth - _roi.Width) * pixelSize;
        // Bytes advanced per pixel in the masked loop, the format's bytes per pixel.
        int maskLineStep = pixelSize;

        var lookupTable = new PixelBgra32[256];
        ColorHelper.RGBToHSL(240, 0, 0, out float hue, out float saturation, out float luminosity);
        ColorHelper.HSLToRGB(ShadowHue, 1, 0.25f, out int sr, out int sg, out int sb);
        ColorHelper.HSLToRGB(HighlightHue, 1, 0.25f, out int hr, out int hg, out int hb);
        var shadow = (PixelBgra128F)new PixelBgra32((byte)sr, (byte)sg, (byte)sb, 255);
        var highlight = (PixelBgra128F)new PixelBgra32((byte)hr, (byte)hg, (byte)hb, 255);
        for (int i = 0; i < 256; i++)
        {
            // Entry i moves from shadow towards highlight by i/255 × 0.5, so index 0 is the pure
            // shadow colour, index 51 is 10% of the way and index 255 stops at the midpoint; the
            // highlight colour itself is never reached.
            lookupTable[i] = (PixelBgra32)PixelBgra128F.Lerp(shadow, highlight, (float)(i / 255d * 0.5));
        }

        if (binaryMask is not null)
        {
            for (int y = 0; y < _roi.Height; y++)
            {
                // Mask rows are counted from mask row 0, so mask row y and column x pair with ROI
                // row y and column x, not with image coordinates.
                byte* pMask = (byte*)(binaryMask.Buffer + y * binaryMask.BufferStride);

                for (int x = 0; x < _roi.Width; x++)
                {
                    byte value = *pMask++;
                    // A zero mask value leaves the pixel untouched; otherwise each of the first
                    // three channels is blended towards the toned colour, weighted by the mask value.
                    if (value != 0)
                    {
                        // The tone is chosen by the pixel's L value read as a PixelBgra32, and
                        // only bytes 0 to 2 are blended, so the fourth byte keeps its value.
                        PixelBgra32 tone = lookupTable[((PixelBgra32*)pSource)->L];
                        byte* pTone = (byte*)&tone;
                        pSource[0] = DoBlend(pSource[0], pTone[0], value);
                        pSource[1] = DoBlend(pSource[1], pTone[1], value);
                        pSource[2] = DoBlend(pSource[2], pTone[2], value);
                    }
                    pSource += maskLineStep;
                }

                pSource += step;
            }
        }
        else
        {
            for (int y = 0; y < _roi.Height; y++)
            {
                // The row pointer is recomputed from the stride on every row, so no end-of-row
                // step is needed in this path.
                var pSrc = (PixelBgra32*)(sourceData.Buffer + (_roi.Y + y) * bufferStride) + _roi.X;

                // Each pixel is replaced by its full table entry, fourth byte included, with no
                // blending.
                for (int x = 0; x < _roi.Width; x++)
                {
                    *pSrc = lookupTable[pSrc->L];
                    pSrc++;
                }
            }
        }
    }

    /// <summary>
    /// This overload uses the same table and loops as the AdjustmentsMask overload; the only
    /// difference is that it reads the mask stride through BufferStride().
    /// </summary>
    public unsafe override void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
    {
        byte* pBuffer = (byte*)sourceData.Buffer;
        int bufferStride = sourceData.BufferStride();
        int pixelSize = sourceData.Format.BytesPerPixel();

        Int32Rect _roi = regionOfInterest.HasValue ? regionOfInterest.Value : new(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
        byte* pSource = pBuffer + _roi.X * pixelSize + _roi.Y * bufferStride;
        int step = (sourceData.PixelWidth - _roi.Width) * pixelSize;
        int maskLineStep = pixelSize;

        var lookupTable = new PixelBgra32[256];
        ColorHelper.RGBToHSL(240, 0, 0, out float hue, out float saturation, out float luminosity);
        ColorHelper.HSLToRGB(ShadowHue, 1, 0.25f, out int sr, out int sg, out int sb);
        ColorHelper.HSLToRGB(HighlightHue, 1, 0.25f, out int hr, out int hg, out int hb);
        var shadow = (PixelBgra128F)new PixelBgra32((byte)sr, (byte)sg, (byte)sb, 255);
        var highlight = (PixelBgra128F)new PixelBgra32((byte)hr, (byte)hg, (byte)hb, 255);
        for (int i = 0; i < 256; i++)
        {
            lookupTable[i] = (PixelBgra32)PixelBgra128F.Lerp(shadow, highlight, (float)(i / 255d * 0.5));
        }

        if (binaryMask is not null)
        {
            for (int y = 0; y < _roi.Height; y++)
            {
                byte* pMask = (byte*)(binaryMask.Buffer + y * binaryMask.BufferStride());

                for (int x = 0; x < _roi.Width; x++)
                {
                    byte value = *pMask++;
                    if (value != 0)
                    {
                        PixelBgra32 tone = lookupTable[((PixelBgra32*)pSource)->L];
                        byte* pTone = (byte*)&tone;
                        pSource[0] = DoBlend(pSource[0], pTone[0], value);
                        pSource[1] = DoBlend(pSource[1], pTone[1], value);
                        pSource[2] = DoBlend(pSource[2], pTone[2], value);
                    }
                    pSource += maskLineStep;
                }

                pSource += step;
            }
        }
        else
        {
            for (int y = 0; y < _roi.Height; y++)
            {
                var pSrc = (PixelBgra32*)(sourceData.Buffer + (_roi.Y + y) * bufferStride) + _roi.X;

                for (int x = 0; x < _roi.Width; x++)
                {
                    *pSrc = lookupTable[pSrc->L];
                    pSrc++;
                }
            }
        }
    }
}
