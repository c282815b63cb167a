/*
 * Converts Lab pixels from the chained source into RGB. The base fills the buffer with three-float
 * pixels, IPP converts them in place, and each row is then widened to four floats with alpha 1.
 */
using System.Numerics;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class LabToRGBBitmap : ChainedBitmap
{
  protected LabToRGBBitmap()
  {
  }

  public LabToRGBBitmap(BitmapSource source) : base(source)
  {
  }

  protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
  {
    base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

    IPP.LabToRGB_32f_C3R(buffer, stride, buffer, stride, sourceRect);

    // Unpack 32f_C3 to 32f_C4
    for (int y = 0; y < sourceRect.Height; y++)
    {
      // Rows are widened from the right end backward. Pixel x moves from byte 12x to byte 16x, and
      // every pixel still unread lies below 12x, so no unread source data is overwritten.
      float3* sourcePtr = (float3*)(buffer + (y * stride)) + sourceRect.Width - 1;
      float4* destPtr = (float4*)(buffer + (y * stride)) + sourceRect.Width - 1;

      for (int x = 0; x < sourceRect.Width; x++)
      {
        *destPtr = new float4(*sourcePtr, 1);

        sourcePtr--;
        destPtr--;
      }
    }
  }

  #region Freezable

  public new LabToRGBBitmap Clone()
  {
    return (LabToRGBBitmap)base.Clone();
  }

  public new LabToRGBBitmap CloneCurrentValue()
  {
    return (LabToRGBBitmap)base.CloneCurrentValue();
  }

  protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
  {
    base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
  }

  #endregion
}
