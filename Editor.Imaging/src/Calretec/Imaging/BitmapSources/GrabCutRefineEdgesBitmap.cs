/*
 * Refines the alpha channel of the bitmap the base class has already copied into the buffer, using
 * the GrabCut segmentation. With a cache, CopyPixelsCore copies a stored 8-bit mask for the chosen
 * level straight into the alpha bytes. Without one, GrabCut turns alpha into four labels through a
 * static table and counts them with a histogram. Rects that are almost entirely background or
 * foreground, or fully decided, are settled without segmenting. Otherwise the segmentation runs on
 * an 8-bit BGR copy, and its labels are turned back into 0 or 255 alpha in place.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class GrabCutRefineEdgesBitmap : ChainedBitmap
    {
        /// <summary>
        /// Builds the four 256-entry tables once. s_Pr8u turns alpha into a label: 0 becomes
        /// GC_BGD, 1–127 GC_PR_BGD, 128–254 GC_PR_FGD and 255 GC_FGD. s_Gc8u turns a label back
        /// into alpha by its lowest bit, so GC_FGD and GC_PR_FGD give 255 and both background
        /// labels give 0. s_Pr08u and s_Pr18u pass 0–3 through and map any other byte to GC_PR_FGD
        /// or GC_PR_BGD respectively.
        /// </summary>
        static GrabCutRefineEdgesBitmap()
        {
            s_Gc8u = new byte[256];
            s_Pr8u = new byte[256];
            s_Pr08u = new byte[256];
            s_Pr18u = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                s_Gc8u[i] = (byte)((i & 0b001) != 0 ? 255 : 0);
                s_Pr8u[i] = i >= 128 ? (i == 255 ? GC_FGD : GC_PR_FGD) : (i == 0 ? GC_BGD : GC_PR_BGD);
                s_Pr08u[i] = i < 4 ? (byte)i : GC_PR_FGD;
                s_Pr18u[i] = i < 4 ? (byte)i : GC_PR_BGD;
            }
        }
        /// <summary>
        /// scale only picks a cache level, so _level stays 0 when cache is null and the
        /// segmentation path runs instead; iterations is handed to the segmentation call.
        /// </summary>
        public GrabCutRefineEdgesBitmap(
            BitmapSource source,
            GrabCutCache cache,
            double scale,
            int iterations = 1,
            int overlap = 0)
            : base(source)
        {
            _cache = cache;
            if (cache != null)
            {
                _level = cache.GetLevel(scale);
            }
            _iterations = iterations;
            _overlap = overlap;
        }

        /// <summary>
        /// The low bit separates the foreground labels (1, 3) from the background ones (0, 2),
        /// which s_Gc8u relies on when turning labels back into alpha.
        /// </summary>
        public const byte GC_BGD = 0;  // Definitely background
        public const byte GC_FGD = 1;  // Definitely foreground
        public const byte GC_PR_BGD = 2;  // Probably background
        public const byte GC_PR_FGD = 3;  // Probably foreground

        private static byte[] s_Gc8u;
        private static byte[] s_Pr8u;
        private static byte[] s_Pr08u;
        private static byte[] s_Pr18u;

        private GrabCutCache _cache;
        private int _level;
        private int _iterations;
        private int _overlap;

        /// <summary>
        /// The buffer holds four channels per pixel of 1, 2 or 4 bytes each (any other size is
        /// handled as 4-byte float), with alpha as the fourth channel; bounds starts at the buffer
        /// origin.
        /// </summary>
        private void GrabCut(Int32Rect bounds, nint buffer, int bufferSize, int stride)
        {
            int bytesPerChannel = Format.BytesPerChannel();

            // Alpha is pulled into an 8-bit single-channel mask. The byte offsets 3, 6 and 12 skip
            // the first three channels, and 16-bit and float alpha are scaled to 0–255.
            var mask = new IppImage(bounds.Width, bounds.Height, IppFormat.ippFormat_8u_C1, new Int32Thickness(), true);
            switch (bytesPerChannel)
            {
                case 1:
                    IPP.Copy_8u_C4C1R(buffer + 3, stride, mask, mask.Stride, bounds);
                    break;
                case 2:
                    IPP.Scale_16u8u_C4C1R(buffer + 6, stride, mask, mask.Stride, bounds);
                    break;
                default:
                    IPP.Scale_32f8u_C4C1R(buffer + 12, stride, mask, mask.Stride, bounds);
                    break;
            }
            // From here every mask byte holds one of the four labels.
            Lut(mask, s_Pr8u);

            // If there is no G_PR_* pixel, there is no need to run the algorithm.
            // If there is no G_FGD pixel and there is no G_PR_FGD pixel, it means the
            // whole area is either BG or PR_BGD,  and so the algorithm outputs nothing.
            // - Checks first four values of histogram
            // - Sum must be equal to total number of checked pixels
            bool checkAlgorithm = true;
            var mh = new int[4];
            // The array is pinned so the native histogram can write into it; five levels over 0 to
            // 4 give one bin per label, indexed by the label constants.
            var gch = GCHandle.Alloc(mh, GCHandleType.Pinned);
            IPP.Histogram_8u_C1R(mask, mask.Stride, bounds, gch.AddrOfPinnedObject(), nint.Zero, 5, 0f, 4f, true);
            gch.Free();
            var rectangleArea = bounds.Width * bounds.Height;
            // The counts fall short of the area only when some mask byte lies outside the four
            // label bins.
            if (mh.Sum() != rectangleArea)
            {
                if (mh[GC_BGD] == 0 && mh[GC_FGD] == 0)
                {
                    // No foreground or outsides, then don't need to process
                    checkAlgorithm = false;
                }
                else
                {
                    // Check if exists more background pixels
                    if (mh[GC_BGD] > mh[GC_FGD])
                    {
                        Lut(mask, s_Pr08u, bounds);
                    }
                    else
                    {
                        Lut(mask, s_Pr18u, bounds);
                    }

                    // Counts are rebuilt after the remap so the tests below see the current
                    // labels.
                    mh = new int[4];
                    gch = GCHandle.Alloc(mh, GCHandleType.Pinned);
                    IPP.Histogram_8u_C1R(mask, mask.Stride, bounds, gch.AddrOfPinnedObject(), nint.Zero, 5, 0f, 4f, true);
                    gch.Free();
                }
            }

            // Receives only background pixels
            if (mh[GC_BGD] + mh[GC_PR_BGD] >= rectangleArea - 5)
            {
                if (mh[GC_PR_BGD] != 0 || mh[GC_PR_FGD] != 0)
                {
                    switch (bytesPerChannel)
                    {
                        case 1:
                            IPP.Set_8u_C4CR(0, buffer + 3, stride, bounds);
                            break;
                        case 2:
                            IPP.Set_16u_C4CR(0, buffer + 6, stride, bounds);
                            break;
                        default:
                            IPP.Set_32f_C4CR(0f, buffer + 12, stride, bounds);
                            break;
                    }
                }
                checkAlgorithm = false;
            }
            // Receives only foreground pixels
            else if (mh[GC_FGD] + mh[GC_PR_FGD] >= rectangleArea - 5)
            {
                switch (bytesPerChannel)
                {
                    case 1:
                        IPP.Set_8u_C4CR(0xff, buffer + 3, stride, bounds);
                        break;
                    case 2:
                        IPP.Set_16u_C4CR(0xffff, buffer + 6, stride, bounds);
                        break;
                    default:
                        IPP.Set_32f_C4CR(1f, buffer + 12, stride, bounds);
                        break;
                }
                checkAlgorithm = false;
            }
            // Nothing to do
            else if (mh[GC_BGD] + mh[GC_FGD] == rectangleArea)
            {
                checkAlgorithm = false;
            }

            if (checkAlgorithm)
            {
                // The segmentation takes an 8-bit three-channel image, so the first three channels
                // are copied or scaled down and alpha is dropped.
                var bgrImage = new IppImage(bounds.Width, bounds.Height, IppFormat.ippFormat_8u_C3, new Int32Thickness(), true);
                switch (bytesPerChannel)
                {
                    case 1:
                        IPP.Copy_8u_AC4C3R(buffer, stride, bgrImage, bgrImage.Stride, bounds);
                        break;
                    case 2:
                        IPP.Scale_16u8u_AC4C3R(buffer, stride, bgrImage, bgrImage.Stride, bounds, IppHintAlgorithm.ippAlgHintAccurate);
                        break;
                    default:
                        IPP.Scale_32f8u_AC4C3R(buffer, stride, bgrImage, bgrImage.Stride, bounds, 0f, 1f);
                        break;
                }

                // The mask serves both as the starting labels and as the output, updated in place
                // over _iterations rounds; the BGR copy is only needed for this call and is
                // disposed right after.
                CV.GrabCut_8u_C3C1R(bgrImage, bgrImage.Stride, mask, mask.Stride, bounds, _iterations);
                bgrImage.Dispose();

                // Adjust all background pixels from the source bitmap
                Lut(mask, s_Gc8u);
                // Copy data
                switch (bytesPerChannel)
                {
                    case 1:
                        IPP.Copy_8u_C1C4R(mask, mask.Stride, buffer + 3, stride, bounds);
                        break;
                    case 2:
                        IPP.Scale_8u16u_C1C4R(mask, mask.Stride, buffer + 6, stride, bounds);
                        break;
                    default:
                        IPP.Scale_8u32f_C1C4R(mask, mask.Stride, buffer + 12, stride, bounds);
                        break;
                }
            }

            mask?.Dispose();
        }
        /// <summary>
        /// The base class fills the buffer first; every later step edits its alpha channel in
        /// place, with bounds at the buffer origin because the buffer holds only sourceRect.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            var bounds = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            if (_cache != null)
            {
                // With a cache, the stored mask for sourceRect at _level replaces the alpha bytes
                // directly and no segmentation runs; the copy writes one byte at offset 3 of each
                // 4-channel pixel.
                var mask = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C1, new Int32Thickness(), true);
                _cache.CopyPixels_8u_C1R(_level, sourceRect, mask, mask.BufferSize, mask.Stride);

                IPP.Copy_8u_C1C4R(
                    mask, mask.Stride,
                    buffer + 3, stride,
                    bounds);
                mask.Dispose();
            }
            else
            {
                GrabCut(bounds, buffer, bufferSize, stride);
            }
        }

        /// <summary>
        /// Remaps bytes in place through lut, row by row. A default (all-zero) rect stands for the
        /// whole image, so a zero-size rect at the origin is processed as the full image.
        /// </summary>
        private void Lut(IppImage source, byte[] lut, Int32Rect sourceRect = default)
        {
            if (sourceRect == default)
            {
                sourceRect = source.Bounds;
            }
            for (int j = 0; j < sourceRect.Height; j++)
            {
                unsafe
                {
                    var s = (byte*)source.GetBuffer(sourceRect.X, sourceRect.Y + j);
                    int i = 0;

                    while (i < sourceRect.Width)
                    {
                        *s = lut[*s];
                        ++i;
                        ++s;
                    }
                }
            }
        }
        /// <summary>
        /// Same mapping, but it reads from source and writes to dest at the same coordinates, so
        /// dest must cover sourceRect.
        /// </summary>
        private void Lut(IppImage source, IppImage dest, byte[] lut, Int32Rect sourceRect = default)
        {
            if (sourceRect == default)
            {
                sourceRect = source.Bounds;
            }
            for (int j = 0; j < sourceRect.Height; j++)
            {
                unsafe
                {
                    var s = (byte*)source.GetBuffer(sourceRect.X, sourceRect.Y + j);
                    var d = (byte*)dest.GetBuffer(sourceRect.X, sourceRect.Y + j);
                    int i;

                    for (i = 0; i < sourceRect.Width; i++)
                    {
                        *d++ = lut[*s++];
                    }
                }
            }
        }
    }
}
