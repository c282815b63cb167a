/*
 * Produces a one-byte-per-pixel grey image of a wrapped bitmap, filled with one component chosen
 * by _channel. That component is a red, green, blue or alpha channel read straight from Source; a
 * CMY, CMYK, YUV, YCbCr or Lab component taken from a converted copy of the requested region; or a
 * local mean, variance or sigma-filtered value of that region's grey image. The channel, radius
 * and factor are fixed at construction and read by CopyPixelsCore on every pixel request. CopyCore
 * copies them onto clones, and Clone and CloneCurrentValue return typed copies with the same
 * settings.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;

namespace Calretec.Imaging
{
   /// <summary>
   /// クロマチャンネル変換クラス
   /// このクラスはmutableです。
   /// </summary>
   public class ChannelBitmap : ChainedBitmap
   {
      /// <summary>
      /// Selects the switch case in CopyPixelsCore.
      /// </summary>
      private BitmapChannel _channel;
      /// <summary>
      /// Serves as both the border width of the loaded source and the filter radius passed to the
      /// statistic filters.
      /// </summary>
      private int _radius;
      /// <summary>
      /// Held as float because the native filters take a float.
      /// </summary>
      private float _factor;

      /// <summary>
      /// Leaves every field at its default value until CopyCore or a subclass sets it.
      /// </summary>
      protected ChannelBitmap()
      {
      }

      /// <summary>
      /// Neither radius nor factor is range-checked here.
      /// </summary>
      public ChannelBitmap(BitmapSource source, BitmapChannel channel, int radius, double factor)
         : base(source)
      {
         _channel = channel;
         _radius = radius;
         // Narrows the double to the nearest float, so a factor such as 0.1 is not kept exactly.
         _factor = (float)factor;
      }

      public override PixelFormat Format
      {
         get
         {
            // Gray8 is reported whatever the source format is, matching the single byte each case
            // writes per pixel.
            return PixelFormats.Gray8;
         }
      }

      /// <summary>
      /// Fills the caller's buffer for the region sourceRect, with rows written at the caller's
      /// stride.
      /// </summary>
      protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
      {
         // The intermediate images below are built from sourceRect alone and indexed with rect, so
         // sourceRect (50, 20, 100, 80) gives rect (0, 0, 100, 80).
         var rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
         // A channel not listed here leaves the caller's buffer untouched.
         switch (_channel)
         {
         // The four RGBA cases pass sourceRect straight to Source because they build no
         // intermediate image. Each one writes the chosen channel into the first channel of an
         // 8-bit one-channel destination.
         case BitmapChannel.Red:
            // Only the requested region is copied, so rect starts at the origin. The output is
            // always Gray8, one byte per pixel.
            Source.ConvertChannelPixels(sourceRect, System.Windows.Media.Channel.Red, buffer, bufferSize, stride, IppFormat.ippFormat_8u_C1, System.Windows.Media.Channel.First, true);
            break;
         case BitmapChannel.Green:
            Source.ConvertChannelPixels(sourceRect, System.Windows.Media.Channel.Green, buffer, bufferSize, stride, IppFormat.ippFormat_8u_C1, System.Windows.Media.Channel.First, true);
            break;
         case BitmapChannel.Blue:
            Source.ConvertChannelPixels(sourceRect, System.Windows.Media.Channel.Blue, buffer, bufferSize, stride, IppFormat.ippFormat_8u_C1, System.Windows.Media.Channel.First, true);
            break;
         case BitmapChannel.Alpha:
            Source.ConvertChannelPixels(sourceRect, System.Windows.Media.Channel.Alpha, buffer, bufferSize, stride, IppFormat.ippFormat_8u_C1, System.Windows.Media.Channel.First, true);
            break;

         // The region is loaded as three float channels, and CMY is computed in place in that
         // image before one channel is scaled down to bytes.
         case BitmapChannel.Yellow:
            using (var image = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_32f_C3, true))
            {
               SSE.RGBToCMY_32f_C3IR(image, image.Stride, rect);
               // Each pixel holds C, M, Y as floats, so offsets of 0, 1 and 2 floats pick cyan,
               // magenta and yellow. The scale reads one channel per pixel.
               IPP.Scale_32f8u_C3C1R(image.Buffer + 2 * sizeof(float), image.Stride, buffer, stride, rect);
            }
            break;
         // Cyan sits at offset 0, so the image itself is passed with no pointer offset.
         case BitmapChannel.Cyan:
            using (var image = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_32f_C3, true))
            {
               SSE.RGBToCMY_32f_C3IR(image, image.Stride, rect);
               IPP.Scale_32f8u_C3C1R(image, image.Stride, buffer, stride, rect);
            }
            break;
         // An offset of one float is 4 bytes past the start of each pixel.
         case BitmapChannel.Magenta:
            using (var image = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_32f_C3, true))
            {
               SSE.RGBToCMY_32f_C3IR(image, image.Stride, rect);
               IPP.Scale_32f8u_C3C1R(image.Buffer + 1 * sizeof(float), image.Stride, buffer, stride, rect);
            }
            break;
         // The four-channel float layout is used here because CMYK has four components. The
         // conversion writes back into the same image.
         case BitmapChannel.Black:
            using (var image = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_32f_C4, true))
            {
               SSE.RGBToCMYK_32f_C4IR(image, image.Stride, rect);
               // Four floats per pixel, so an offset of 3 floats picks K.
               IPP.Scale_32f8u_C4C1R(image.Buffer + 3 * sizeof(float), image.Stride, buffer, stride, rect);
            }
            break;


         // The temporary image matches the source in width, height and format and has no border,
         // so the conversion writes into a separate image rather than in place.
         case BitmapChannel.Y:
            using (var source = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, true))
            using (var temporary = new IppImage(source.Width, source.Height, source.Format, new Int32Thickness(), true))
            {
               IPP.RGBToYUV_8u_C3R(source, source.Stride, temporary, temporary.Stride, rect);
               // The YUV output is interleaved 8-bit, so byte offsets 0, 1 and 2 pick Y, U and V.
               // Both images have the same size, so they share one stride.
               IPP.Copy_8u_C3C1R(temporary.Buffer + 0, source.Stride, buffer, stride, rect);
            }
            break;
         case BitmapChannel.U:
            using (var source = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, true))
            using (var temporary = new IppImage(source.Width, source.Height, source.Format, new Int32Thickness(), true))
            {
               IPP.RGBToYUV_8u_C3R(source, source.Stride, temporary, temporary.Stride, rect);
               IPP.Copy_8u_C3C1R(temporary.Buffer + 1, source.Stride, buffer, stride, rect);
            }
            break;
         case BitmapChannel.V:
            using (var source = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, true))
            using (var temporary = new IppImage(source.Width, source.Height, source.Format, new Int32Thickness(), true))
            {
               IPP.RGBToYUV_8u_C3R(source, source.Stride, temporary, temporary.Stride, rect);
               IPP.Copy_8u_C3C1R(temporary.Buffer + 2, source.Stride, buffer, stride, rect);
            }
            break;

         // In the YCbCr output, Cr is the third byte of each pixel and Cb the second, so the
         // offsets are 2 and 1.
         case BitmapChannel.Cr:
            using (var source = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, true))
            using (var temporary = new IppImage(source.Width, source.Height, source.Format, new Int32Thickness(), true))
            {
               IPP.RGBToYCbCr_8u_C3R(source, source.Stride, temporary, temporary.Stride, rect);
               IPP.Copy_8u_C3C1R(temporary.Buffer + 2, source.Stride, buffer, stride, rect);
            }
            break;
         case BitmapChannel.Cb:
            using (var source = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, true))
            using (var temporary = new IppImage(source.Width, source.Height, source.Format, new Int32Thickness(), true))
            {
               IPP.RGBToYCbCr_8u_C3R(source, source.Stride, temporary, temporary.Stride, rect);
               IPP.Copy_8u_C3C1R(temporary.Buffer + 1, source.Stride, buffer, stride, rect);
            }
            break;

         case BitmapChannel.L:
            using (var source = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, true))
            using (var temporary = new IppImage(source.Width, source.Height, source.Format, new Int32Thickness(), true))
            {
               IPP.RGBToLab_8u_C3R(source, source.Stride, temporary, temporary.Stride, rect);
               // Byte offsets 0, 1 and 2 pick L, a and b from the interleaved Lab output.
               IPP.Copy_8u_C3C1R(temporary.Buffer + 0, source.Stride, buffer, stride, rect);
            }
            break;
         // A and B are the Lab a and b components, which are separate from the Alpha and Blue
         // cases above.
         case BitmapChannel.A:
            using (var source = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, true))
            using (var temporary = new IppImage(source.Width, source.Height, source.Format, new Int32Thickness(), true))
            {
               IPP.RGBToLab_8u_C3R(source, source.Stride, temporary, temporary.Stride, rect);
               IPP.Copy_8u_C3C1R(temporary.Buffer + 1, source.Stride, buffer, stride, rect);
            }
            break;
         case BitmapChannel.B:
            using (var source = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, true))
            using (var temporary = new IppImage(source.Width, source.Height, source.Format, new Int32Thickness(), true))
            {
               IPP.RGBToLab_8u_C3R(source, source.Stride, temporary, temporary.Stride, rect);
               IPP.Copy_8u_C3C1R(temporary.Buffer + 2, source.Stride, buffer, stride, rect);
            }
            break;


         // The grey and filter images take the source's border, so all three images share one
         // layout and one inflated rectangle.
         case BitmapChannel.Mean:
            // The source is loaded with a border of _radius pixels, so windows at the edges of the
            // region have neighbours. For radius 3 and a 100x100 region, 106x106 pixels are read.
            using (var source = new IppImage(Source, sourceRect, _radius, IppFormat.ippFormat_32f_C3, true))
            using (var gray = new IppImage(source.Width, source.Height, IppFormat.ippFormat_32f_C1, source.BorderInMem, true))
            using (var temporary = new IppImage(source.Width, source.Height, IppFormat.ippFormat_32f_C1, source.BorderInMem, true))
            {
               // The grey conversion and the filter cover the border too, but only the inner rect
               // is scaled into the caller's buffer.
               var r = rect.Inflate(source.BorderInMem);

               IPP.RGBToGray_32f_C3C1R(source, source.Stride, gray, gray.Stride, r);
               // The mean is written into temporary, so the filter never reads a value it has
               // already overwritten in gray.
               SSE.Mean_32f_C1R(gray, gray.Stride, temporary, temporary.Stride, r, _radius);

               // Maps filter values from 0.0–1.0 onto 0–255.
               IPP.Scale_32f8u_C1R(temporary, temporary.Stride, buffer, stride, rect, 0.0f, 1.0f);
            }
            break;
         case BitmapChannel.Variance:
            using (var source = new IppImage(Source, sourceRect, _radius, IppFormat.ippFormat_32f_C3, true))
            using (var gray = new IppImage(source.Width, source.Height, IppFormat.ippFormat_32f_C1, source.BorderInMem, true))
            using (var temporary = new IppImage(source.Width, source.Height, IppFormat.ippFormat_32f_C1, source.BorderInMem, true))
            {
               var r = rect.Inflate(source.BorderInMem);

               IPP.RGBToGray_32f_C3C1R(source, source.Stride, gray, gray.Stride, r);
               // Only Variance and Sigma use _factor. Only these three statistic channels use
               // _radius.
               SSE.Variance_32f_C1R(gray, gray.Stride, temporary, temporary.Stride, r, _radius, _factor);

               IPP.Scale_32f8u_C1R(temporary, temporary.Stride, buffer, stride, rect, 0.0f, 1.0f);
            }
            break;
         case BitmapChannel.Sigma:
            using (var source = new IppImage(Source, sourceRect, _radius, IppFormat.ippFormat_32f_C3, true))
            using (var gray = new IppImage(source.Width, source.Height, IppFormat.ippFormat_32f_C1, source.BorderInMem, true))
            using (var temporary = new IppImage(source.Width, source.Height, IppFormat.ippFormat_32f_C1, source.BorderInMem, true))
            {
               var r = rect.Inflate(source.BorderInMem);

               IPP.RGBToGray_32f_C3C1R(source, source.Stride, gray, gray.Stride, r);
               // The sigma filter gets the same grey input, radius and factor as the variance
               // case, and writes into temporary as well.
               SSE.SigmaFilter_32f_C1R(gray, gray.Stride, temporary, temporary.Stride, r, _radius, _factor);

               IPP.Scale_32f8u_C1R(temporary, temporary.Stride, buffer, stride, rect, 0.0f, 1.0f);
            }
            break;
         }
      }

      /// <summary>
      /// Hides the base method to return the derived type. The cast throws InvalidCastException if
      /// base.Clone returns any other type.
      /// </summary>
      public new ChannelBitmap Clone()
      {
         return (ChannelBitmap)base.Clone();
      }

      public new ChannelBitmap CloneCurrentValue()
      {
         return (ChannelBitmap)base.CloneCurrentValue();
      }

      /// <summary>
      /// The base copy runs first, and then the three settings are copied over. A subclass that
      /// adds fields must copy them as well.
      /// </summary>
      protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
      {
         base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
         // A sourceBitmap that is not a ChannelBitmap throws InvalidCastException here, before any
         // field is copied.
         var source = (ChannelBitmap)sourceBitmap;
         _channel = source._channel;
         _radius = source._radius;
         _factor = source._factor;
      }
   }
}
