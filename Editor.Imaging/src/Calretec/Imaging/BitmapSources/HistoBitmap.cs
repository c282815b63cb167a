/*
 * Passes pixels through unchanged and, on first read of Histogram, builds and caches 256-bin
 * counts of red, green, blue and luminance over the whole bitmap. Each float pixel is converted to
 * 8-bit sRGB for the colour bins. Its weighted linear luminance is converted to sRGB for the L
 * bin. MaxHeight and Peak are then taken from the bins.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Extensions;
using Calretec.Imaging.Helpers;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources
{
    public class HistoBitmap : ChainedBitmap
    {
        /// <summary>
        /// Store histogram values
        /// </summary>
        private HistogramData _data;

        // This constructor is not actually used, but it satisfies XAML serialization.
        protected HistoBitmap()
        {
        }

        public HistoBitmap(BitmapSource source) : base(source)
        {
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        public new HistoBitmap Clone()
        {
            return (HistoBitmap)base.Clone();
        }

        public new HistoBitmap CloneCurrentValue()
        {
            return (HistoBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }

        /// <summary>
        /// Gets a histogram.
        /// </summary>
        public HistogramData Histogram
        {
            get
            {
                unsafe
                {
                    // Counts are computed on the first read and reused on later reads.
                    if (_data == null)
                    {
                        _data = new HistogramData();

                        // The bitmap is rendered into memory and read as one float4 per pixel,
                        // with X, Y and Z taken as linear red, green and blue.
                        var map = new MemoryBitmap(this, 16);
                        for (var j = 0; j < map.PixelHeight; j++)
                        {
                            var xyzA = (float4*)(map.Buffer + j * map.Stride);
                            for (var i = 0; i < map.PixelWidth; i++)
                            {
                                const float luminanceRedF = 0.212500005960464f;
                                const float luminanceGreenF = 0.715399980545044f;
                                const float luminanceBlueF = 0.0720999985933304f;


                                // Color.FromScRgb converts the linear values to 8-bit sRGB
                                // channels, which serve directly as bin indices.
                                var rr = Color.FromScRgb(1f, xyzA->X, xyzA->Y, xyzA->Z);
                                var l = ColorHelper.ScRgbTosRgb((float)(xyzA->X * luminanceRedF + xyzA->Y * luminanceGreenF + xyzA->Z * luminanceBlueF));
                                _data.R[rr.R]++;
                                _data.G[rr.G]++;
                                _data.B[rr.B]++;
                                _data.L[l]++;

                                xyzA += 1;
                            }
                        }
                    }

                    // Bins 1 to 254 set MaxHeight and the end bins 0 and 255 set Peak, so pixels
                    // clipped at the extremes do not set the main height. This runs on every read,
                    // but taking the max against the stored values gives the same result each
                    // time.
                    for (var i = 0; i < 256; i++)
                    {
                        var hmaxGreat = Math.Max(Math.Max(_data.R[i], _data.G[i]), _data.B[i]);
                        if (i >= 1 && i < 255)
                        {
                            _data.MaxHeight = Math.Max(_data.MaxHeight, hmaxGreat);
                        }
                        else
                        {
                            _data.Peak = Math.Max(_data.Peak, hmaxGreat);
                        }
                    }

                    return _data;
                }
            }
        }
    }
}
