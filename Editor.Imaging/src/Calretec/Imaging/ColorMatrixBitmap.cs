/*
 * Wraps a source bitmap as a ChainedBitmap and carries a color matrix, a code path and a saturate
 * flag as mutable settings; the code here does no pixel work itself. The constructor stores all
 * three settings. Clone and CloneCurrentValue return the base copy typed as this class, and
 * CopyCore fills that copy's settings from the bitmap being copied.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Calretec.Imaging
{
   /// <summary>
   /// カラーマトリクス変換クラス
   /// このクラスはmutableです。
   /// </summary>
   public class ColorMatrixBitmap : ChainedBitmap
   {
      private ColorMatrix _transform;
      private CodePath _codePath;
      private bool _saturate;

      public ColorMatrixBitmap(BitmapSource source, ColorMatrix transform, CodePath codePath, bool saturate)
         : base(source)
      {
         _transform = transform;
         _codePath = codePath;
         // Saturate goes through its property, but the setter only assigns the field, so this
         // matches the two direct field assignments above.
         Saturate = saturate;
      }

      public ColorMatrix Transform
      {
         get
         {
            return _transform;
         }
         set
         {
            _transform = value;
         }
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

      public bool Saturate
      {
         get
         {
            return _saturate;
         }
         set
         {
            _saturate = value;
         }
      }

      /// <summary>
      /// The cast relies on the base clone producing an instance of this class, so callers get the
      /// typed copy without casting themselves.
      /// </summary>
      public new ColorMatrixBitmap Clone()
      {
         return (ColorMatrixBitmap)base.Clone();
      }

      public new ColorMatrixBitmap CloneCurrentValue()
      {
         return (ColorMatrixBitmap)base.CloneCurrentValue();
      }

      protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
      {
         // The base copy runs first, then the matrix, code path and saturate flag are carried
         // over to the new copy.
         base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

         var source = (ColorMatrixBitmap)sourceBitmap;
         _transform = source._transform;
         _codePath = source._codePath;
         _saturate = source._saturate;
      }
   }
}
