/*
 * Presents the source scaled by a factor. The output size is the source size times the factor,
 * rounded up. CopyPixelsCore maps the requested output rect back into source coordinates and reads
 * that source area, rounded outward, into BitmapData. It resizes that area with a filter built
 * from the current Flatness, FractalNoise and Sharpness, then copies the result into the caller's
 * buffer. Only Rgba128Float is produced; any other format leaves the buffer untouched.
 */
using System.Buffers;
using System.Numerics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Filters;
using Calretec.Imaging.Filters.ResizeFiltering;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources;

public class SolneVoResizedBitmap : ChainedBitmap
{
  private readonly int _pixelWidth;
  private readonly int _pixelHeight;
  private readonly float _widthRatio;
  private readonly float _heightRatio;

  private float _flatness;
  private float _fractalNoise;
  private float _sharpness;

  public SolneVoResizedBitmap(BitmapSource source, double scalingFactor, float flatness = 0.65f, float fractalNoise = 0.006f, float sharpness = 0.65f)
    : base(source)
  {
    // For example, 1001 pixels × 0.5 = 500.5, rounded up to 501.
    _pixelWidth = (int)Math.Ceiling(source.PixelWidth * scalingFactor);
    _pixelHeight = (int)Math.Ceiling(source.PixelHeight * scalingFactor);

    // The ratio uses the rounded size, for example 501/1001 ≈ 0.5005, so the full output maps back
    // onto exactly the full source width.
    _widthRatio = (float)_pixelWidth / source.PixelWidth;
    _heightRatio = (float)_pixelHeight / source.PixelHeight;

    Flatness = flatness;
    FractalNoise = fractalNoise;
    Sharpness = sharpness;
  }

  public float Flatness
  {
    get { return _flatness; }
    set { _flatness = value; }
  }

  public float FractalNoise
  {
    get { return _fractalNoise; }
    set { _fractalNoise = value; }
  }

  public float Sharpness
  {
    get { return _sharpness; }
    set { _sharpness = value; }
  }

  public override int PixelWidth
  {
    get
    {
      return _pixelWidth;
    }
  }

  public override int PixelHeight
  {
    get
    {
      return _pixelHeight;
    }
  }

  protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
  {
    if (Format != PixelFormats.Rgba128Float)
      return;

    Rect boundsRect = sourceRect.AsRect();
    // Rect.Scale scales position and size, so output (0,0,100,100) at ratio 0.5 reads source
    // (0,0,200,200).
    boundsRect.Scale(1d / _widthRatio, 1d / _heightRatio);

    // The filter is rebuilt on every copy, so property changes take effect on the next CopyPixels.
    SolneVoResizeFilter filter = new SolneVoResizeFilter(Flatness, FractalNoise, Sharpness);
    // Rounding outward includes partly covered source pixels at the edges of the mapped area.
    BitmapData resampled = filter.Resize(BitmapData.CreateFromBitmapSource(Source, RectExtensions.AsInt32RectRoundOut(boundsRect)), sourceRect, _widthRatio, _heightRatio);

    resampled.CopyTo(buffer, bufferSize, stride);
  }

  #region Freezable

  public new SolneVoResizedBitmap Clone()
  {
    return (SolneVoResizedBitmap)base.Clone();
  }

  public new SolneVoResizedBitmap CloneCurrentValue()
  {
    return (SolneVoResizedBitmap)base.CloneCurrentValue();
  }

  protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
  {
    base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

    SolneVoResizedBitmap source = (SolneVoResizedBitmap)sourceBitmap;
    Flatness = source.Flatness;
    FractalNoise = source.FractalNoise;
    Sharpness = source.Sharpness;
  }

  #endregion
}
