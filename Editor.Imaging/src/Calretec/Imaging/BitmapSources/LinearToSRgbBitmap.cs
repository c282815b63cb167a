/*
 * Encodes the chained source's linear float values as sRGB in place, channel by channel, after the
 * base fills the buffer. Only 128-bit formats are converted; alpha and all other formats pass
 * through unchanged.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class LinearToSRgbBitmap : ChainedBitmap
{
  private bool _precise;
  private CodePath _codePath;

  protected LinearToSRgbBitmap()
  {
  }

  public LinearToSRgbBitmap(BitmapSource source, bool precise) : base(source)
  {
    _precise = precise;
  }

  public CodePath CodePath
  {
    get
    {
      return _codePath;
    }
    set
    {
      _codePath = value;
    }
  }

  /// <summary>
  /// Uses the piecewise sRGB curve with clamping. Values ≤ 0 become 0 and values ≥ 1 become 1;
  /// 0.002 → 0.0258 on the linear segment, and 0.5 → about 0.735 on the power segment. NaN fails
  /// every comparison and returns 1.
  /// </summary>
  public static float ScRgbTosRgb(float val)
  {
    if (val <= 0.0)
      return 0.0f;
    if (val <= 0.0031308f)
      return val * 12.92f;
    if (val < 1.0)
      return (float)(1.055f * Math.Pow(val, 1 / 2.4) - 0.055f);
    return 1.0f;
  }

  protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
  {
    base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

    if (Format.BitsPerPixel == 128)
    {
      for (int y = 0; y < sourceRect.Height; y++)
      {
        float* sourcePtr = (float*)(buffer + (y * stride));

        for (int x = 0; x < sourceRect.Width; x++)
        {
          sourcePtr[0] = ScRgbTosRgb(sourcePtr[0]);
          sourcePtr[1] = ScRgbTosRgb(sourcePtr[1]);
          sourcePtr[2] = ScRgbTosRgb(sourcePtr[2]);
          // Steps four floats per pixel; index 3, the alpha channel, is never touched.
          sourcePtr += 4;
        }

      }
    }
  }

  #region Freezable

  public new LinearToSRgbBitmap Clone()
  {
    return (LinearToSRgbBitmap)base.Clone();
  }

  public new LinearToSRgbBitmap CloneCurrentValue()
  {
    return (LinearToSRgbBitmap)base.CloneCurrentValue();
  }

  protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
  {
    base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

    LinearToSRgbBitmap source = (LinearToSRgbBitmap)sourceBitmap;
    _precise = source._precise;
  }

  #endregion
}
