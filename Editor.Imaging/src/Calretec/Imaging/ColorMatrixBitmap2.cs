/*
 * Keeps a color matrix, a code path and a saturate flag on top of a ChainedBitmap source as
 * mutable settings, with no pixel processing in the code here. The constructor sets all three
 * settings. Clone and CloneCurrentValue return the base copy typed as this class, and CopyCore
 * copies each setting from the bitmap being copied.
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
   public class ColorMatrixBitmap2 : ChainedBitmap
   {
      private ColorMatrix _transform;
      private CodePath _codePath;
      private bool _saturate;

      public ColorMatrixBitmap2(BitmapSource source, ColorMatrix transform, CodePath codePath, bool saturate)
         : base(source)
      {
         _transform = transform;
         _codePath = codePath;
         // The property setter only assigns _saturate, so this has the same effect as assigning
         // the field directly.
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
      /// The cast depends on the base clone returning an instance of this class; the new modifier
      /// hides the base method's return type.
      /// </summary>
      public new ColorMatrixBitmap2 Clone()
      {
         return (ColorMatrixBitmap2)base.Clone();
      }

      public new ColorMatrixBitmap2 CloneCurrentValue()
      {
         return (ColorMatrixBitmap2)base.CloneCurrentValue();
      }

      protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
      {
         // The base copy runs first, then the matrix, code path and saturate flag are carried
         // over to the new copy.
         base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

         var source = (ColorMatrixBitmap2)sourceBitmap;
         _transform = source._transform;
         _codePath = source._codePath;
         _saturate = source._saturate;
      }
   }
}
