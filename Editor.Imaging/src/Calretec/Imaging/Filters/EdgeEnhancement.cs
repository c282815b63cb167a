/*
 * Finds edges in a BitmapData and redraws only the edge pixels. Process turns the image into
 * integer gray levels, optionally equalizes them, and runs a gradient pass that stores magnitudes
 * only at local maxima. Hysteresis then marks pixels reachable from strong edges through weaker
 * ones, the marks become -1/0, and an optional blur widens them. Marked pixels get a sharpened or
 * blurred colour, or a fixed edge colour when showEdge is set, and all others are copied from the
 * source. _n is reused by every stage, so the calls in Process must keep this order.
 */
using System;
using System.Threading.Tasks;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.Filters
{
    public sealed class EdgeEnhancement
    {
        /// <summary>
        /// Working plane for every stage: gray levels 0..255 after ConvertToGray, then hysteresis
        /// marks, then -1/0 edge flags; the one-argument GaussianBlur replaces it with a new array.
        /// </summary>
        private int[] _n;
        /// <summary>
        /// Gradient magnitude after non-maximum suppression, scaled by 100 and capped at 100000;
        /// written by the two-argument GaussianBlur and read by Hysteresis and CheckPixel.
        /// </summary>
        readonly int[] _gn;

        private readonly BitmapData _source;

        /// <summary>
        /// _gy is the horizontal derivative of _hx, and _hy is the vertical derivative of _gx.
        /// </summary>
        private readonly float[] _gx, _gy;
        /// <summary>
        /// _hx holds gray values smoothed vertically and _gx values smoothed horizontally; all six
        /// arrays have one entry per source pixel.
        /// </summary>
        private readonly float[] _hx, _hy;

        public EdgeEnhancement(BitmapData source)
        {
            _source = source;
            _n = new int[source.Pixels.Length];
            _gn = new int[source.Pixels.Length];
            _gx = new float[source.Pixels.Length];
            _hx = new float[source.Pixels.Length];
            _gy = new float[source.Pixels.Length];
            _hy = new float[source.Pixels.Length];
        }

        public BitmapData Process(bool showEdge, bool isNormalizeContrast = false, float lowThreshold = 2.5f,
            float highThreshold = 7.5f, float gaussianKernelRadius = 2f, int gaussianKernelWidth = 16,
            float blurSharpen = 3f, float blurRadius = 5f, float contrast = 0f)
        {
            ConvertToGray();
            if (isNormalizeContrast)
                NormalizeContrast();
            GaussianBlur(gaussianKernelRadius, gaussianKernelWidth);
            // Thresholds are scaled by 100 to match the units of _gn: the defaults 2.5 and 7.5
            // become 250 and 750.
            Hysteresis((int)Math.Round(lowThreshold * 100.0), (int)Math.Round(highThreshold * 100.0));
            ArgbblackAndWhite();
            // With -1/0 input and positive kernel weights, the weighted sum is negative exactly
            // when an edge pixel lies in the window, so this widens the edge mask.
            if (blurRadius > 0)
                GaussianBlur(blurRadius);
            var dstData = new BitmapData(new Float3[_n.Length], _source.Width, _source.Height);
            var edgeColor = new Float3(int.MaxValue);

            Func<int, int, Float3> drawMethod;
            // A negative blurSharpen blurs with radius ceil(-blurSharpen), so -2.3 gives 3; zero
            // or positive uses unsharp masking at that strength, and 0 returns the source pixel.
            if (blurSharpen < 0)
            {
                var expansion = (int)Math.Ceiling(-blurSharpen);
                var kernel = GaussianKernel(expansion);
                drawMethod = (x, y) => KernelColor(x, y, kernel, expansion);
            }
            else
                drawMethod = (x, y) => UnSharp(x, y, blurSharpen);
            // Only marked pixels are redrawn; unmarked ones keep the source colour, so the output
            // differs from the input only along detected edges.
            for (int j = 0; j < _source.Height; j++)
                for (int i = 0; i < _source.Width; i++)
                    dstData.Pixels[_source.Width * j + i] = (_n[_source.Width * j + i] == 0) ? _source.Pixels[_source.Width * j + i] :
                        ((showEdge) ? (edgeColor) : Sharpen(drawMethod(i, j), contrast));
            return dstData;
        }

        private static Float3 Sharpen(Float3 n, float contrast)
        {
            // Contrast 0 means off; otherwise each channel is stretched around 0.5, e.g. 0.7 with
            // contrast 2 becomes 0.9, and Clip is applied.
            if (contrast == 0)
                return n;
            n.B = (float)((n.B - 0.5) * contrast + 0.5);
            n.G = (float)((n.G - 0.5) * contrast + 0.5);
            n.R = (float)((n.R - 0.5) * contrast + 0.5);
            n.Clip();
            return n;
        }

        private void GaussianBlur(float radius)
        {
            var kernelRadius = (int)Math.Ceiling(radius);
            var kernel = GaussianKernel(kernelRadius);
            int width = _source.Width;
            var result = new int[_n.Length];
            Parallel.For(0, _source.Height - 1, j =>
                {
                    for (int i = 0; i < _source.Width; i++)
                    {
                        // The window is clamped to the image, and kernelOffset shifts the kernel
                        // index so kernel[radius, radius] stays on (i, j) near the left and top
                        // edges; i = 1 with radius 3 gives offsetX 0 and kernelOffsetX 2.
                        var offsetX = Math.Max(i - kernelRadius, 0);
                        var offsetX1 = Math.Min(i + kernelRadius, _source.Width - 1);
                        var kernelOffsetX = -Math.Min(i, kernelRadius) + kernelRadius;
                        var offsetY = Math.Max(j - kernelRadius, 0);
                        var offsetY1 = Math.Min(j + kernelRadius, _source.Height - 1);
                        var kernelOffsetY = -Math.Min(j, kernelRadius) + kernelRadius;

                        float sum = 0;
                        for (int y = offsetY, kernelY = kernelOffsetY; y < offsetY1; y++, kernelY++)
                        {
                            for (int x = offsetX, kernelX = kernelOffsetX; x < offsetX1; x++, kernelX++)
                            {
                                sum += _n[width * y + x] * kernel[kernelX, kernelY];
                            }
                        }
                        result[width * j + i] = sum < 0 ? -1 : 0;
                    }
                });
            // The new array is swapped in only after all rows finish, so rows running concurrently
            // in Parallel.For all read the unmodified _n.
            _n = result;
        }

        /// <summary>
        /// Weighted average of source colours over the same clamped window; dividing by the summed
        /// weights keeps brightness where an image edge cuts the window.
        /// </summary>
        private Float3 KernelColor(int x, int y, float[,] kernel, int kernelRadius)
        {
            var offsetY = Math.Max(y - kernelRadius, 0);
            var offsetY1 = Math.Min(y + kernelRadius, _source.Height - 1);
            var kernelOffsetY = -Math.Min(y, kernelRadius) + kernelRadius;
            var pixels = _source.Pixels;
            int width = _source.Width;
            var offsetX = Math.Max(x - kernelRadius, 0);
            var offsetX1 = Math.Min(x + kernelRadius, _source.Width - 1);
            var kernelOffsetX = -Math.Min(x, kernelRadius) + kernelRadius;

            Float3 color = default(Float3);
            float sum = 0;
            for (int yy = offsetY, kernelY = kernelOffsetY; yy < offsetY1; yy++, kernelY++)
            {
                for (int xx = offsetX, kernelX = kernelOffsetX; xx < offsetX1; xx++, kernelX++)
                {
                    color += pixels[width * yy + xx] * kernel[kernelX, kernelY];
                    sum += kernel[kernelX, kernelY];
                }
            }
            Float3 t = color / sum;
            t.Clip();
            return t;
        }

        private static float[,] GaussianKernel(int radius)
        {
            // The kernel is 2·radius on each side with its centre at index radius, and it is not
            // normalised; scale makes a point at distance radius weigh exp(ln 0.01 / 2) = 0.1.
            int kernelRadius = radius;
            radius *= 2;
            float[,] kernel = new float[radius, radius];
            double distance;
            double scale = -2.0 * kernelRadius * kernelRadius / Math.Log(0.01);
            for (int i = 0; i < radius; i++)
                for (int j = 0; j < radius; j++)
                {
                    distance = Math.Sqrt((j - kernelRadius) * (j - kernelRadius) + (i - kernelRadius) * (i - kernelRadius));
                    kernel[j, i] = (float)Math.Exp(-distance * distance / scale);
                }
            return kernel;
        }

        /// <summary>
        /// Copies this pixel's magnitude into _n, which marks it as visited. It then recurses into
        /// the first unvisited 8-neighbour whose magnitude reaches threshold and returns, so each
        /// call follows one chain, and recursion depth grows with the chain's length.
        /// </summary>
        private void CheckPixel(int x, int y, int count, int threshold)
        {
            var xr = x == 0 ? x : x - 1;
            var xl = x == _source.Width - 1 ? x : x + 1;
            var yu = y == 0 ? y : y - 1;
            var yb = y == _source.Height - 1 ? y : y + 1;
            _n[count] = _gn[count];
            for (int j = xr; j <= xl; j++)
                for (int i = yu; i <= yb; i++)
                {
                    var g = j + i * _source.Width;
                    if (i != y || j != x)
                        if (_n[g] == 0)
                            if (_gn[g] >= threshold)
                            {
                                CheckPixel(j, i, g, threshold);
                                return;
                            }
                }
        }

        private static float GetDistance(float x, float y)
        {
            return (float)(Math.Sqrt((double)x * x + (double)y * y));
        }

        private void NormalizeContrast()
        {
            int x, y;
            //히스토램의 계산.
            var histogram = new int[256];
            // Indexing the histogram requires every _n value to be in 0..255, which is what
            // ConvertToGray yields for channel values between 0 and 1.
            for (x = 0; x < _n.Length; x++)
                histogram[_n[x]]++;

            //히스토램 평활화.
            var sum = 0;
            var previous = 0;
            var histogramEqualization = new int[256];
            for (x = 0; x < histogram.Length; x++)
            {
                sum += histogram[x];
                // The cumulative count is scaled to 0..255, with long keeping sum × 255 from
                // overflowing; with 1000 pixels and a running sum of 400 this gives 102, so
                // entries previous+1..102 are set to x.
                var normalizeValue = (int)((long)sum * 255 / _n.Length);
                for (y = previous + 1; y <= normalizeValue; y++)
                    histogramEqualization[y] = x;
                previous = normalizeValue;
            }

            //반사 적용.
            for (y = 0; y < _n.Length; y++)
                _n[y] = histogramEqualization[_n[y]];
        }

        /// <summary>
        /// 히스테리시스를 적용.
        /// </summary>
        private void Hysteresis(int low, int high)
        {
            // After clearing, zero means unvisited; seeds are pixels whose magnitude reaches high,
            // and each is traced through neighbours that reach low.
            Array.Clear(_n, 0, _n.Length);
            var x = 0;
            for (int j = 0; j < _source.Height; j++)
                for (int i = 0; i < _source.Width; i++)
                {
                    if (_n[x] == 0)
                        if (_gn[x] >= high)
                            CheckPixel(i, j, x, low);
                    x++;
                }
        }

        private Float3 UnSharp(int x, int y, float pow)
        {
            var d = _source.Pixels;
            // Border pixels lack a full 3×3 neighbourhood, so they, like strength 0, return the
            // source colour.
            if (pow == 0 || x == 0 || y == 0 || x == _source.Width - 1 || y == _source.Height - 1)
                return _source.Pixels[_source.Width * y + x];
            // n is the 3×3 weighted mean (side neighbours weigh 2, corners 1, total 12) minus the
            // centre; a centre of 0.6 among neighbours of 0.5 gives n = -0.1, and at pow 3 the
            // result is 0.6 + 0.3 = 0.9 before Clip.
            var n = ((d[(y - 1) * _source.Width + x] + d[y * _source.Width + (x - 1)] + (d[y * _source.Width + (x + 1)] + d[(y + 1) * _source.Width + (x)])) * 2 +
                (d[(y - 1) * _source.Width + (x - 1)] + d[(y - 1) * _source.Width + (x + 1)]) +
                (d[(y + 1) * _source.Width + (x - 1)] + d[(y + 1) * _source.Width + (x + 1)])) /
                12 - d[y * _source.Width + x];

            var b = d[y * _source.Width + x] - n * pow;
            b.Clip();
            return b;
        }

        private void ConvertToGray()
        {
            for (int i = 0; i < _source.Pixels.Length; i++)
            {
                var temp = _source.Pixels[i];
                // The luma weights sum to 1, so channels in 0..1 map to integers 0..255, with
                // white giving 255.
                _n[i] = (int)Math.Round((0.299f * temp.R + 0.587f * temp.G + 0.114 * temp.B) * 255.0);
            }
        }

        private static float Gaussian1d(float x, float r)
        {
            return (float)(Math.Exp(-((double)x * x) / (2.0 * r * r)));
        }

        private void ArgbblackAndWhite()
        {
            for (int i = 0; i < _n.Length; i++)
                _n[i] = _n[i] > 0 ? -1 : 0;
        }

        /// <summary>
        /// Builds Gaussian taps until a weight drops to 0.005 or below (after at least two taps) or
        /// kernelWidth is reached, leaving i as the tap count; with radius 2, exp(-i²/8) first gets
        /// there at i = 7.
        /// </summary>
        private void GaussianBlur(float radius, int kernelWidth)
        {
            //가우시안 커넬.
            var gaussianKernelLinear = new float[kernelWidth];
            var gaussianKernel = new float[kernelWidth];
            int i = 0;
            for (; i < kernelWidth; i++)
            {
                var d = Gaussian1d(i, radius);
                if (d <= 0.005f && i >= 2)
                    break;
                // Each linear weight averages the Gaussian at i and i±0.5 and divides by 2πr²;
                // each derivative weight is the Gaussian's change across the half-pixel step,
                // which is 0 at index 0.
                gaussianKernelLinear[i] = (float)(((double)d + Gaussian1d(i - 0.5f, radius) + Gaussian1d(i + 0.5f, radius)) /
                  3.0 / (2.0 * (float)Math.PI * radius * radius));
                gaussianKernel[i] = Gaussian1d(i + 0.5f, radius) - Gaussian1d(i - 0.5f, radius);
            }
            // These bounds keep every neighbour index used below, up to i-1 pixels away in each
            // direction, inside the image.
            var x = i - 1;
            var d1 = _source.Width - (i - 1);
            var y = _source.Width * (i - 1);
            var y1 = _source.Width * (_source.Height - (i - 1));

            for (int v = x; v < d1; v++)
                for (int k = y; k < y1; k += _source.Width)
                {
                    var g = v + k;
                    var temp = _n[g] * gaussianKernelLinear[0];
                    var sum = temp;
                    var p = _source.Width;
                    for (int j = 1; j < i; j++)
                    {
                        sum += gaussianKernelLinear[j] * (_n[g - p] + _n[g + p]);
                        temp += gaussianKernelLinear[j] * (_n[g - j] + _n[g + j]);
                        p += _source.Width;
                    }
                    // _hx sums vertical neighbours (steps of p, a multiple of the width) and _gx
                    // horizontal ones (steps of j) around the same centre.
                    _hx[g] = sum;
                    _gx[g] = temp;
                }

            for (int i2 = x; i2 < d1; i2++)
                for (int j2 = y; j2 < y1; j2 += _source.Width)
                {
                    float sum = 0;
                    var l = i2 + j2;
                    for (int j = 1; j < i; j++)
                        sum += gaussianKernel[j] * (_hx[l - j] - _hx[l + j]);
                    _gy[l] = sum;
                }

            for (int i2 = i; i2 < _source.Width - i; i2++)
                for (int j2 = y; j2 < y1; j2 += _source.Width)
                {
                    float sum = 0;
                    var l = i2 + j2;
                    var p = _source.Width;
                    for (int j = 1; j < i; j++)
                    {
                        sum += gaussianKernel[j] * (_gx[l - p] - _gx[l + p]);
                        p += _source.Width;
                    }
                    _hy[l] = sum;
                }

            var right = _source.Width - i;
            var top = _source.Width * i;
            var bottom = _source.Width * (_source.Height - i);
            for (int x2 = i; x2 < right; x2++)
                for (int y2 = top; y2 < bottom; y2 += _source.Width)
                {
                    var index = x2 + y2;
                    var up = index - _source.Width;
                    var down = index + _source.Width;
                    var gy = _gy[index];
                    var hy = _hy[index];
                    // The gradient magnitude here and at all eight neighbours feeds the
                    // non-maximum test below.
                    var magnitude = GetDistance(gy, hy);
                    var upMagnitude = GetDistance(_gy[up], _hy[up]);
                    var downMagnitude = GetDistance(_gy[down], _hy[down]);
                    var leftMagnitude = GetDistance(_gy[index - 1], _hy[index - 1]);
                    var rightMagnitude = GetDistance(_gy[index + 1], _hy[index + 1]);
                    var upRightMagnitude = GetDistance(_gy[up + 1], _hy[up + 1]);
                    var downRightMagnitude = GetDistance(_gy[down + 1], _hy[down + 1]);
                    var downLeftMagnitude = GetDistance(_gy[down - 1], _hy[down - 1]);
                    var upLeftMagnitude = GetDistance(_gy[up - 1], _hy[up - 1]);

                    bool isMaximum;
                    // The sign of gy × hy picks the diagonal the gradient leans toward, and the
                    // larger component picks a mainly horizontal or vertical comparison. Each
                    // branch interpolates neighbour magnitudes on both sides along the gradient,
                    // multiplied through by a component so that no division is needed. Ties are
                    // accepted on one side only (>= versus >).
                    if ((double)gy * hy <= 0)
                    {
                        if (Math.Abs(gy) >= Math.Abs(hy))
                        {
                            var t = Math.Abs(gy * magnitude);
                            isMaximum = t >= Math.Abs(hy * upRightMagnitude - (gy + hy) * rightMagnitude) &&
                                        t > Math.Abs(hy * downLeftMagnitude - (gy + hy) * leftMagnitude);
                        }
                        else
                        {
                            var t = Math.Abs(hy * magnitude);
                            isMaximum = t >= Math.Abs(gy * upRightMagnitude - (hy + gy) * upMagnitude) &&
                                        t > Math.Abs(gy * downLeftMagnitude - (hy + gy) * downMagnitude);
                        }
                    }
                    else
                    {
                        if (Math.Abs(gy) >= Math.Abs(hy))
                        {
                            var t = Math.Abs(gy * magnitude);
                            isMaximum = t >= Math.Abs(hy * downRightMagnitude + (gy - hy) * rightMagnitude) &&
                                        t > Math.Abs(hy * upLeftMagnitude + (gy - hy) * leftMagnitude);
                        }
                        else
                        {
                            var t = Math.Abs(hy * magnitude);
                            isMaximum = t >= Math.Abs(gy * downRightMagnitude + (hy - gy) * downMagnitude) &&
                                        t > Math.Abs(gy * upLeftMagnitude + (hy - gy) * upMagnitude);
                        }
                    }
                    // Non-maxima become 0 and maxima are scaled by 100 and capped: magnitude 3.2
                    // gives 320, and anything from 1000 up gives 100000.
                    _gn[index] = !isMaximum ? 0 : (magnitude >= 1000 ? 100000 : (int)(100.0 * magnitude));
                }
        }
    }
}
