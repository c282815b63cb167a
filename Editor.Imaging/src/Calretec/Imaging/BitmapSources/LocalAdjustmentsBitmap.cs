/*
 * Chains onto a source bitmap and returns its pixels unchanged for the requested rect, since
 * CopyPixelsCore only calls the base. The class holds no fields of its own, so cloning copies only
 * base state.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class LocalAdjustmentsBitmap : ChainedBitmap
{
  protected LocalAdjustmentsBitmap()
  {
  }

  public LocalAdjustmentsBitmap(BitmapSource source) : base(source)
  {
  }

  protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
  {
    base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
  }

  public void AddGraduatedFilter(Point startPoint, Point endPoint, double midPoint, GraduatedFilterType type, bool invert, Dictionary<MaskSemantic, object> adjustments)
  {
  }

  public void AddRadialFilter()
  {
  }

  public void AddPaintFilter()
  {
  }

  #region Freezable

  public new LocalAdjustmentsBitmap Clone()
  {
    return (LocalAdjustmentsBitmap)base.Clone();
  }

  public new LocalAdjustmentsBitmap CloneCurrentValue()
  {
    return (LocalAdjustmentsBitmap)base.CloneCurrentValue();
  }

  protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
  {
    base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
  }

  #endregion
}
