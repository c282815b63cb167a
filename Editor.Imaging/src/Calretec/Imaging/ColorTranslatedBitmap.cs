/*
 * Converts pixels from one color profile to another, and optionally to another pixel format, as
 * they are read from a chained source bitmap. The constructor builds a CCMS transform from the
 * bytes of both profiles and from the source and target formats. When a cacheID is given, that
 * transform is kept in a static dictionary shared by all instances. Format reports the target
 * format. CopyPixelsCore reads the source pixels and runs the transform row by row, either in
 * place or through a temporary buffer. Copies reuse the transform of the bitmap they are copied
 * from.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;
using System.Collections.Generic;

namespace Calretec.Imaging
{
   /// <summary>
   /// 色空間変換クラス
   /// このクラスはmutableです。
   /// </summary>
   public class ColorTranslatedBitmap : ChainedBitmap
   {
      private PixelFormat _format;
      private ColorContext _sourceColorContext;
      private ColorContext _destinationColorContext;
      private ColorConvertTransform _transform;

      /// <summary>
      /// Leaves every field at its default value, including a null transform.
      /// </summary>
      protected ColorTranslatedBitmap()
      {
      }

      /// <summary>
      /// 作成済みの_transformをキャッシュすることで高速になる
      /// </summary>
      /// <param name="sourceColorContext">変換元のカラープロファイル</param>
      /// <param name="destinationColorContext">変換先のカラープロファイル</param>
      /// <param name="format">変換後の形式。sourceの形式から変換できる形式であること</param>
      /// <param name="cacheID">かぶることがないように名前をつける</param>
      public ColorTranslatedBitmap(BitmapSource source, ColorContext sourceColorContext, ColorContext destinationColorContext, PixelFormat format, string cacheID = null)
         : base(source)
      {
         _sourceColorContext = sourceColorContext;
         _destinationColorContext = destinationColorContext;
         _format = format;

         // キャッシュ機構
         if (!string.IsNullOrEmpty(cacheID))
         {
            // On a hit the stored transform is reused as is; the profiles and formats passed in
            // are not checked against those it was built from, so each cacheID must stay tied to
            // one profile pair and one format pair.
            if (_transforms.TryGetValue(cacheID, out _transform))
            {
               return;
            }
            else
            {
               // The profiles are opened from the contexts' raw bytes only to build the transform,
               // and are disposed once it exists.
               var sourceProfile = CCMS.cmsOpenProfileFromMem(sourceColorContext.GetProfileBytes());
               var destinationProfile = CCMS.cmsOpenProfileFromMem(destinationColorContext.GetProfileBytes());
               _transform = CCMS.cmsCreateTransform(sourceProfile, ToCmsFormat(source.Format), destinationProfile, ToCmsFormat(format), 0, 0);
               destinationProfile.Dispose();
               sourceProfile.Dispose();
               // The key is known to be absent because TryGetValue just failed, so Add does not
               // hit a duplicate here.
               _transforms.Add(cacheID, _transform);
               return;
            }
         }
         else
         {
            // Without a cacheID each instance builds its own transform and nothing is stored in
            // the cache.
            var sourceProfile = CCMS.cmsOpenProfileFromMem(sourceColorContext.GetProfileBytes());
            var destinationProfile = CCMS.cmsOpenProfileFromMem(destinationColorContext.GetProfileBytes());
            _transform = CCMS.cmsCreateTransform(sourceProfile, ToCmsFormat(source.Format), destinationProfile, ToCmsFormat(format), 0, 0);
            destinationProfile.Dispose();
            sourceProfile.Dispose();
         }
      }

      /// <summary>
      /// Keyed by cacheID and static, so entries are shared across instances; nothing in this class
      /// removes them.
      /// </summary>
      private static Dictionary<string, ColorConvertTransform> _transforms = new Dictionary<string, ColorConvertTransform>();

      private uint ToCmsFormat(PixelFormat format)
      {
         // Several modes share one CCMS format: Bgr32, Bgra32 and Pbgra32 all map to Bgr32, Rgba64
         // and Prgba64 map to Rgba64, and the three 128-bit float modes map to Rgb128. Any other
         // mode throws NotImplementedException, which surfaces from the constructor.
         switch (format.GetColorMode())
         {
         case PixelFormatExtensions.ColorMode.Gray8:
            return CCMS.Gray8;
         case PixelFormatExtensions.ColorMode.Gray16:
            return CCMS.Gray16;
         case PixelFormatExtensions.ColorMode.Bgr24:
            return CCMS.Bgr24;
         case PixelFormatExtensions.ColorMode.Rgb24:
            return CCMS.Rgb24;
         case PixelFormatExtensions.ColorMode.Bgr32:
         case PixelFormatExtensions.ColorMode.Bgra32:
         case PixelFormatExtensions.ColorMode.Pbgra32:
            return CCMS.Bgr32;
         case PixelFormatExtensions.ColorMode.Gray32Float:
            return CCMS.Gray32Float;
         case PixelFormatExtensions.ColorMode.Rgb48:
            return CCMS.Rgb48;
         case PixelFormatExtensions.ColorMode.Rgba64:
         case PixelFormatExtensions.ColorMode.Prgba64:
            return CCMS.Rgba64;
         case PixelFormatExtensions.ColorMode.Rgba128Float:
         case PixelFormatExtensions.ColorMode.Prgba128Float:
         case PixelFormatExtensions.ColorMode.Rgb128Float:
            return CCMS.Rgb128;
         case PixelFormatExtensions.ColorMode.Cmyk32:
            return CCMS.Cmyk32;
         default:
            throw new System.NotImplementedException();
         }
      }

      /// <summary>
      /// Returns the target format; base.Format, used in CopyPixelsCore, is the format reported by
      /// the ChainedBitmap base instead.
      /// </summary>
      public override PixelFormat Format
      {
         get
         {
            return _format;
         }
      }

      protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
      {
         // そのまま
         if (base.Format == Format)
         {
            // With equal formats a row has the same size in and out, so source pixels are written
            // straight into the caller's buffer and each row is then transformed in place at the
            // caller's stride.
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            for (int i = 0; i < sourceRect.Height; ++i)
            {
               var scan = buffer + i * stride;
               CCMS.cmsDoTransform(_transform, scan, scan, (uint)sourceRect.Width);
            }
            return;
         }

         // When the formats differ, source rows go into a temporary buffer sized from the source
         // format's bytes per pixel. Each row is then transformed from there into the caller's
         // buffer at its stride. For example, a 100 by 2 rectangle of Bgr24 needs 300 bytes of
         // pixel data per source row.
         var alignedBuffer = new AlignedMemoryBuffer(sourceRect.Width, sourceRect.Height, base.Format.BytesPerPixel());
         base.CopyPixelsCore(sourceRect, alignedBuffer.Buffer, alignedBuffer.BufferSize, alignedBuffer.Stride);
         for (int i = 0; i < sourceRect.Height; ++i)
         {
            CCMS.cmsDoTransform(_transform, alignedBuffer.Buffer + i * alignedBuffer.Stride, buffer + i * stride, (uint)sourceRect.Width);
         }
         alignedBuffer.Dispose();
      }

      public new ColorTranslatedBitmap Clone()
      {
         return (ColorTranslatedBitmap)base.Clone();
      }

      public new ColorTranslatedBitmap CloneCurrentValue()
      {
         return (ColorTranslatedBitmap)base.CloneCurrentValue();
      }

      protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
      {
         base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

         // The copy takes over the source's transform instead of building a new one from the two
         // profiles.
         var source = (ColorTranslatedBitmap)sourceBitmap;
         _sourceColorContext = source._sourceColorContext;
         _destinationColorContext = source._destinationColorContext;
         _format = source._format;
         _transform = source._transform;
      }
   }
}
