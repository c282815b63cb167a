/*
 * Wraps a source bitmap through its ChainedBitmap base and keeps a gamma-to-linear table, a color
 * matrix, a destination format and a code path alongside it. The typed Clone and CloneCurrentValue
 * only cast the base results, while CopyCore runs the base copy first and then carries these four
 * settings over.
 */
using System.Numerics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Reports _destinationFormat as its format, but copying pixels is left to the base class.
/// </summary>
public class LinearBitmap : ChainedBitmap
{
  /// <summary>
  /// Fields are carried over to a copy by CopyCore.
  /// </summary>
  private Array _gammaToLinear;
  private ColorMatrix _colorTransform;
  private PixelFormat _destinationFormat;

  private CodePath _codePath;

  /// <summary>
  /// Leaves every field at its default until CopyCore assigns it.
  /// </summary>
  protected LinearBitmap()
  {
  }

  public LinearBitmap(BitmapSource source, Array gammaToLinear, ColorMatrix colorTransform, PixelFormat destinationFormat) : base(source)
  {
    _destinationFormat = destinationFormat;
    _gammaToLinear = gammaToLinear;
    _colorTransform = colorTransform;
  }

  public override PixelFormat Format
  {
    get
    {
      return _destinationFormat;
    }
  }

  /// <summary>
  /// Settable at any time, separately from the constructor arguments.
  /// </summary>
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

  #region Freezable

  public new LinearBitmap Clone()
  {
    return (LinearBitmap)base.Clone();
  }

  public new LinearBitmap CloneCurrentValue()
  {
    return (LinearBitmap)base.CloneCurrentValue();
  }

  protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
  {
    base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

    LinearBitmap linearBitmap = (LinearBitmap)sourceBitmap;
    // The gamma table array is shared by reference with the source bitmap, not duplicated.
    _gammaToLinear = linearBitmap._gammaToLinear;
    _colorTransform = linearBitmap._colorTransform;
    _destinationFormat = linearBitmap._destinationFormat;
    _codePath = linearBitmap._codePath;
  }

  #endregion
}
