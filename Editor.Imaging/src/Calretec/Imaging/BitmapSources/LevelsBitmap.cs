/*
 * Applies a levels adjustment in place to the chained source's float pixels, using the min and max
 * given at construction and stored as floats. Cloning carries both values over.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class LevelsBitmap : ChainedBitmap
{
  private float _min;
  private float _max;

  protected LevelsBitmap()
  {
  }

  public LevelsBitmap(BitmapSource source, double min, double max) : base(source)
  {
    _min = (float)min;
    _max = (float)max;
  }

  protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
  {
    base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

    // Only the size is passed because the buffer already starts at the requested rect's top-left
    // pixel.
    Int32Size size = sourceRect.Size();

    SSE.ImageLevels_Rgba128F_SSE2(buffer, stride, ref size, _min, _max);
  }

  #region Freezable

  public new LevelsBitmap Clone()
  {
    return (LevelsBitmap)base.Clone();
  }

  public new LevelsBitmap CloneCurrentValue()
  {
    return (LevelsBitmap)base.CloneCurrentValue();
  }

  protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
  {
    base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

    LevelsBitmap source = (LevelsBitmap)sourceBitmap;
    _min = source._min;
    _max = source._max;
  }

  #endregion
}
