/*
 * Recolors bitmaps built from a chain of bitmap sources, and serves selection masks for an image
 * pyramid. Each of the three ChainedBitmap subclasses calls the base copy first and then rewrites
 * the caller's 4-byte-per-pixel buffer in place. The first remaps Lab lightness through a table
 * matched to a model image's histogram. The second moves the Lab statistics of pixels with nonzero
 * alpha toward given targets. The third blends in a mixed seamless clone of another image, and a
 * weight decides how much of the original each pixel keeps. SuperGrabCutCache copies its stored
 * mask at its own level; other levels are resampled per tile, sometimes refined with GrabCut, and
 * cached.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Matches lightness histograms: the constructor builds table T from the source and model L
    /// histograms, and CopyPixelsCore passes each pixel's Lab lightness through it while keeping a
    /// and b.
    /// </summary>
    public class StyleTransferBitmap : ChainedBitmap
    {
        protected StyleTransferBitmap()
        {
        }

        /// <summary>
        /// Each cumulative fraction below is divided by its image's pixel count, so it reaches 1
        /// only when the 256 bins together count every pixel.
        /// </summary>
        public StyleTransferBitmap(BitmapSource source, BitmapSource model)
            : base(source)
        {
            big = model;
            littleH = source.GetHistogram().L;
            bigH = model.GetHistogram().L;
            SumLittleH = new int[256];
            SumBigH = new int[256];
            T = new float[257];

            // -1 means no minimum has been found yet. The first nonzero bin sets each minimum and
            // the last nonzero bin sets each maximum, so an empty histogram leaves them at -1 and
            // 0.
            minLittleH = -1;
            maxLittleH = 0;
            minBigH = -1;
            maxBigH = 0;

            for (int likely = 0; likely < 256; likely++)
            {
                if (minLittleH == -1 && littleH[likely] != 0)
                {
                    minLittleH = likely;
                }

                if (minBigH == -1 && bigH[likely] != 0)
                {
                    minBigH = likely;
                }

                if (littleH[likely] != 0)
                {
                    maxLittleH = likely;
                }

                if (bigH[likely] != 0)
                {
                    maxBigH = likely;
                }

                // SumLittleH[k] and SumBigH[k] hold the number of pixels at levels 0..k, so bin 0
                // starts the running sum.
                if (likely == 0)
                {
                    SumLittleH[0] = littleH[0];
                    SumBigH[0] = bigH[0];
                }
                else
                {
                    SumLittleH[likely] = SumLittleH[likely - 1] + littleH[likely];
                    SumBigH[likely] = SumBigH[likely - 1] + bigH[likely];
                }
            }

            int littleCount = source.PixelWidth * source.PixelHeight;
            int bigCount = model.PixelWidth * model.PixelHeight;

            // high only grows, so each level's search starts where the previous one stopped. The
            // source's cumulative fraction never falls as the level rises, so matched entries of T
            // never decrease and the pass stays linear.
            int high = 0;

            for (int little = 0; little < 256; little++)
            {
                float cumLittleH = (float)SumLittleH[little] / littleCount;

                for (int big = high; big < 256; big++)
                {
                    float cumBigH = (float)SumBigH[big] / bigCount;

                    // T[little] becomes the first model level whose cumulative fraction reaches
                    // the source's, and IsClose absorbs float rounding. Example: if half the
                    // source pixels are at or below level 100 and the model's fraction first
                    // reaches 0.5 at level 140, then T[100] = 140/255 ≈ 0.549.
                    if (cumBigH > cumLittleH || cumBigH.IsClose(cumLittleH))
                    {
                        T[little] = big / 255.0f;
                        high = big;
                        break;
                    }
                }
            }

            // This extra entry lets CopyPixelsCore read T[index + 1] when lightness is exactly
            // 100, which gives index 255.
            T[256] = T[255];
        }

        /// <summary>
        /// big keeps the model image. T holds 257 target lightness values on a 0..1 scale, indexed
        /// by source lightness scaled to 0..255.
        /// </summary>
        BitmapSource big;
        int[] littleH, bigH;
        int[] SumLittleH;
        int[] SumBigH;
        float[] T;
        int minLittleH, maxLittleH;
        int minBigH, maxBigH;

        /// <summary>
        /// Treats the buffer as 4 bytes per pixel, with blue at byte 0 and red at byte 2, and
        /// rewrites only those three bytes; byte 3 is left as the base copy wrote it.
        /// </summary>
        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // The color space's own reference white serves for both the forward and the inverse
            // Lab conversion, so both use the same white point.
            ColorSpace colorSpace = ColorSpaces.sRGB;
            XYZ wXyz = new XYZ(colorSpace.RefWhiteRGB_X, colorSpace.RefWhiteRGB_Y, colorSpace.RefWhiteRGB_Z);
            for (int row = 0; row < sourceRect.Height; row++)
            {
                byte* p = (byte*)(buffer + row * stride);

                for (int col = 0; col < sourceRect.Width; col++)
                {
                    RGB rgb = new RGB(p[2] / 255f, p[1] / 255f, p[0] / 255f);

                    XYZ xyz = new XYZ();
                    Lab lab = new Lab();
                    ColorUtility.RgbToXyz(rgb, ref xyz, ref colorSpace, Illuminant.D50, -2.2f, AdaptationMethod.Bradford);
                    ColorUtility.XYZ2Lab(xyz, ref lab, wXyz);

                    // Maps lightness 0..100 onto 0..255 and interpolates the table linearly.
                    // Example: L = 50 gives f = 127.5, index 127 and w = 0.5, so the new L is the
                    // midpoint of T[127] and T[128] times 100.
                    float f = (float)(lab.L / 100d * 255d);
                    int index = (int)f;
                    float w = f - index;

                    lab.L = MathHelper.Lerp(T[index], T[index + 1], w) * 100f;
                    ColorUtility.Lab2XYZ(lab, ref xyz, wXyz);
                    ColorUtility.XyzToRgb(xyz, ref rgb, ref colorSpace, Illuminant.D50, -2.2f, AdaptationMethod.Bradford);
                    // Out-of-gamut results are clamped to 0..1, then rounded to the nearest byte
                    // by adding 0.5 before truncation.
                    p[2] = (byte)(Math.Max(0, Math.Min(1, rgb.Red)) * 255 + 0.5);
                    p[1] = (byte)(Math.Max(0, Math.Min(1, rgb.Green)) * 255 + 0.5);
                    p[0] = (byte)(Math.Max(0, Math.Min(1, rgb.Blue)) * 255 + 0.5);

                    p += 4;
                }
            }
        }

        /// <summary>
        /// Re-declares the base clone methods so they return this class, by casting the base
        /// result.
        /// </summary>
        new public StyleTransferBitmap Clone()
        {
            return (StyleTransferBitmap)base.Clone();
        }

        new public StyleTransferBitmap CloneCurrentValue()
        {
            return (StyleTransferBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// T is assigned by reference, so the copy and its source share one table array.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // The model reference and T are copied here; the histograms and sums are not.
            StyleTransferBitmap sourceTransferBitmap = (StyleTransferBitmap)sourceBitmap;
            big = sourceTransferBitmap.big;
            T = sourceTransferBitmap.T;
        }
    }


    /// <summary>
    /// Transfers color statistics. For pixels with nonzero alpha, each Lab channel is shifted and
    /// scaled so its mean and standard deviation match the constructor's targets, and the result is
    /// then blended with the original by value.
    /// </summary>
    public class StyleTransferBitmap2 : ChainedBitmap
    {
        protected StyleTransferBitmap2()
        {
        }

        /// <summary>
        /// The targets are applied to channels on the 8-bit Lab scale that the IPP conversion
        /// produces. value is the weight the original pixel keeps.
        /// </summary>
        public StyleTransferBitmap2(BitmapSource source, double lStdBg, double aStdBg, double bStdBg, double lMeanBg, double aMeanBg, double bMeanBg, double value)
            : base(source)
        {
            this.lStdBg = (float)lStdBg;
            this.aStdBg = (float)aStdBg;
            this.bStdBg = (float)bStdBg;
            this.lMeanBg = (float)lMeanBg;
            this.aMeanBg = (float)aMeanBg;
            this.bMeanBg = (float)bMeanBg;
            this.value = (float)value;
        }

        float lStdBg, aStdBg, bStdBg;
        float lMeanBg, aMeanBg, bMeanBg;
        float value;

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // src holds sourceRect of Source as packed 3-byte pixels. clone0 takes byte 3 of each
            // 4-byte buffer pixel, the alpha, as a one-channel mask.
            IppImage src = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, Source.Format.IsRGB());
            IppImage clone0 = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C1);
            IPP.Copy_8u_C4C1R(buffer + 3, stride, clone0, clone0.Stride, clone0.Bounds);

            // RGB-L*a*b*  转换
            IppImage lab = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C3);
            IPP.RGBToLab_8u_C3R(src, src.Stride, lab, lab.Stride, src.Bounds);

            IppImage L = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C1);
            IppImage a = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C1);
            IppImage b = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C1);
            // Splits the interleaved Lab image into three planes so each channel can be edited
            // through its own pointer; all three planes use L.Stride.
            IPP.Copy_8u_C3P3R(lab, lab.Stride, new nint[] { L, a, b }, L.Stride, lab.Bounds);

            double LValue, aValue, bValue;
            double LStd, aStd, bStd;

            // Each call measures the mean and deviation of one channel (1, 2 or 3 for L, a or b),
            // counting only pixels where clone0 is nonzero.
            IppStatus l = IPP.Mean_StdDev_8u_C3CMR(lab.Buffer, lab.Stride, clone0, clone0.Stride, lab.Bounds, 1, out LValue, out LStd);
            IppStatus t = IPP.Mean_StdDev_8u_C3CMR(lab.Buffer, lab.Stride, clone0, clone0.Stride, lab.Bounds, 2, out aValue, out aStd);
            IppStatus r = IPP.Mean_StdDev_8u_C3CMR(lab.Buffer, lab.Stride, clone0, clone0.Stride, lab.Bounds, 3, out bValue, out bStd);

            // If any measurement fails, the planes stay unedited but are still converted back and
            // blended below.
            if (l == IppStatus.ippStsNoErr && t == IppStatus.ippStsNoErr && r == IppStatus.ippStsNoErr)
            {
                Console.WriteLine("L{0}a{1}b{2}", LValue, aValue, bValue);

                for (int row = 0; row < sourceRect.Height; row++)
                {
                    byte* lb = (byte*)(L.Buffer + row * L.Stride);
                    byte* ab = (byte*)(a.Buffer + row * a.Stride);
                    byte* bb = (byte*)(b.Buffer + row * b.Stride);
                    byte* mskb = (byte*)clone0.GetBuffer(0, row);
                    for (int col = 0; col < sourceRect.Width; col++)
                    {
                        // Example: a measured L mean of 100 and deviation of 20, with targets 150
                        // and 40, turn a pixel of 110 into (110 - 100) * 2 + 150 = 170. Results
                        // are clamped to 0..255 before the byte cast.
                        if (*mskb != 0)
                        {
                            *lb = (byte)((float)((*lb - LValue) * (lStdBg / LStd)) + lMeanBg).Clamp(0f, 255f);
                            *ab = (byte)((float)((*ab - aValue) * (aStdBg / aStd)) + aMeanBg).Clamp(0f, 255f);
                            *bb = (byte)((float)((*bb - bValue) * (bStdBg / bStd)) + bMeanBg).Clamp(0f, 255f);
                        }
                        mskb++;
                        lb++;
                        ab++;
                        bb++;
                    }
                }
            }

            // Re-interleaves the edited planes and converts them back into src, overwriting its
            // original RGB.
            IPP.Copy_8u_P3C3R(new nint[] { L, a, b }, L.Stride, lab, lab.Stride, lab.Bounds);
            IPP.LabToRGB_8u_C3R(lab, lab.Stride, src, src.Stride, src.Bounds);

            for (int row = 0; row < sourceRect.Height; row++)
            {
                byte* p = (byte*)(buffer + row * stride);
                byte* pSrc = (byte*)src.GetBuffer(0, row);

                for (int col = 0; col < sourceRect.Width; col++)
                {
                    // Only pixels with nonzero alpha are blended: value 1 keeps the original byte,
                    // 0 takes the transferred one, and 0.5 averages them. Buffer pixels advance 4
                    // bytes and src pixels 3.
                    if (p[3] != 0)
                    {
                        *p = (byte)((this.value * *p + (1 - this.value) * *pSrc));
                        p[1] = (byte)((this.value * p[1] + (1 - this.value) * pSrc[1]));
                        p[2] = (byte)((this.value * p[2] + (1 - this.value) * pSrc[2]));
                    }
                    p += 4;
                    pSrc += 3;
                }
            }

            // Every IppImage created in this call is released before it returns.
            L.Dispose();
            a.Dispose();
            b.Dispose();

            lab.Dispose();
            clone0.Dispose();
            src.Dispose();
        }

        new public StyleTransferBitmap2 Clone()
        {
            return (StyleTransferBitmap2)base.Clone();
        }

        new public StyleTransferBitmap2 CloneCurrentValue()
        {
            return (StyleTransferBitmap2)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            StyleTransferBitmap2 sourceTransferBitmap = (StyleTransferBitmap2)sourceBitmap;
            lStdBg = sourceTransferBitmap.lStdBg;
            aStdBg = sourceTransferBitmap.aStdBg;
            bStdBg = sourceTransferBitmap.bStdBg;
            lMeanBg = sourceTransferBitmap.lMeanBg;
            aMeanBg = sourceTransferBitmap.aMeanBg;
            bMeanBg = sourceTransferBitmap.bMeanBg;
            value = sourceTransferBitmap.value;
        }
    }

    /// <summary>
    /// Blends the source with a mixed seamless clone of dest, taking the alpha of the base output
    /// as the clone mask.
    /// </summary>
    public class StyleTransferBitmap3 : ChainedBitmap
    {
        protected StyleTransferBitmap3()
        {
        }

        /// <summary>
        /// The debug assertion checks that dest holds 3 bytes per pixel. value is the weight the
        /// original pixel keeps.
        /// </summary>
        public StyleTransferBitmap3(BitmapSource dest, BitmapSource source, double value)
            : base(source)
        {
            this.value = (float)value;
            Debug.Assert(dest.Format.BitsPerPixel / 8.0 == 3);

            this.dest = dest;
        }

        float value;
        BitmapSource dest;

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // png covers all of dest, while src and mask cover only sourceRect. clone has png's
            // size, and its rows are read at sourceRect's size below.
            IppImage png = new IppImage(dest, dest.Bounds(), 0, IppFormat.ippFormat_8u_C3, Source.Format.IsRGB());
            IppImage src = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_8u_C3, Source.Format.IsRGB());
            IppImage mask = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C1);
            IppImage clone = new IppImage(png.Width, png.Height, IppFormat.ippFormat_8u_C3);
            // Mask bytes come from byte 3 of each 4-byte buffer pixel, the alpha the base copy
            // produced.
            IPP.Copy_8u_C4C1R(buffer + 3, stride, mask, mask.Stride, mask.Bounds);
            CV.NormalClone_8u_C3R(src, src.Size, src.Stride, png, png.Size, png.Stride, mask, mask.Stride, new Int32Point(), clone, clone.Stride, SeamlessCloneFlags.MIXED_CLONE);

            for (int row = 0; row < sourceRect.Height; row++)
            {
                byte* p = (byte*)(buffer + row * stride);
                byte* p1 = (byte*)clone.GetBuffer(0, row);

                // Every pixel is blended here, whatever its alpha: value 1 keeps the original and
                // 0 takes the clone.
                for (int col = 0; col < sourceRect.Width; col++)
                {
                    *p = (byte)((this.value * *p + (1 - this.value) * *p1));
                    p[1] = (byte)((this.value * p[1] + (1 - this.value) * p1[1]));
                    p[2] = (byte)((this.value * p[2] + (1 - this.value) * p1[2]));
                    p += 4;
                    p1 += 3;
                }
            }

            mask.Dispose();
            png.Dispose();
            src.Dispose();
            clone.Dispose();
        }

        new public StyleTransferBitmap3 Clone()
        {
            return (StyleTransferBitmap3)base.Clone();
        }

        new public StyleTransferBitmap3 CloneCurrentValue()
        {
            return (StyleTransferBitmap3)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // dest is assigned by reference, so the copy reads the same image.
            StyleTransferBitmap3 sourceTransferBitmap = (StyleTransferBitmap3)sourceBitmap;
            dest = sourceTransferBitmap.dest;
            value = sourceTransferBitmap.value;
        }
    }

    /// <summary>
    /// Serves a selection mask at any pyramid level. The mask's own level is copied directly; other
    /// levels are resampled per tile from the stored mask, refined with GrabCut on some levels, and
    /// cached.
    /// </summary>
    public class SuperGrabCutCache
    {
        /// <summary>
        /// These are the label values given to GrabCut: definite background, definite foreground,
        /// probable background and probable foreground.
        /// </summary>
        public const byte GC_BGD = 0;
        public const byte GC_FGD = 1;
        public const byte GC_PR_BGD = 2;
        public const byte GC_PR_FGD = 3;

        /// <summary>
        /// 256-entry lookup tables, applied byte by byte through ConvertByteTable.
        /// </summary>
        static byte[] maskFG, maskBG;
        static byte[] maskMaskFG, maskMaskBG;

        static int instanceCounter;
        int instanceId;

        static SuperGrabCutCache()
        {
            maskFG = new byte[256];
            maskBG = new byte[256];
            maskMaskFG = new byte[256];
            maskMaskBG = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                // maskFG turns GrabCut labels into 0/255: odd labels (GC_FGD, GC_PR_FGD) become
                // 255 and even ones 0. maskBG turns a gray mask into labels: 255 gives GC_FGD,
                // 128..254 GC_PR_FGD, 0 GC_BGD and 1..127 GC_PR_BGD.
                maskFG[i] = ((i & 1) != 0) ? (byte)255 : (byte)0;
                maskBG[i] = i >= 128 ? (i == 255 ? GC_FGD : GC_PR_FGD) : (i == 0 ? GC_BGD : GC_PR_BGD);
                // These tables keep values 0..3 as labels and map any larger value to a probable
                // label.
                maskMaskFG[i] = i < 4 ? (byte)i : GC_PR_FGD;
                maskMaskBG[i] = i < 4 ? (byte)i : GC_PR_BGD;
            }
        }

        /// <summary>
        /// Level indices in pyramid and tileManager line up only when every element of imagePyr is
        /// an IppMemoryBitmap, because pyramid keeps just those while tileManager takes sizes from
        /// all of them.
        /// </summary>
        public SuperGrabCutCache(IEnumerable<BitmapSource> imagePyr, IppImage mask, Version version)
        {
            this.Version = version;
            // instanceId goes into every cache key, so tiles from different instances never share
            // a key.
            instanceId = instanceCounter++;

            pyramid = imagePyr.OfType<IppMemoryBitmap>().ToList();
            this.mask = mask;
            // maskLevel is -1 when no pyramid level has the mask's size.
            maskLevel = FindLevel(mask.Size);

            tileManager = new TileManager(imagePyr.Select(_ => new Size(_.PixelWidth, _.PixelHeight).ToInt32Size()).ToList(), 256);

            // This check runs after the fields are set; a mask of another format makes the
            // constructor throw ArgumentOutOfRangeException.
            if (mask.Format != IppFormat.ippFormat_8u_C1)
            {
                throw new ArgumentOutOfRangeException("mask", "SuperGrabCutCache.ctor: mask.Format != IppFormat.ippFormat_8u_C1");
            }
        }

        TileManager tileManager;

        public Version Version { get; }

        Cache cache = new Cache(300);
        /// <summary>
        /// 金字塔图像列表
        /// </summary>
        List<IppMemoryBitmap> pyramid;
        /// <summary>
        /// 蒙版
        /// </summary>
        IppImage mask;
        /// <summary>
        /// 蒙版的等级
        /// </summary>
        int maskLevel;

        /// <summary>
        /// Returns the first level whose pixel size equals size exactly, or -1. Callers choose a
        /// level by passing its size.
        /// </summary>
        public int FindLevel(Int32Size size)
        {
            for (int level = 0; level < pyramid.Count; level++)
            {
                if (size.Width == pyramid[level].PixelWidth && size.Height == pyramid[level].PixelHeight)
                {
                    return level;
                }
            }

            return -1;
        }

        /// <summary>
        /// 将mask从sourceRect指定的区域取出，存放到bytePtr指定的缓冲区中
        /// </summary>
        /// <param name="sourceRect">指定区域</param>
        /// <param name="buffer">缓冲区</param>
        /// <param name="stride">扫描行跨距</param>
        /// <param name="iterations">算法迭代的次数</param>
        public void Copy(Int32Size size, Int32Rect sourceRect, nint buffer, int stride, int iterations)
        {
            // imageRect covers the whole destination buffer, starting at its origin.
            Int32Rect imageRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

            int level = FindLevel(size);
            // An unknown size fills the buffer with 255, the fully selected value.
            if (level == -1)
            {
                IPP.Set_8u_C1R(255, buffer, stride, imageRect);
                return;
            }

            // At the mask's own level, the stored mask is copied directly, starting at
            // sourceRect's corner.
            if (level == maskLevel)
            {
                IPP.Copy_8u_C1R(mask.GetBuffer(sourceRect.X, sourceRect.Y), mask.Stride, buffer, stride, imageRect);
                return;
            }

            // Each tile visible in sourceRect is taken from the cache or computed, and only its
            // overlap with sourceRect is copied.
            foreach (var tile in tileManager.VisibleTiles(level, sourceRect).ToList())
            {
                string key = $"sgccache_{instanceId}_{tile.ToString()}";
                Int32Rect tileRect = tileManager.GetTileRect(tile.Level, tile.Column, tile.Row, false, true);

                //尝试从缓存里读取
                IppImage tileMask = cache.CheckCache(key) as IppImage;
                if (tileMask == null)
                {
                    //缓存里没有，创建一个
                    tileMask = new IppImage(tileRect.Width, tileRect.Height, IppFormat.ippFormat_8u_C1);
                    // On failure the whole buffer is filled with 255 and the method returns,
                    // overwriting tiles already drawn. A failed tile is never cached, so a later
                    // call computes it again.
                    if (!ComputeMask(level, tileRect, tileMask, tileMask.Stride, iterations))
                    {
                        tileMask.Dispose();
                        IPP.Set_8u_C1R(255, buffer, stride, imageRect);
                        return;
                    }
                    cache.AddToCache(key, tileMask);
                }

                Int32Rect drawRect = tileRect.Intersect(sourceRect);

                // Offsets are in bytes, since masks use one byte per pixel. Example: tileRect at
                // (256,0) and sourceRect at (300,100) give drawRect at (300,100), so tileOffset =
                // 44 + 100 * tileMask.Stride and bitmapOffset = 0.
                int tileOffset = drawRect.X - tileRect.X + (drawRect.Y - tileRect.Y) * tileMask.Stride;
                int bitmapOffset = (drawRect.X - sourceRect.X) + (drawRect.Y - sourceRect.Y) * stride;

                IPP.Copy_8u_C1R(tileMask.Buffer + tileOffset, tileMask.Stride, buffer + bitmapOffset, stride, new Int32Rect(0, 0, drawRect.Width, drawRect.Height));
            }
        }

        /// <summary>
        /// Fills dstMask with the srcRect window of the mask resampled to this level. Then, when
        /// the level index is at least maskLevel and the window is mixed, it refines that window
        /// with GrabCut on the level's image. Returns false if that image is disposed or GrabCut
        /// throws.
        /// </summary>
        bool ComputeMask(int level, Int32Rect srcRect, nint dstMask, int dstStride, int iteration = 8)
        {
            // Scales mask coordinates to the level's size on each axis. Example: a mask 1000
            // pixels wide, at a level 4000 pixels wide, gives an x scale of 4.
            double[,] affine = new double[,]
            {
                { (double)tileManager.ImageSizeAtLevel(level).Width/this.mask.Width, 0, 0},
                { 0, (double)tileManager.ImageSizeAtLevel(level).Height/this.mask.Height, 0 }
            };

            Int32Size dstSize = srcRect.Size();

            Int32Rect dstRect = new Int32Rect(0, 0, dstSize.Width, dstSize.Height);
            // Only the srcRect window of the warped image is written, with its top-left taken from
            // srcRect; edges repeat the nearest mask pixel.
            IPP.WarpAffineLinear_8u_C1R(mask, mask.Size, mask.Stride, dstMask, tileManager.ImageSizeAtLevel(level), dstStride, srcRect.TopLeft(), dstSize, affine, IppiBorderType.ippBorderRepl, new double[] { 0 });

            // Levels below maskLevel keep the resampled mask without refinement.
            if (level < maskLevel)
            {
                return true;
            }

            /* 直方图分析
             */
            //计算dstMask直方图
            int[] histogram = CalcHistogram(dstMask, dstStride, dstSize, 256);
            //计算图像的像素的数量
            int imageSize = dstSize.Width * dstSize.Height;

            //是否需要在该区域作分割计算
            bool nextRefine = true;

            //如果直方图分析 判断全是前景或者全是背景，需要根据情况处理平滑一下蒙版，不然整图会被选中/丢弃
            if (histogram[0] + histogram[255] == imageSize)
            {
                nextRefine = false;
            }
            else
            {
                int fg = 0, bg = 0;
                // fg counts values 0..127 and bg counts 128..255. Example: in a 256x256 tile of
                // 65536 pixels, refinement is skipped when 65531 or more pixels fall on one side.
                for (int i = 0; i < 128; i++)
                {
                    fg += histogram[i];
                    bg += histogram[128 + i];
                }
                if (Math.Max(bg, fg) >= imageSize - 5)
                {
                    nextRefine = false;
                }
            }

            // After maskBG, values that were exactly 0 or 255 become definite labels that GrabCut
            // keeps; all others become probable labels it may change.
            if (nextRefine)
            {
                //如果需要进行下一步的计算
                //先把mask转换到probably类型
                ConvertByteTable(dstMask, dstStride, dstSize, maskBG);

                //如果pyramid的资源已经被释放（刷新）
                //就不要继续计算了
                if (pyramid[level].IsDisposed)
                {
                    // Returning false makes Copy fill the whole request with 255 and leave the
                    // tile uncached.
                    return false;
                }

                // GrabCut reads the level image over srcRect and updates dstMask's labels in place
                // for the given number of iterations; maskFG then turns the labels back into
                // 0/255.
                try
                {
                    //创建原图的缓冲
                    IppImage orgImage = new IppImage(pyramid[level], srcRect, 0, IppFormat.ippFormat_8u_C3, true);

                    //缓冲orgImage和dstMask在这里用
                    CV.GrabCut_8u_C3C1R(orgImage, orgImage.Stride, dstMask, dstStride, dstRect, iteration);

                    orgImage.Dispose();

                    ConvertByteTable(dstMask, dstStride, dstSize, maskFG);
                }
                catch (Exception)
                {
                    // Any exception, whether from creating the image or from GrabCut, is reported
                    // as failure.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The array is pinned so the native histogram can write into it. HISIZE + 1 levels from 0
        /// to HISIZE give bins one value wide, so bin k counts pixels equal to k.
        /// </summary>
        int[] CalcHistogram(IntPtr data, int stride, Int32Size size, int HISIZE)
        {
            int[] histogram = new int[HISIZE];
            GCHandle hh = GCHandle.Alloc(histogram, GCHandleType.Pinned);
            IPP.Histogram_8u_C1R(data, stride, new Int32Rect(0, 0, size.Width, size.Height), hh.AddrOfPinnedObject(), IntPtr.Zero, HISIZE + 1, 0, HISIZE, true);
            hh.Free();
            return histogram;
        }

        /// <summary>
        /// Replaces each byte in place with remapping[value]. Rows are walked by stride, so padding
        /// bytes are never touched.
        /// </summary>
        unsafe void ConvertByteTable(nint data, int stride, Int32Size size, byte[] remapping)
        {
            for (int j = 0; j < size.Height; j++)
            {
                byte* pixelPtr = (byte*)(data + j * stride);
                for (int i = 0; i < size.Width; i++)
                {
                    *pixelPtr = remapping[*pixelPtr];
                    pixelPtr++;
                }
            }
        }
    }
}
