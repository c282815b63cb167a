/*
 * Defines the float pixel containers used for image processing: BitmapData, a Float3 grid with
 * optional padding filled from a 128-bit float BitmapSource, and Float3, a float color triple that
 * can clamp itself and pack into 32-bit ARGB. Image1F is a single-channel float image stored
 * row-major, with per-pixel arithmetic, a separable convolution and Gaussian pyramid steps that
 * halve or double an image using one shared 5x5 kernel, over the whole image or a rectangle.
 * Convolution and down-sampling skip taps that fall outside the image and divide by the weights
 * that were used.
 */
using Calretec.Core;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.Primitives
{
    public partial class BitmapData : DisposableObject
    {
        /// <summary>
        /// Rows are Pitch entries long and pixel (0, 0) sits at StartIndex, so x may run from
        /// -Border to Width + Border - 1 and y from -Border to Height + Border - 1.
        /// </summary>
        public Float3[] Pixels;
        public int X, Y;
        public readonly int Width, Height;
        /// <summary>
        /// Example: Width 4 and Border 2 give Pitch 8 and StartIndex 18, which is two padding rows
        /// of 8 plus two padding columns.
        /// </summary>
        public readonly int Border, Pitch, StartIndex;

        public BitmapData(Float3[] pixels, int width, int height)
            : this(pixels, width, height, 0)
        {
        }

        /// <summary>
        /// Private, so a non-zero border comes only from CreateFromBitmapSource, which passes an
        /// array of Pitch * (Height + 2 * Border) entries.
        /// </summary>
        BitmapData(Float3[] pixels, int width, int height, int border)
        {
            Pixels = pixels;
            Width = width;
            Height = height;
            Border = border;
            Pitch = Width + 2 * Border;
            StartIndex = (Pitch + 1) * Border;
        }

        /// <summary>
        /// Only drops the array reference, leaving it to the garbage collector.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            Pixels = null!;
        }

        public Float3 this[int x, int y]
        {
            get
            {
                // A read outside the array returns Pixels[0] instead of throwing; a coordinate
                // that stays inside the array but outside the padded area lands in a neighbouring
                // row.
                var index = StartIndex + x + Pitch * y;

                if (index < 0 || index >= Pixels.Length)
                {
                    return Pixels[0];
                }

                return Pixels[index.Clamp(0, Pixels.Length - 1)];
            }
            set
            {
                // The setter has no range check of its own, so only the array bounds stop a bad
                // write.
                Pixels[StartIndex + x + Pitch * y] = value;
            }
        }

        /// <summary>
        /// Walks the inner Width x Height area in row order and skips the border: with Width 4,
        /// index 5 is (1, 1) and maps to StartIndex + 1 + Pitch.
        /// </summary>
        public Float3 this[int index]
        {
            get
            {
                var y = index / Width;
                return Pixels[StartIndex + (index % Width) + Pitch * y];
            }
            set
            {
                var y = index / Width;
                Pixels[StartIndex + (index % Width) + Pitch * y] = value;
            }
        }

        /// <summary>
        /// Uses the same formula as the two-argument indexer, for callers that step through Pixels
        /// directly.
        /// </summary>
        public int GetIndex(int x, int y)
        {
            return StartIndex + x + Pitch * y;
        }

        /// <summary>
        /// Copies sourceRect plus up to border pixels on each side; padding that falls outside the
        /// source image keeps the zero Float3 the new array starts with. X and Y record where the
        /// rectangle sits in the source.
        /// </summary>
        public static BitmapData CreateFromBitmapSource(BitmapSource source, Int32Rect sourceRect, int border = 0)
        {
            if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
            {
                throw new NotSupportedException("PixelFormatが未対応です");
            }

            var data = new BitmapData(new Float3[(sourceRect.Width + 2 * border) * (sourceRect.Height + 2 * border)], sourceRect.Width, sourceRect.Height, border);
            var left = 0;
            var right = 0;
            var top = 0;
            var bottom = 0;

            data.X = sourceRect.X;
            data.Y = sourceRect.Y;

            // After the subtractions below, left, top, right and bottom count the border columns
            // or rows that the loops read on each side; the loops use them as bounds, so padding
            // beyond them is never written.
            sourceRect.Inflate(border).Intersect(new Int32Rect(0, 0, source.PixelWidth, source.PixelHeight), out left, out top, out right, out bottom);
            left = border - left;
            top = border - top;
            right = border - right;
            bottom = border - bottom;

            AlignedMemory buffer;
            unsafe
            {
                // Holds one row of the widened rectangle at 16 bytes per pixel, the size both
                // Rgb128Float and Rgba128Float use.
                buffer = new AlignedMemory((sourceRect.Width + left + right) * sizeof(float4), 16, false);
            }
            var ptr = buffer.DangerousGetHandle();
            unsafe
            {
                var p = (float4*)ptr;

                for (var y = -top; y < sourceRect.Height + bottom; y++)
                {
                    var rc = new Int32Rect(sourceRect.X - left, sourceRect.Y + y, sourceRect.Width + left + right, 1);
                    // The buffer's whole byte length is passed as the stride, and the one-row
                    // rectangle means only that single row is written.
                    source.CopyPixels(rc, ptr, buffer.ByteLength, buffer.ByteLength);

                    for (var x = -left; x < sourceRect.Width + right; x++)
                    {
                        // float4 X, Y and Z become Float3 R, G and B, and the fourth float is
                        // dropped; p[left + x] is shifted by left because the row buffer starts
                        // left pixels before sourceRect.X.
                        data[x, y] = new Float3(p[left + x].X, p[left + x].Y, p[left + x].Z);
                    }
                }
            }

            buffer.Dispose();

            return data;
        }
    }

    /// <summary>
    /// Fields are declared B, G, R, but the float constructor takes its arguments in R, G, B order.
    /// </summary>
    public struct Float3
    {
        public float B;
        public float G;
        public float R;

        /// <summary>
        /// Reads the low three bytes as 0xRRGGBB scaled to 0..1 and ignores the top byte: 0xFF8000
        /// gives R 1, G 128/255 ≈ 0.502 and B 0.
        /// </summary>
        public Float3(int value)
        {
            B = (value & 0xff) / 255.0f;
            G = ((value >> 8) & 0xff) / 255.0f;
            R = ((value >> 16) & 0xff) / 255.0f;
        }

        public Float3(float r, float g, float b)
        {
            B = b;
            G = g;
            R = r;
        }

        /// <summary>
        /// Both operands arrive by value, so each operator changes a copy and leaves the caller's
        /// values untouched.
        /// </summary>
        public static Float3 operator +(Float3 x, Float3 y)
        {
            x.B += y.B;
            x.G += y.G;
            x.R += y.R;
            return x;
        }

        public static Float3 operator -(Float3 x, Float3 y)
        {
            x.B -= y.B;
            x.G -= y.G;
            x.R -= y.R;
            return x;
        }

        public static Float3 operator *(Float3 x, float y)
        {
            x.B *= y;
            x.G *= y;
            x.R *= y;
            return x;
        }

        public static Float3 operator /(Float3 x, float y)
        {
            x.B /= y;
            x.G /= y;
            x.R /= y;
            return x;
        }

        public static Float3 operator *(float x, Float3 y)
        {
            y.B *= x;
            y.G *= x;
            y.R *= x;
            return y;
        }

        /// <summary>
        /// Clamps each channel in place, so calling it on a copy, such as an indexer result, does
        /// not change the stored pixel.
        /// </summary>
        public void Clip()
        {
            if (B < 0.0) B = 0.0f;
            else if (B > 1.0) B = 1.0f;
            if (G < 0.0) G = 0.0f;
            else if (G > 1.0) G = 1.0f;
            if (R < 0.0) R = 0.0f;
            else if (R > 1.0) R = 1.0f;
        }

        /// <summary>
        /// Mean of the absolute channel values, so (0.3, -0.6, 0.0) gives 0.3.
        /// </summary>
        public float Norm1()
        {
            return (float)((Math.Abs(B) + Math.Abs(G) + Math.Abs(R)) / 3.0);
        }

        /// <summary>
        /// Clamps to 0..1, then rounds half up: 0.5 gives 127.5 + 0.5 = 128.
        /// </summary>
        public static byte ToChannel(float f)
        {
            if (f < 0.0f)
            {
                return 0;
            }
            else if (f > 1.0f)
            {
                return 255;
            }
            else
            {
                return (byte)((f * 255.0) + 0.5);
            }
        }

        /// <summary>
        /// Packs as 0xAARRGGBB with alpha always 255, reversing the int constructor for channels in
        /// 0..1.
        /// </summary>
        public int ToInt()
        {
            return unchecked((int)0xFF000000) |
                ToChannel(R) << 16 |
                ToChannel(G) << 8 |
                ToChannel(B);
        }
    }

    /// <summary>
    /// Pixel (x, y) is at x + y * Width; Stride and BufferSize count bytes at 4 per float.
    /// </summary>
    public class Image1F
    {
        int _width;
        int _height;
        float[] _pixels;
        float _minimum;
        float _maximum;

        /// <summary>
        /// Leaves both dimensions at 0 and the pixel array null.
        /// </summary>
        internal Image1F()
        {
        }

        public Image1F(int width, int height)
        {
            _width = width;
            _height = height;

            _pixels = new float[_width * _height];
        }

        /// <summary>
        /// Keeps the given array without copying it, so changes through either reference are
        /// shared; it needs at least width * height entries.
        /// </summary>
        public Image1F(int width, int height, float[] pixels)
        {
            _width = width;
            _height = height;

            _pixels = pixels;
        }

        public Image1F(BitmapSource source)
        {
            _width = source.PixelWidth;
            _height = source.PixelHeight;

            _pixels = new float[_width * _height];
            // Any source format is first converted to Gray32Float; 0.5 is the alpha threshold
            // argument of FormatConvertedBitmap.
            new FormatConvertedBitmap(source, PixelFormats.Gray32Float, null, 0.5).CopyPixels(_pixels, Stride, 0);
        }

        /// <summary>
        /// Works in place; a negative pixel with a fractional y becomes NaN.
        /// </summary>
        public void Pow(float y)
        {
            for (int i = 0; i < PixelCount; i++)
            {
                Pixels[i] = (float)Math.Pow(Pixels[i], y);
            }
        }

        /// <summary>
        /// Pins the float array, wraps it as a Gray32Float BitmapSource and lets WPF convert it to
        /// bs.Format while copying into bs.Buffer; the pin is released once the copy returns.
        /// </summary>
        public void CopyTo(BufferedBitmap bs)
        {
            var h = GCHandle.Alloc(_pixels, GCHandleType.Pinned);
            new FormatConvertedBitmap(BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Gray32Float, null, h.AddrOfPinnedObject(), BufferSize, Stride), bs.Format, null, 0.5).CopyPixels(new Int32Rect(0, 0, _width, _height), bs.Buffer, bs.BufferSize(2), bs.BufferStride());
            h.Free();
        }

        /// <summary>
        /// Writes LocalLaplacianRemap of each pixel in the rectangle (x, y, w, h) to the same
        /// coordinates of dst. Only coordinates inside this image's Left..Right and Top..Bottom are
        /// visited, so dst must cover them.
        /// </summary>
        public void CopyTo(Image1F dst, int x, int y, int w, int h, float g0, float sigmaR, float alpha, float beta)
        {
            for (var yy = 0; yy < h; ++yy)
            {
                // Rows above Top are skipped one at a time, but once a row reaches Bottom every
                // later row would as well, so the loop stops there; the column loop works the same
                // way.
                if (yy + y < Top)
                {
                    continue;
                }
                else if (yy + y >= Bottom)
                {
                    break;
                }

                for (var xx = 0; xx < w; ++xx)
                {
                    if (xx + x < Left)
                    {
                        continue;
                    }
                    else if (xx + x >= Right)
                    {
                        break;
                    }

                    dst.SetPixel(xx + x, yy + y, System.MathHelper.LocalLaplacianRemap(
                        GetPixel(xx + x, yy + y),
                        g0,
                        sigmaR,
                        alpha,
                        beta));
                }
            }
        }

        public void Crop(int x, int y, int w, int h)
        {
            var image = new Image1F(w, h);
        }

        public void CopyTo(Image1F dst, Int32Rect sourceRect, int destinationX, int destinationY)
        {
            CopyTo(dst, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height, destinationX, destinationY);
        }

        public void CopyTo(Image1F dst, Int32Rect sourceRect)
        {
            CopyTo(dst, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height, sourceRect.X, sourceRect.Y);
        }

        /// <summary>
        /// Copies a w x h block from (x, y) here to (dx, dy) in dst and drops any pixel whose
        /// source or destination falls outside its image: x = -2 with dx = 0 skips two columns and
        /// starts writing at dst column 2.
        /// </summary>
        public void CopyTo(Image1F dst, int x, int y, int w, int h, int dx, int dy)
        {
            for (var yy = 0; yy < h; ++yy)
            {
                if (yy + y < 0 || yy + dy < 0)
                {
                    continue;
                }
                else if (yy + y >= Height || yy + dy >= dst.Height)
                {
                    break;
                }

                for (var xx = 0; xx < w; ++xx)
                {
                    if (xx + x < 0 || xx + dx < 0)
                    {
                        continue;
                    }
                    else if (xx + x >= Width || xx + dx >= dst.Width)
                    {
                        break;
                    }

                    dst.SetPixel(xx + dx, yy + dy, GetPixel(xx + x, yy + y));
                }
            }
        }

        public virtual int Width => _width;

        public virtual int Height => _height;

        public Int32Size Size => new Int32Size(Width, Height);

        public int Channels => 1;

        public float[] Pixels => _pixels;

        public int PixelCount => Width * Height;

        public int Stride => Width * 4;

        public int BufferSize => Height * Stride;

        /// <summary>
        /// Accumulates in single precision, so rounding error grows with the pixel count.
        /// </summary>
        public float GetSum()
        {
            var sum = 0.0f;

            for (var i = 0; i < PixelCount; ++i)
            {
                sum += Pixels[i];
            }

            return sum;
        }

        /// <summary>
        /// Only the array's own bounds are checked, so an x past Width reads from the next row.
        /// </summary>
        public virtual float GetPixel(int x, int y)
        {
            return Pixels[x + y * _width];
        }

        /// <summary>
        /// Copies row y into a new Width x 1 image.
        /// </summary>
        public Image1F GetRow(int y)
        {
            var row = new Image1F(Width, 1);
            var index = _width * y;

            for (var i = 0; i < _width; ++i)
            {
                row.Pixels[i] = Pixels[index + i];
            }

            return row;
        }

        public virtual void SetPixel(int x, int y, float pixel)
        {
            Pixels[x + y * _width] = pixel;
        }

        /// <summary>
        /// The result takes image1's size, and image2 must have at least image1's PixelCount
        /// pixels; the same holds for the other three image-by-image operators.
        /// </summary>
        public static Image1F operator +(Image1F image1, Image1F image2)
        {
            var image = new Image1F(image1.Width, image1.Height);
            var i = image1.PixelCount;

            while (i-- > 0)
            {
                image.Pixels[i] = image1.Pixels[i] + image2.Pixels[i];
            }

            return image;
        }

        public static Image1F operator -(Image1F image1, Image1F image2)
        {
            var image = new Image1F(image1.Width, image1.Height);
            var i = image1.PixelCount;

            while (i-- > 0)
            {
                image.Pixels[i] = image1.Pixels[i] - image2.Pixels[i];
            }

            return image;
        }

        public static Image1F operator *(Image1F image1, Image1F image2)
        {
            var image = new Image1F(image1.Width, image1.Height);
            var i = image1.PixelCount;

            while (i-- > 0)
            {
                image.Pixels[i] = image1.Pixels[i] * image2.Pixels[i];
            }

            return image;
        }

        public static Image1F operator /(Image1F image1, Image1F image2)
        {
            var image = new Image1F(image1.Width, image1.Height);
            var i = image1.PixelCount;

            while (i-- > 0)
            {
                // Follows IEEE float rules, so a zero in image2 gives infinity or NaN rather than
                // an exception.
                image.Pixels[i] = image1.Pixels[i] / image2.Pixels[i];
            }

            return image;
        }

        public static Image1F operator +(Image1F image, float scalar)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = image.Pixels[i] + scalar;
            }

            return newimage;
        }

        public static Image1F operator +(float scalar, Image1F image)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = image.Pixels[i] + scalar;
            }

            return newimage;
        }

        public static Image1F operator -(Image1F image, float scalar)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = image.Pixels[i] - scalar;
            }

            return newimage;
        }

        public static Image1F operator -(float scalar, Image1F image)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = scalar - image.Pixels[i];
            }

            return newimage;
        }

        public static Image1F operator *(Image1F image, float scalar)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = image.Pixels[i] * scalar;
            }

            return newimage;
        }

        public static Image1F operator *(float scalar, Image1F image)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = scalar * image.Pixels[i];
            }

            return newimage;
        }

        public static Image1F operator /(Image1F image, float scalar)
        {
            // Computes the reciprocal once and multiplies per pixel; a scalar of 0 makes it
            // infinity, which turns zero pixels into NaN.
            var reciprocalScalar = 1 / scalar;
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = image.Pixels[i] * reciprocalScalar;
            }

            return newimage;
        }

        public static Image1F operator /(float scalar, Image1F image)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = scalar / image.Pixels[i];
            }

            return newimage;
        }

        /// <summary>
        /// Rounds up with Math.Ceiling but keeps float storage: 1.2 gives 2 and -1.2 gives -1.
        /// </summary>
        public static Image1F ToInt(Image1F image)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = (float)Math.Ceiling(image.Pixels[i]);
            }

            return newimage;
        }

        /// <summary>
        /// If min is greater than max every pixel becomes max, because Math.Min is applied last.
        /// </summary>
        public static Image1F Clamp(Image1F image, float min, float max)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var i = image.PixelCount;

            while (i-- > 0)
            {
                newimage.Pixels[i] = Math.Min(Math.Max(image.Pixels[i], min), max);
            }

            return newimage;
        }

        /// <summary>
        /// Needs at least one pixel because the scan starts at Pixels[0]. Minimum and Maximum stay
        /// 0 until this runs and do not follow later pixel changes.
        /// </summary>
        public void ComputeBasicStats()
        {
            _minimum = _maximum = Pixels[0];
            for (int i = 1; i < PixelCount; i++)
            {
                float p = Pixels[i];
                if (p < _minimum) _minimum = p;
                else if (p > _maximum) _maximum = p;
            }
        }

        public float Minimum => _minimum;

        public float Maximum => _maximum;

        /// <summary>
        /// These bounds limit the remapping CopyTo, and a subclass can override them to restrict it
        /// to a sub-area.
        /// </summary>
        protected virtual int Left => 0;

        protected virtual int Top => 0;

        protected virtual int Right => _width;

        protected virtual int Bottom => _height;

        /// <summary>
        /// Runs as two 1-D passes: the horizontal pass stores its result transposed, at (y, x) in a
        /// Height x Width image, and the vertical pass reads it back column by column. Each output
        /// is divided by the sum of the weights inside the image and then multiplied by factor.
        /// Half-widths come from (Length - 1) / 2, so with an even length the last weight is never
        /// used.
        /// </summary>
        public static Image1F Convolve(Image1F image, float[] kernelX, float[] kernelY, float factor = 1)
        {
            var newimage = new Image1F(image.Width, image.Height);
            var tmpimage = new Image1F(image.Height, image.Width);

            int i, x, j, y;
            int hkernelSizeX = (kernelX.Length - 1) / 2;
            int hkernelSizeY = (kernelY.Length - 1) / 2;
            float sum, normal;
            int xj;
            float w;
            float sum2, normal2;
            int yj;

            for (y = 0; y < image.Height; y++)
            {
                for (x = 0; x < image.Width; x++)
                {
                    sum = 0;
                    normal = 0;
                    for (i = -hkernelSizeX; i <= hkernelSizeX; i++)
                    {
                        xj = x + i;
                        // Example: kernel 1, 4, 6, 4, 1 at x = 0 uses only 6, 4 and 1, so normal
                        // is 11 and the edge pixel keeps its level. The first tap past the right
                        // edge ends the loop because the remaining taps lie further right.
                        if (xj < 0)
                        {
                            continue;
                        }
                        else if (xj >= image.Width)
                        {
                            break;
                        }

                        w = kernelX[hkernelSizeX + i];
                        sum += image.GetPixel(xj, y) * w;
                        normal += w;
                    }

                    tmpimage.SetPixel(y, x, sum / normal);
                }
            }

            for (x = 0; x < image.Width; x++)
            {
                for (y = 0; y < image.Height; y++)
                {
                    sum2 = 0;
                    normal2 = 0;
                    for (j = -hkernelSizeY; j <= hkernelSizeY; j++)
                    {
                        yj = y + j;
                        if (yj < 0)
                        {
                            continue;
                        }
                        else if (yj >= image.Height)
                        {
                            break;
                        }

                        w = kernelY[hkernelSizeY + j];
                        sum2 += tmpimage.GetPixel(yj, x) * w;
                        normal2 += w;
                    }

                    // factor is applied after normalization; PyramidUp passes 4 here.
                    newimage.SetPixel(x, y, sum2 * factor / normal2);
                }
            }

            return newimage;
        }

        public static Image1F Gaussian5x5 => _gaussian5x5;
        public static float[] Gaussian5 => _gaussian5;

        /// <summary>
        /// This is the outer product of 1, 4, 6, 4, 1 with itself and sums to 256. The instance is
        /// shared, so writing to its Pixels changes it for every caller.
        /// </summary>
        static Image1F _gaussian5x5 = new Image1F(5, 5, new[]
        {
            1f, 4f, 6f, 4f, 1f,
            4f, 16f, 24f, 16f, 4f,
            6f, 24f, 36f, 24f, 6f,
            4f, 16f, 24f, 16f, 4f,
            1f, 4f, 6f, 4f, 1f,
        });

        static float[] _gaussian5 = new float[] { 1, 4, 6, 4, 1 };

        public static Image1F PyramidDown(Image1F image)
        {
            int x, y, i, j;
            float sum, normal;
            int xj, yj;

            // Rounding up keeps the last sample on an odd edge: width 5 gives 3 outputs, from
            // source columns 0, 2 and 4.
            var halfImage = new Image1F((image.Width + 1) / 2, (image.Height + 1) / 2);
            var kernel = Image1F.Gaussian5x5;
            int ks = (kernel.Width - 1) / 2;

            for (y = 0, j = 0; y < image.Height; y += 2, j++)
            {
                for (x = 0, i = 0; x < image.Width; x += 2, i++)
                {
                    sum = normal = 0;
                    for (yj = -ks; yj <= ks; yj++)
                    {
                        var yyj = y + yj;
                        if (yyj < 0)
                        {
                            continue;
                        }
                        else if (yyj >= image.Height)
                        {
                            break;
                        }

                        for (xj = -ks; xj <= ks; xj++)
                        {
                            var xxj = x + xj;
                            if (xxj < 0)
                            {
                                continue;
                            }
                            else if (xxj >= image.Width)
                            {
                                break;
                            }

                            var w = kernel.GetPixel(xj + ks, yj + ks);
                            sum += image.GetPixel(xxj, yyj) * w;
                            normal += w;
                        }
                    }

                    // i and j count output pixels while x and y step through the source by 2.
                    halfImage.Pixels[j * halfImage.Width + i] = sum / normal;
                }
            }

            return halfImage;
        }

        public static Image1F PyramidUp(Image1F image)
        {
            return PyramidUp(image, new Int32Size(image.Width * 2, image.Height * 2));
        }

        /// <summary>
        /// Places each source pixel at even coordinates of a zero-filled image and then blurs it.
        /// destinationSize must be at least 2 * Width - 1 by 2 * Height - 1 so every placed pixel
        /// lands inside, which lets an odd size such as 5 match a level that PyramidDown halved to
        /// 3.
        /// </summary>
        public static Image1F PyramidUp(Image1F image, Int32Size destinationSize)
        {
            var twiceImage = new Image1F(destinationSize.Width, destinationSize.Height);

            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    twiceImage.SetPixel(j * 2, i * 2, image.GetPixel(j, i));
                }
            }

            var gauss5x5 = new float[] { 1, 4, 6, 4, 1 };
            // Away from edges each 1-D pass finds non-zero pixels under only half of the 16 weight
            // (1 + 6 + 1, or 4 + 4), so the two passes lose a factor of 2 each and the 4 makes up
            // for it.
            return Image1F.Convolve(twiceImage, gauss5x5, gauss5x5, 4);
        }

        /// <summary>
        /// Samples every second source position inside sourceRect with the same 5x5 weights and
        /// edge renormalization as the whole-image PyramidDown, and writes each result to (j / 2, i
        /// / 2) of destination. With an even sourceRect X and Y the samples fall on the same grid
        /// as the whole-image version.
        /// </summary>
        public static void PyramidDown(Image1F source, Image1F destination, Int32Rect sourceRect)
        {
            int i, j, ii, jj, xj, yj, k0;
            float sum, normal;
            Image1F kernel = Image1F.Gaussian5x5;

            k0 = (kernel.Width - 1) / 2;
            int right, bottom;
            right = sourceRect.Right();
            bottom = sourceRect.Bottom();
            for (i = sourceRect.Y; i < bottom; i += 2)
            {
                if (i < 0)
                {
                    continue;
                }
                else if (i >= destination.Height)
                {
                    break;
                }

                for (j = sourceRect.X; j < right; j += 2)
                {
                    if (j < 0)
                    {
                        continue;
                    }
                    else if (j >= destination.Width)
                    {
                        break;
                    }

                    sum = normal = 0;
                    for (yj = -k0; yj <= k0; yj++)
                    {
                        jj = i + yj;
                        if (jj < 0)
                        {
                            continue;
                        }
                        else if (jj >= source.Height)
                        {
                            break;
                        }

                        for (xj = -k0; xj <= k0; xj++)
                        {
                            ii = j + xj;
                            if (ii < 0)
                            {
                                continue;
                            }
                            else if (ii >= source.Width)
                            {
                                break;
                            }

                            var w = kernel.GetPixel(xj + k0, yj + k0);
                            sum += source.GetPixel(ii, jj) * w;
                            normal += w;
                        }
                    }

                    destination.SetPixel(j / 2, i / 2, sum / normal);
                }
            }
        }

        /// <summary>
        /// Only taps on even positions hold a source pixel, but normal sums all weights inside the
        /// destination, so the factor 4 restores the level away from edges.
        /// </summary>
        public static void PyramidUp(Image1F source, Image1F destination, Int32Rect destinationRect)
        {
            int i, j, ii, jj, xj, yj, k0;
            float sum, normal;
            Image1F kernel;

            var right = destinationRect.Right();
            var bottom = destinationRect.Bottom();
            kernel = Image1F.Gaussian5x5;
            k0 = (kernel.Width - 1) / 2;
            // Each destination pixel in destinationRect is computed straight from the source
            // without building a zero-filled image: taps at odd ii or jj add their weight to
            // normal but nothing to sum. That gives the same weights and normalization as the
            // whole-image PyramidUp for a destination of the same size.
            for (i = destinationRect.Y; i < bottom; i++)
            {
                for (j = destinationRect.X; j < right; j++)
                {
                    sum = 0;
                    normal = 0;
                    for (yj = -k0; yj <= k0; ++yj)
                    {
                        jj = i + yj;
                        if (jj < 0)
                        {
                            continue;
                        }
                        else if (jj >= destination.Height)
                        {
                            break;
                        }
                        // Row parity does not change inside the column loop, so it is worked out
                        // once per tap row.
                        var yy = (jj & 1) == 0;

                        for (xj = -k0; xj <= k0; ++xj)
                        {
                            ii = j + xj;
                            if (ii < 0)
                            {
                                continue;
                            }
                            else if (ii >= destination.Width)
                            {
                                break;
                            }

                            var w = kernel.GetPixel(xj + k0, yj + k0);

                            if (yy && (ii & 1) == 0)
                            {
                                // ii / 2 and jj / 2 need a source of at least (destination.Width +
                                // 1) / 2 by (destination.Height + 1) / 2 pixels.
                                sum += source.GetPixel(ii / 2, jj / 2) * w;
                            }

                            normal += w;
                        }
                    }

                    destination.SetPixel(j, i, sum * 4 / normal);
                }
            }
        }
    }
}
