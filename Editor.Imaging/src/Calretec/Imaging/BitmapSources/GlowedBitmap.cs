/*
 * Adds a glow to 64-bit pixels by blurring the color channels with a separable Gaussian, scaling
 * the blur by glow + 1 and adding it back onto the original. CopyPixelsCore decides whether to
 * filter at all, and CopyPixels64to64 does the work. It reads the requested rectangle plus a
 * margin of up to the kernel radius from the base source. It then runs a horizontal pass into a
 * small ring of float rows and a vertical pass over that ring, writing one output row at a time.
 * The kernel in _k is built once from _sigma, and copies of the bitmap rebuild it from the copied
 * parameters.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Selber Funktion wie das Zeichnen einer Gauß-geterten Kopie mit einem bestimmten Mischmodus auf die Bitmap
/// </summary>
public class GlowedBitmap : ChainedBitmap
{
    /// <summary>
    /// _sigma sets both the blur strength and the kernel length; _glow weights the blurred copy by
    /// (_glow + 1) before it is added, so a glow of 0 still adds the blur at full weight.
    /// </summary>
    private double _sigma, _glow;
    /// <summary>
    /// Odd-length kernel of 2r + 1 weights; index r is the center tap, so index r + d is the weight
    /// for offset d.
    /// </summary>
    private float[] _k;

    /// <summary>
    /// Leaves _sigma and _glow at zero and _k null; CopyCore fills them when this instance receives
    /// a copy.
    /// </summary>
    protected GlowedBitmap() : base() {
    }

    public GlowedBitmap(BitmapSource source, double sigma, double glow)
      : base(source)
    {
      _sigma = sigma;
      _glow  = glow;
      InitKernel();
    }

    private void InitKernel() {
      // The kernel is only built when none exists, so repeated calls keep the first kernel.
      if (_k is not null)
        return;
      Gaussian gaussian = new(_sigma);
      // Length is 1 + 2 * max(ceil(3 * sigma), 1); for sigma 1.5 that is ceil(4.5) = 5, giving 11
      // taps and radius 5.
      var w = 1 + (int)Math.Ceiling(_sigma * 3).Max(1) * 2;
      _k = gaussian.KernelFloat(w, false);
    }

    private unsafe void CopyPixels64to64(Int32Rect sourceRect, nint buffer, int stride) {
      // Each margin is the radius clamped to the pixels that really exist outside sourceRect; at
      // the image's left edge, left is 0, so the blur there uses a truncated kernel.
      var rgbaRadius = (_k.Length - 1) / 2;
      var left       = rgbaRadius.Min(sourceRect.X);
      var top        = rgbaRadius.Min(sourceRect.Y);
      var right      = rgbaRadius.Min(PixelWidth  - sourceRect.Right());
      var bottom     = rgbaRadius.Min(PixelHeight - sourceRect.Bottom());

      // Source-Kopie incl. Rand erstellen
      var extendedRoi        = sourceRect.Inflate(left, top, right, bottom);
      var height             = extendedRoi.Height;
      var width              = extendedRoi.Width;
      // Eight bytes per pixel, holding four ushort channels in the order the loops index them (0,
      // 1, 2 blurred, 3 passed through).
      var extendedStd        = width * 8;
      var extendedBufferSize = extendedStd * height;

      using var extendedMem = new AlignedMemory(extendedBufferSize, 16, false);
      var extendedBmp = extendedMem.DangerousGetHandle();
      base.CopyPixelsCore(extendedRoi, extendedBmp, extendedBufferSize, extendedStd);

      // Points at sourceRect's top-left inside the extended copy, so negative row or column
      // offsets reach into the margin.
      var extendedPtr = extendedBmp + (top * extendedStd + left * 8);
      // A filtered row holds three floats per pixel; the fourth channel is never blurred.
      var stdFiltered = sourceRect.Width * 4 * 3;
      var filteredLen = _k.Length;
      using var filteredMem = new AlignedMemory(stdFiltered * filteredLen, 16, false);
      var filteredBmp    = filteredMem.DangerousGetHandle();
      // Slot i holds the horizontally filtered row at offset i - r from the current y, or null if
      // that row has not been computed yet.
      var filteredBuffer = new float*[filteredLen];
      // Last usable row and column index relative to sourceRect, counting the bottom and right
      // margins.
      var actHeight      = sourceRect.Height + bottom - 1;
      var actWidth       = sourceRect.Width + right - 1;
      int rgb, row;

      for (int y = 0; y < sourceRect.Height; y++) {
        var  destPtr    = (ushort*)(buffer + y * stride);
        // maxVertRow counts the rows available above y (up to r), and minVertRow counts the rows
        // available below it.
        var  maxVertRow = rgbaRadius.Min(y + top);
        var  minVertRow = rgbaRadius.Min(actHeight - y);
        long rowOffset;
        for (row = -maxVertRow; row <= minVertRow; row++) {
          // Rows already filtered for the previous y are reused; only the newly entered bottom row
          // is usually computed.
          if (filteredBuffer[row + rgbaRadius] != default) continue;
          // Ring slot in filteredMem; adding filteredLen keeps the index non-negative for rows in
          // the top margin. The 2r + 1 consecutive rows around y always map to distinct slots.
          var kernelIndex = (row + y + filteredLen) % filteredLen;
          var sourcePtr   = (ushort*)(extendedPtr + (row + y) * extendedStd);
          var filtered    = (float*)(filteredBmp + kernelIndex * stdFiltered);
          filteredBuffer[row + rgbaRadius] = filtered;

          for (var col = 0; col < sourceRect.Width; col++) {
            var maxHorzCol = rgbaRadius.Min(col + left);
            var minHorzCol = rgbaRadius.Min(actWidth - col);
            float rsum = 0.0f, gsum = 0.0f, bsum = 0.0f, ssum = 0.0f;
            for (rgb = -maxHorzCol; rgb <= minHorzCol; rgb++) {
              rowOffset = rgbaRadius + rgb;
              var k = _k[rowOffset];
              ssum += k;
              rsum += sourcePtr[rgb * 4 + 0] * k;
              gsum += sourcePtr[rgb * 4 + 1] * k;
              bsum += sourcePtr[rgb * 4 + 2] * k;
            }
            // Dividing by the sum of the weights actually used keeps edge pixels at full
            // brightness when the kernel is truncated by the image border.
            var ssum_1 = 1 / ssum;
            filtered[0] =  rsum * ssum_1;
            filtered[1] =  gsum * ssum_1;
            filtered[2] =  bsum * ssum_1;
            filtered    += 3;
            sourcePtr   += 4;
          }
        }
        var sourcePtr2 = (ushort*)(extendedPtr + y * extendedStd);
        for (var col = 0; col < sourceRect.Width; col++) {
          float rsum = 0.0f, gsum = 0.0f, bsum = 0.0f, ssum = 0.0f;
          // The vertical pass walks each row pointer forward by three floats per column, reading
          // the rows in the same order they were written.
          for (rgb = -maxVertRow; rgb <= minVertRow; rgb++) {
            rowOffset = rgbaRadius + rgb;
            var k = _k[rowOffset];
            ssum += k;
            var filtered = filteredBuffer[rgb + rgbaRadius];
            rsum += *filtered++ * k;
            gsum += *filtered++ * k;
            bsum += *filtered++ * k;
            filteredBuffer[rgb + rgbaRadius] = filtered;
          }
          // Example with glow 0.5: a blurred red of 10000 over a source red of 20000 gives 10000 *
          // 1.5 + 20000 = 35000; over a source red of 60000 it gives 75000, which is clamped to
          // 65535.
          var      ssum_1    = 1 / ssum * (float)(_glow + 1);
          ref var  r         = ref *destPtr++;
          r = (ushort)(rsum * ssum_1 + sourcePtr2[0]).Clamp(0, 65535);
          ref var  g = ref *destPtr++;
          g = (ushort)(gsum * ssum_1 + sourcePtr2[1]).Clamp(0, 65535);
          ref var  b = ref *destPtr++;
          b = (ushort)(bsum * ssum_1 + sourcePtr2[2]).Clamp(0, 65535);
          ref var a = ref (*destPtr++);
          // The fourth channel is copied unchanged from the source pixel.
          a = sourcePtr2[3];
          sourcePtr2  += 4;
        }
        // Rewinds the row pointers advanced by the vertical pass to the start of their rows.
        for (rgb = -maxVertRow; rgb <= minVertRow; rgb++) filteredBuffer[rgb + rgbaRadius] -= sourceRect.Width * 3;
        // Shifting by one slot turns offset d for y into offset d - 1 for y + 1; the freed last
        // slot is set to null so the next row below gets filtered.
        for (row = 1; row < filteredLen; row++)           filteredBuffer[row - 1] = filteredBuffer[row];
        filteredBuffer[filteredLen - 1] = default;
      }
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride) {
      // A zero sigma means no blur, so pixels pass through unchanged.
      if (_sigma.IsZero()) {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        return;
      }

      // Only 64-bit formats get the glow; 32-bit, 128-bit and any other depth are passed straight
      // to the base copy.
      switch (Format.BitsPerPixel) {
        case 32:
          base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
          break;
        case 64:
          CopyPixels64to64(sourceRect, buffer, stride);
          break;
        case 128:
        default:
          base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
          break;
      }
    }

    /// <summary>
    /// Typed wrappers over the base clone methods; the parameters are carried over by CopyCore.
    /// </summary>
    public new GlowedBitmap Clone() => (GlowedBitmap)base.Clone();

    public new GlowedBitmap CloneCurrentValue() => (GlowedBitmap)base.CloneCurrentValue();

    /// <summary>When implemented in a derived class, copies the given <see cref="T:System.Windows.Freezable" />-derived class to the current instance. </summary>
    /// <param name="sourceBitmap">The freezable instance from which to copy values.</param>
    /// <param name="useCurrentValue"><see langword="true" /> to copy current animated property values; <see langword="false" /> to ignore animated property values.</param>
    /// <param name="willBeFrozen"><see langword="true" /> if the object is going to be frozen after copying; otherwise, <see langword="false" />.</param>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen) {
      // The base state is copied first, then the blur parameters, so InitKernel sees the copied
      // sigma when it builds the kernel.
      base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
      var bmp = (GlowedBitmap)sourceBitmap;
      _sigma = bmp._sigma;
      _glow  = bmp._glow;
      InitKernel();
    }
}
