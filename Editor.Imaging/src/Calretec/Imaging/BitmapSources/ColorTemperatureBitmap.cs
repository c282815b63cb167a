/*
 * Shifts the color temperature of a chained bitmap. Each 16-bit pixel is blended toward an overlay
 * blend of itself with a fixed warm color, weighted by half the temperature value. A static helper
 * separately turns a kelvin value into a white-point RGB triple normalized to a peak of 1.
 */
namespace Calretec.Imaging.BitmapSources;

using System.Windows.Media.Imaging;
using System.Windows;
using Calretec.Imaging;
using Calretec.Imaging.Primitives;

public class ColorTemperatureBitmap : ChainedBitmap
{
    private static int GlobalCount;

    private int cacheId;
    private double temperature;

    protected ColorTemperatureBitmap()
    {
    }

    public ColorTemperatureBitmap(BitmapSource source, double temperature)
        : base(source)
    {
        // Each instance takes the next number from a static counter shared by all instances.
        this.cacheId = GlobalCount++;
        this.temperature = temperature;
    }

    static readonly float MinK = 2000;
    static readonly float MaxK = 23000;
   
    /// <summary>
    /// Clamps K to the range 2000–23000, so 1500 becomes 2000. It then takes chromaticity x from a
    /// cubic in 1/K whose coefficients depend on whether K is above 7000, above 4000 or lower, and
    /// takes y (held in a) from a quadratic in x.
    /// </summary>
    public static void GetColorWhitePoint(float K, out float Rx, out float Gx, out float Bx)
    {
        if (K < MinK)
        {
            K = MinK;
        }
        else if (K > MaxK)
        {
            K = MaxK;
        }

        var xc = (K > 7000)
            ?
                -2.0064e9f / (K * K * K) + 1.9018e6f / (K * K) + 247.48f / K + 0.23704f
            : (K > 4000)
                ?
                    -4.6070e9f / (K * K * K) + 2.9678e6f / (K * K) + 99.11f / K + 0.244063f
                :
                    2.74750e8f / (K * K * K) - 9.8598e5f / (K * K) + 1174.44f / K + 0.1459860f;

        var a = (-3f * xc * xc) + (2.87f * xc) - 0.275f;

        // Builds XYZ with Y fixed at 1: X = x / y and Z = (1 − x − y) / y.
        var x = xc / a;
        var y = 1f;
        var z = (1 - xc - a) / a;
            
        var rgb = new RGB();
        ColorUtility.XyzToRgb(new XYZ(x, y, z), ref rgb);

        // Dividing by the largest channel scales the result so its brightest channel is exactly 1.
        var max = Math.Max(rgb.Red, Math.Max(rgb.Green, rgb.Blue));
        Rx = rgb.Red / max;
        Gx = rgb.Green / max;
        Bx = rgb.Blue / max;
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize,
                                                  int stride)
    {
        // The base class writes the source pixels first; the loop below then edits them in place
        // in buffer.
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        PixelRgb128F wp = new PixelRgb128F(0.930f, 0.540f, 0.000f);

        // Step in channels between pixels. For example, 8 bytes per pixel over 2 bytes per channel
        // gives 4, so a fourth channel is skipped and left untouched.
        var channelCount = Format.BytesPerPixel() / Format.BytesPerChannel();
        // Blend weight; a temperature of 1 gives t = 0.5.
        var t = (float)this.temperature * 0.5f;

        const float fscale = 65535.0f;

        var height = sourceRect.Height;
        var width = sourceRect.Width;

        // Only 2-byte channels are handled; formats with other channel widths pass through
        // unchanged.
        switch (Format.BytesPerChannel())
        {
            case 2:
                for (var y = 0; y < height; y++)
                {
                    var ps = (ushort*)(buffer + y * stride);
                 
                    for (var x = 0; x < width; x++)
                    {
                        PixelRgb128F s = new PixelRgb128F(ps[0] / fscale, ps[1] / fscale, ps[2] / fscale);
                        // Per-channel overlay blend of s with wp. Below 0.5 it is 2·s·w, so red
                        // 0.25 gives 2 × 0.25 × 0.93 = 0.465; otherwise it is 1 − 2(1 − s)(1 − w).
                        var sl = PixelRgb128F.Lerp(s, new PixelRgb128F()
                        {
                            ScR = ((s.ScR < 0.5) ? (2 * s.ScR * wp.ScR) : (1 - 2 * (1 - s.ScR) * (1 - wp.ScR))),
                            ScG = ((s.ScG < 0.5) ? (2 * s.ScG * wp.ScG) : (1 - 2 * (1 - s.ScG) * (1 - wp.ScG))),
                            ScB = ((s.ScB < 0.5) ? (2 * s.ScB * wp.ScB) : (1 - 2 * (1 - s.ScB) * (1 - wp.ScB)))
                        }, t);
                        // Adding 0.5 before the truncating cast rounds to the nearest 16-bit
                        // value.
                        ps[0] = (ushort)(sl.ScR * fscale + 0.5);

                        ps[1] = (ushort)(sl.ScG * fscale + 0.5);
                    
                        ps[2] = (ushort)(sl.ScB * fscale + 0.5);
                         
                        ps += channelCount;
                    }
                }
                break;
        }

    }

    #region Copy

    public new ColorTemperatureBitmap Clone()
    {
        return (ColorTemperatureBitmap)base.Clone();
    }

    public new ColorTemperatureBitmap CloneCurrentValue()
    {
        return (ColorTemperatureBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// Copies the temperature from the source instance after the base copy.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        this.temperature = ((ColorTemperatureBitmap)sourceBitmap).temperature;
    }

    #endregion
}
