/*
 * Turns the chained source's RGBA float pixels into a grey mask. One input channel is copied into
 * a single-channel scratch image, mapped through the 1-D table as a curve, and written back over
 * the buffer as grey. CopyChannel is internal static, so the channel choice can be reused
 * elsewhere without a bitmap instance.
 */
using System.Buffers;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class LuminosityMaskBitmap : ChainedBitmap
{
  private ParametricMaskInput _input;
  private dng_1d_table? _table;

  protected LuminosityMaskBitmap()
  {
  }

  public LuminosityMaskBitmap(BitmapSource source, ParametricMaskInput input, dng_1d_table? table) : base(source)
  {
    _input = input;
    _table = table;
  }

  protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
  {
    base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

    // The rect starts at the origin because the buffer holds only the requested region, beginning
    // at its top-left pixel.
    Int32Rect rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
    using IppImage luminance = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(), true);

    // For the CMYK inputs this also rewrites the buffer in place. That is harmless here because
    // the buffer is overwritten with the mask afterward.
    CopyChannel(_input, buffer, stride, luminance, luminance.Stride, rect);

    // _table must be set by this point: its Table and Count are read without a null check.
    SSE.Curve_32f_C1IR(luminance, luminance.Stride, rect, _table.Table, _table.Count);
    // The curved values replace the pixels, so the output keeps none of the source colors.
    IPP.GrayToRGB_32f_C1C4R(luminance, luminance.Stride, buffer, stride, rect, 1);
  }

  /// <summary>
  /// Takes the input's channel of the RGBA float pixels into a one-channel float image, as the
  /// mask preview above and the masked filters' curve masks (MaskHelper.CacheMasks) weigh by it.
  /// </summary>
  internal static void CopyChannel(ParametricMaskInput input, nint buffer, int stride, nint luminance, int luminanceStride, Int32Rect rect)
  {
    switch (input)
    {
      case ParametricMaskInput.Luminosity:
        // Save the luminance ..
        IPP.RGBToGray_32f_AC4C1R(buffer, stride, luminance, luminanceStride, rect);
        break;

      case ParametricMaskInput.Red:
        // The byte offsets 0, 4, 8 and 12 select float channels 0 to 3 of each 16-byte pixel.
        IPP.Copy_32f_C4C1R(buffer + 0, stride, luminance, luminanceStride, rect);
        break;

      case ParametricMaskInput.Green:
        IPP.Copy_32f_C4C1R(buffer + 4, stride, luminance, luminanceStride, rect);
        break;

      case ParametricMaskInput.Blue:
        IPP.Copy_32f_C4C1R(buffer + 8, stride, luminance, luminanceStride, rect);
        break;

      case ParametricMaskInput.Cyan:
        // Each CMYK input converts the caller's buffer to CMYK in place before copying, so
        // afterward the buffer no longer holds RGB; C, M, Y and K then sit at offsets 0, 4, 8 and
        // 12.
        SSE.RGBToCMYK_32f_C4IR(buffer, stride, rect);
        IPP.Copy_32f_C4C1R(buffer + 0, stride, luminance, luminanceStride, rect);
        break;

      case ParametricMaskInput.Magneta:
        SSE.RGBToCMYK_32f_C4IR(buffer, stride, rect);
        IPP.Copy_32f_C4C1R(buffer + 4, stride, luminance, luminanceStride, rect);
        break;

      case ParametricMaskInput.Yellow:
        SSE.RGBToCMYK_32f_C4IR(buffer, stride, rect);
        IPP.Copy_32f_C4C1R(buffer + 8, stride, luminance, luminanceStride, rect);
        break;

      case ParametricMaskInput.Black:
        SSE.RGBToCMYK_32f_C4IR(buffer, stride, rect);
        IPP.Copy_32f_C4C1R(buffer + 12, stride, luminance, luminanceStride, rect);
        break;

      case ParametricMaskInput.Hue:
        // An input with no matching case leaves the scratch image as it was.
        IPP.RGBToHue_32f_AC4C1R(buffer, stride, luminance, luminanceStride, rect);
        break;
    }
  }
}
