/*
 * Produces a rotated view of a chained source bitmap by inverse mapping. The constructor builds a
 * rotation about the source centre, can widen the reported size to the rotated bounds, moves those
 * bounds to the origin and inverts the result. CopyPixelsCore sends each requested output pixel
 * back through that inverse and blends four source pixels bilinearly. CopyPixelsCore2 rotates
 * instead by a horizontal, a vertical and a second horizontal shear, through two temporary buffers
 * and the two Shear overloads. Both paths read the source's raw memory as 4-byte pixels.
 */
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
        /// <summary>
        /// Radians are read only by the shear path; the constructor's angle is in degrees, as
        /// RotateTransform expects.
        /// </summary>
        private double _angleRadians;
        /// <summary>
        /// Single-precision copies of the inverse matrix entries, set beside _reverseMatrix.
        /// </summary>
        private float _reverseMatrixM11;
        private float _reverseMatrixM12;
        private float _reverseMatrixM21;
        private float _reverseMatrixM22;
        private float _reverseMatrixOffsetX;
        private float _reverseMatrixOffsetY;
        /// <summary>
        /// Maps output pixel coordinates back to source coordinates; fixed once in the constructor.
        /// </summary>
        private Matrix _reverseMatrix;
        private int _transformPixelWidth;
        private int _transformPixelHeight;

        public RotatedBitmap(BitmapSource source, double angle, bool canResize = true):
            base(source)
        {
            _angleRadians = angle.ToRadians();
            
            // Rotates about the source centre, so with canResize false the picture turns in place.
            var rotation = new RotateTransform(angle, source.PixelWidth * 0.5, source.PixelHeight * 0.5);
            double minX = 0, minY = 0;
            Matrix matrix;

            // For example, a 100×50 source turned 90 degrees has bounds of about 50×100, starting
            // near x=25, y=−25.
            if (canResize)
            {
                var bounds = rotation.TransformBounds(new Rect(0, 0, source.PixelWidth, source.PixelHeight));
                var pixelBounds = bounds.AsInt32RectRoundOut();

                _transformPixelWidth = pixelBounds.Width;
                _transformPixelHeight = pixelBounds.Height;

                // The bounds' top-left corner, later moved to the origin so no output pixel has a
                // negative coordinate.
                minX = bounds.X;
                minY = bounds.Y;
            }
            else
            {
                // The size stays that of the source, so rotated corners beyond it are cut off.
                _transformPixelWidth = source.PixelWidth;
                _transformPixelHeight = source.PixelHeight;
            }

            matrix = rotation.Value;
            // Translate appends, so the shift follows the rotation and acts in output space.
            matrix.Translate(-minX, -minY);

            // Inverting lets each output pixel look up its source position, which leaves no
            // unfilled output pixels.
            matrix.Invert();
            
            _reverseMatrix = matrix;
            _reverseMatrixM11 = (float) matrix.M11;
            _reverseMatrixM21 = (float) matrix.M21;
            _reverseMatrixM12 = (float) matrix.M12;
            _reverseMatrixM22 = (float) matrix.M22;
            _reverseMatrixOffsetX = (float) matrix.OffsetX;
            _reverseMatrixOffsetY = (float) matrix.OffsetY;
        }

        public new RotatedBitmap Clone()
        {
            // The cast expects the base clone to yield a RotatedBitmap.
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
                // The size chosen in the constructor, which may differ from the source's.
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

        /// <summary>
        /// Fields are laid out B, G, R, A, matching 32-bit BGRA memory, so raw pointers are cast
        /// straight to Pixel.
        /// </summary>
        private struct Pixel
        {
            public Pixel(byte r, byte g, byte b, byte a)
            {
                this.R = r;
                this.G = g;
                this.B = b;
                this.A = a;
            }

            /// <summary>
            /// Casting keeps only the low 8 bits of each int.
            /// </summary>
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
        /// Moves one row right by dy whole pixels plus a fraction, offset: each pixel gives that
        /// fraction of itself to its right neighbour.
        /// </summary>
        unsafe private void Shear(IntPtr source, IntPtr destination, int sourceY1, int dy, double offset, int width)
        {
            var bi = (Pixel*)destination;
            var bj = (Pixel*)source;

            // Pixels before the shifted row start are cleared.
            for (int y = 0; y < dy; y++)
            {
                bi[y] = Pixel.Zero;
            }

            var r = Pixel.Zero;

            for (int x = 0; x < width; x++)
            {
                var qq = bj[x];
                var f1 = new Pixel((byte)(qq.R * offset), (byte)(qq.G * offset), (byte)(qq.B * offset), (byte)(qq.A * offset));
                // The pixel keeps what it did not give away and gains the previous pixel's share,
                // r. With offset 0.25, R=200 and r.R=40: f1.R=50, so 200−50+40=190.
                qq = new Pixel(qq.R - (f1.R - r.R), qq.G - (f1.G - r.G), qq.B - (f1.B - r.B), qq.A - (f1.A - r.A));

                // Targets outside this bitmap's PixelWidth are dropped.
                if (x + dy >= 0 && x + dy < this.PixelWidth)
                {
                    bi[x + dy] = qq;
                }
                r = f1;
            }
        }

        /// <summary>
        /// The column form of the row Shear above, stepping by stride instead of by pixel.
        /// </summary>
        unsafe private void Shear(IntPtr source, int sourceStride, IntPtr destination, int destinationStride, int y1, int dy, double offset)
        {
            for (int y = 0; y < dy; y++)
            {
                *(Pixel*)(destination + y * destinationStride) = Pixel.Zero;
            }

            var r = Pixel.Zero;

            // Walks the source's height and keeps only targets inside this bitmap's PixelHeight.
            for (int y = 0; y < Source.PixelHeight; y++)
            {
                var qq = *(Pixel*)(source + y * sourceStride);
                var f1 = new Pixel((byte)(qq.R * offset), (byte)(qq.G * offset), (byte)(qq.B * offset), (byte)(qq.A * offset));
                qq = new Pixel(qq.R - (f1.R - r.R), qq.G - (f1.G - r.G), qq.B - (f1.B - r.B), qq.A - (f1.A - r.A));

                if (y + dy >= 0 && y + dy < this.PixelHeight)
                {
                    *(Pixel*)(destination + (y + dy) * destinationStride) = qq;
                }
                r = f1;
            }
        }

        /// <summary>
        /// sourceRect is in output coordinates; each covered pixel is found in the source by the
        /// inverse matrix.
        /// </summary>
        unsafe protected override void CopyPixelsCore(
            Int32Rect sourceRect,
            IntPtr buffer,
            int bufferSize,
            int stride)
        {
            float srcX, fracX, srcY, fracY;
            // The source must be a WriteableBitmap or a BufferedBitmap; anything else makes the
            // cast throw.
            var source = this.Source is WriteableBitmap ? ((WriteableBitmap)this.Source).BackBuffer : ((BufferedBitmap)this.Source).Buffer;
            var sourceStride = this.Source is WriteableBitmap ? ((WriteableBitmap)this.Source).BackBufferStride : ((BufferedBitmap)this.Source).Stride;

            var sourceRight = sourceRect.X + sourceRect.Width;
            var sourceBottom = sourceRect.Y + sourceRect.Height;

            var sourceBitmap = Source;
            var width = sourceBitmap.PixelWidth;
            var height = sourceBitmap.PixelHeight;

            // iy counts buffer rows from 0 while y walks the output coordinates of the rectangle.
            for (int y = sourceRect.Y, iy = 0; y < sourceBottom; y++, iy++)
            {
                var bufferPixelPointer = (Pixel*)(buffer + iy * stride);

                for (int x = sourceRect.X; x < sourceRight; x++)
                {

                    var newPos = _reverseMatrix.Transform(new Point(x, y));

                    srcX = (float) newPos.X;
                    srcY = (float) newPos.Y;

                    // Positions outside the source skip the pixel, leaving whatever the buffer
                    // already held.
                    if (srcX >= 0 && srcX < width && srcY >= 0 && srcY < height)
                    {
                        // Ceiling is clamped to the last column or row, so near the edge a
                        // neighbour repeats; at whole coordinates Ceiling equals Floor and the
                        // weight is zero anyway.
                        var topLeft = (Pixel*) (source + (int) Math.Floor(srcX)*4 + (int) Math.Floor(srcY)*sourceStride);
                        var topRight = (Pixel*) (source + Math.Min((int) Math.Ceiling(srcX), width - 1)*4 + (int) Math.Floor(srcY)*sourceStride);
                        var bottomLeft = (Pixel*) (source + (int) Math.Floor(srcX)*4 + Math.Min((int) Math.Ceiling(srcY), height - 1)*sourceStride);
                        var bottomRight = (Pixel*) (source + Math.Min((int) Math.Ceiling(srcX), width - 1)*4 + Math.Min((int) Math.Ceiling(srcY), height - 1)*sourceStride);

                        // Truncation equals floor here because srcX and srcY are already known
                        // to be non-negative. For example, 3.25 gives a weight of 0.25 toward the
                        // right neighbour.
                        fracX = srcX - (int) srcX;
                        fracY = srcY - (int) srcY;

                        // For example, with fracX 0.25 and fracY 0.5, top reds 100 and 200 give
                        // 125, bottom reds 0 and 40 give 10, and red is 67.5, stored as 68.
                        var topR = (*topLeft).R*(1d - fracX) + (*topRight).R*fracX;
                        var bottomR = (float) ((*bottomLeft).R*(1d - fracX) + (*bottomRight).R*fracX);
                        var weightTopR = 1d - fracY;
                        var red = (float) (topR*weightTopR + bottomR*fracY);

                        var topG = (*topLeft).G*(1d - fracX) + (*topRight).G*fracX;
                        var bottomG = (float) ((*bottomLeft).G*(1d - fracX) + (*bottomRight).G*fracX);
                        var weightTopG = 1d - fracY;
                        var green = (float) (topG*weightTopG + bottomG*fracY);

                        var topB = (*topLeft).B*(1d - fracX) + (*topRight).B*fracX;
                        var bottomB = (float) ((*bottomLeft).B*(1d - fracX) + (*bottomRight).B*fracX);
                        var weightTopB = 1d - fracY;
                        var blue = (float) (topB*weightTopB + bottomB*fracY);

                        var topA = (*topLeft).A*(1d - fracX) + (*topRight).A*fracX;
                        var bottomA = (float) ((*bottomLeft).A*(1d - fracX) + (*bottomRight).A*fracX);
                        var weightTopA = 1d - fracY;
                        var alpha = (float) (topA*weightTopA + bottomA*fracY);

                        *bufferPixelPointer++ = new Pixel((byte) (red + 0.5), (byte) (green + 0.5), (byte) (blue + 0.5), (byte) (alpha + 0.5));
                    }
                    else
                    {
                        // Still advances, so later pixels in the row keep their places.
                        bufferPixelPointer++;
                    }

                }
            }
        }

        /// <summary>
        /// Rotates the whole source into buffer by three shears using tan(θ/2) and sin θ, with no
        /// inverse matrix.
        /// </summary>
        protected void CopyPixelsCore2(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            double sinAngle;
            int row;
            double tanHalfAngle;
            int column;
            int outputRow;
            var writeableSource = this.Source as WriteableBitmap;
            var source = writeableSource != null ? writeableSource.BackBuffer : ((BufferedBitmap)this.Source).Buffer;
            var backBufferStride = writeableSource != null ? writeableSource.BackBufferStride : ((BufferedBitmap)this.Source).Stride;

            tanHalfAngle = Math.Tan(_angleRadians / 2);
            sinAngle = Math.Sin(_angleRadians);

            // The first shear moves each row by up to h·|tan(θ/2)| pixels; a 200×100 source at 90
            // degrees becomes 300 wide.
            var shearedWidth = this.Source.PixelWidth + (int)(this.Source.PixelHeight * Math.Abs(tanHalfAngle));
            var sourcePixelHeight = this.Source.PixelHeight;

            var rowShearBuffer = new Calretec.Imaging.Memory.BitmapBuffer(shearedWidth, sourcePixelHeight, 4, 8);

            for (row = 0; row < sourcePixelHeight; row++)
            {
                // For a negative tangent rows are counted from the bottom, so shifts stay
                // non-negative. With h=100 and tan=−0.2, row 0 shifts 19.9 (19 whole, 0.9
                // fraction) and row 99 shifts 0.1.
                var rowShift = tanHalfAngle < 0 ? (row - sourcePixelHeight + 0.5) * tanHalfAngle : (row + 0.5) * tanHalfAngle;
                var wholeRowShift = (int)Math.Floor((rowShift));
                Shear(source + row * backBufferStride, (rowShearBuffer.Buffer + row * rowShearBuffer.Stride), row, wholeRowShift, rowShift - wholeRowShift, this.Source.PixelWidth);
            }

            // The height after the vertical shear is w·|sin θ| + h·|cos θ|, plus 1 for rounding.
            var shearedHeight = (int)(this.Source.PixelWidth * Math.Abs(sinAngle) + this.Source.PixelHeight * Math.Abs(Math.Cos(_angleRadians))) + 1;

            var columnShearBuffer = new Calretec.Imaging.Memory.BitmapBuffer(shearedWidth, shearedHeight, 4, 8);

            // Starting shift for column 0; it changes by sin θ per column, so each column moves
            // proportionally to its index.
            var columnShift = sinAngle <= 0 ? -sinAngle * (this.Source.PixelWidth - shearedWidth) : (this.Source.PixelWidth - 1) * sinAngle;

            for (column = 0; column < shearedWidth; column++)
            {
                var wholeColumnShift = (int)Math.Floor(columnShift);
                Shear(rowShearBuffer.Buffer + 4 * column, rowShearBuffer.Stride, columnShearBuffer.Buffer + 4 * column, columnShearBuffer.Stride, column, wholeColumnShift, columnShift - wholeColumnShift);
                columnShift -= sinAngle;
            }

            // The row buffer is only read by the column shear, so it is released once that
            // finishes.
            rowShearBuffer.Dispose();

            // The last shear moves each output row by tan(θ/2) more than the one above, from a
            // start set by the sign of sin θ.
            var outputRowShift = sinAngle < 0 ? tanHalfAngle * ((this.Source.PixelWidth - 1) * -sinAngle + (1 - shearedHeight)) : (this.Source.PixelWidth - 1) * sinAngle * -tanHalfAngle;

            for (outputRow = 0; outputRow < shearedHeight; outputRow++)
            {
                var wholeOutputRowShift = (int)System.Math.Floor((outputRowShift));
                // Writes straight into the caller's buffer, one row per stride, shearedHeight rows
                // of shearedWidth pixels.
                Shear(columnShearBuffer.Buffer + outputRow * columnShearBuffer.Stride, buffer + stride * outputRow, outputRow, wholeOutputRowShift, outputRowShift - wholeOutputRowShift, shearedWidth);
                outputRowShift += tanHalfAngle;
            }

            columnShearBuffer.Dispose();
        }
    }
}
