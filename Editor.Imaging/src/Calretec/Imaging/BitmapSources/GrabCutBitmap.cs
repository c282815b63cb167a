/*
 * Turns an optional Gray8/Indexed8 hint mask over an Rgb24 image into a Gray8 cutout mask with 255
 * for foreground and 0 for background. CopyPixelsCore copies the hint into the destination buffer
 * and uses that buffer as the GrabCut label image. A histogram of the labels 0–3 decides whether
 * GrabCut is needed or whether the output can be filled or mapped directly. Otherwise GrabCut is
 * initialised once and refined for the remaining iterations, and the labels are finally mapped to
 * 0/255. The cancellation token is checked between the expensive steps and stops work early.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class GrabCutBitmap : ChainedBitmap
{
    /// <summary>
    /// 256-entry lookup tables applied byte by byte through MapPixels.
    /// </summary>
    private static readonly byte[] GrabMask, FirstMask, SecondMask, FinMask;

    // values for mask
    public const byte GC_BGD    = 0;  // Black pixel - background
    public const byte GC_FGD    = 1;  // White pixel - foreground
    public const byte GC_PR_BGD = 2;  // probable background
    public const byte GC_PR_FGD = 3;  // probable foreground

    private BitmapSource? _mask;
    private int _iterations;
    private CancellationToken? token;

    static GrabCutBitmap() {
      GrabMask = new byte[0x100];
      FirstMask = new byte[0x100];
      SecondMask = new byte[0x100];
      FinMask = new byte[0x100];
      for (var i = 0x00; i < 0x100; ++i)
      {
        // GrabMask turns odd labels (GC_FGD, GC_PR_FGD) into 255 and even labels into 0.
        GrabMask[i]   = (i & 1) == 0 ? GC_BGD    : (byte)0xFF; // foreground (odd values) -> 255, else 0
        FirstMask[i]  = i < 0x80     ? (i == 0x00 ? GC_BGD : GC_PR_BGD) : i != 0xFF ? GC_PR_FGD : GC_FGD;
        // SecondMask and FinMask keep the labels 0–3 and force any other value to probable
        // foreground or probable background respectively.
        SecondMask[i] = i < 4        ? (byte)i   : GC_PR_FGD; // fin mask with GC_PR_FGD
        FinMask[i]    = i < 4        ? (byte)i   : GC_PR_BGD; // fin mask with GC_PR_BGD
      }
    }


    public GrabCutBitmap(BitmapSource source, BitmapSource? mask, int iterations = 5, CancellationToken? token = null)
      : base(source)
    {
      // The only format accepted is Rgb24; every other format, Bgr24 included, throws.
      if      (source.Format != PixelFormats.Rgb24 || source.Format == PixelFormats.Bgr24) throw new ArgumentException("Source.Format != RGB24");
      if (mask is not null && mask.Format != PixelFormats.Gray8 && mask.Format != PixelFormats.Indexed8) throw new ArgumentException("Mask.Format != Gray8/Index8");
      _mask        = mask;
      _iterations  = iterations;
      this.token = token;
    }

    /// <summary>
    /// The output is a single-channel mask regardless of the source format.
    /// </summary>
    public override PixelFormat Format => PixelFormats.Gray8;

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride) {
      // When cancelled, the method returns without touching the buffer.
      if (token?.IsCancellationRequested is true) return;

      //Einlesen der Maske in den Zielbuffer und Vorbereiten der Maske für grabCut
      var roi = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
      // Wraps the caller's buffer, so every label edit below is written directly into the output.
      var image = new IppImage(roi.Width, roi.Height, IppFormat.ippFormat_8u_C1, buffer, stride);

      _mask?.CopyPixels(sourceRect, buffer, bufferSize, stride);

      int[] hist = new int[4];
      var histGcHandle = GCHandle.Alloc(hist, GCHandleType.Pinned);
      // Five levels over 0..4 give four bins counting the values 0, 1, 2 and 3; pixels with any
      // other value are not counted.
      IPP.Histogram_8u_C1R(buffer, stride, roi, histGcHandle.AddrOfPinnedObject(), nint.Zero, 5, 0.0f, 4.0f, true);
      histGcHandle.Free();

      int sum = roi.Width * roi.Height;
      // A count short of the pixel total means the hint holds values other than 0–3. Example: with
      // 100 background and 20 foreground pixels, all other pixels become probable foreground.
      if (hist.Sum() != sum) {
        // Without any definite label, the whole tile becomes foreground.
        if      (hist[GC_BGD] == 0 && hist[GC_FGD] == 0) { IPP.Set_8u_C1R(255, image, image.Stride, roi); return; }
        else if (hist[GC_BGD] >  hist[GC_FGD])           MapPixels(image, SecondMask, roi);
        else                                   MapPixels(image, FinMask, roi);

        hist = new int[4];
        histGcHandle = GCHandle.Alloc(hist, GCHandleType.Pinned);
        IPP.Histogram_8u_C1R(image, image.Stride, roi, histGcHandle.AddrOfPinnedObject(), nint.Zero, 5, 0.0f, 4.0f, true);
        histGcHandle.Free();
      }

      //Wenn Maske leer oder voll, dann Ausgabe anpassen und zurück
      if (hist[GC_BGD] + hist[GC_PR_BGD] >= sum - 5)
      {
        // Nearly all background (a tolerance of 5 pixels): the result is cleared to 0 only when
        // probable labels exist; otherwise the labels are left as they are.
        if (hist[GC_PR_BGD] != 0 || hist[GC_PR_FGD] != 0)
          IPP.Set_8u_C1R(GC_BGD, image, image.Stride, roi);
        return;
      }
      // Nearly all foreground: the whole result is 255.
      if (hist[GC_FGD] + hist[GC_PR_FGD] >= sum - 5)
      {
        IPP.Set_8u_C1R(255, image, image.Stride, roi);
        return;
      }
      // With only definite labels there is nothing to estimate, so they are mapped straight to
      // 0/255.
      if (hist[GC_BGD] + hist[GC_FGD] == sum) {
        MapPixels(image, GrabMask, roi);
        return;
      }

      // Uses the source's pixel memory in place when available; otherwise it copies the rectangle
      // into a new image.
      var s = Source.TryGetBuffer(sourceRect.X, sourceRect.Y, out var srcBmp, out var srcStride)
        ? new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C3, srcBmp, srcStride)
        : new IppImage(Source, sourceRect);

      if (token?.IsCancellationRequested is true) return;

      // Background and foreground colour models filled by the init call and reused by every
      // evaluation.
      var bgdModel = new IppImage(1, 65, IppFormat.ippFormat_32f_C2);
      var fgdModel = new IppImage(1, 65, IppFormat.ippFormat_32f_C2);

      //Initialisierung GrabCut
      CV.GrabCutInit_8u_C3C1R(s, s.Stride, buffer, stride, s.Bounds, bgdModel, fgdModel, 1);

      // Runs _iterations - 1 evaluations after the init (four with the default of 5), and stops
      // early on cancellation.
      for (int i = 1; i < _iterations; i++)
      {
        if (token?.IsCancellationRequested is true) break;
        CV.GrabCutEval_8u_C3C1R(s, s.Stride, buffer, stride, s.Bounds, bgdModel, fgdModel, 1);
      }
      s.Dispose();
      fgdModel.Dispose();
      bgdModel.Dispose();
      // After a cancellation, the buffer keeps the raw 0–3 labels instead of the 0/255 mapping.
      if (token?.IsCancellationRequested is true) return;
      //Maskierung der Möglichen Vordergründe (muss keine Regionen sein)
      MapPixels(image, GrabMask, default);
    }

    /// <summary>
    /// Rewrites each pixel in place through the table; a default (all-zero) roi means the whole
    /// image.
    /// </summary>
    private unsafe void MapPixels(IppImage image, byte[] lut, Int32Rect roi) {
      if (roi == default) roi = image.Bounds;
      for (var y = 0; y < roi.Height; y++) {
        var ptrImg       = (byte*)image.GetBuffer(roi.X, roi.Y + y);
        for (var x = 0; x < roi.Width; x++, ptrImg++)
          *ptrImg = lut[*ptrImg];
      }
    }

    private unsafe void MapPixels(IppImage source, IppImage target, byte[] lut, Int32Rect roi) {
      if (roi == default) roi = source.Bounds;
      for (var y = 0; y < roi.Height; y++) {
        var ptrSrc = (byte*)source.GetBuffer(roi.X, roi.Y + y);
        var ptrTrg = (byte*)target.GetBuffer(roi.X, roi.Y + y);
        for (var x = 0; x < roi.Width; x++) {
          *ptrTrg++ = lut[*ptrSrc++];
        }
      }
    }
}
