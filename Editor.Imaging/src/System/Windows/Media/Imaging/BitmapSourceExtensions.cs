/*
 * Extends WPF bitmaps with raw pixel access, rectangle writes, lookup-table blending, per-channel
 * extraction and injection, IPP-backed format conversion, histograms, alpha trimming,
 * connected-component labeling and saving to image files. Writers into a WriteableBitmap follow
 * one pattern: Lock, locate the target byte with OffsetTo or BackBufferAt, write into BackBuffer,
 * AddDirtyRect over the touched area, then Unlock. Row-oriented code reads one scanline at a time,
 * either through CopyPixels with a one-row rectangle or through ForEachRow, which hands each row
 * to a callback and can write it back. The static constructor resolves private WPF members once by
 * reflection, and SafeHandle, ChannelCount and LockCount read them. CoerceCoords clips a copy
 * rectangle before WritePixelsSafe and WriteChannelSafe touch memory.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Calretec.Imaging;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Helpers;
using Calretec.Imaging.Memory;
using System.IO;
using System.Runtime.InteropServices;

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Defines the <see cref="System.Windows.Media.Imaging.BitmapSource"/> extension methods.
    /// </summary>
    public static partial class BitmapSourceExtensions
    {
        #region fields & constructors

        private static AlignedMemoryBuffer alignedBuffer = new AlignedMemoryBuffer(4, 4, 16, 16, 1, 1);
        /// <summary>
        /// Private WPF field holding the bitmap's native source handle; SafeHandle() reads it and
        /// casts the value to SafeHandle. If GetField finds no such field this stays null, and
        /// every SafeHandle() call then throws NullReferenceException.
        /// </summary>
        private static readonly FieldInfo sourceHandleField;
        /// <summary>
        /// Private WPF method that ChannelCount invokes with no arguments and whose boxed result it
        /// unboxes to int.
        /// </summary>
        private static readonly MethodInfo colorContextsMethod;
        /// <summary>
        /// Private WriteableBitmap field that LockCount reads and unboxes as uint.
        /// </summary>
        private static readonly FieldInfo lockCountField;

        /// <summary>
        /// Runs once before the class is first used, so the three reflection lookups are paid for a
        /// single time and shared by every later call. They depend on private member names; when a
        /// name is not declared, GetField or GetMethod returns null here and the failure only shows
        /// up in the member that uses it.
        /// </summary>
        static BitmapSourceExtensions()
        {
            Type type = typeof(BitmapSource);
            sourceHandleField = type.GetField("_sourceHandle", BindingFlags.Instance | BindingFlags.NonPublic);
            colorContextsMethod = type.GetMethod("GetColorContextsInternal", BindingFlags.Instance | BindingFlags.NonPublic);
            lockCountField = typeof(WriteableBitmap).GetField("_lockCount", BindingFlags.Instance | BindingFlags.NonPublic);
        }

        #endregion

        #region metods

        /// <summary>
        /// Gets an array of image data.
        /// </summary>
        /// <param name="bitmapSource">The bitmap source.</param>
        /// <param name="sourceRect">Specifies the rectangle dimensions of sourceBuffer to copy. Specify <see cref="System.Windows.Int32Rect.Empty"/> to copy the entire source bitmap.</param>
        /// <param name="stride">The stride.</param>
        /// <returns>An array of image data.</returns>
        /// <summary>
        /// The raw bytes of one pixel (up to 16), in the bitmap's own format.
        /// </summary>
        public static unsafe Pixel128 GetPixel(this BitmapSource bitmapSource, int x, int y)
        {
            // Zero-initialised so the bytes beyond the format's own pixel size stay 0; a Bgra32
            // bitmap fills the first 4 of the 16 bytes and the other 12 remain zero.
            Pixel128 pixel = default;
            // A 1x1 rectangle at (x, y) is copied straight into the local struct, with 16 passed
            // as both buffer size and stride, so formats wider than 16 bytes per pixel do not fit
            // this buffer.
            bitmapSource.CopyPixels(new Int32Rect(x, y, 1, 1), (IntPtr)(&pixel), sizeof(Pixel128), sizeof(Pixel128));
            return pixel;
        }

        /// <summary>
        /// Returns the pixels of sourceRect as a byte array whose rows are stride bytes apart, with
        /// index 0 holding the rectangle's top-left pixel.
        /// </summary>
        public static Array GetPixels(this BitmapSource bitmapSource, Int32Rect sourceRect, out int stride)
        {
            // Int32Rect.Empty selects the whole bitmap through Bounds().
            if (sourceRect.IsEmpty)
            {
                sourceRect = bitmapSource.Bounds();
            }
            // The row pitch comes from ByteWidth for the rectangle's width with 4 passed as
            // padding, and is handed back through the out parameter so callers can index rows of
            // the returned array.
            stride = PixelFormatExtensions.ByteWidth(bitmapSource.Format, sourceRect.Width, 4);
            // The array holds stride times the bitmap's full PixelHeight; CopyPixels fills it from
            // offset 0 for as many rows as the rectangle has.
            byte[] pixels = new byte[stride * bitmapSource.PixelHeight];
            bitmapSource.CopyPixels(sourceRect, pixels, stride, 0);
            return pixels;
        }

        /// <summary>
        /// Gets the number of pixels.
        /// </summary>
        /// <param name="bitmapSource">The bitmap source.</param>
        /// <returns>The number of pixels.</returns>
        public static int PixelCount(this BitmapSource bitmapSource)
        {
            // Width times height in int arithmetic; a 1920x1080 bitmap gives 2073600.
            return bitmapSource.PixelWidth * bitmapSource.PixelHeight;
        }

        /// <summary>
        /// Returns the byte offset of the pixel.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <param name="x">The zero-based x-coordinate.</param>
        /// <param name="y">The zero-based y-coordinate.</param>
        /// <returns>The offset.</returns>
        public static int OffsetTo(this WriteableBitmap writeableBitmap, int x, int y)
        {
            // Byte offset from the start of the back buffer. Example: Bgra32 (4 bytes per pixel),
            // BackBufferStride 400, x = 3, y = 2 gives 12 + 800 = 812.
            return x * writeableBitmap.Format.BytesPerPixel() + y * writeableBitmap.BackBufferStride;
        }

        /// <summary>
        /// Returns a pointer to the pixel at the specified co-ordinates.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <param name="x">The zero-based x-coordinate.</param>
        /// <param name="y">The zero-based y-coordinate.</param>
        /// <returns>The pointer to the buffer.</returns>
        public static IntPtr BackBufferAt(this WriteableBitmap writeableBitmap, int x, int y)
        {
            // x and y must lie inside the bitmap, since the offset is added without bounds checks;
            // the pointer is meant for writing between Lock and Unlock.
            return IntPtr.Add(writeableBitmap.BackBuffer, OffsetTo(writeableBitmap, x, y));
        }

        /// <summary>
        /// Returns a pointer to the pixel at the specified co-ordinates.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <param name="x">The zero-based <c>x-coordinate</c>.</param>
        /// <param name="y">The zero-based <c>y-coordinate</c>.</param>
        /// <param name="bufferSize">Returns the size of the buffer.</param>
        /// <returns>The pointer to the buffer.</returns>
        public static IntPtr BackBufferAt(this WriteableBitmap writeableBitmap, int x, int y, out int bufferSize)
        {
            int index = OffsetTo(writeableBitmap, x, y);
            // BufferSize() resolves to BackBufferStride times PixelHeight for a WriteableBitmap,
            // so bufferSize is the number of bytes from the pixel to the end of the back buffer.
            // Example: stride 400, height 100, offset 812 gives 40000 - 812 = 39188.
            bufferSize = writeableBitmap.BufferSize() - index;
            return IntPtr.Add(writeableBitmap.BackBuffer, index);
        }

        /// <summary>
        /// Gets the number by which the backbuffer has been locked.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <returns>The lock count of the bitmap.</returns>
        public static uint LockCount(this WriteableBitmap writeableBitmap)
        {
            // GetValue returns the boxed field value; the unboxing cast throws
            // InvalidCastException if the field is not a uint.
            return (uint)lockCountField.GetValue(writeableBitmap);
        }

        /// <summary>
        /// Copies rowCount rows of rowSize bytes between two unmanaged buffers whose row pitches
        /// may differ. The offsets are byte offsets to the first pixel of each side.
        /// </summary>
        internal static void CopyRows(IntPtr destination, int destinationBufferSize, int destinationStride, int destinationOffset, IntPtr source, int sourceBufferSize, int sourceStride, int sourceOffset, int rowCount, int rowSize)
        {
            // Offsets are applied once; each iteration then moves each pointer by its own stride.
            // Example: rowCount 3, sourceStride 100, destinationStride 64, rowSize 40 reads at
            // source+0, +100, +200 and writes at destination+0, +64, +128, leaving the bytes
            // between rowSize and the stride untouched.
            source += sourceOffset;
            destination += destinationOffset;
            for (int y = 0; y < rowCount; ++y)
            {
                // MemoryUtil.CopyUnmanagedMemory is passed source first and destination second,
                // the order every call in this class uses.
                MemoryUtil.CopyUnmanagedMemory(source, destination, rowSize);
                source += sourceStride;
                destination += destinationStride;
            }
        }

        /// <summary>
        /// Blends source into destination element by element, weighted by an 8-bit mask. Pointer
        /// arithmetic on ushort* scales by 2, so destinationOffset, sourceOffset and both strides
        /// count ushort elements, not bytes, while maskOffset and maskStride count bytes. One mask
        /// byte weighs one ushort element, so width counts elements, not pixels.
        /// </summary>
        internal static unsafe void LerpRows(ushort* destination, int destinationBufferSize, int destinationStride, int destinationOffset, ushort* source, int sourceBufferSize, int sourceStride, int sourceOffset, byte* mask, int maskBufferSize, int maskStride, int maskOffset, int width, int height)
        {
            source += sourceOffset;
            destination += destinationOffset;
            mask += maskOffset;
            for (int y = 0; y < height; ++y)
            {
                // Row starts are recomputed from y rather than carried over, so the inner loop's
                // pointer increments never leak into the next row. Example: destinationStride 512
                // elements puts row y at byte y * 1024.
                ushort* pd = destination + y * destinationStride;
                ushort* ps = source + y * sourceStride;
                byte* pm = mask + y * maskStride;
                // The mask byte becomes a weight from 0 to 1 for MathHelper.Lerp: 0 gives 0, 255
                // gives 1, and 51 gives 0.2.
                for (int x = 0; x < width; ++x)
                {
                    *pd = MathHelper.Lerp(*pd, *ps, *pm / 255f);
                    // All three pointers step together, one ushort for the images and one byte for
                    // the mask.
                    ++pd; ++ps; ++pm;
                }
            }
        }

        /// <summary>
        /// Same mask blend as LerpRows, but per pixel: one mask byte drives all channelCount
        /// channels of a pixel. There are no offset parameters, so the pointers must already
        /// address the first pixel, and the strides here are in bytes.
        /// </summary>
        internal static unsafe void LerpPixels(ushort* destination, int destinationStride, ushort* source, int sourceStride, byte* mask, int maskStride, int width, int height, int channelCount)
        {
            for (int y = 0; y < height; ++y)
            {
                // Row starts are computed on byte* before casting back to ushort*, which is what
                // makes the strides byte counts here.
                ushort* pd = (ushort*)((byte*)destination + y * destinationStride);
                ushort* ps = (ushort*)((byte*)source + y * sourceStride);
                byte* pm = mask + y * maskStride;
                for (int x = 0; x < width; ++x)
                {
                    for (int c = 0; c < channelCount; ++c)
                    {
                        // The same weight applies to every channel c of the pixel.
                        pd[c] = MathHelper.Lerp(pd[c], ps[c], *pm / 255f);
                    }
                    // Example with channelCount 3: pd and ps advance 3 ushorts (6 bytes) per pixel
                    // while pm advances a single byte.
                    pd += channelCount;
                    ps += channelCount;
                    ++pm;
                }
            }
        }

        /// <summary>
        /// Clears rowSize bytes in each of rowCount rows, starting destinationOffset bytes into the
        /// buffer; bytes between rowSize and destinationStride are left as they are.
        /// </summary>
        internal static void ZeroRows(IntPtr destination, int destinationBufferSize, int destinationStride, int destinationOffset, int rowCount, int rowSize)
        {
            destination += destinationOffset;
            for (int y = 0; y < rowCount; ++y)
            {
                MemoryUtil.ZeroMemory(destination, rowSize);
                destination += destinationStride;
            }
        }

        /// <summary>
        /// The offsets are folded into the context pointers once, so BlendRow receives only a row
        /// index. Parallel.For calls BlendRow for rows 0 to sourceHeight - 1, possibly on several
        /// thread-pool threads at once, and returns only after every row is done. All rows read the
        /// same context, so its fields must stay fixed while the loop runs.
        /// </summary>
        internal static unsafe void BlendWithLut(byte* destination, int destinationBufferSize, int destinationStride, int destinationOffset, byte* source, int sourceBufferSize, int sourceStride, int sourceOffset, int sourceHeight, int sourceWidth, byte[] lut)
        {
            LutBlendContext context = new LutBlendContext();
            context.Destination = destination + destinationOffset;
            context.DestinationStride = destinationStride;
            context.Source = source + sourceOffset;
            context.SourceStride = sourceStride;
            // The table comes from the caller, which picks it for its blend mode through
            // BlendHelper.GetLut.
            context.Lut = lut;
            context.Width = sourceWidth;
            Parallel.For(0, sourceHeight, context.BlendRow);
        }

        /// <summary>
        /// IntPtr counterpart of BlendWithLut that also carries pixelSize and fetches both the
        /// Multiply and the Add tables from BlendHelper, then hands each row index to BlendRow
        /// through Parallel.For in the same way.
        /// </summary>
        internal static void BlendMultiplyAdd(IntPtr destination, int destinationBufferSize, int destinationStride, int destinationOffset, IntPtr source, int sourceBufferSize, int sourceStride, int sourceOffset, int sourceHeight, int sourceWidth, int pixelSize)
        {
            MultiplyAddBlendContext context = new MultiplyAddBlendContext();
            context.Destination = destination + destinationOffset;
            context.DestinationStride = destinationStride;
            context.Source = source + sourceOffset;
            context.SourceStride = sourceStride;
            context.PixelSize = pixelSize;
            context.Width = sourceWidth;
            context.MultiplyLut = BlendHelper.GetLut(BlendMode.Multiply);
            context.AddLut = BlendHelper.GetLut(BlendMode.Add);
            Parallel.For(0, sourceHeight, context.BlendRow);
        }

        /// <summary>
        /// Paints value into the output wherever the input mask is set, keeping histogram in step
        /// with the output: each changed pixel moves one count from its old byte value to value.
        /// Both buffers hold one byte per pixel, with offsets and strides in bytes, and histogram
        /// is indexed by byte values, so it needs at least 256 entries. Rows run in order on the
        /// calling thread.
        /// </summary>
        internal static unsafe void DrawMask(byte* output, int destinationBufferSize, int destinationStride, int destinationOffset, byte* input, int sourceBufferSize, int sourceStride, int sourceOffset, int sourceHeight, int sourceWidth, byte value, int[] histogram)
        {
            input += sourceOffset;
            output += destinationOffset;
            int r, x;
            byte* po, pi;
            int v;
            for (r = 0; r < sourceHeight; ++r)
            {
                // Each row start is recomputed from r, so the per-pixel increments below restart
                // at the left edge of every row.
                po = output + r * destinationStride;
                pi = input + r * sourceStride;
                for (x = 0; x < sourceWidth; ++x)
                {
                    // Mask bytes from 128 to 255 count as painted. Pixels that already hold value
                    // are skipped, so their bin is not moved twice. Example: output 40, value 200,
                    // mask 255 moves one count from bin 40 to bin 200 and writes 200.
                    if (*pi > 127 && *po != value)
                    {
                        v =  histogram[*po]; // decrement histogram value
                        histogram[*po] = --v;
                        v = histogram[value]; // increment histogram value
                        histogram[value] = ++v;
                        *po = value;
                    }
                    ++po; ++pi;
                }
            }
        }

        /// <summary>
        /// Writes the pixels in the specified rectangle to the bitmap.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <param name="sourceRect">Specifies the rectangle dimensions of sourceBuffer to copy. Specify <see cref="System.Windows.Int32Rect.Empty"/> to copy the entire source bitmap.</param>
        /// <param name="source">The bitmap source.</param>
        /// <param name="destinationX">The zero-based x coordinate of the before operation.</param>
        /// <param name="destinationY">The zero-based y coordinate of the before operation.</param>
        public static void WritePixels(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY)
        {
            // Nothing is written when the rectangle has no positive width and height.
            if (!sourceRect.HasArea)
            {
                return;
            }

            // A source in another format is first wrapped so that its pixels arrive in the
            // target's format before any bytes are copied.
            if (source.Format != writeableBitmap.Format)
            {
                // When CanCastTo allows it, the source is wrapped in a CastedBitmap with the
                // target's format and palette; otherwise WPF's FormatConvertedBitmap converts it.
                if (source.Format.CanCastTo(writeableBitmap.Format))
                {
                    source = new CastedBitmap(source, writeableBitmap.Format, writeableBitmap.Palette);
                }
                else
                {
                    // FormatConvertedBitmap takes Source and DestinationFormat between BeginInit
                    // and EndInit; EndInit completes the setup before the bitmap is used.
                    FormatConvertedBitmap converted = new FormatConvertedBitmap();
                    converted.BeginInit();
                    converted.Source = source;
                    converted.DestinationFormat = writeableBitmap.Format;
                    converted.EndInit();
                    source = converted;
                }
            }
            else if (source is WriteableBitmap)
            {
                // A same-format WriteableBitmap source is read directly from its back buffer,
                // whose size is its stride times its height.
                WriteableBitmap wb = (WriteableBitmap)source;
                // WPF's own WritePixels overload does the copy and marks the area dirty, so this
                // path returns without its own Lock or AddDirtyRect.
                writeableBitmap.WritePixels(sourceRect, wb.BackBuffer, wb.BackBufferStride * wb.PixelHeight, wb.BackBufferStride, destinationX, destinationY);
                return;
            }

            // The back buffer may only be written between Lock and Unlock; the dirty rectangle
            // added before Unlock is the area WPF shows as changed.
            writeableBitmap.Lock();
            int offset = writeableBitmap.OffsetTo(destinationX, destinationY);
            // CopyPixels writes straight into the back buffer at the destination offset, with the
            // remaining byte count (BufferSize(2) minus the offset) as the buffer size and the
            // back-buffer stride as the row pitch.
            source.CopyPixels(sourceRect, IntPtr.Add(writeableBitmap.BackBuffer, offset), writeableBitmap.BufferSize(2) - offset, writeableBitmap.BackBufferStride);
            // The dirty rectangle has the copied rectangle's size, placed at the destination
            // coordinates.
            writeableBitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
            writeableBitmap.Unlock();
        }

        /// <summary>
        /// Blends the pixels in the specified array with existing pixels in the source bitmap
        /// </summary>
        public static unsafe void BlendPixels(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY, BlendMode blendMode)
        {
            // BlendMode.None means a plain copy, handled by the WritePixels overload above.
            if (blendMode == BlendMode.None)
            {
                writeableBitmap.WritePixels(sourceRect, source, destinationX, destinationY);
                return;
            }

            if (!sourceRect.HasArea)
            {
                return;
            }

            // Unlike WritePixels, a differing format is always converted through
            // FormatConvertedBitmap here, without the CastedBitmap path.
            if (source.Format != writeableBitmap.Format)
            {
                FormatConvertedBitmap converted = new FormatConvertedBitmap();
                converted.BeginInit();
                converted.Source = source;
                converted.DestinationFormat = writeableBitmap.Format;
                converted.EndInit();
                source = converted;
            }

            // The rectangle is copied out and blended through the lookup table of the buffer
            // overload, which takes Gray8 and Indexed8 targets only.
            int sourceStride = source.Format.ComputeStride(sourceRect.Width, 4);
            // The managed array holds only the rectangle, sourceStride bytes per row.
            byte[] pixels = new byte[sourceStride * sourceRect.Height];
            source.CopyPixels(sourceRect, pixels, sourceStride, 0);
            // fixed pins the array so its address stays valid for the whole buffer call below.
            fixed (byte* pixelsPtr = pixels)
            {
                // The rectangle starts at (0, 0) because the array already begins at the
                // rectangle's top-left pixel; the call lands in the buffer overload that takes a
                // BlendMode.
                writeableBitmap.WritePixels(new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height), (IntPtr)pixelsPtr, pixels.Length, sourceStride, destinationX, destinationY, blendMode);
            }
        }

        /// <summary>
        /// Paints value through a mask buffer into a Gray8 or Indexed8 bitmap while updating
        /// histogram, by wrapping DrawMask in Lock, AddDirtyRect and Unlock. Any other target
        /// format throws NotImplementedException.
        /// </summary>
        public static unsafe void Draw(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, byte value, int[] histogram)
        {
            if (writeableBitmap.Format != PixelFormats.Gray8 && writeableBitmap.Format != PixelFormats.Indexed8)
            {
                throw new NotImplementedException();
            }

            writeableBitmap.Lock();
            // The source offset assumes one byte per source pixel. Example: sourceRect at X 5, Y 2
            // with a source stride of 64 starts 5 + 2 * 64 = 133 bytes in.
            DrawMask((byte*)writeableBitmap.BackBuffer, writeableBitmap.BufferSize(2), writeableBitmap.BackBufferStride, writeableBitmap.OffsetTo(destinationX, destinationY), (byte*)sourceBuffer, sourceBufferSize, sourceBufferStride, sourceRect.X + sourceRect.Y * sourceBufferStride, sourceRect.Height, sourceRect.Width, value, histogram);
            writeableBitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
            writeableBitmap.Unlock();
        }

        /// <summary>
        /// Writes the pixels in the specified rectangle to the bitmap.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <param name="sourceRect">Specifies the rectangle dimensions of sourceBuffer to copy. Specify <see cref="System.Windows.Int32Rect.Empty"/> to copy the entire source bitmap.</param>
        /// <param name="blendMode">The blend mode.</param>
        /// <param name="destinationX">The zero-based x coordinate of the before operation.</param>
        /// <param name="destinationY">The zero-based y coordinate of the before operation.</param>
        /// <param name="sourceBuffer">A pointer to the pixels.</param>
        /// <param name="sourceBufferSize">The size of the buffer.</param>
        /// <param name="sourceBufferStride">The stride, or number of bytes per pixel row, of the buffer.</param>
        public static unsafe void WritePixels(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, BlendMode blendMode)
        {
            // Copies from a raw buffer, either plainly or through a blend lookup table. None goes
            // to WPF's WritePixels; every other mode needs a one-byte-per-pixel target (Gray8 or
            // Indexed8) and otherwise throws NotImplementedException.
            if (blendMode == BlendMode.None)
            {
                writeableBitmap.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
                return;
            }

            if (writeableBitmap.Format != PixelFormats.Gray8 && writeableBitmap.Format != PixelFormats.Indexed8)
            {
                throw new NotImplementedException();
            }

            writeableBitmap.Lock();
            // BlendWithLut runs the rows in parallel with the table that BlendHelper.GetLut
            // returns for the mode; the source offset assumes one byte per source pixel, as in
            // Draw.
            BlendWithLut((byte*)writeableBitmap.BackBuffer, writeableBitmap.BufferSize(2), writeableBitmap.BackBufferStride, writeableBitmap.OffsetTo(destinationX, destinationY), (byte*)sourceBuffer,
                sourceBufferSize, sourceBufferStride, sourceRect.X + sourceRect.Y * sourceBufferStride, sourceRect.Height, sourceRect.Width, BlendHelper.GetLut(blendMode));
            writeableBitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
            writeableBitmap.Unlock();
        }

        /// <summary>
        /// Writes a pixel value to the entire bitmap.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <param name="gray">The gray scale value to write to the bitmap.</param>
        /// <param name="destinationRect">The specified area to write to in the bitmap.</param>
        public static void WriteColor(this WriteableBitmap writeableBitmap, byte gray, Int32Rect destinationRect)
        {
            // Color.FromRgb yields an opaque color with equal R, G and B, which the Color overload
            // then maps into the bitmap's format.
            writeableBitmap.WriteColor(Color.FromRgb(gray, gray, gray), destinationRect);
        }

        /// <summary>
        /// Writes a pixel value to the entire bitmap.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <param name="color">The color to write to the bitmap.</param>
        /// <param name="destinationRect">The specified area to write to in the bitmap.</param>
        public static unsafe void WriteColor(this WriteableBitmap writeableBitmap, Color color, Int32Rect destinationRect)
        {
            // Int32Rect.Empty selects the whole bitmap.
            if (destinationRect == Int32Rect.Empty)
            {
                destinationRect = writeableBitmap.Bounds();
            }

            // ColorToValues gives the color's bytes in the format's layout; the cast throws
            // InvalidCastException if it returns any other array type.
            byte[] values = (byte[])writeableBitmap.Format.ColorToValues(color);

            writeableBitmap.Lock();
            IntPtr backBuffer = writeableBitmap.BackBufferAt(destinationRect.X, destinationRect.Y);
            // Every pixel in the rectangle receives the full values array, one row at a time.
            // Example: Bgra32 gives 4 bytes per pixel, so a 10-pixel-wide rectangle writes 40
            // bytes per row, each row starting BackBufferStride bytes below the previous one.
            for (int i = 0; i < destinationRect.Height; ++i)
            {
                byte* pRow = (byte*)IntPtr.Add(backBuffer, writeableBitmap.BackBufferStride * i);
                for (int j = 0; j < destinationRect.Width; ++j)
                {
                    for (int k = 0; k < values.Length; ++k)
                    {
                        *pRow++ = values[k];
                    }
                }
            }
            // Only the filled rectangle is marked dirty.
            writeableBitmap.AddDirtyRect(destinationRect);
            writeableBitmap.Unlock();
        }

        /// <summary>
        /// Writes a pixel value to the specified channel of the writeable bitmap.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <param name="color">The color.</param>
        /// <param name="destinationRect">The destination rectangle.</param>
        /// <param name="destinationChannel">The destination channel.</param>
        public static unsafe void WriteChannelColor(this WriteableBitmap writeableBitmap, Color color, Int32Rect destinationRect, Channel destinationChannel)
        {
            // Int32Rect.Empty selects the whole bitmap.
            if (destinationRect == Int32Rect.Empty)
            {
                destinationRect = writeableBitmap.Bounds();
            }

            // The color is converted into the full pixel layout first; only one byte of it is used
            // below.
            byte[] values = (byte[])writeableBitmap.Format.ColorToValues(color);

            // The channel's byte position inside a pixel picks the single value to write.
            int destinationChannelIndex = writeableBitmap.Format.GetChannelIndex(destinationChannel);
            byte value = values[destinationChannelIndex];

            // Lock is taken before the back-buffer pointer is computed and held until Unlock at
            // the end.
            writeableBitmap.Lock();
            IntPtr backBuffer = writeableBitmap.BackBufferAt(destinationRect.X, destinationRect.Y);
            int bytesPerPixel = writeableBitmap.Format.BytesPerPixel();

            // Only the channel's byte is written; stepping by BytesPerPixel leaves the other
            // channels unchanged. Example: channel index 2 with 4 bytes per pixel writes bytes 2,
            // 6, 10 and so on of each row.
            for (int i = 0; i < destinationRect.Height; ++i)
            {
                byte* pRow = (byte*)IntPtr.Add(backBuffer, writeableBitmap.BackBufferStride * i);
                for (int j = 0; j < destinationRect.Width; ++j)
                {
                    pRow[destinationChannelIndex] = value;
                    pRow += bytesPerPixel;
                }
            }
            writeableBitmap.AddDirtyRect(destinationRect);

            writeableBitmap.Unlock();
        }

        /// <summary>
        /// Writes the pixels to the specified channel of the writeable bitmap.
        /// </summary>
        /// <param name="writeableBitmap">The writeable bitmap.</param>
        /// <param name="sourceRect">The source rectangle.</param>
        /// <param name="sourceChannel">The source channel.</param>
        /// <param name="source">The bitmap source.</param>
        /// <param name="destinationX">The destination x.</param>
        /// <param name="destinationY">The destination y.</param>
        /// <param name="destinationChannel">The destination channel.</param>
        /// <exception cref="System.InvalidOperationException"/>
        public static unsafe void WriteChannelPixels(this WriteableBitmap writeableBitmap, Int32Rect sourceRect,
            Channel sourceChannel, BitmapSource source, int destinationX, int destinationY, Channel destinationChannel)
        {
            // Both formats must use whole bytes per pixel, because channels are addressed as byte
            // positions inside a pixel; otherwise InvalidOperationException is thrown.
            if (writeableBitmap.Format.BitsPerPixel % 8 != 0)
            {
                throw new InvalidOperationException("1 ビットあたりのピクセル数だけ対応してます。多分もっとすげー汎用に対応できるよ。");
            }
            if (source.Format.BitsPerPixel % 8 != 0)
            {
                throw new InvalidOperationException("あんたやるなあ");
            }

            // The bitmap stays locked for the whole row loop and is unlocked after the dirty
            // rectangle is added.
            writeableBitmap.Lock();
            int x, y, w, size;
            byte[] buffer;

            int sourceChannelIndex = source.Format.GetChannelIndex(sourceChannel);
            int destinationChannelIndex = writeableBitmap.Format.GetChannelIndex(destinationChannel);

            w = source.Format.BytesPerPixel();
            // Despite its name, destinationStride holds the destination's bytes per pixel; the row
            // pitch comes from BackBufferStride.
            int destinationStride = writeableBitmap.Format.BytesPerPixel();
            IntPtr backBuffer = writeableBitmap.BackBufferAt(destinationX, destinationY);
            // A one-row rectangle moves down the source; each row lands in buffer, whose length
            // Width * w is also passed as stride.
            Int32Rect rect = sourceRect;
            rect.Height = 1;
            size = sourceRect.Width * w;
            buffer = new byte[size];

            for (y = 0; y < sourceRect.Height; ++y)
            {
                source.CopyPixels(rect, buffer, size, 0);
                byte* pRow = (byte*)IntPtr.Add(backBuffer, writeableBitmap.BackBufferStride * y);
                for (x = 0; x < sourceRect.Width; ++x)
                {
                    // Example: source 3 bytes per pixel, source channel 1, x = 3 reads buffer[10];
                    // with 4 destination bytes per pixel and channel 0 it writes pRow[12].
                    pRow[x * destinationStride + destinationChannelIndex] = buffer[x * w + sourceChannelIndex];
                }
                rect.Y++;
            }

            writeableBitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
            writeableBitmap.Unlock();
        }

        /// <summary>
        /// Gets the number of channels in the BitmapSource.
        /// </summary>
        /// <param name="bitmapSource">The bitmap source.</param>
        /// <returns>The number of channels.</returns>
        public static int ChannelCount(this BitmapSource bitmapSource)
        {
            // The private method's result is used as the count when it is nonzero; 0 falls back to
            // the channel count derived from the pixel format.
            int count = (int)colorContextsMethod.Invoke(bitmapSource, null);
            if (count == 0)
            {
                return bitmapSource.Format.ChannelCount();
            }
            return count;
        }

        /// <summary>
        /// Obtains an IWICBitmapLock interface from the bitmap source is associated with.
        /// </summary>
        /// <param name="bitmapSource">The bitmap source.</param>
        /// <param name="sourceRect">Specifies the rectangle dimensions of sourceBuffer to copy. Specify <see cref="System.Windows.Int32Rect.Empty"/> to copy the entire source bitmap.</param>
        /// <param name="flags">Specifies a flag that indicates the type of access to the pixel buffer. See <see cref="Calretec.Imaging.LockFlags"/></param>
        /// <returns>A pointer to the <see cref="SafeMILHandle"/> interface by reference.</returns>
        public static SafeMILHandle Lock(this BitmapSource bitmapSource, Int32Rect sourceRect, LockFlags flags)
        {
            SafeMILHandle safeMILHandle;

            // The native handle comes from SafeHandle() and is passed with the rectangle by
            // reference and the access flags; the lock handle comes back through the out
            // parameter.
            UnsafeNativeMethods.WICBitmap.Lock(bitmapSource.SafeHandle(), ref sourceRect, flags, out safeMILHandle);

            return safeMILHandle;
        }

        public static SafeHandle SafeHandle(this BitmapSource bitmapSource)
        {
            // Reads the private handle field resolved in the static constructor and casts it to
            // SafeHandle.
            return (SafeHandle)sourceHandleField.GetValue(bitmapSource);
        }

        /// <summary>
        /// Determines whether the format is available in the Ipp library.
        /// </summary>
        public static bool IsCompatibleFormat(this BitmapSource bitmapSource)
        {
            // Returns true for exactly these eleven formats; every other format, including all
            // indexed and 1-, 2- and 4-bit ones, returns false.
            return bitmapSource.Format == PixelFormats.Gray8 || bitmapSource.Format == PixelFormats.Gray16 || bitmapSource.Format == PixelFormats.Gray32Float
                || bitmapSource.Format == PixelFormats.Bgr24 || bitmapSource.Format == PixelFormats.Rgb24 || bitmapSource.Format == PixelFormats.Bgr32
                || bitmapSource.Format == PixelFormats.Rgb48 || bitmapSource.Format == PixelFormats.Rgb128Float || bitmapSource.Format == PixelFormats.Bgra32
                || bitmapSource.Format == PixelFormats.Rgba128Float || bitmapSource.Format == PixelFormats.Rgba64;
        }

        /// <summary>
        /// Computes the stride for a pixel buffer with 32-bit byte alignment.
        /// </summary>
        /// <param name="bitmapSource">The bitmap source.</param>
        /// <returns>The stride, or number of bytes per pixel row, computed from the width in bytes, aligned for 32-bit architecture.</returns>
        public static int BufferStride(this BitmapSource bitmapSource)
        {
            // A BufferedBitmap or WriteableBitmap reports its real row pitch; only other sources
            // get a computed stride padded to 4 bytes.
            if (bitmapSource is Calretec.Imaging.BufferedBitmap)
            {
                return ((BufferedBitmap)bitmapSource).Stride;
            }
            else if (bitmapSource is WriteableBitmap)
            {
                return ((WriteableBitmap)bitmapSource).BackBufferStride;
            }

            return bitmapSource.BufferStride(4);
        }

        /// <summary>
        /// Computes the stride for a pixel buffer with specified byte padding.
        /// </summary>
        /// <param name="bitmapSource">The bitmap source.</param>
        /// <param name="padBytes">The size of the padding, expressed in bytes.</param>
        public static int BufferStride(this BitmapSource bitmapSource, int padBytes)
        {
            // As above, the two buffered types return their own stride, so padBytes affects only
            // other sources.
            if (bitmapSource is Calretec.Imaging.BufferedBitmap)
            {
                return ((BufferedBitmap)bitmapSource).Stride;
            }
            else if (bitmapSource is WriteableBitmap)
            {
                return ((WriteableBitmap)bitmapSource).BackBufferStride;
            }

            int padBits = padBytes * 8;
            // Bits per row are rounded up to a multiple of padBits and converted back to bytes.
            // Example: Bgr24 width 10 gives 240 bits; with padBytes 4, (240 + 31) / 32 = 8 and 8 *
            // 4 = 32 bytes; with padBytes 2, (240 + 15) / 16 = 15 and 15 * 2 = 30 bytes.
            return ((bitmapSource.Format.BitsPerPixel * bitmapSource.PixelWidth) + padBits - 1) / padBits * padBytes;
        }

        /// <summary>
        /// Computes the size of the buffer with padding.
        /// </summary>
        public static int BufferSize(this BitmapSource bitmapSource, int padBytes = 2)
        {
            // Stride times height. Example: Bgr24 10x5 with the default padding of 2 gives 30 * 5
            // = 150 bytes.
            return bitmapSource.BufferStride(padBytes) * bitmapSource.PixelHeight;
        }

        /// <summary>
        /// Gets the hue of the color at the specified pixel of the <see cref="BitmapSource"/>.
        /// </summary>
        public static double? GetHue(this BitmapSource bitmapSource, int x, int y)
        {
            Color clr = bitmapSource.GetColor(x, y);
            // The 8-bit channels are scaled to 0..1 before the hue is computed.
            float? v = ColorUtility.sRgbToHue(clr.R / 255f, clr.G / 255f, clr.B / 255f);
            // A null hue from ColorUtility is passed on as null.
            if (v == null) { return null; }
            // The returned value is scaled by 360, so 0.5 becomes 180.
            return v.Value * 360d;
        }

        /// <summary>
        /// Try to get internal buffer of <see cref="BitmapSource"/>.
        /// </summary>
        public static bool TryGetBuffer(this BitmapSource bitmapSource, int x, int y, out IntPtr buffer, out int stride)
        {
            // WritableBitmap / WriteableBmp
            if (bitmapSource is WriteableBitmap)
            {
                // A WriteableBitmap exposes its back buffer directly; the offset matches OffsetTo
                // and the pointer is returned without taking Lock.
                WriteableBitmap wb = (WriteableBitmap)bitmapSource;
                int offset = x * PixelFormatExtensions.BytesPerPixel(wb.Format) + y * wb.BackBufferStride;
                buffer = wb.BackBuffer + offset;
                stride = wb.BackBufferStride;
                return true;
            }

            // Any other source type qualifies if it has public properties named Buffer of type
            // IntPtr and Stride of type int, found by reflection.
            PropertyInfo pibuff = bitmapSource.GetType().GetProperty("Buffer");
            if (pibuff != null)
            {
                PropertyInfo piStride = bitmapSource.GetType().GetProperty("Stride");
                if (piStride != null && pibuff.PropertyType == typeof(IntPtr) && piStride.PropertyType == typeof(int))
                {
                    buffer = (IntPtr)pibuff.GetValue(bitmapSource, null);
                    stride = (int)piStride.GetValue(bitmapSource, null);
                    // The offset uses the property-reported stride, so the pointer lands on pixel
                    // (x, y) of that buffer.
                    int offset = x * PixelFormatExtensions.BytesPerPixel(bitmapSource.Format) + y * stride;
                    buffer += offset;
                    return true;
                }
            }

            // Other
            buffer = IntPtr.Zero;
            // No direct buffer was found: both out values are zero and false tells the caller to
            // copy the pixels instead.
            stride = default(int);
            return false;
        }

        /// <summary>
        /// Validates the arguments of ConvertPixels and throws ArgumentNullException or
        /// ArgumentOutOfRangeException on the first one that fails. sourceRect is a copy, so the
        /// defaults filled in here do not reach the caller.
        /// </summary>
        public static void CheckConvertPixels(
            BitmapSource source, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride, IppFormat dstFormat)
        {
            if (buffer == IntPtr.Zero) { throw new ArgumentNullException("buffer"); }
            if (stride <= 0) { throw new ArgumentOutOfRangeException("stride", AppSet.i_Label__greaterThanZero); }

            // A zero or negative width or height means the full source width or height.
            if (sourceRect.Width <= 0) { sourceRect.Width = source.PixelWidth; }
            if (sourceRect.Height <= 0) { sourceRect.Height = source.PixelHeight; }
            if (sourceRect.Width > source.PixelWidth)
            {
                throw new ArgumentOutOfRangeException("sourceRect.Width", string.Format(AppSet.i_FormatLabel__be_lessThanOrEqualTo, source.PixelWidth));
            }
            if (sourceRect.Height > source.PixelHeight)
            {
                throw new ArgumentOutOfRangeException("sourceRect.Height", string.Format(AppSet.i_FormatLabel__be_lessThanOrEqualTo, source.PixelHeight));
            }
            if (stride < 1) { throw new ArgumentOutOfRangeException("stride", AppSet.i_Label__greaterThanZero); }

            // An IppMemoryBitmap source is read directly, so its own buffer is checked as well; a
            // disposed or disposing one, or one with a zero buffer, is rejected.
            if (source is IppMemoryBitmap)
            {
                IppMemoryBitmap buf = (IppMemoryBitmap)source;
                if (!(buf.IsDisposed || buf.IsDisposing))
                {
                    if (buf.Buffer != IntPtr.Zero)
                    {
                        // checked makes an overflowing product throw OverflowException instead of
                        // wrapping.
                        int sourceStride = checked(sourceRect.Width * buf.Format.BytesPerPixel());
                        if (buf.Stride < sourceStride)
                        {
                            throw new ArgumentOutOfRangeException("source.Stride", string.Format(AppSet.i_FormatLabel__be_lessThanOrEqualTo, sourceStride));
                        }

                        // The last row needs only its pixel bytes, not a full stride. Example:
                        // width 100 at 3 bytes per pixel gives 300; with stride 304 and height 50
                        // the buffer must hold 304 * 49 + 300 = 15196 bytes.
                        int sourceBufferSize = checked(buf.Stride * (sourceRect.Height - 1) + sourceStride);
                        if (buf.BufferSize < sourceBufferSize)
                        {
                            throw new ArgumentOutOfRangeException("source.BufferSize", string.Format(AppSet.i_FormatLabel__be_lessThanOrEqualTo, sourceBufferSize));
                        }
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("source");
                    }
                }
                else
                {
                    throw new ArgumentOutOfRangeException("source");
                }

            }

            // The destination row must hold the rectangle's width at the IPP format's pixel size.
            int dstStride = checked(sourceRect.Width * IPP.GetBytesPerPixel(dstFormat));
            if (stride < dstStride)
            {
                throw new ArgumentOutOfRangeException("stride", string.Format(AppSet.i_FormatLabel__be_lessThanOrEqualTo, dstStride));
            }

            // Same last-row rule for the destination buffer.
            int dstBufferSize = checked(stride * (sourceRect.Height - 1) + dstStride);
            if (bufferSize < dstBufferSize)
            {
                throw new ArgumentOutOfRangeException("bufferSize", string.Format(AppSet.i_FormatLabel__be_lessThanOrEqualTo, dstBufferSize));
            }
        }

        /// <summary>
        /// Copies sourceRect into buffer in the IPP format dstFormat, using IPP only when channel
        /// count, channel depth or channel order differ. Invalid arguments throw from
        /// CheckConvertPixels; a failure after that point returns false.
        /// </summary>
        public static bool ConvertPixels(this BitmapSource bitmapSource, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride, IppFormat dstFormat, bool dstIsRGB)
        {
            CheckConvertPixels(bitmapSource, sourceRect, buffer, bufferSize, stride, dstFormat);

            IppFormat srcFormat = IPP.GetIppFormat(bitmapSource.Format);
            int srcChannelCount = IPP.GetChannelCount(srcFormat);
            int srcBytesPerChannel = IPP.GetBytesPerChannel(srcFormat);
            bool srcIsRGB = bitmapSource.Format.IsRGB();
            int dstChannelCount = IPP.GetChannelCount(dstFormat);
            int dstBytesPerChannel = IPP.GetBytesPerChannel(dstFormat);
            // Same channel count, depth and order: the bytes need no conversion and CopyPixels
            // writes them straight into the destination.
            if (srcChannelCount == dstChannelCount && srcBytesPerChannel == dstBytesPerChannel && srcIsRGB == dstIsRGB)
            {
                bitmapSource.CopyPixels(sourceRect, buffer, bufferSize, stride);
                return true;
            }

            bool srcBufferAllocated = false;
            IntPtr srcBuffer = IntPtr.Zero;
            try
            {
                int srcStride;
                // The defaults are applied again because CheckConvertPixels worked on its own copy
                // of sourceRect.
                if (sourceRect.Width <= 0) { sourceRect.Width = bitmapSource.PixelWidth; }
                if (sourceRect.Height <= 0) { sourceRect.Height = bitmapSource.PixelHeight; }
                // A direct source buffer is borrowed when one exists; otherwise the rectangle is
                // copied into an IPP allocation, and srcBufferAllocated records that it must be
                // freed.
                if (!bitmapSource.TryGetBuffer(sourceRect.X, sourceRect.Y, out srcBuffer, out srcStride))
                {
                    srcBuffer = IPP.Malloc_8u_C1(sourceRect.Width * bitmapSource.Format.BytesPerPixel(), sourceRect.Height, out srcStride);
                    // A failed allocation returns false without converting.
                    if (srcBuffer == IntPtr.Zero)
                    {
                        return false;
                    }
                    srcBufferAllocated = true;
                    bitmapSource.CopyPixels(sourceRect, srcBuffer, sourceRect.Height * srcStride, srcStride);
                }
                // The crop starts at (0, 0) because srcBuffer already points at the rectangle's
                // top-left pixel.
                Int32Rect cropRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
                // The last argument tells Convert whether the RGB order differs between source and
                // destination; only ippStsNoErr counts as success.
                return IPP.Convert(srcBuffer, srcStride, srcFormat, buffer, stride, dstFormat, cropRect, srcIsRGB != dstIsRGB) == IppStatus.ippStsNoErr;
            }
            catch (AccessViolationException) { return false; }
            catch (Exception) { return false; }
            finally
            {
                // Only memory allocated here is freed; a buffer borrowed through TryGetBuffer
                // belongs to the source.
                if (srcBuffer != IntPtr.Zero && srcBufferAllocated)
                {
                    IPP.Free(srcBuffer);
                }
            }
        }

        /// <summary>
        /// Converts one channel of the source into one channel of an IPP-format destination.
        /// sourceRect is used as given, without CheckConvertPixels and without filling in zero
        /// width or height.
        /// </summary>
        public static bool ConvertChannelPixels(this BitmapSource bitmapSource, Int32Rect sourceRect, Channel srcChannel,
            IntPtr buffer, int bufferSize, int stride, IppFormat dstFormat, Channel dstChannel, bool dstIsRGB)
        {
            int srcChannelIdx = bitmapSource.Format.GetChannelIndex(srcChannel);
            // The destination channel's position is read from Rgba64's order when dstIsRGB is set
            // and from Bgra32's otherwise; those formats serve only as channel-order templates.
            int dstChannelIdx = (dstIsRGB ? PixelFormats.Rgba64 : PixelFormats.Bgra32).GetChannelIndex(dstChannel);

            IppFormat srcFormat = IPP.GetIppFormat(bitmapSource.Format);
            int srcChannelCount = IPP.GetChannelCount(srcFormat);
            int srcBytesPerChannel = IPP.GetBytesPerChannel(srcFormat);
            bool srcIsRGB = bitmapSource.Format.IsRGB();
            int dstChannelCount = IPP.GetChannelCount(dstFormat);
            int dstBytesPerChannel = IPP.GetBytesPerChannel(dstFormat);
            // The plain copy applies only when both sides are single-channel with the same depth
            // and order, where the one channel is the whole pixel.
            if (srcChannelCount == dstChannelCount && srcBytesPerChannel == dstBytesPerChannel && srcIsRGB == dstIsRGB && srcChannelCount == 1)
            {
                bitmapSource.CopyPixels(sourceRect, buffer, bufferSize, stride);
                return true;
            }

            bool srcBufferAllocated = false;
            IntPtr srcBuffer = IntPtr.Zero;
            try
            {
                int srcStride;
                // Same borrow-or-allocate step as ConvertPixels, freed in finally only when
                // allocated here.
                if (!bitmapSource.TryGetBuffer(sourceRect.X, sourceRect.Y, out srcBuffer, out srcStride))
                {
                    srcBuffer = IPP.Malloc_8u_C1(sourceRect.Width * bitmapSource.Format.BytesPerPixel(), sourceRect.Height, out srcStride);
                    if (srcBuffer == IntPtr.Zero)
                    {
                        return false;
                    }
                    srcBufferAllocated = true;
                    bitmapSource.CopyPixels(sourceRect, srcBuffer, sourceRect.Height * srcStride, srcStride);
                }
                Int32Rect cropRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
                // ConvertSingle receives both channel indices and the crop at (0, 0) of the source
                // buffer; only ippStsNoErr counts as success.
                return IPP.ConvertSingle(srcBuffer, srcStride, srcFormat, srcChannelIdx, buffer, stride, dstFormat, dstChannelIdx, cropRect) == IppStatus.ippStsNoErr;
            }
            catch (Exception) { return false; }
            finally
            {
                if (srcBuffer != IntPtr.Zero && srcBufferAllocated)
                {
                    IPP.Free(srcBuffer);
                }
            }
        }


        /// <summary>
        /// Copies a one channel from a pixel array referenced by specified pointer into an image.
        /// </summary>
        public static unsafe void CopyChannelPixels(this BitmapSource bitmapSource, Channel channel, IntPtr buffer, int bufferSize, int stride)
        {
            // Copies one byte per pixel, taken from the channel's byte position, into buffer with
            // the given row stride. A channel index past the pixel's bytes throws
            // ArgumentOutOfRangeException.
            int channelIdx = bitmapSource.Format.GetChannelIndex(channel);
            int bytesPerPixel = bitmapSource.Format.BytesPerPixel();
            if (channelIdx >= bytesPerPixel)
            {
                throw new ArgumentOutOfRangeException("channel");
            }

            int rowStride = bitmapSource.BufferStride();
            // One unmanaged row of BufferStride() bytes is reused for every row and freed after
            // the loop.
            IntPtr rowBuffer = Marshal.AllocHGlobal(rowStride);
            byte* srcRow;
            byte* dstRow;

            Int32Rect rect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
            for (int y = 0; y < bitmapSource.PixelHeight; y++)
            {
                bitmapSource.CopyPixels(rect, rowBuffer, rowStride, rowStride);

                // Starting at the channel's byte and stepping by the pixel size visits that
                // channel in every pixel. Example: Bgra32 with channel index 1 reads bytes 1, 5, 9
                // and so on.
                srcRow = (byte*)(rowBuffer + channelIdx);
                // Each destination row starts y * stride bytes into buffer and receives PixelWidth
                // bytes.
                dstRow = (byte*)(buffer + y * stride);
                for (int x = 0; x < bitmapSource.PixelWidth; x++)
                {
                    *dstRow++ = *srcRow;
                    srcRow += bytesPerPixel;
                }
                rect.Y++;
            }
            Marshal.FreeHGlobal(rowBuffer);
        }

        /// <summary>
        /// Gets a image.
        /// </summary>
        /// <returns>Return a instance of BitmapSource pointing to the specified channel of the image. Returns null on error.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"/>
        public static BitmapSource GetChannelImage(this BitmapSource bitmapSource, Channel channel)
        {
            int channelIdx = bitmapSource.Format.GetChannelIndex(channel);
            int bytesPerPixel = bitmapSource.Format.BytesPerPixel();
            if (channelIdx >= bytesPerPixel)
            {
                throw new ArgumentOutOfRangeException("channel");
            }

            // The result is a new Gray8 bitmap of the same size and resolution, filled directly in
            // its back buffer.
            WriteableBitmap wb = new WriteableBitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.DpiX, bitmapSource.DpiY, PixelFormats.Gray8, null);
            wb.Lock();
            // Lock is held while CopyChannelPixels writes, and the whole image is marked dirty
            // before Unlock.
            bitmapSource.CopyChannelPixels(channel, wb.BackBuffer, wb.BufferSize(), wb.BackBufferStride);
            wb.AddDirtyRect(new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight));
            wb.Unlock();
            return wb;
        }

        /// <summary>
        /// Gets BitmapSource representation of pixels in a specified channel.
        /// </summary>
        public static BitmapSource GetChannelBitmapSource(this BitmapSource bitmapSource, Channel channel)
        {
            int stride;
            // Pixels come from GetChannelPixels with 4-byte row padding, and the new bitmap takes
            // the channel format and the source's palette.
            Array pixels = bitmapSource.GetChannelPixels(channel, out stride, 4);
            return BitmapSource.Create(
                    bitmapSource.PixelWidth,
                    bitmapSource.PixelHeight,
                    bitmapSource.DpiX,
                    bitmapSource.DpiY,
                    bitmapSource.Format.ChannelFormat(),
                    bitmapSource.Palette,
                    pixels,
                    stride);
        }

        /// <summary>
        /// Gets inversed BitmapSource representation of pixels in a specified channel.
        /// </summary>
        public static BitmapSource GetInverseChannelBitmapSource(this BitmapSource bitmapSource, Channel channel)
        {
            int stride;
            Array pixels = bitmapSource.GetInverseChannelPixels(channel, out stride, 4);
            // An Indexed8 channel format is swapped for Gray8 and no palette is passed, so the
            // inverted bytes appear as gray levels.
            PixelFormat format = bitmapSource.Format.ChannelFormat();
            return BitmapSource.Create(
                    bitmapSource.PixelWidth,
                    bitmapSource.PixelHeight,
                    bitmapSource.DpiX,
                    bitmapSource.DpiY,
                    format == PixelFormats.Indexed8 ? PixelFormats.Gray8 : format,
                    null,
                    pixels,
                    stride);
        }

        /// <summary>
        /// Gets one channel representation of pixels.
        /// </summary>
        public static Array GetChannelPixels(this BitmapSource bitmapSource, Channel channel, out int stride, int padBytes = 4)
        {
            // Builds a single-channel copy in the format ChannelFormat() returns, with rows padded
            // by padBytes; the row pitch is returned through stride.
            int channelIndex = bitmapSource.Format.GetChannelIndex(channel);
            PixelFormat pf = bitmapSource.Format.ChannelFormat();
            int destinationPixelSize = pf.BytesPerPixel();
            int rowStride = pf.ComputeStride(bitmapSource.PixelWidth, padBytes);
            byte[] buffer = new byte[rowStride * bitmapSource.PixelHeight];

            // When the channel format equals the source format the image already has one channel,
            // so the whole image is copied as is.
            if (pf == bitmapSource.Format)
            {
                bitmapSource.CopyPixels(buffer, rowStride, 0);
            }
            else
            {
                int srcPixelSize = bitmapSource.Format.BytesPerPixel();
                if (destinationPixelSize == 1)
                {
                    // For a one-byte channel format each row is read through ForEachRow and the
                    // channel byte of each pixel is picked out.
                    bitmapSource.ForEachRow(row =>
                    {
                        for (int x = 0; x < row.Length; x++)
                        {
                            // Example: source pixel size 4, channel index 2, x = 5 reads row[22]
                            // and stores it at 5 + Index * rowStride.
                            buffer[x + row.Index * rowStride] = row[x * srcPixelSize + channelIndex];
                        }
                    },
                    BitmapRowAccess.Read);
                }
            }

            stride = rowStride;
            return buffer;
        }

        /// <summary>
        /// Gets inversed one channel representation of pixels in a specified channel.
        /// </summary>
        public static Array GetInverseChannelPixels(this BitmapSource bitmapSource, Channel channel, out int stride, int padBytes = 4)
        {
            // Builds an inverted single-channel copy, with 8-bit and 16-bit channel formats
            // handled separately.
            int channelIndex = bitmapSource.Format.GetChannelIndex(channel);
            PixelFormat pf = bitmapSource.Format.ChannelFormat();
            int pixelSize = pf.BytesPerPixel();
            int rowStride = pf.ComputeStride(bitmapSource.PixelWidth, padBytes);
            int size = rowStride * bitmapSource.PixelHeight;
            Array buffer = null;
            int channelCount = bitmapSource.Format.ChannelCount();


            // Any other channel pixel size matches no case, and null is returned with stride still
            // set.
            switch (pixelSize)
            {
                case 1:
                    byte[] bBuffer = new byte[size];
                    bitmapSource.ForEachRow(row =>
                    {
                        for (int x = 0; x < row.Length; x++)
                        {
                            // The row is indexed in elements with channelCount per pixel. Example:
                            // 200 becomes 255 - 200 = 55.
                            bBuffer[x + row.Index * rowStride] = (byte)(byte.MaxValue - row[x * channelCount + channelIndex]);
                        }
                    },
                    BitmapRowAccess.Read);
                    buffer = bBuffer;
                    break;
                case 2:
                    ushort[] sBuffer = new ushort[size];
                    bitmapSource.ForEachRow(row =>
                    {
                        for (int x = 0; x < row.Length; x++)
                        {
                            // Inverts within the ushort range. The output buffer holds rowStride
                            // bytes per row.
                            sBuffer[x + row.Index * (rowStride / 2)] = (ushort)(ushort.MaxValue - row[x * channelCount + channelIndex]);
                        }
                    },
                    BitmapRowAccess.Read);
                    buffer = sBuffer;
                    break;
            }

            stride = rowStride;
            return buffer;
        }

        /// <summary>
        /// Gets a <see cref="Calretec.Imaging.ImageData" /> from the <see cref="System.Windows.Media.Imaging.BitmapSource" />.
        /// </summary>
        /// <param name="bitmapSource">A source image.</param>
        /// <param name="sourceRect">Specifies the rectangle dimensions of sourceBuffer to copy. Specify <see cref="System.Windows.Int32Rect.Empty"/> to copy the entire source bitmap.</param>
        /// <param name="destinationFormat">The format of the destination image.</param>
        /// <param name="destinationPalette">The palette of the destination image.</param>
        /// <param name="destinationPixelWidth">The pixel width of the destination.</param>
        /// <param name="destinationPixelHeight">The pixel height of the destination.</param>
        /// <param name="destinationColorContext">The context of the destination color.</param>
        /// <param name="padBytes">The padding bytes in subpixel layout (padding-bits = padBytes * 8). The default value is 2.</param>
        /// <param name="alignment">The desired alignment, expressed in bytes. The default value is 8.</param>
        /// <returns>A <see cref="Calretec.Imaging.ImageData" /> that references the specified image.</returns>
        public static ImageData GetImageData(
            this BitmapSource bitmapSource, Int32Rect sourceRect,
            PixelFormat destinationFormat, BitmapPalette destinationPalette = null,
            int destinationPixelWidth = 0, int destinationPixelHeight = 0,
            System.Windows.Media.ColorContext destinationColorContext = null,
            int padBytes = 2, int alignment = 8)
        {
            // PixelFormats.Default means keep the source format.
            if (destinationFormat == PixelFormats.Default)
            {
                destinationFormat = bitmapSource.Format;
            }

            // When both sizes are 0 the source size is kept; when only one is 0 it is derived from
            // the other to keep the aspect ratio, rounded by adding 0.5.
            if (destinationPixelWidth == 0 && destinationPixelHeight == 0)
            {
                destinationPixelWidth = bitmapSource.PixelWidth;
                destinationPixelHeight = bitmapSource.PixelHeight;
            }
            else if (destinationPixelHeight == 0)
            {
                // Example: source 400x300 with width 200 gives 300 * 0.5 + 0.5 = 150.5, truncated
                // to 150.
                destinationPixelHeight = (int)(bitmapSource.PixelHeight * ((double)destinationPixelWidth / bitmapSource.PixelWidth) + 0.5);
            }
            else if (destinationPixelWidth == 0)
            {
                destinationPixelWidth = (int)(bitmapSource.PixelWidth * ((double)destinationPixelHeight / bitmapSource.PixelHeight) + 0.5);
            }

            BitmapSource bmp = bitmapSource;

            // Cropping applies whenever the rectangle differs from the full bitmap, either in
            // position or in size.
            if (bitmapSource.PixelWidth != sourceRect.Width 
                || bitmapSource.PixelHeight != sourceRect.Height
                || sourceRect.X != 0 || sourceRect.Y != 0)
            {
                // Each wrapper stacks on the previous one; pixels travel through the whole chain
                // only when CopyPixels runs at the end.
                bmp = new CroppedBitmap(bmp, sourceRect);
            }

            if (bitmapSource.PixelWidth != destinationPixelWidth || bitmapSource.PixelHeight != destinationPixelHeight)
            {
                // Scale factors are taken against the full source size. Example: source 400x300 to
                // 200x150 gives ScaleTransform(0.5, 0.5).
                bmp = new TransformedBitmap(bmp, new ScaleTransform((double)destinationPixelWidth / bitmapSource.PixelWidth, (double)destinationPixelHeight / bitmapSource.PixelHeight));
            }

            if (bitmapSource.Format != destinationFormat)
            {
                // Same choice as in WritePixels: CastedBitmap when CanCastTo allows it, otherwise
                // FormatConvertedBitmap with alpha threshold 0.
                bmp = bitmapSource.Format.CanCastTo(destinationFormat)
                    ? new CastedBitmap(bmp, destinationFormat, destinationPalette)
                    : new FormatConvertedBitmap(bmp, destinationFormat, destinationPalette, 0);
            }

            // The ImageData is sized from the final bitmap in the chain, with the requested
            // padding and alignment.
            var image = new ImageData(
                bmp.PixelWidth,
                bmp.PixelHeight, 
                bmp.Format, padBytes, alignment);

            bmp.CopyPixels(
                new Int32Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight),
                image.Buffer, image.BufferSize, image.Stride);

            return image;
        }

        /// <summary>
        /// Clips a copy so the source rectangle stays inside the source image and its placement
        /// stays inside the destination image. destinationX, destinationY and sourceRect are
        /// adjusted through ref, and the result is the destination rectangle actually covered, or
        /// Int32Rect.Empty when nothing is left.
        /// </summary>
        public static Int32Rect CoerceCoords(int destinationWidth, int destinationHeight, ref int destinationX, ref int destinationY, int sourceWidth, int sourceHeight, ref Int32Rect sourceRect)
        {
            // Left and top crops are how far either start lies before 0.
            int cropLeft = Math.Max(0, -Math.Min(sourceRect.X, destinationX));
            int cropTop = Math.Max(0, -Math.Min(sourceRect.Y, destinationY));
            // Right and bottom crops are how far either end runs past its image, measured with the
            // width before any left crop. Example: destination 100x100, source 50x50, sourceRect
            // (0, 0, 30, 30), destinationX -10, destinationY 80 give cropLeft 10, cropTop 0,
            // cropRight 0 and cropBottom 10.
            int cropRight = Math.Max(0, Math.Max(
                        destinationX - (destinationWidth - sourceRect.Width),
                        sourceRect.X - (sourceWidth - sourceRect.Width)));
            int cropBottom = Math.Max(0, Math.Max(
                        destinationY - (destinationHeight - sourceRect.Height),
                        sourceRect.Y - (sourceHeight - sourceRect.Height)));

            // A left crop moves both starts right by the same amount and shrinks the width. In the
            // example, destinationX becomes 0, sourceRect.X 10 and the width 20.
            if (cropLeft > 0)
            {
                sourceRect.Width -= cropLeft;
                destinationX += cropLeft;
                sourceRect.X += cropLeft;
            }
            if (cropTop > 0)
            {
                sourceRect.Height -= cropTop;
                destinationY += cropTop;
                sourceRect.Y += cropTop;
            }
            // Right and bottom crops only shrink the size. In the example the height becomes 20
            // and the result is (0, 80, 20, 20).
            if (cropRight > 0) { sourceRect.Width -= cropRight; }
            if (cropBottom > 0) { sourceRect.Height -= cropBottom; }
            // A rectangle clipped down to no area returns Int32Rect.Empty, although the ref values
            // are still updated.
            if (sourceRect.Width > 0 && sourceRect.Height > 0)
            {
                return new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
            }
            return Int32Rect.Empty;
        }

        public static Int32Rect CoerceCoords(this BitmapSource destination, ref int destinationX, ref int destinationY, BitmapSource source, ref Int32Rect sourceRect)
        {
            // Extension form that takes both image sizes from the bitmaps' pixel dimensions.
            return BitmapSourceExtensions.CoerceCoords(destination.PixelWidth, destination.PixelHeight, ref destinationX, ref destinationY, source.PixelWidth, source.PixelHeight, ref sourceRect);
        }

        public static Int32Rect WritePixelsSafe(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, int sourcePixelWidth, int sourcePixelHeight)
        {
            // After clipping, sourceRect, destinationX and destinationY describe the part that
            // fits.
            Int32Rect coerced = CoerceCoords(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, ref destinationX, ref destinationY, sourcePixelWidth, sourcePixelHeight, ref sourceRect);

            // WPF's WritePixels runs only when some area remains; the clipped destination
            // rectangle is returned either way.
            if (!coerced.IsEmpty)
            {
                writeableBitmap.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
            }

            return coerced;
        }

        /// <summary>
        /// Clips like WritePixelsSafe, then copies one byte per pixel from sourceChannelIndex of
        /// the source buffer into destinationChannel of the bitmap, leaving the other channels as
        /// they were.
        /// </summary>
        public static unsafe Int32Rect WriteChannelSafe(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, int sourcePixelWidth, int sourcePixelHeight, Channel destinationChannel, int sourceChannelIndex)
        {
            Int32Rect coerced = CoerceCoords(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, ref destinationX, ref destinationY, sourcePixelWidth, sourcePixelHeight, ref sourceRect);

            if (!coerced.IsEmpty)
            {
                writeableBitmap.Lock();
                int y, x;

                int destinationPixelSize = writeableBitmap.Format.BytesPerPixel();
                // The source pixel size is derived from the stride by integer division. Example:
                // stride 300 and width 100 give 3; a padded stride of 304 still gives 3.
                int sourcePixelSize = sourceBufferStride / sourcePixelWidth;

                // Both start pointers are placed at the clipped coordinates before the row loop.
                byte* pd = (byte*)(writeableBitmap.BackBuffer + destinationX * destinationPixelSize + destinationY * writeableBitmap.BackBufferStride);
                byte* ps = (byte*)(sourceBuffer + sourceRect.X * sourcePixelSize + sourceRect.Y * sourceBufferStride);

                int destinationChannelIndex = writeableBitmap.Format.GetChannelIndex(destinationChannel);

                for (y = 0; y < sourceRect.Height; ++y)
                {
                    var pdrow = pd + y * writeableBitmap.BackBufferStride;
                    var psrow = ps + y * sourceBufferStride;
                    for (x = 0; x < sourceRect.Width; ++x)
                    {
                        // One byte per pixel is copied, from the source's channel byte to the
                        // destination's channel byte.
                        pdrow[destinationChannelIndex] = psrow[sourceChannelIndex];

                        pdrow += destinationPixelSize;
                        psrow += sourcePixelSize;
                    }
                }

                // Only the clipped rectangle is marked dirty, and Unlock follows.
                writeableBitmap.AddDirtyRect(coerced);
                writeableBitmap.Unlock();
            }

            return coerced;
        }

        /// <summary>
        /// Reads the image one row at a time and returns false at the first byte that is not 0 (for
        /// black) or 255 (for white). Every byte of a pixel counts, alpha included, so a Bgra32
        /// image is black only when alpha is 0 as well. An image with no rows returns true.
        /// </summary>
        private static bool IsSolid(BitmapSource bitmapSource, bool isBlack)
        {
            Int32Rect rect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
            // scanSize counts only the pixel bytes of a row, so the padding at the end of buffer
            // is not compared.
            int x, scanSize = bitmapSource.PixelWidth * bitmapSource.Format.BytesPerPixel();

            int stride = bitmapSource.BufferStride();
            byte[] buffer = new byte[stride];

            byte px = isBlack ? (byte)0 : (byte)255;

            while (rect.Y < bitmapSource.PixelHeight)
            {
                bitmapSource.CopyPixels(rect, buffer, stride, 0);

                for (x = 0; x < scanSize; ++x)
                {
                    if (buffer[x] != px) { return false; }
                }

                ++rect.Y;
            }
            return true;
        }

        /// <summary>
        /// Searches a gray or Indexed8 image for a pixel whose first channel equals color.R; other
        /// formats throw NotImplementedException. The scan stops at the first match.
        /// </summary>
        public static bool ContainsColor(this BitmapSource bitmapSource, Color color)
        {
            if (bitmapSource.Format.IsGray() || bitmapSource.Format == PixelFormats.Indexed8)
            {
                Int32Rect rect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
                int channelCount = bitmapSource.Format.ChannelCount();

                // For 16-bit samples only the high byte is compared. Example: 0x8A12 >> 8 is 0x8A.
                if (bitmapSource.Format.BitDepth() == GrayBitDepth.SixteenBit)
                {
                    byte h = color.R;
                    ushort[] buffer = new ushort[bitmapSource.PixelWidth * channelCount];
                    while (rect.Y < bitmapSource.PixelHeight)
                    {
                        // The byte size passed is the ushort count times 2; one row is copied at a
                        // time, so the offset stays 0.
                        bitmapSource.CopyPixels(rect, buffer, buffer.Length * 2, 0);

                        // Stepping by channelCount checks the first channel of every pixel.
                        for (int x = 0; x < buffer.Length; x += channelCount)
                        {
                            if ((buffer[x] >> 8) == h)
                            {
                                return true;
                            }
                        }

                        ++rect.Y;
                    }
                }
                else
                {
                    byte h = color.R;
                    byte[] buffer = new byte[bitmapSource.PixelWidth * channelCount];
                    while (rect.Y < bitmapSource.PixelHeight)
                    {
                        bitmapSource.CopyPixels(rect, buffer, buffer.Length, 0);

                        for (int x = 0; x < buffer.Length; x += channelCount)
                        {
                            if (buffer[x] == h)
                            {
                                return true;
                            }
                        }

                        ++rect.Y;
                    }
                }

                return false;
            }
            throw new NotImplementedException();
        }

        public static bool IsBlack(this BitmapSource bitmapSource) { return IsSolid(bitmapSource, true); }


        public static bool IsWhite(this BitmapSource bitmapSource) { return IsSolid(bitmapSource, false); }

        /// <summary>
        /// Finds the smallest and largest value of each channel over all pixels and turns them into
        /// colors. Each channel is tracked on its own, so minColor can combine channels from
        /// different pixels: pixels (10, 200) and (50, 100) give min (10, 100) and max (50, 200).
        /// </summary>
        public static void GetMinMaxColors(this BitmapSource bitmapSource, out Color minColor, out Color maxColor)
        {
            int x, y, channelCount = bitmapSource.Format.ChannelCount();
            Int32Rect rect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);

            if (bitmapSource.Format.BitDepth() == GrayBitDepth.SixteenBit)
            {
                // The arrays hold four entries, so at most four channels are tracked.
                ushort[] lt = new ushort[4], gt = new ushort[4];
                ushort[] buffer = new ushort[bitmapSource.PixelWidth * channelCount];

                while (rect.Y < bitmapSource.PixelHeight)
                {
                    bitmapSource.CopyPixels(rect, buffer, buffer.Length * 2, 0);

                    // On the first row both extremes are seeded from the first pixel, so the
                    // else-if below cannot miss a maximum.
                    if (rect.Y == 0) 
                    { 
                        for (y = 0; y < channelCount; ++y) { lt[y] = gt[y] = buffer[y]; }
                    }
                    
                    for (x = 0; x < buffer.Length; x += channelCount)
                    {
                        for (y = 0; y < channelCount; ++y)
                        {
                            if (buffer[x + y] < lt[y]) { lt[y] = buffer[x + y]; } 
                            else if (buffer[x + y] > gt[y]) { gt[y] = buffer[x + y]; }
                        }
                    }

                    ++rect.Y;
                }

                minColor = bitmapSource.Format.ColorFromValues(lt);
                maxColor = bitmapSource.Format.ColorFromValues(gt);
                return;
            }
            else
            {
                byte[] lt = new byte[4], gt = new byte[4];
                byte[] buffer = new byte[bitmapSource.PixelWidth * channelCount];

                while (rect.Y < bitmapSource.PixelHeight)
                {
                     bitmapSource.CopyPixels(rect, buffer, buffer.Length, 0);

                    if (rect.Y == 0) 
                    { 
                        for (y = 0; y < channelCount; ++y) { lt[y] = gt[y] = buffer[y]; }
                    }
                    
                    for (x = 0; x < buffer.Length; x += channelCount)
                    {
                        for (y = 0; y < channelCount; ++y)
                        {
                            if (buffer[x + y] < lt[y]) { lt[y] = buffer[x + y]; } 
                            else if (buffer[x + y] > gt[y]) { gt[y] = buffer[x + y]; }
                        }
                    }

                    ++rect.Y;
                }

                minColor = bitmapSource.Format.ColorFromValues(lt);
                maxColor = bitmapSource.Format.ColorFromValues(gt);
            }
        }

        /// <summary>
        /// Builds a 256-bin histogram from a raw buffer. Gray8 and Indexed8 fill the L bins and
        /// copy them to R, G and B; Bgr24, Bgr32 and Bgra32 fill B, G and R from bytes 0, 1 and 2
        /// and L from ColorHelper.RGBToGray. Other formats throw NotSupportedException.
        /// </summary>
        public static unsafe HistogramData ComputeHistogram(int width, int height, IntPtr buffer, int bufferStride, PixelFormat pixelFormat)
        {
            HistogramData d = new HistogramData();
            int i, x, y;

            if (pixelFormat == PixelFormats.Gray8 || pixelFormat == PixelFormats.Indexed8)
            {
                byte* xi;

                // In this function x counts rows and y counts pixels within a row.
                for (x = 0; x < height; ++x)
                {
                    xi = (byte*)(buffer + x * bufferStride);

                    for (y = 0; y < width; ++y)
                    {
                        ++d.L[*xi];
                        ++xi;
                    }

                }

                for (i = 0; i < 256; ++i)
                {
                    d.R[i] = d.L[i];
                    d.G[i] = d.L[i];
                    d.B[i] = d.L[i];
                    // MaxHeight is the tallest bin over all 256 gray levels.
                    d.MaxHeight = IntHelper.Max(d.MaxHeight, d.L[i]);
                }

                return d;
            }
            else if (pixelFormat == PixelFormats.Bgr24 || pixelFormat == PixelFormats.Bgr32 || pixelFormat == PixelFormats.Bgra32)
            {
                byte* xi;
                // The per-pixel step is the stride divided by the width. Example: Bgr24 width 100
                // with stride 300 gives 3, Bgra32 with stride 400 gives 4, and a padded stride of
                // 304 still gives 3.
                int stride = bufferStride / width;

                for (x = 0; x < height; ++x)
                {
                    xi = (byte*)(buffer + x * bufferStride);

                    for (y = 0; y < width; ++y)
                    {
                        ++d.B[*xi];
                        ++d.G[xi[1]];
                        ++d.R[xi[2]];

                        ++d.L[ColorHelper.RGBToGray(*xi, xi[1], xi[2])];

                        xi += stride;
                    }

                }

                for (i = 0; i < 256; ++i)
                {
                    // Here MaxHeight is the tallest bin among R, G and B; the L bins are not
                    // included.
                    d.MaxHeight = IntHelper.Max(IntHelper.Max(IntHelper.Max(d.MaxHeight, d.R[i]), d.G[i]), d.B[i]);
                }

                return d;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets a <see cref="Calretec.Imaging.HistogramData" /> from the <see cref="BitmapSource" />.
        /// </summary>
        public static unsafe HistogramData GetHistogram(this BitmapSource bitmapSource)
        {
            // Gray and indexed images count byte values directly; every other format is first
            // turned into 8-bit three-channel pixels by IppImage.
            if (bitmapSource.Format == PixelFormats.Gray8 || bitmapSource.Format == PixelFormats.Indexed8)
            {
                HistogramData d = new HistogramData();
                int i;

                if (bitmapSource is WriteableBitmap)
                {
                    // A WriteableBitmap's back buffer is read in place, row by row, without Lock.
                    byte* buffer;
                    WriteableBitmap wb = (WriteableBitmap)bitmapSource;

                    for (i = 0; i < bitmapSource.PixelHeight; ++i)
                    {
                        buffer = (byte*)(wb.BackBuffer + i * wb.BackBufferStride);

                        for (int j = 0; j < bitmapSource.PixelWidth; ++j)
                        {
                            ++d.L[*buffer];
                            ++buffer;
                        }

                    }
                }
                else
                {
                    // Other sources are read as Gray8 through a FormatConvertedBitmap and counted
                    // row by row.
                    BitmapSource bmp = bitmapSource is WriteableBitmap ? bitmapSource : new FormatConvertedBitmap(bitmapSource, PixelFormats.Gray8, null, 0.5);

                    bmp.ForEachRow(row =>
                    {
                        for (int x = 0; x < row.Length; ++x)
                        {
                            ++d.L[row[x]];
                        }
                    },
                    BitmapRowAccess.Read);
                }

                for (i = 0; i < 256; ++i)
                {
                    d.R[i] = d.L[i];
                    d.G[i] = d.L[i];
                    d.B[i] = d.L[i];

                    // MaxHeight skips bins 0 and 255 while Peak covers all of them. Example: 1000
                    // pixels at 0 and 300 at 128 give MaxHeight 300 and Peak 1000.
                    int v = d.L[i];
                    if (i >= 1 && i < 255)
                    {
                        d.MaxHeight = IntHelper.Max(d.MaxHeight, v);
                    }
                    d.Peak = IntHelper.Max(d.Peak, v);
                }

                return d;
            }
            else
            {
                IppImage iImg = new IppImage(bitmapSource, bitmapSource.Bounds(), 0, IppFormat.ippFormat_8u_C3, true);
                HistogramData d = new HistogramData();

                for (int y = 0; y < iImg.Height; ++y)
                {
                    byte* xi = (byte*)iImg.GetBuffer(0, y);

                    for (int x = 0; x < iImg.Width; ++x)
                    {
                        // Bytes 0, 1 and 2 of each IppImage pixel go to R, G and B, and L comes
                        // from RGBToGray.
                        ++d.R[*xi];
                        ++d.G[xi[1]];
                        ++d.B[xi[2]];
                        ++d.L[ColorHelper.RGBToGray(*xi, xi[1], xi[2])];
                        xi += 3;
                    }

                }

                for (int i = 0; i < 256; ++i)
                {
                    // MaxHeight and Peak are taken from the L bins in this branch, with the same
                    // exclusion of 0 and 255.
                    int v = d.L[i];
                    if (i >= 1 && i < 255)
                    {
                        d.MaxHeight = IntHelper.Max(d.MaxHeight, v);
                    }

                    d.Peak = IntHelper.Max(d.Peak, v);
                }

                return d;
            }
        }

        /// <summary>
        /// Crops away fully transparent outer rows and columns. A format without alpha is returned
        /// unchanged, and an image with no pixel of nonzero alpha returns null.
        /// </summary>
        public static BitmapSource Trim(this BitmapSource bitmapSource)
        {
            if (!bitmapSource.Format.HasAlpha()) { return bitmapSource; }

            bool[] column = new bool[bitmapSource.PixelWidth], row = new bool[bitmapSource.PixelHeight];

            // Every row and column starts as empty and is cleared by any pixel whose alpha is
            // above 0.
            for (int i = 0; i < bitmapSource.PixelWidth; ++i) { column[i] = true; }
            for (int i = 0; i < bitmapSource.PixelHeight; ++i) { row[i] = true; }

            int channelCount = bitmapSource.Format.ChannelCount();
            int alphaIndex = bitmapSource.Format.GetChannelIndex(Channel.Alpha);

            bitmapSource.ForEachRow(r =>
            {
                for (int x = 0; x < bitmapSource.PixelWidth; ++x)
                {
                    // The row is indexed in elements, channelCount per pixel, with alphaIndex
                    // picking the alpha value.
                    if (r[x * channelCount + alphaIndex] > 0)
                    {
                        column[x] = false;
                        row[r.Index] = false;
                    }
                }
            },
            BitmapRowAccess.Read);

            int left = 0, top = 0, right = bitmapSource.PixelWidth, bottom = bitmapSource.PixelHeight;
            // left and top count the leading empty columns and rows; right and bottom step back
            // over the trailing ones. Example: width 10 with columns 0, 1, 8 and 9 empty gives
            // left 2 and right 8, a width of 6.
            for (int i = 0; i < bitmapSource.PixelWidth && column[i]; ++i) { ++left; }
            for (int i = 0; i < bitmapSource.PixelHeight && row[i]; ++i) { ++top; }
            for (int i = 0; i < bitmapSource.PixelWidth && column[bitmapSource.PixelWidth - i - 1]; ++i) { --right; }
            for (int i = 0; i < bitmapSource.PixelHeight && row[bitmapSource.PixelHeight - i - 1]; ++i) { --bottom; }

            if (right > left && bottom > top)
            {
                return new CroppedBitmap(bitmapSource, new Int32Rect(left, top, right - left, bottom - top));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Walks a BufferedBitmap row by row, optionally in another pixel format, handing each row
        /// to action and, for write access, storing the row back into the bitmap's buffer. Rows run
        /// in order on the calling thread.
        /// </summary>
        public static void ForEachRow(this BufferedBitmap bufferedBitmap,
            Action<BitmapRowData> action, BitmapRowAccess access,
            PixelFormat destinationFormat, bool parallel = true)
        {
            if (destinationFormat == PixelFormats.Default)
            {
                destinationFormat = bufferedBitmap.Format;
            }

            // The scanline element type follows the destination format: float for 128-bit float
            // and Gray32Float, ushort for Rgba64, byte otherwise, with the element count chosen so
            // the array spans stride bytes.
            int stride = bufferedBitmap.BufferStride(32);
            Array scanline;
            if (destinationFormat == PixelFormats.Rgba128Float || destinationFormat == PixelFormats.Gray32Float)
            {
                scanline = new float[stride / 4];
            }
            else if (destinationFormat == PixelFormats.Rgba64)
            {
                scanline = new ushort[stride / 2];
            }
            else
            {
                scanline = new byte[stride];
            }

            // A different destination format is read through FormatConvertedBitmap with alpha
            // threshold 0.5.
            bool isConverted = destinationFormat != bufferedBitmap.Format;
            BitmapSource bitmapSource = isConverted ? new FormatConvertedBitmap(bufferedBitmap, destinationFormat, null, 0.5) : bufferedBitmap;
            Int32Rect rect = new Int32Rect(0, 0, bufferedBitmap.PixelWidth, 1);

            // The scanline is pinned so that scanlinePtr stays valid while raw copies run from it. It is
            // freed at the end.
            GCHandle handle = GCHandle.Alloc(scanline, GCHandleType.Pinned);
            IntPtr scanlinePtr = handle.AddrOfPinnedObject();
            // An unmanaged staging row, with 64 spare bytes, in the destination format. convertedBack reads
            // it back in the bitmap's own format to write converted rows home.
            IntPtr stagingRow = Marshal.AllocHGlobal(stride + 64);
            FormatConvertedBitmap convertedBack = new FormatConvertedBitmap(
                BitmapSource.Create(bufferedBitmap.PixelWidth, 1, 96, 96, destinationFormat, null, stagingRow, stride + 64, stride + 64),
                bufferedBitmap.Format, null, 0.5);

            // Read-and-write access: each row is read, passed to action, then written back to the
            // same row of the buffer.
            if (((access & BitmapRowAccess.Write) == BitmapRowAccess.Write) && (access & BitmapRowAccess.Read) == BitmapRowAccess.Read)
            {
                while (rect.Y < bitmapSource.PixelHeight)
                {
                    // The bitmap's own rows are addressed with its Stride, independent of the
                    // scanline stride.
                    IntPtr bufferRow = IntPtr.Add(bufferedBitmap.Buffer, rect.Y * bufferedBitmap.Stride);
                    bitmapSource.CopyPixels(rect, scanline, stride, 0);

                    action(new BitmapRowData(rect.Y, scanline));

                    // A converted row is copied to the staging row and wrapped in a new one-row
                    // bitmap, which FormatConvertedBitmap turns back into the bitmap's format
                    // directly into the buffer row.
                    if (isConverted)
                    {
                        Calretec.Imaging.Memory.MemoryUtil.CopyUnmanagedMemory(scanlinePtr, stagingRow, stride);
                        convertedBack = new FormatConvertedBitmap(
                            BitmapSource.Create(bufferedBitmap.PixelWidth, 1, 96, 96, destinationFormat, null, stagingRow, stride + 64, stride + 64),
                            bufferedBitmap.Format, null, 0.5);
                        convertedBack.CopyPixels(new Int32Rect(0, 0, rect.Width, 1), bufferRow, bufferedBitmap.Stride, bufferedBitmap.Stride);
                    }
                    else
                    {
                        // Without conversion the scanline bytes are copied straight back into the
                        // buffer row.
                        Calretec.Imaging.Memory.MemoryUtil.CopyUnmanagedMemory(scanlinePtr, bufferRow, stride);
                    }

                    ++rect.Y;
                }
            }
            else if ((access & BitmapRowAccess.Write) == BitmapRowAccess.Write)
            {
                // Write-only access skips the read, so action receives the scanline as the
                // previous row left it, all zeros for the first row.
                while (rect.Y < bitmapSource.PixelHeight)
                {
                    IntPtr bufferRow = IntPtr.Add(bufferedBitmap.Buffer, rect.Y * bufferedBitmap.Stride);

                    action(new BitmapRowData(rect.Y, scanline));

                    if (isConverted)
                    {
                        Calretec.Imaging.Memory.MemoryUtil.CopyUnmanagedMemory(scanlinePtr, stagingRow, stride);
                        convertedBack = new FormatConvertedBitmap(
                            BitmapSource.Create(bufferedBitmap.PixelWidth, 1, 96, 96, destinationFormat, null, stagingRow, stride + 64, stride + 64),
                            bufferedBitmap.Format, null, 0.5);
                        convertedBack.CopyPixels(new Int32Rect(0, 0, rect.Width, 1), bufferRow, bufferedBitmap.Stride, bufferedBitmap.Stride);
                    }
                    else
                    {
                        Calretec.Imaging.Memory.MemoryUtil.CopyUnmanagedMemory(scanlinePtr, bufferRow, stride);
                    }

                    ++rect.Y;
                }
            }
            else
            {
                // Read-only access copies each row into the scanline and calls action; nothing is
                // written back.
                while (rect.Y < bitmapSource.PixelHeight)
                {
                    bitmapSource.CopyPixels(rect, scanline, stride, 0);
                    action(new BitmapRowData(rect.Y, scanline));
                    ++rect.Y;
                }
            }

            // The pinned handle and the staging row are released only after every row is done.
            handle.Free();
            Marshal.FreeHGlobal(stagingRow);
        }

        /// <summary>
        /// Walks any BitmapSource row by row, handing each row to action as a byte, ushort or float
        /// scanline according to the format's bit depth. Read-only access copies rows through
        /// CopyPixels; write access has separate paths for WriteableBitmap, BufferedBitmap and
        /// other sources locked through WIC.
        /// </summary>
        public static void ForEachRow(this BitmapSource bitmapSource, Action<BitmapRowData> action, BitmapRowAccess access = BitmapRowAccess.Read)
        {
            Int32Rect rect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);

            int stride = bitmapSource.BufferStride();
            Array scanline;
            if (bitmapSource.Format.BitDepth() == GrayBitDepth.EightBit)
            {
                scanline = new byte[stride];
            }
            else if (bitmapSource.Format.BitDepth() == GrayBitDepth.SixteenBit)
            {
                scanline = new ushort[stride / 2];
            }
            else
            {
                scanline = new float[stride / 4];
            }

            if (((access & BitmapRowAccess.Write) == BitmapRowAccess.Write))
            {
                if (bitmapSource is WriteableBitmap)
                {
                    WriteableBitmap bmp = bitmapSource as WriteableBitmap;

                    // The WriteableBitmap stays locked for the whole loop; each row is copied out,
                    // passed to action and put back with WritePixels, and the whole image is
                    // marked dirty before Unlock.
                    bmp.Lock();
                    if ((access & BitmapRowAccess.Read) == BitmapRowAccess.Read)
                    {
                        while (rect.Y < bitmapSource.PixelHeight)
                        {
                            bmp.CopyPixels(rect, scanline, stride, 0);
                            action(new BitmapRowData(rect.Y, scanline));
                            bmp.WritePixels(rect, scanline, stride, 0);
                            ++rect.Y;
                        }
                    }
                    else
                    {
                        while (rect.Y < bitmapSource.PixelHeight)
                        {
                            action(new BitmapRowData(rect.Y, scanline));
                            bmp.WritePixels(rect, scanline, stride, 0);
                            ++rect.Y;
                        }
                    }

                    bmp.AddDirtyRect(new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight));
                    bmp.Unlock();
                    return;
                }
                else
                {
                    #region BufferedBitmap
                    // A BufferedBitmap is read and written in place, with rows addressed as rect.Y
                    // * stride into its Buffer.
                    if (bitmapSource is BufferedBitmap)
                    {
                        BufferedBitmap bmp = bitmapSource as BufferedBitmap;
                        if (bmp == null) return;
                        if ((access & BitmapRowAccess.Read) == BitmapRowAccess.Read)
                        {
                            // Marshal.Copy has no ushort[] overload, so byte scanlines use
                            // Marshal.Copy while the others are pinned and copied raw.
                            if (scanline is byte[])
                            {
                                while (rect.Y < bitmapSource.PixelHeight)
                                {
                                    IntPtr ptr = IntPtr.Add(bmp.Buffer, rect.Y * stride);
                                    Marshal.Copy(ptr, (byte[])scanline, 0, stride);
                                    action(new BitmapRowData(rect.Y, scanline));
                                    Marshal.Copy((byte[])scanline, 0, ptr, stride);
                                    ++rect.Y;
                                }
                            }
                            else
                            {
                                GCHandle handle = GCHandle.Alloc(scanline, GCHandleType.Pinned);
                                IntPtr scanlineBuffer = handle.AddrOfPinnedObject();

                                while (rect.Y < bitmapSource.PixelHeight)
                                {
                                    IntPtr ptr = IntPtr.Add(bmp.Buffer, rect.Y * stride);
                                    MemoryUtil.CopyUnmanagedMemory(ptr, scanlineBuffer, stride);
                                    action(new BitmapRowData(rect.Y, scanline));
                                    MemoryUtil.CopyUnmanagedMemory(scanlineBuffer, ptr, stride);
                                    ++rect.Y;
                                }

                                handle.Free();
                            }
                        }
                        else
                        {
                            if (scanline is byte[])
                            {
                                while (rect.Y < bitmapSource.PixelHeight)
                                {
                                    action(new BitmapRowData(rect.Y, scanline));
                                    Marshal.Copy((byte[])scanline, 0, IntPtr.Add(bmp.Buffer, rect.Y * stride), stride);
                                    ++rect.Y;
                                }
                            }
                            else
                            {
                                GCHandle handle = GCHandle.Alloc(scanline, GCHandleType.Pinned);
                                IntPtr scanlineBuffer = handle.AddrOfPinnedObject();

                                while (rect.Y < bitmapSource.PixelHeight)
                                {
                                    action(new BitmapRowData(rect.Y, scanline));
                                    MemoryUtil.CopyUnmanagedMemory(scanlineBuffer, IntPtr.Add(bmp.Buffer, rect.Y * stride), stride);
                                    ++rect.Y;
                                }

                                handle.Free();
                            }
                        }

                        return;
                    }
                    #endregion

                    #region LockHandle
                    // Other sources are locked through WIC with the access bits cast to LockFlags,
                    // and rows are read and written at DataPointer.
                    WICBitmap wicBmp = new WICBitmap(bitmapSource);
                    WICBitmapLock bitmapLock;
                    // When the lock cannot be taken the method returns without calling action.
                    if (wicBmp.TryLock((LockFlags)access, out bitmapLock))
                    {
                        if ((access & BitmapRowAccess.Read) == BitmapRowAccess.Read)
                        {
                            if (scanline is byte[])
                            {
                                while (rect.Y < bitmapSource.PixelHeight)
                                {
                                    IntPtr ptr = IntPtr.Add(bitmapLock.DataPointer, rect.Y * stride);
                                    Marshal.Copy(ptr, (byte[])scanline, 0, stride);
                                    action(new BitmapRowData(rect.Y, scanline));
                                    Marshal.Copy((byte[])scanline, 0, ptr, stride);
                                    ++rect.Y;
                                }
                            }
                            else
                            {
                                GCHandle handle = GCHandle.Alloc(scanline, GCHandleType.Pinned);
                                IntPtr scanlineBuffer = handle.AddrOfPinnedObject();

                                while (rect.Y < bitmapSource.PixelHeight)
                                {
                                    IntPtr ptr = IntPtr.Add(bitmapLock.DataPointer, rect.Y * stride);
                                    MemoryUtil.CopyUnmanagedMemory(ptr, scanlineBuffer, stride);
                                    action(new BitmapRowData(rect.Y, scanline));
                                    MemoryUtil.CopyUnmanagedMemory(scanlineBuffer, ptr, stride);
                                    ++rect.Y;
                                }

                                handle.Free();
                            }
                        }
                        else
                        {
                            if (scanline is byte[])
                            {
                                while (rect.Y < bitmapSource.PixelHeight)
                                {
                                    action(new BitmapRowData(rect.Y, scanline));
                                    Marshal.Copy((byte[])scanline, 0, IntPtr.Add(bitmapLock.DataPointer, rect.Y * stride), stride);
                                    ++rect.Y;
                                }
                            }
                            else
                            {
                                GCHandle handle = GCHandle.Alloc(scanline, GCHandleType.Pinned);
                                IntPtr scanlineBuffer = handle.AddrOfPinnedObject();

                                while (rect.Y < bitmapSource.PixelHeight)
                                {
                                    action(new BitmapRowData(rect.Y, scanline));
                                    MemoryUtil.CopyUnmanagedMemory(scanlineBuffer, IntPtr.Add(bitmapLock.DataPointer, rect.Y * stride), stride);
                                    ++rect.Y;
                                }

                                handle.Free();
                            }
                        }

                    // The lock is disposed once every row has been handled.
                    bitmapLock.Dispose();
                    return;
                    }
                    return;
                    #endregion
                }
            }

            // Read-only access: each row is copied into the scanline and passed to action.
            while (rect.Y < bitmapSource.PixelHeight)
            {
                bitmapSource.CopyPixels(rect, scanline, stride, 0);
                action(new BitmapRowData(rect.Y, scanline));
                ++rect.Y;
            }
        }

        public static Int32Rect Bounds(this BitmapSource bitmapSource)
        {
            return new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight);
        }

        public static int LongEdge(this BitmapSource bitmapSource)
        {
            return Math.Max(bitmapSource.PixelWidth, bitmapSource.PixelHeight);
        }

        public static int ShortEdge(this BitmapSource bitmapSource)
        {
            return Math.Min(bitmapSource.PixelWidth, bitmapSource.PixelHeight);
        }

        public static double Diagonal(this BitmapSource bitmapSource)
        {
            // Pixel diagonal. Example: 3x4 gives 5.
            return Math.Sqrt(bitmapSource.PixelWidth * bitmapSource.PixelWidth + bitmapSource.PixelHeight * bitmapSource.PixelHeight);
        }

        public static bool TryGetBuffer(this BitmapSource bitmapSource, Int32Rect sourceRect, out IntPtr buffer, out int stride)
        {
            // Locates the rectangle's top-left pixel only; width and height are not used.
            return bitmapSource.TryGetBuffer(sourceRect.X, sourceRect.Y, out buffer, out stride);
        }

        public static bool TryGetBuffer(this BitmapSource bitmapSource, out IntPtr buffer, out int stride)
        {
            return bitmapSource.TryGetBuffer(0, 0, out buffer, out stride);
        }

        /// <summary>
        /// Lists the bitmap and then every parent reached through GetParent, one ToString() per
        /// line, nearest first.
        /// </summary>
        public static string GetHierarchy(this BitmapSource bitmapSource, bool includeItself = true)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (includeItself) { sb.AppendLine(bitmapSource.ToString()); }

            for (BitmapSource bmp = bitmapSource.GetParent(); bmp != null; bmp = bmp.GetParent())
            {
                sb.AppendLine(bmp.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same walk as GetHierarchy, collecting the bitmaps themselves, nearest first.
        /// </summary>
        public static List<BitmapSource> GetAncestors(this BitmapSource bitmapSource, bool includeSelf)
        {
            List<BitmapSource> ancestors = new List<BitmapSource>();

            if (includeSelf) { ancestors.Add(bitmapSource); }

            for (BitmapSource bmp = bitmapSource.GetParent(); bmp != null; bmp = bmp.GetParent())
            {
                ancestors.Add(bmp);
            }

            return ancestors;
        }

        /// <summary>
        /// ChainedBitmap and TransformedBitmap expose their source directly; any other type is
        /// asked for a DecoderImpl property by reflection, and null ends the chain when that
        /// property is absent or does not hold a BitmapSource.
        /// </summary>
        public static BitmapSource GetParent(this BitmapSource bitmapSource)
        {
            if (bitmapSource is ChainedBitmap) return ((ChainedBitmap)bitmapSource).Source;
            if (bitmapSource is TransformedBitmap) return ((TransformedBitmap)bitmapSource).Source;

            var prop = bitmapSource.GetType().GetProperty("DecoderImpl");
            if (prop == null)
            {
                return null;
            }

            return prop.GetValue(bitmapSource, null) as BitmapSource;
        }

        #endregion

        #region Saving

        /// <summary>
        /// Gets whether the extension of file name is the same as the specified value.
        /// </summary>
        /// <param name="fileName">A File name.</param>
        /// <param name="extension">An extenstion.</param>
        /// <returns><see langword="true"/> if match; otherwise <see langword="false"/>.</returns>
        public static bool IsMatchExtension(this string fileName, string extension)
        {
            System.Text.RegularExpressions.Regex regex;
            // FilterHelperEx.GetSaveImageFileFilter builds the regex for the given extension, and
            // the file name is matched against it.
            FilterHelperEx.GetSaveImageFileFilter(new[] { extension }, out regex);
            return regex.IsMatch(fileName);
        }

        public static bool IsMatchExtensions(this string fileName, string[] extensions)
        {
            System.Text.RegularExpressions.Regex regex;
            // Same as IsMatchExtension, with one regex built for all extensions.
            FilterHelperEx.GetSaveImageFileFilter(extensions, out regex);
            return regex.IsMatch(fileName);
        }

        /// <summary>
        /// Saves the image to a JPEG file.
        /// </summary>
        /// <param name="bitmapSource">A source image.</param>
        /// <param name="stream">A stream to save the file.</param>
        /// <param name="qualityLevel">The quality level of JPEG image, 1 (lowest quality, highest comparison) to 100 (highest quality, lowest comparison).</param>
        public static void SaveJpeg(this BitmapSource bitmapSource, Stream stream, int qualityLevel = 75)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            // A BitmapFrame is added as is; any other source is wrapped with BitmapFrame.Create,
            // since encoders take frames.
            encoder.Frames.Add(bitmapSource as BitmapFrame ?? BitmapFrame.Create(bitmapSource));
            // JpegBitmapEncoder accepts quality levels from 1 to 100.
            encoder.QualityLevel = qualityLevel;
            encoder.Save(stream);
        }

        /// <summary>
        /// Saves the image to a JPEG file.
        /// </summary>
        /// <param name="bitmapSource">A source image.</param>
        /// <param name="fileName">A File name.</param>
        /// <param name="qualityLevel">The quality level of JPEG image, 1 (lowest quality, highest comparison) to 100 (highest quality, lowest comparison).</param>
        public static void SaveJpeg(this BitmapSource bitmapSource, string fileName, int qualityLevel = 75)
        {
            // FileMode.Create replaces an existing file, and the using block closes the stream
            // even when encoding throws.
            using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
            {
                bitmapSource.SaveJpeg(stream, qualityLevel);
            }
        }

        public static void SaveJpegXR(this BitmapSource bitmapSource, Stream stream)
        {
            // WmpBitmapEncoder writes the JPEG XR format.
            WmpBitmapEncoder encoder = new WmpBitmapEncoder();
            encoder.Frames.Add(bitmapSource as BitmapFrame ?? BitmapFrame.Create(bitmapSource));
            encoder.Save(stream);
        }

        public static void SaveJpegXR(this BitmapSource bitmapSource, string fileName)
        {
            using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
            {
                bitmapSource.SaveJpegXR(stream);
            }
        }

        public static void SaveTiff(this BitmapSource bitmapSource, Stream stream, TiffCompressOption compression = TiffCompressOption.None)
        {
            TiffBitmapEncoder encoder = new TiffBitmapEncoder();
            encoder.Frames.Add(bitmapSource as BitmapFrame ?? BitmapFrame.Create(bitmapSource));
            // The default writes the TIFF without compression.
            encoder.Compression = compression;
            encoder.Save(stream);
        }

        public static void SaveTiff(this BitmapSource bitmapSource, string fileName, TiffCompressOption compression = TiffCompressOption.None)
        {
            using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
            {
                bitmapSource.SaveTiff(stream, compression);
            }
        }

        public static void SavePng(this BitmapSource bitmapSource, Stream stream, Int32Rect sourceRect)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();

            // Int32Rect.Empty encodes the whole image; any other rectangle is encoded through a
            // CroppedBitmap.
            if (sourceRect.IsEmpty)
            {
                encoder.Frames.Add(bitmapSource as BitmapFrame ?? BitmapFrame.Create(bitmapSource));
            }
            else
            {
                CroppedBitmap bmp = new CroppedBitmap(bitmapSource, sourceRect);
                encoder.Frames.Add(BitmapFrame.Create(bmp));
            }

            encoder.Save(stream);
        }

        public static void SavePng(this BitmapSource bitmapSource, string fileName)
        {
            // Saves the whole image.
            BitmapSourceExtensions.SavePng(bitmapSource, fileName, Int32Rect.Empty);
        }

        public static void SavePng(this BitmapSource bitmapSource, string fileName, Int32Rect sourceRect)
        {
            using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
            {
                BitmapSourceExtensions.SavePng(bitmapSource, stream, sourceRect);
            }
        }

        public static void SaveBmp(this BitmapSource bitmapSource, Stream stream)
        {
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(bitmapSource as BitmapFrame ?? BitmapFrame.Create(bitmapSource));
            encoder.Save(stream);
        }

        public static void SaveBmp(this BitmapSource bitmapSource, string fileName)
        {
            using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
            {
                bitmapSource.SaveBmp(stream);
            }
        }

        /// <summary>
        /// Crops unless the rectangle equals the full image, then picks the encoder from the file
        /// name. Extensions are tried in the order png, jpg, tif, bmp, jxr and the first match
        /// wins; no match throws NotSupportedException before any file is opened.
        /// </summary>
        public static void Save(this BitmapSource bitmapSource, string fileName, Int32Rect cropRect)
        {
            BitmapSource src = bitmapSource;

            if (cropRect.X != 0 || cropRect.Y != 0 || cropRect.Width != bitmapSource.PixelWidth || cropRect.Height != bitmapSource.PixelHeight)
            {
                src = new CroppedBitmap(src, cropRect);
            }

            if (IsMatchExtension(fileName, "png"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    src.SavePng(stream, Int32Rect.Empty);
                }
            }
            else if (IsMatchExtension(fileName, "jpg"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    // JPEG is written at the default quality of 75.
                    src.SaveJpeg(stream);
                }
            }
            else if (IsMatchExtension(fileName, "tif"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    src.SaveTiff(stream, TiffCompressOption.None);
                }
            }
            else if (IsMatchExtension(fileName, "bmp"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    src.SaveBmp(stream);
                }
            }
            else if (IsMatchExtension(fileName, "jxr"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    src.SaveJpegXR(stream);
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Same extension dispatch as the cropping overload, on the whole image.
        /// </summary>
        public static void Save(this BitmapSource bitmapSource, string fileName)
        {
            if (IsMatchExtension(fileName, "png"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    bitmapSource.SavePng(stream, Int32Rect.Empty);
                }
            }
            else if (IsMatchExtension(fileName, "jpg"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    bitmapSource.SaveJpeg(stream);
                }
            }
            else if (IsMatchExtension(fileName, "tif"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    bitmapSource.SaveTiff(stream, TiffCompressOption.None);
                }
            }
            else if (IsMatchExtension(fileName, "bmp"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    bitmapSource.SaveBmp(stream);
                }
            }
            else if (IsMatchExtension(fileName, "jxr"))
            {
                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    bitmapSource.SaveJpegXR(stream);
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        #region Flood Fill

        /// <summary>
        /// Gets regions of image.
        /// </summary>
        public static void GetRegions(this BitmapSource bitmapSource, Predicate<byte> predicate, out IList<Region> regions)
        {
            // Labels the 8-bit pixels that satisfy predicate in one raster pass with
            // 8-connectivity; other bit depths throw NotImplementedException. labelArray holds -1
            // for rejected pixels and a label id from 1 upwards for accepted ones, and labels[id -
            // 1] is the Label object for that id.
            if (bitmapSource.Format.BitsPerPixel != 8)
            {
                throw new NotImplementedException();
            }
            regions = new List<Region>();

            int d, x, y;
            short[] neighborLabels = new short[4];
            short labelCount = 0;
            short[,] labelArray = new short[bitmapSource.PixelWidth, bitmapSource.PixelHeight];
            int stride = bitmapSource.PixelWidth;

            Int32Rect rect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
            byte[] buffer = new byte[stride];
            bitmapSource.CopyPixels(rect, buffer, stride, 0);

            var labels = new List<Label>();

            // Each row is copied into buffer before its pixels are tested.
            for (y = 0; y < bitmapSource.PixelHeight; ++y)
            {
                rect.Y = y;
                bitmapSource.CopyPixels(rect, buffer, stride, 0);
                for (x = 0; x < bitmapSource.PixelWidth; ++x)
                {
                    if (predicate(buffer[x]))
                    {
                        d = 0;
                        // Neighbours already visited are left, up-left, up and up-right. On the
                        // first row only the left neighbour counts. Each found label is kept in
                        // neighborLabels, and d counts them.
                        if (y > 0)
                        {
                            if (x > 0)
                            {
                                // A neighbour of -1 is written into neighborLabels[d] but d does
                                // not advance, so the next candidate overwrites that slot and only
                                // real labels remain in the first d entries.
                                neighborLabels[d] = labelArray[x - 1, y - 1];
                                if (neighborLabels[d] != -1) { ++d; }

                                neighborLabels[d] = labelArray[x - 1, y];
                                if (neighborLabels[d] != -1) { ++d; }
                            }

                            neighborLabels[d] = labelArray[x, y - 1];
                            if (neighborLabels[d] != -1) { ++d; }

                            if (x + 1 < bitmapSource.PixelWidth)
                            {
                                neighborLabels[d] = labelArray[x + 1, y - 1];
                                if (neighborLabels[d] != -1) { ++d; }
                            }
                        }
                        else if (x > 0)
                        {
                            neighborLabels[d] = labelArray[x - 1, y];
                            if (neighborLabels[d] != -1) { ++d; }
                        }

                        switch (d)
                        {
                            // No labeled neighbour: the pixel starts a new label, whose Label
                            // object is appended so it sits at index id - 1.
                            case 0:
                                ++labelCount;
                                labels.Add(new Label(labelCount));
                                labelArray[x, y] = labelCount;
                                break;
                            // One labeled neighbour: the pixel joins it.
                            case 1:
                                labelArray[x, y] = neighborLabels[0];
                                break;
                            // Several labeled neighbours: the pixel takes the first, and any
                            // neighbour label in a different tree is joined through AddChild.
                            default:
                                labelArray[x, y] = neighborLabels[0];
                                var label0 = labels[neighborLabels[0] - 1];
                                for (int i = 1; i < d; ++i)
                                {
                                    var label = labels[neighborLabels[i] - 1];
                                    if (label0.GetRoot() != label.GetRoot()) // labels[neighborLabels[0] - 1]と同じrootでなければ、labels[neighborLabels[l] - 1] 全体をlabels[neighborLabels[0] - 1]の子に設定
                                    {
                                        label0.AddChild(label);
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        labelArray[x, y] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Union-find node for GetRegions. A label whose parent is itself is a root, and two labels
        /// belong to the same component when GetRoot returns the same object.
        /// </summary>
        internal sealed class Label
        {
            /// <summary>
            /// A new label is its own parent, so it starts as a root.
            /// </summary>
            public Label(int id) { Id = id; SetParent(this); Count = 0; }

            public int Id { get; private set; }
            private Label _parent;
            public int Count { get; set; }

            /// <summary>
            /// Follows parent links until reaching the label that points to itself; paths are not
            /// shortened.
            /// </summary>
            public Label GetRoot()
            {
                Label root = this;
                while (root._parent != root) { root = root._parent; }
                return root;
            }

            public void SetParent(Label parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// When this label is its own root, the first iteration points it at the other label's
            /// root and returns, so this label's tree joins the other label's tree.
            /// </summary>
            public void AddChild(Label label)
            {
                Label root = label.GetRoot();
                while (this != root)
                {
                    Label tmp = _parent;
                    SetParent(root);
                    if (tmp == this) { return; }
                    root = tmp.GetRoot();
                }
            }
        }

        private sealed partial class LutBlendContext
        {
            /// <summary>
            /// Destination and Source already include the byte offsets, and the strides are in
            /// bytes; BlendWithLut fills these fields once for all rows.
            /// </summary>
            public unsafe byte* Destination;
            public int DestinationStride;
            public unsafe byte* Source;
            public int SourceStride;
            public byte[] Lut;
            public int Width;
        }

        private sealed partial class MultiplyAddBlendContext
        {
            /// <summary>
            /// Filled once by BlendMultiplyAdd with offset pointers, strides and both lookup
            /// tables, then shared by all rows.
            /// </summary>
            public IntPtr Destination;
            public int DestinationStride;
            public IntPtr Source;
            public int SourceStride;
            public int PixelSize;
            public byte[] AddLut;
            public byte[] MultiplyLut;
            public int Width;
        }

        /// <summary>
        /// Plain holder for a region's start point, pixel count and label.
        /// </summary>
        public class Region
        {
            public Region() { }
            public Int32Point StartPoint { get; set; }
            public int Count { get; set; }
            public int Label { get; set; }
        }

        /// <summary>
        /// Sixteen bytes seen through several element types at once: every member sits at offset 0,
        /// so writing through one view changes what the others read. Pack = 16 is set on this
        /// variant.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 16, Size = 16)]
        public struct Pixel128A
        {
            /// <summary>
            /// Each nested view is 16 bytes with its first element at offset 0; the element type
            /// decides how those bytes are read.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128A_i32
            {
                public int FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128A_i8
            {
                public sbyte FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128A_i16
            {
                public short FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128A_i64
            {
                public long FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128A_u8
            {
                public byte FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128A_u16
            {
                public ushort FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128A_u32
            {
                public uint FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128A_u64
            {
                public ulong FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128A_f32
            {
                public float FixedElementField;
            }
            [FieldOffset(0)]
            public PixelArray128A_f32 Pixel_f32;
            [FieldOffset(0)]
            public PixelArray128A_i8 Pixel_i8;
            [FieldOffset(0)]
            public PixelArray128A_i16 Pixel_i16;
            [FieldOffset(0)]
            public PixelArray128A_i32 Pixel_i32;
            [FieldOffset(0)]
            public PixelArray128A_i64 Pixel_i64;
            [FieldOffset(0)]
            public PixelArray128A_u8 Pixel_u8;
            [FieldOffset(0)]
            public PixelArray128A_u16 Pixel_u16;
            [FieldOffset(0)]
            public PixelArray128A_u32 Pixel_u32;
            [FieldOffset(0)]
            public PixelArray128A_u64 Pixel_u64;
        }

        /// <summary>
        /// The same 16-byte overlay without Pack; GetPixel copies one pixel's raw bytes into it.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 16)]
        public struct Pixel128
        {
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128_i32
            {
                public int FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128_i8
            {
                public sbyte FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128_i16
            {
                public short FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128_i64
            {
                public long FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128_u8
            {
                public byte FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128_u16
            {
                public ushort FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128_u32
            {
                public uint FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128_u64
            {
                public ulong FixedElementField;
            }
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
            public struct PixelArray128_f32
            {
                public float FixedElementField;
            }
            [FieldOffset(0)]
            public PixelArray128_f32 Pixel_f32;
            [FieldOffset(0)]
            public PixelArray128_i8 Pixel_i8;
            [FieldOffset(0)]
            public PixelArray128_i16 Pixel_i16;
            [FieldOffset(0)]
            public PixelArray128_i32 Pixel_i32;
            [FieldOffset(0)]
            public PixelArray128_i64 Pixel_i64;
            [FieldOffset(0)]
            public PixelArray128_u8 Pixel_u8;
            [FieldOffset(0)]
            public PixelArray128_u16 Pixel_u16;
            [FieldOffset(0)]
            public PixelArray128_u32 Pixel_u32;
            [FieldOffset(0)]
            public PixelArray128_u64 Pixel_u64;
        }
        #endregion
    }
}
