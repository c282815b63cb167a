/*
 * Applies a tone effect that lifts dark channel values and blends the result back with a
 * linear-light mix, working on pixels of four floats. CopyPixelsCore takes one of two paths. When
 * sigma yields no edge width, it processes the chained output in place. Otherwise it reads from a
 * bordered copy of the source and writes the results to the buffer. Intensity, sigma and opacity
 * are fixed at construction.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Provides HDR (modified)
    /// </summary>
    public class FakeHdrBitmap : ChainedBitmap
    {
        /// <summary>
        /// Stored as floats; sigma is only used to size the border, as three sigma rounded up.
        /// </summary>
        private float _intensity, _sigma, _opacity;

        protected FakeHdrBitmap()
        { }

        public FakeHdrBitmap(BitmapSource source, double intensity, double sigma, double opacity)
            : base(source)
        {
            _intensity = (float)intensity;
            _sigma = (float)sigma;
            _opacity = (float)opacity;
        }

        public float Overlay(float a, float b)
        {
            return a >= 0.5 ? (float)(1.0 - 2.0 * (1.0 - a) * (1.0 - b)) : 2f * a * b;
        }

        public float LinearDodge(float a, float b)
        {
            return Math.Min(a + b, 1);
        }

        public float LinearBurn(float a, float b)
        {
            return Math.Max((float)((double)a + b - 1.0), 0);
        }

        /// <summary>
        /// Values of b at or above 0.5 dodge by twice the excess, and lower values burn by twice b.
        /// For example, a 0.4 and b 0.75 dodge by 0.5 to give 0.9. Results stay within 0 to 1
        /// because dodge caps at 1 and burn floors at 0.
        /// </summary>
        public float LinearLight(float a, float b)
        {
            return b >= 0.5 ? LinearDodge(a, (float)(2.0 * (b - 0.5))) : LinearBurn(a, 2f * b);
        }

        /// <summary>
        /// Opacity 0 returns a unchanged and opacity 1 gives the full linear-light result.
        /// </summary>
        public float LinearLight(float a, float b, float opacity)
        {
            return Lerp(a, LinearLight(a, b), opacity);
        }

        /// <summary>
        /// Values of a at 0.5 or above pass through. Below that, b is pushed toward 3b by the
        /// squared distance from 0.5 and then 2ab is applied. For example, a 0.25 and b 0.5 give d²
        /// 0.0625, c 0.5625 and a result of 0.28125.
        /// </summary>
        public float HdrOverlay(float a, float b)
        {
            if (a >= 0.5)
            {
                return a;
            }

            var d = 0.5f - a;
            var c = Lerp(b, 3 * b, d * d);
            return 2f * a * c;
        }

        private float Lerp(float from, float to, float amount)
        {
            return from + (to - from) * amount;
        }

        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Three sigma rounded up, so any positive sigma gives a width of at least 1.
            int edgetapWidth = (int)Math.Ceiling(_sigma * 3.0);

            // With no border, the base chain fills the buffer and pixels are rewritten in place;
            // the buffer must hold four floats per pixel.
            if (edgetapWidth == 0)
            {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
                var realSourceRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

                for (int y = 0; y < realSourceRect.Height; y++)
                {
                    var bufferFloat = (float*)(buffer + y * stride);
                    for (int x = 0; x < realSourceRect.Width; x++)
                    {
                        // Intensity 0 keeps the blend layer at 0.5, and intensity 1 uses one minus
                        // the fourth channel; e.g. a fourth channel of 0.2 at intensity 0.5 gives
                        // 0.65.
                        var alpha = Lerp(.5f, 1.0f - bufferFloat[3], _intensity);
                        bufferFloat[0] = LinearLight(HdrOverlay(bufferFloat[0], alpha), bufferFloat[3], _opacity);
                        bufferFloat[1] = LinearLight(HdrOverlay(bufferFloat[1], alpha), bufferFloat[3], _opacity);
                        bufferFloat[2] = LinearLight(HdrOverlay(bufferFloat[2], alpha), bufferFloat[3], _opacity);
                        // The fourth channel is rewritten last, so the first three still blend
                        // against its original value.
                        bufferFloat[3] = LinearLight(HdrOverlay(bufferFloat[3], alpha), bufferFloat[3], _opacity);

                        bufferFloat += 4;
                    }
                }
            }
            else
            {
                // Reads the source region into an image with an edgetapWidth border, which is
                // disposed once the loop ends.
                using (var imgSub = new IppImage(this.Source, sourceRect, edgetapWidth))
                {

                var realSourceRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

                for (int y = 0; y < realSourceRect.Height; y++)
                {
                    var inBufferFloat = (float*)imgSub.GetBuffer(0, y);
                    var bufferFloat = (float*)(buffer + y * stride);

                    for (int x = 0; x < realSourceRect.Width; x++)
                    {
                        var alpha = Lerp(.5f, 1.0f - inBufferFloat[3], _intensity); 
                        // Here each channel blends against its own input value, unlike the
                        // in-place branch, which blends every channel against the fourth.
                        bufferFloat[0] = LinearLight(HdrOverlay(inBufferFloat[0], alpha), inBufferFloat[0], _opacity);
                        bufferFloat[1] = LinearLight(HdrOverlay(inBufferFloat[1], alpha), inBufferFloat[1], _opacity);
                        bufferFloat[2] = LinearLight(HdrOverlay(inBufferFloat[2], alpha), inBufferFloat[2], _opacity);
                        bufferFloat[3] = LinearLight(HdrOverlay(inBufferFloat[3], alpha), inBufferFloat[3], _opacity);
                        inBufferFloat += 4;
                        bufferFloat += 4;
                    }
                }
                }
            }
        }
    }
}
