/*
 * Marks clipped colour channels after the base class fills the buffer. In Rgba64 pixels, each of
 * red, green and blue at or below the shadow threshold becomes 65535, and each at or above the
 * highlight threshold becomes 0. Alpha is left alone. The thresholds are fractions of full scale
 * and carry over to clones.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources
{
    public class HistogramBitmap : ChainedBitmap
    {
        private float _shd;

        private float _hig;

        // This constructor is not actually used, but it satisfies XAML serialization.
        protected HistogramBitmap()
        {
        }

        public HistogramBitmap(
            BitmapSource source,
            float shadowClipping,
            float highlightClipping) : base(source)
        {
            _shd = shadowClipping;
            _hig = highlightClipping;
        }

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Other formats pass through unchanged, since the loop reads 16-bit channels.
            if (Format != System.Windows.Media.PixelFormats.Rgba64)
            {
                return;
            }

            int color;
            // Thresholds are scaled to 16-bit units: shadowClipping 0.01 gives 655.35, so a
            // channel of 600 turns white while 700 is checked against the highlight limit.
            float shc = _shd * 65535.0f;
            float hic = _hig * 65535.0f;
            for (var j = 0; j < sourceRect.Height; j++)
            {
                var r = (ushort*) (buffer + j*stride);
                for (var i = 0; i < sourceRect.Width; i++)
                {
                    for (color = 0; color < 3; color++)
                    {
                        if (r[color] <= shc)
                        {
                            r[color] = ushort.MaxValue;
                        }
                        else if (r[color] >= hic)
                        {
                            r[color] = ushort.MinValue;
                        }
                    }
                    r += 4;
                }
            }
        }

        public new HistogramBitmap Clone()
        {
            return (HistogramBitmap)base.Clone();
        }

        public new HistogramBitmap CloneCurrentValue()
        {
            return (HistogramBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Copies the thresholds so clones clip the same way.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var source = (HistogramBitmap)sourceBitmap;
            _shd = source._shd;
            _hig = source._hig;
        }
    }
}
