using System;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Imaging.BitmapSources
{
    public class RotatedBitmap:
        ChainedBitmap
    {
        private double _cosValue2;
        private float _reverseMatrixM11;
        private float _reverseMatrixM12;
        private float _reverseMatrixM21;
        private float _reverseMatrixM22;
        private float _reverseMatrixOffsetX;
        private float _reverseMatrixOffsetY;
        private Matrix _reverseMatrix;
        private int _transformPixelWidth;
        private int _transformPixelHeight;

        public RotatedBitmap(BitmapSource source, double angle, bool canResize = true):
            base(source)
        {
            // Stored in radians for the shear path, which needs tan(θ/2) and sin(θ).
            _cosValue2 = angle.ToRadians();
            
            var rotation = new RotateTransform(angle, source.PixelWidth * 0.5, source.PixelHeight * 0.5);
            double minX = 0, minY = 0;
            Matrix matrix;

            if (canResize)
            {
                // The rotated bounds may start at negative coordinates, so the translation below
                // moves them to the origin. For example, rotating 100x50 by 90° about its centre
                // gives bounds (25,-25,50,100).
                var bounds = rotation.TransformBounds(new Rect(0, 0, source.PixelWidth, source.PixelHeight));
                var int32 = bounds.AsInt32RectRoundOut();

                _transformPixelWidth = int32.Width;
                _transformPixelHeight = int32.Height;

                minX = bounds.X;
                minY = bounds.Y;
            }
            else
            {
                _transformPixelWidth = source.PixelWidth;
                _transformPixelHeight = source.PixelHeight;
            }

            // The rotation is moved into the output frame first and only then inverted, so the
            // stored matrix maps output pixels back to source pixels.
            matrix = rotation.Value;
            matrix.Translate(-minX, -minY);

            // A pure rotation plus translation always has an inverse, so this call cannot fail on
            // a singular matrix.
            matrix.Invert();
            
            _reverseMatrix = matrix;
            // Float copies of the inverse matrix are kept next to the Matrix; CopyPixelsCore uses
            // only the Matrix.
            _reverseMatrixM11 = (float) matrix.M11;
            _reverseMatrixM21 = (float) matrix.M21;
            _reverseMatrixM12 = (float) matrix.M12;
            _reverseMatrixM22 = (float) matrix.M22;
            _reverseMatrixOffsetX = (float) matrix.OffsetX;
            _reverseMatrixOffsetY = (float) matrix.OffsetY;
        }

        public new RotatedBitmap Clone()
        {
            return (RotatedBitmap)base.Clone();
        }
        public new RotatedBitmap CloneCurrentValue()
        {
            return (RotatedBitmap)base.CloneCurrentValue();
        }

        public override int PixelWidth
        {
            get
            {
                return _transformPixelWidth;
            }
        }

        public override int PixelHeight
        {
            get
            {
                return _transformPixelHeight;
            }
        }

        private struct Pixel
        {
            public Pixel(byte r, byte g, byte b, byte a)
            {
                this.R = r;
                this.G = g;
                this.B = b;
                this.A = a;
            }

            public Pixel(int r, int g, int b, int a)
            {
                this.R = (byte)r;
                this.G = (byte)g;
                this.B = (byte)b;
                this.A = (byte)a;
            }

            private static readonly Pixel _zero = new Pixel(0, 0, 0, 0);

            public static Pixel Zero
            {
                get
                {
                    return _zero;
                }
            }

            public byte B;
            public byte G;
            public byte R;
            public byte A;
        }

        /// <summary>
        /// Shifts one row by an integer dy plus a fractional offset. The fraction of each pixel
        /// carried into the next one (r) keeps the total intensity of the row.
        /// </summary>
        unsafe private void Shear(IntPtr source, IntPtr source3, int sourceY1, int dy, double offset, int width)
        {
            var bi = (Pixel*)source3;
            var bj = (Pixel*)source;

            for (int y = 0; y < dy; y++)
            {
                bi[y] = Pixel.Zero;
            }

            var r = Pixel.Zero;

            for (int x = 0; x < width; x++)
            {
                var qq = bj[x];
                var f1 = new Pixel((byte)(qq.R * offset), (byte)(qq.G * offset), (byte)(qq.B * offset), (byte)(qq.A * offset));
                // The pixel keeps its value minus the part handed to the next pixel, plus the part
                // received from the previous one.
                qq = new Pixel(qq.R - (f1.R - r.R), qq.G - (f1.G - r.G), qq.B - (f1.B - r.B), qq.A - (f1.A - r.A));

                // Writes that land outside the output width are dropped, so pixels sheared off
                // either side are lost.
                if (x + dy >= 0 && x + dy < this.PixelWidth)
                {
                    bi[x + dy] = qq;
                }
                r = f1;
            }
        }

        /// <summary>
        /// The column form of the same shear, stepping by stride through a vertical line of pixels.
        /// </summary>
        unsafe private void Shear(IntPtr source, int sourceStride, IntPtr source2, int source2Stride, int y1, int dy, double offset)
        {
            for (int y = 0; y < dy; y++)
            {
                *(Pixel*)(source2 + y * source2Stride) = Pixel.Zero;
            }

            var r = Pixel.Zero;

            for (int y = 0; y < Source.PixelHeight; y++)
            {
                var qq = *(Pixel*)(source + y * sourceStride);
                var f1 = new Pixel((byte)(qq.R * offset), (byte)(qq.G * offset), (byte)(qq.B * offset), (byte)(qq.A * offset));
                qq = new Pixel(qq.R - (f1.R - r.R), qq.G - (f1.G - r.G), qq.B - (f1.B - r.B), qq.A - (f1.A - r.A));

                if (y + dy >= 0 && y + dy < this.PixelHeight)
                {
                    *(Pixel*)(source2 + (y + dy) * source2Stride) = qq;
                }
                r = f1;
            }
        }

        unsafe protected override void CopyPixelsCore(
            Int32Rect sourceRect,
            IntPtr buffer,
            int bufferSize,
            int stride)
        {
            float value2, value3, value4, value5;
            // Only WriteableBitmap and BufferedBitmap sources are read; any other source type
            // fails on the cast.
            var source = this.Source is WriteableBitmap ? ((WriteableBitmap)this.Source).BackBuffer : ((BufferedBitmap)this.Source).Buffer;
            var sourceStride = this.Source is WriteableBitmap ? ((WriteableBitmap)this.Source).BackBufferStride : ((BufferedBitmap)this.Source).Stride;

            var sourceRight = sourceRect.X + sourceRect.Width;
            var sourceBottom = sourceRect.Y + sourceRect.Height;

            var source2 = Source;
            var width = source2.PixelWidth;
            var height = source2.PixelHeight;

            for (int y = sourceRect.Y, iy = 0; y < sourceBottom; y++, iy++)
            {
                var bufferPixelPointer = (Pixel*)(buffer + iy * stride);

                for (int x = sourceRect.X; x < sourceRight; x++)
                {

                    // The pixel centre isn't added before mapping back, so output (x, y) samples
                    // the source at its own top-left corner under the inverse rotation.
                    var newPos = _reverseMatrix.Transform(new Point(x, y));

                    value2 = (float) newPos.X;
                    value4 = (float) newPos.Y;

                    // Points that map outside the source are skipped without writing, so those
                    // buffer bytes keep whatever the caller put there; the pointer still advances
                    // so columns stay aligned.
                    if (value2 >= 0 && value2 < width && value4 >= 0 && value4 < height)
                    {
                        // Each pixel is taken as 4 bytes, so the source must be a 32-bit format;
                        // the stride handles row padding.
                        var pointer = (Pixel*) (source + (int) Math.Floor(value2)*4 + (int) Math.Floor(value4)*sourceStride);
                        // Ceiling is clamped to the last column and row, so on the right and
                        // bottom edges the four taps fold onto the edge pixels instead of reading
                        // past the buffer.
                        var pointer2 = (Pixel*) (source + Math.Min((int) Math.Ceiling(value2), width - 1)*4 + (int) Math.Floor(value4)*sourceStride);
                        var pointer3 = (Pixel*) (source + (int) Math.Floor(value2)*4 + Math.Min((int) Math.Ceiling(value4), height - 1)*sourceStride);
                        var pointer4 = (Pixel*) (source + Math.Min((int) Math.Ceiling(value2), width - 1)*4 + Math.Min((int) Math.Ceiling(value4), height - 1)*sourceStride);

                        // Truncation equals floor here because value2 and value4 are already known
                        // to be non-negative. For example, 3.25 gives a weight of 0.25 toward the
                        // right neighbour.
                        value3 = value2 - (int) value2;
                        value5 = value4 - (int) value4;

                        // Each channel is blended along x on the top and bottom rows, then along
                        // y; adding 0.5 before the byte cast rounds to the nearest value.
                        var value6 = (*pointer).R*(1d - value3) + (*pointer2).R*value3;
                        var value7 = (float) ((*pointer3).R*(1d - value3) + (*pointer4).R*value3);
                        var value8 = 1d - value5;
                        var num4 = (float) (value6*value8 + value7*value5);

                        var value6_1 = (*pointer).G*(1d - value3) + (*pointer2).G*value3;
                        var value7_1 = (float) ((*pointer3).G*(1d - value3) + (*pointer4).G*value3);
                        var value8_1 = 1d - value5;
                        var num4_1 = (float) (value6_1*value8_1 + value7_1*value5);

                        var value6_2 = (*pointer).B*(1d - value3) + (*pointer2).B*value3;
                        var value7_2 = (float) ((*pointer3).B*(1d - value3) + (*pointer4).B*value3);
                        var value8_2 = 1d - value5;
                        var num4_2 = (float) (value6_2*value8_2 + value7_2*value5);

                        var value6_3 = (*pointer).A*(1d - value3) + (*pointer2).A*value3;
                        var value7_3 = (float) ((*pointer3).A*(1d - value3) + (*pointer4).A*value3);
                        var value8_3 = 1d - value5;
                        var num4_3 = (float) (value6_3*value8_3 + value7_3*value5);

                        *bufferPixelPointer++ = new Pixel((byte) (num4 + 0.5), (byte) (num4_1 + 0.5), (byte) (num4_2 + 0.5), (byte) (num4_3 + 0.5));
                    }
                    else
                    {
                        bufferPixelPointer++;
                    }

                }
            }
        }

        /// <summary>
        /// Rotates by the three shears x, y, x using tan(θ/2), sin(θ), tan(θ/2), each applied row
        /// by row or column by column into a new buffer.
        /// </summary>
        protected void CopyPixelsCore2(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            double num4;
            int num5;
            double num6;
            int num7;
            int num8;
            var bitmap3 = this.Source as WriteableBitmap;
            var source = bitmap3 != null ? bitmap3.BackBuffer : ((BufferedBitmap)this.Source).Buffer;
            var backBufferStride = bitmap3 != null ? bitmap3.BackBufferStride : ((BufferedBitmap)this.Source).Stride;
            var source2PixelHeight = this.Source.PixelHeight;

            num6 = Math.Tan(_cosValue2 / 2);
            num4 = Math.Sin(_cosValue2);

            // The first shear widens each row by at most height·|tan(θ/2)|.
            var num9 = this.Source.PixelWidth + (int)(this.Source.PixelHeight * Math.Abs(num6));
            var sourcePixelHeight = this.Source.PixelHeight;

            var source5 = new Calretec.Imaging.Memory.BitmapBuffer(num9, sourcePixelHeight, 4, 8);

            for (num5 = 0; num5 < source2PixelHeight; num5++)
            {
                // For negative angles, counting rows from the bottom keeps every shift
                // non-negative.
                var num13 = num6 < 0 ? (num5 - sourcePixelHeight + 0.5) * num6 : (num5 + 0.5) * num6;
                var num14 = (int)Math.Floor((num13));
                Shear(source + num5 * backBufferStride, (source5.Buffer + num5 * source5.Stride), num5, num14, num13 - num14, this.Source.PixelWidth);
            }

            var num10 = num9;
            // The height after the vertical shear is w·|sin θ| + h·|cos θ|, plus 1 for rounding.
            var num11 = (int)(this.Source.PixelWidth * Math.Abs(num4) + this.Source.PixelHeight * Math.Abs(Math.Cos(_cosValue2))) + 1;

            var source3 = new Calretec.Imaging.Memory.BitmapBuffer(num10, num11, 4, 8);

            var num12 = num4 <= 0 ? -num4 * (this.Source.PixelWidth - num10) : (this.Source.PixelWidth - 1) * num4;

            for (num7 = 0; num7 < num10; num7++)
            {
                var num15 = (int)Math.Floor(num12);
                Shear(source5.Buffer + 4 * num7, source5.Stride, source3.Buffer + 4 * num7, source3.Stride, num7, num15, num12 - num15);
                num12 -= num4;
            }

            // The intermediate buffer is released once the vertical pass has read it.
            source5.Dispose();

            var num20 = num11;
            var num21 = num4 < 0 ? num6 * ((this.Source.PixelWidth - 1) * -num4 + (1 - num20)) : (this.Source.PixelWidth - 1) * num4 * -num6;

            for (num8 = 0; num8 < num20; num8++)
            {
                var num22 = (int)System.Math.Floor((num21));
                Shear(source3.Buffer + num8 * source3.Stride, buffer + stride * num8, num8, num22, num21 - num22, num10);
                num21 += num6;
            }

            source3.Dispose();
        }
    }
}
