/*
 * Refines the alpha channel of 32-bit pixels with a guided filter, using the pixel's colours as
 * guide. The source rectangle is read with a border wide enough for both radii, and the colour is
 * copied to the output unchanged. The first three channels are split into a channel-swapped
 * 3-channel guide, and the fourth channel is split out as alpha. With a blur mask from MaskHelper,
 * a locally weighted filter runs; otherwise a plain guided filter runs, and the result is written
 * back into the output's fourth channel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class GrabCutFeatherBitmap : MaskedBitmapEx
{
    private int _radius;
    private int _hairRadius;
    private float _epsilon;

    public GrabCutFeatherBitmap(BitmapSource source, int radius, int hairRadius, double epsilon = 0.01)
      : base(source)
    {
      _radius     = radius;
      _hairRadius = hairRadius;
      _epsilon    = (float)epsilon;
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {

      // The same border is reported by DesiredBorder, so the filter window never runs out of real
      // pixels inside the border.
      var border = Math.Max(_radius, _hairRadius);
      var src    = new IppImage(Source, sourceRect, border);
      var b      = src.Bounds;
      var roi    = b.Inflate(src.BorderInMem);

      var src3C = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C3, src.BorderInMem, src.IsRGB);
      var a1C   = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C1, src.BorderInMem);

      // ippMirrorBorderInMem
      IPP.Copy_8u_C4R(src,    src.Stride, buffer, stride, b);
      // Guide and alpha are extracted over roi, which includes the border; the output only covers
      // b.
      IPP.Copy_8u_AC4C3R(src, src.Stride, src3C, src3C.Stride, roi);
      // Reverses the channel order of the guide image.
      IPP.SwapChannels_8u_C3IR(src3C,             src3C.Stride, roi, [2, 1, 0]);
      // Offsetting the buffer by 3 selects the fourth byte of each pixel as the alpha to filter.
      IPP.Copy_8u_C4C1R(src.Buffer + 3, src.Stride, a1C,  a1C.Stride,  roi);

      int hairmask_pitch;
      var hairmask_ptr = nint.Zero;
      hairmask_pitch = 0;
      // The mask region is the requested rectangle grown by the border and clipped to the bitmap
      // bounds.
      var useMask = MaskHelper?.GetMaskRoi(sourceRect.Inflate(border).Intersect(this.Bounds()), MaskSemantic.Blur, out hairmask_ptr, out hairmask_pitch);
      if (useMask ?? false)
      {
          // The mask pointer is moved past the border at four bytes per pixel, and epsilon is
          // squared for the filter, so the default 0.01 becomes 0.0001.
          var data = hairmask_ptr + (src.BorderInMem.Top * hairmask_pitch + src.BorderInMem.Left * 4);
                CV.LocalGuidedFilter_8u_C3C1R(src3C, src3C.Stride, a1C, a1C.Stride, data, hairmask_pitch, roi, _radius, (double)_epsilon * _epsilon);
      }
      else
          CV.GuidedFilter_8u_C3C1R(src3C, src3C.Stride, a1C, a1C.Stride, a1C, a1C.Stride, roi, _radius, (double)_epsilon * _epsilon);

      src3C.Dispose();
      src.Dispose();

      // Filtered alpha is written into byte 3 of each output pixel; the other channels keep the
      // copied colour.
      IPP.Copy_8u_C1C4R(a1C, a1C.Stride,buffer+3, stride, b);

      a1C.Dispose();
    }

    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        var ret = new List<LocalAdjustment>();
        // A blur adjustment for the whole rectangle is reported only when a mask exists and is not
        // the identity there.
        if ((MaskHelper is not null) && (!MaskHelper.IsIdentity(sourceRect, MaskSemantic.Blur)))
            ret.Add(new LocalAdjustment
            {
                Region = sourceRect,
                Semantics = MaskSemantic.Blur,
            });
        return ret;
    }

    public override int DesiredBorder => Math.Max(_radius, _hairRadius);
}
