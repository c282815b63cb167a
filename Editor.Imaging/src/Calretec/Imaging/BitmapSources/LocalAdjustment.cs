/*
 * Holds a mask semantic and an integer pixel region as plain settable properties, with no
 * validation or other state.
 */
using System.Windows;

namespace Calretec.Imaging.BitmapSources;

public class LocalAdjustment
{
  private MaskSemantic _semantics;
  private Int32Rect _region;

  public LocalAdjustment()
  {
  }

  public MaskSemantic Semantics
  {
    get
    {
      return _semantics;
    }
    set
    {
      _semantics = value;
    }
  }

  public Int32Rect Region
  {
    get
    {
      return _region;
    }
    set
    {
      _region = value;
    }
  }
}
