/*
 * Wraps a 64-byte-aligned block of unmanaged pixel memory as a SafeHandle and can keep an optional
 * border of extra pixels around the image. Buffer points at pixel (0,0) inside that border, so
 * coordinates run from minus the left or top border up to the size plus the right or bottom
 * border. Images either own their memory, registering GC memory pressure and static counters that
 * ReleaseHandle undoes, or wrap external memory that they never free. Copying constructors fill
 * the border from the source where the source has pixels. The sampling methods read float4 or
 * per-channel values with bilinear interpolation, clamped to the memory area.
 */
using Microsoft.Win32.SafeHandles;
using Calretec.Imaging.Memory;
using Calretec.Imaging.BitmapSources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using IppStatus = Calretec.Imaging.IppStatus;

namespace Calretec.Imaging
{
    /// <summary>
    /// 对对齐分配的图像内存的封装
    /// 要求：只要有一个地方引用就不能够释放，内存引用计数避免由于GC的滞后性而造成内存浪费问题
    /// </summary>
    public partial class IppImage : SafeHandleZeroOrMinusOneIsInvalid
    {
        #region 静态成员
        /// <summary>
        /// Running total of BufferSize over owning images: the allocating constructors add to it
        /// and ReleaseHandle subtracts.
        /// </summary>
        private static long _totalBufferSizePinned;

        /// <summary>
        /// Count of owning images whose memory is still held, kept in step with the total above.
        /// </summary>
        private static int _count;

        #endregion
        /// <summary>
        /// 虚拟起始地址，位于分配内存起始地址之后。
        /// 比如：
        ///     假设你需要一个2D数组 a[6,8] 且
        ///     可是你需要从第3行第2列的位置作为起始地址开始读取，那么你可以声明一个4宽的2维数组b[6,4]将其起始地址指向a[3,2]，这样同时对a和b操作就会影响以下的相同内存数据；
        /// </summary>
        private int _bufferOriginOffset;

        /// <summary>
        /// Bytes from the start of a memory row to column 0, that is, the left border times
        /// BytesPerPixel.
        /// </summary>
        private int _bufferLeftOffset;

        private int _stride;
        private int _bufferSize;

        private int _widthInPixels;
        private int _heightInPixels;

        /// <summary>
        /// Chooses which allocator's free ReleaseHandle calls; the constructors shown here always
        /// set false.
        /// </summary>
        private bool _fromNativeHandle;
        /// <summary>
        /// Shared pressure token; each owning image adds one reference and releases it when its
        /// handle is released.
        /// </summary>
        private IppImageMemoryPressure _mem;

        /// <summary>
        /// Set for images that wrap external memory, which ReleaseHandle must leave untouched.
        /// </summary>
        private bool _isDummy;

        private IppFormat _format;
        private int _bytesPerPixel;

        /// <summary>
        /// 当你需要读取取[-1，-1]...[Width,Height] 此区域上的值
        /// </summary>
        Int32Thickness _borderInMem;

        private bool _isRGB = true;

        #region 方法
        /// <summary>
        /// Wraps external memory without owning it, because base(false) means ReleaseHandle is
        /// never run. handleWithOffset must point at pixel (0,0), and the stored handle is moved
        /// back so Buffer returns it again. For example, with border left 2 and top 1, 4 bytes per
        /// pixel and stride 64, the origin offset is 8 + 64 = 72. BufferSize counts only
        /// heightInPixels rows.
        /// </summary>
        [SecurityCritical]
        internal IppImage(int widthInPixels, int heightInPixels, IppFormat format, IntPtr handleWithOffset, int stride, Int32Thickness borderInMem = default(Int32Thickness), bool isRGB = true)
            : base(false)
        {
            _isDummy = true;
            SetFormat(format);
            SetBytesPerPixel(format.GetBytesPerPixel());
            SetBorderInMem(borderInMem);
            this.IsRGB = isRGB;
            SetWidthInPixels(widthInPixels);
            SetHeigthInPixels(heightInPixels);
            SetStride(stride);
            SetBufferSize(heightInPixels * stride);
            _bufferLeftOffset = borderInMem.Left * BytesPerPixel;
            _bufferOriginOffset = _bufferLeftOffset + borderInMem.Top * stride;
            base.SetHandle(handleWithOffset - _bufferOriginOffset);
        }

        /// <param name="format">出来的数据实际内存格式</param>
        [SecurityCritical]
        internal IppImage(Int32Rect sourceRect, IppFormat format)
            : base(true)
        {
            // Negative rectangle coordinates become the left or top border and are taken off the
            // image size. For example, (-2,-1,10,5) gives border (2,1,0,0) and an 8x4 image. The
            // right and bottom borders stay zero.
            int leftBorder = sourceRect.X < 0 ? - sourceRect.X : 0;
            int topBorder = sourceRect.Y < 0 ? - sourceRect.Y : 0;

            SetBorderInMem(new Int32Thickness(leftBorder, topBorder, 0, 0));
            SetFormat(format);
            SetBytesPerPixel(format.GetBytesPerPixel());

            // Rounds the row length up to a multiple of 64 bytes. For example, 10 pixels at 4
            // bytes (40 bytes) gives 64, and 20 pixels (80 bytes) gives 128.
            int newStride = (sourceRect.Width * format.GetBytesPerPixel() + 63) / 64 * 64;
            int size = newStride * sourceRect.Height;
            IntPtr newHandle = AlignedMemory.Malloc(new IntPtr(size), new IntPtr(64));

            // A non-positive stride results from a non-positive or overflowing width and is
            // reported like a failed allocation.
            if (newHandle == IntPtr.Zero || newStride <= 0)
                throw new OutOfMemoryException(string.Format("cannot allocate ipp image: {0}x{1}.", sourceRect.Width, sourceRect.Height));

            _fromNativeHandle = false;

            SetWidthInPixels(sourceRect.Width - leftBorder);
            SetHeigthInPixels(sourceRect.Height - topBorder);
            SetStride(newStride);
            SetBufferSize(size);

            base.SetHandle(newHandle);
            _mem = new IppImageMemoryPressure(BufferSize);
            _mem.AddRef();
            // Runs while _bufferOriginOffset is still 0, so Buffer equals the allocation start and
            // all BufferSize bytes are zeroed. Once the offsets are set, the same call would write
            // past the end of the allocation.
            Clear();

            _bufferLeftOffset = leftBorder * BytesPerPixel;
            _bufferOriginOffset = _bufferLeftOffset + topBorder * newStride;
            _count++;
            _totalBufferSizePinned += BufferSize;
        }

        /// <summary>
        /// 创建零界区
        /// </summary>
        [SecurityCritical]
        public IppImage(int widthPixels, int heightPixels, IppFormat format, Int32Thickness borderInMem = default(Int32Thickness), bool isRGB = true)
            : base(true)
        {
            this.SetWidthInPixels(widthPixels);
            this.SetHeigthInPixels(heightPixels);
            this.SetFormat(format);
            this.IsRGB = isRGB;
            SetBorderInMem(borderInMem);
            SetBytesPerPixel(format.GetBytesPerPixel());

            // The allocation covers the image plus the border's Width and Height; Width and Height
            // themselves exclude the border.
            int allWidth = widthPixels + borderInMem.Width;
            int allHeight = heightPixels + borderInMem.Height;
            int newStride = (allWidth * format.GetBytesPerPixel() + 63) / 64 * 64;
            int size = newStride * allHeight;
            IntPtr newHandle = AlignedMemory.Malloc(new IntPtr(size), new IntPtr(64));

            if (newHandle == IntPtr.Zero || newStride <= 0)
                throw new OutOfMemoryException(string.Format("cannot allocate ipp image: {0}x{1}.", allWidth, allHeight));

            _fromNativeHandle = false;

            SetStride(newStride);
            SetBufferSize(size);

            base.SetHandle(newHandle);
            _mem = new IppImageMemoryPressure(BufferSize);
            _mem.AddRef();
            Clear();

            // The offsets are set after Clear for the same reason as in the constructor above.
            _bufferLeftOffset = borderInMem.Left * BytesPerPixel;
            _bufferOriginOffset = _bufferLeftOffset + borderInMem.Top * newStride;
            _count++;
            _totalBufferSizePinned += BufferSize;
        }

        /// <summary>
        /// 从另一个图片复制过来
        /// </summary>
        [SecurityCritical]
        public IppImage(BitmapSource source, Int32Rect sourceRect, int desiredBorder = 0)
            : this(sourceRect.Width, sourceRect.Height, source.Format.GetIppFormat(), ValidateBorderInMem(source.PixelWidth, source.PixelHeight, sourceRect, new Int32Thickness(desiredBorder)), source.Format.IsRGB())
        {
            var boundsInMem = sourceRect.Inflate(BorderInMem);
            source.CopyPixels(boundsInMem, DangerousGetHandle(), BufferSize, Stride);
        }

        [SecurityCritical]
        public IppImage(BitmapSource source, Int32Rect sourceRect, int desiredBorder, IppFormat desiredFormat, bool isRGB = true)
            : this(sourceRect.Width, sourceRect.Height, desiredFormat, ValidateBorderInMem(source.PixelWidth, source.PixelHeight, sourceRect, new Int32Thickness(desiredBorder)), isRGB)
        {
            var boundsInMem = sourceRect.Inflate(BorderInMem);
            // Copies directly only when both the format and the channel order match; otherwise it
            // converts while copying.
            if (source.Format.GetIppFormat() == desiredFormat && source.Format.IsRGB() == isRGB)
                source.CopyPixels(boundsInMem, DangerousGetHandle(), BufferSize, Stride);
            else
                source.ConvertPixels(boundsInMem, DangerousGetHandle(), BufferSize, Stride, Format, IsRGB);
        }
        #endregion

        /// <summary>
        /// Set only by Freeze and never cleared afterwards.
        /// </summary>
        public bool IsFrozen { get; private set; }

        /// <summary>
        /// Marks the image as finished, before it is handed to another thread.
        /// </summary>
        public void Freeze() => IsFrozen = true;

        public bool IsRGB
        {
            get { return _isRGB; }
            set { _isRGB = value; }
        }

        #region 将2D图像转换为图像数组
        /// <summary>
        /// 2D -> image array
        /// 高度变为：Height * Width   宽度变为： 1
        /// </summary>
        public IppImage ToSingleRow()
        {
            // Produces a (Width*Height)x1 image with no border. Row h is copied to column h*Width;
            // for example, a 3x2 image puts row 1 at x = 3. Border pixels and stride padding are
            // not copied.
            IppImage img = new IppImage(Width * Height, 1, Format, default(Int32Thickness), IsRGB);
            int rowLength = Width * BytesPerPixel;
            for (int h = 0; h < Height; h++)
            {
                Calretec.Imaging.Memory.MemoryUtil.CopyUnmanagedMemory(img.GetBuffer(h * Width, 0), GetBuffer(0, h), rowLength);
            }
            return img;
        }
        #endregion

        public void SaveJpeg(string fileName, int qualityLevel = 75)
        {
            // A relative file name is placed on the current user's desktop.
            if (Path.IsPathRooted(fileName) == false)
            {
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);
            }
            this.ToBitmapSource().SaveJpeg(fileName, qualityLevel);
        }

        public void SavePng(string fileName)
        {
            if (Path.IsPathRooted(fileName) == false)
            {
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);
            }
            this.ToBitmapSource().SavePng(fileName);
        }

        public BitmapSource ToBitmapSource()
        {
            // Exposes only the Width x Height area at the origin. Reusing Stride makes each row
            // step over the border columns.
            return BitmapSource.Create(Width, Height, 96, 96, Format.GetPixelFormat(), null, Buffer, BufferSize, Stride);
        }

        /// <summary>
        /// Bilinear sample that treats each pixel as one float4 and has no bounds checks. It reads
        /// (ix,iy) through (ix+1,iy+1), so those must lie inside the memory. For example, uv
        /// (2.25,3.5) blends pixels x 2..3, y 3..4 with weights 0.25 across and 0.5 down.
        /// </summary>
        public float4 Tex2D(float2 uv)
        {
            int ix = (int)uv.X;
            int iy = (int)uv.Y;
            float fractionX = uv.X - ix;
            IntPtr pixel = this.Buffer + GetByteOffset(ix, iy);
            unsafe
            {
                float4* pixelLeftTop = (float4*)(pixel);
                float4* pixelRightTop = pixelLeftTop + 1;
                float4* pixelLeftBottom = (float4*)(pixel + Stride);
                float4* pixelRightBottom = pixelLeftBottom + 1;
                
                return (*pixelLeftTop).Lerp(*pixelRightTop, fractionX).Lerp((*pixelLeftBottom).Lerp(*pixelRightBottom, fractionX), uv.Y - iy);
            }
        }

        public float4 SafeTex2D(float2 uv)
        {
            double tempx = uv.X;
            float tempy = uv.Y;

            // Clamps both neighbours into the memory area, border included. For example, with
            // Width 10, no border and X 9.6, x0 and x1 both become 9, so the result is pixel 9.
            // The weight is taken from the clamped x0.
            int x0 = (int)FloatExtensions.Clamp((float)(tempx), -BorderInMem.Left, Width - 1 + BorderInMem.Right);
            int x1 = (int)FloatExtensions.Clamp((float)(tempx + 1.0f), -BorderInMem.Left, Width - 1 + BorderInMem.Right);
            int y0 = (int)FloatExtensions.Clamp((float)(tempy), -BorderInMem.Top, Height - 1 + BorderInMem.Bottom);
            int y1 = (int)FloatExtensions.Clamp((float)(tempy + 1.0f), -BorderInMem.Top, Height - 1 + BorderInMem.Bottom);

            float tempfx = uv.X - x0;

            unsafe
            {
                float4* pixelLeftUp = (float4*)(Buffer + x0 * BytesPerPixel + y0 * Stride);
                float4* pixelRightUp = (float4*)(Buffer + x1 * BytesPerPixel + y0 * Stride);
                float4* pixelLeftDown = (float4*)(Buffer + x0 * BytesPerPixel + y1 * Stride);
                float4* pixelRightDown = (float4*)(Buffer + x1 * BytesPerPixel + y1 * Stride);

                return (*pixelLeftUp).Lerp(*pixelRightUp, tempfx).Lerp((*pixelLeftDown).Lerp(*pixelRightDown, tempfx), uv.Y - y0);
            }
        }

        /// <summary>
        /// 用这个获取临近点时，如果坐标取负数或者大于图片大小会发生越界问题，需要预先在图片前后多加几行几列。
        /// </summary>
        public float4 SafeTex2D(int x, int y)
        {
            // Nearest-pixel read whose coordinates are clamped into the area that includes the
            // border.
            int x0 = IntHelper.Clamp(x, -BorderInMem.Left, Width - 1 + BorderInMem.Right);
            int y0 = IntHelper.Clamp(y, -BorderInMem.Top, Height - 1 + BorderInMem.Bottom);
            unsafe
            {
                float4* pixel = (float4*)(Buffer + x0 * BytesPerPixel + y0 * Stride);
                return *pixel;
            }
        }

        /// <summary>
        /// Bilinear sample for any channel layout, returning one float per channel in the raw
        /// channel scale (0..255 for byte channels). sourceLeft holds the (x1,y0) sample. Clamping
        /// keeps all four coordinates inside GetBuffer's accepted range.
        /// </summary>
        public float[] GetPixel(float x, float y)
        {
            double tempx = x;
            int x0 = (int)FloatExtensions.Clamp((float)tempx, -BorderInMem.Left, Width - 1 + BorderInMem.Right);
            int x1 = (int)FloatExtensions.Clamp((float)(tempx + 1.0f), -BorderInMem.Left, Width - 1 + BorderInMem.Right);
            double tempy = y;
            int y0 = (int)FloatExtensions.Clamp((float)tempy, -BorderInMem.Top, Height - 1 + BorderInMem.Bottom);
            int y1 = (int)FloatExtensions.Clamp((float)(tempy + 1.0f), -BorderInMem.Top, Height - 1 + BorderInMem.Bottom);

            float tempFx = x - x0;
            float tempFy = y - y0;

            int channelCount = Format.GetChannelCount();
            int sizeOfEachChannel = Format.GetBytesPerChannel();

            var source = GetBuffer(x0, y0);
            var sourceLeft = GetBuffer(x1, y0);
            var sourceDown = GetBuffer(x0, y1);
            var sourceDownRight = GetBuffer(x1, y1);

            var result = new float[channelCount];
            unsafe
            {
                // Channels of 1 byte are read as byte and 2 bytes as ushort; any other size is
                // read as a 4-byte float.
                switch (sizeOfEachChannel)
                {
                    case 1:
                        for (int i = 0; i < channelCount; i++)
                        {
                            float tempSource1 = (*(byte*)(source + i));
                            float tempSource2 = (*(byte*)(sourceLeft + i));
                            float tempSource3 = (*(byte*)(sourceDown + i));
                            float tempSource4 = (*(byte*)(sourceDownRight + i));

                            result[i] = MathHelper.Lerp(MathHelper.Lerp(tempSource1, tempSource2, tempFx), MathHelper.Lerp(tempSource3, tempSource4, tempFx), tempFy);
                        }
                        break;
                    case 2:
                        {
                            for (int i = 0; i < channelCount; i++)
                            {
                                float tempSource1 = (*(ushort*)(IntPtr.Add(source, i * 2)));
                                float tempSource2 = (*(ushort*)(IntPtr.Add(sourceLeft, i * 2)));
                                float tempSource3 = (*(ushort*)(IntPtr.Add(sourceDown, i * 2)));
                                float tempSource4 = (*(ushort*)(IntPtr.Add(sourceDownRight, i * 2)));

                                result[i] = MathHelper.Lerp(MathHelper.Lerp(tempSource1, tempSource2, tempFx), MathHelper.Lerp(tempSource3, tempSource4, tempFx), tempFy);
                            }
                        }
                        break;
                    default:
                        {
                            for (int i = 0; i < channelCount; i++)
                            {
                                float tempSource1 = (*(float*)(IntPtr.Add(source, i * 4)));
                                float tempSource2 = (*(float*)(IntPtr.Add(sourceLeft, i * 4)));
                                float tempSource3 = (*(float*)(IntPtr.Add(sourceDown, i * 4)));
                                float tempSource4 = (*(float*)(IntPtr.Add(sourceDownRight, i * 4)));

                                result[i] = MathHelper.Lerp(MathHelper.Lerp(tempSource1, tempSource2, tempFx), MathHelper.Lerp(tempSource3, tempSource4, tempFx), tempFy);
                            }
                        }
                        break;
                }
            }
            return result;
        }

        #region 成员属性
        /// <summary>
        /// Format of the image.
        /// </summary>
        public IppFormat Format
        {
            get { return _format; }
        }

        private void SetFormat(IppFormat v)
        {
            _format = v;
        }

        /// <summary>
        /// Limits each side of the requested border to the source pixels that lie outside
        /// sourceRect. For example, source 100x80, rect (5,0,50,80) and border 8 give (5,0,8,0).
        /// The returned value comes from SafeInflate; the per-side minimum is only cross-checked in
        /// debug builds.
        /// </summary>
        public static Int32Thickness ValidateBorderInMem(int sourceWidth, int sourceHeight, Int32Rect sourceRect, Int32Thickness borderInMem)
        {
            int leftBorder = sourceRect.X;
            int topBorder = sourceRect.Y;
            int rightBorder = sourceWidth - sourceRect.X - sourceRect.Width;
            int bottomBorder = sourceHeight - sourceRect.Y - sourceRect.Height;
            var validatedBorderInMem = borderInMem.Min(new Int32Thickness(leftBorder, topBorder, rightBorder, bottomBorder));
            Int32Thickness result;
            sourceRect.SafeInflate(borderInMem, new Int32Rect(0, 0, sourceWidth, sourceHeight), out result);
            Debug.Assert(result == validatedBorderInMem);
            return result;
        }

        /// <summary>
        /// returns offset in bytes.
        /// </summary>
        public int GetByteOffset(int x, int y)
        {
            // Offset relative to Buffer, so border coordinates give negative offsets. For example,
            // (-1,0) with 4 bytes per pixel gives -4.
            return y * Stride + x * this.BytesPerPixel;
        }

        /// <summary>
        /// Converts to the pixel (0,0) pointer, not to the raw handle.
        /// </summary>
        public static implicit operator IntPtr(IppImage ippimage)
        {
            return ippimage.Buffer;
        }

        /// <summary>
        /// Accepts x from -BorderInMem.Left up to, but not including, Width + BorderInMem.Right,
        /// with the same rule for y.
        /// </summary>
        public IntPtr GetBuffer(int x, int y)
        {
            if (x < -BorderInMem.Left)
                throw new ArgumentOutOfRangeException("x");
            if (y < -BorderInMem.Top)
                throw new ArgumentOutOfRangeException("y");
            if (x >= Width + BorderInMem.Right)
                throw new ArgumentOutOfRangeException("x");
            if (y >= Height + BorderInMem.Bottom)
                throw new ArgumentOutOfRangeException("y");

            return Buffer + GetByteOffset(x, y);
        }

        /// <summary>
        /// Zeroes BufferSize bytes starting at Buffer.
        /// </summary>
        public void Clear()
        {
            Memory.MemoryUtil.ZeroMemory(Buffer, BufferSize);
        }
        /// <summary>
        /// 缓冲区字节数
        /// </summary>
        public int BufferSize
        {
            get { return _bufferSize; }
        }

        private void SetBufferSize(int v)
        {
            _bufferSize = v;
        }
        /// <summary>
        /// 每行存储的字节数量（跨距）
        /// </summary>
        public int Stride
        {
            get { return _stride; }
        }

        private void SetStride(int v)
        {
            _stride = v;
        }

        public Int32Size Size
        {
            get { return new Int32Size(Width, Height); }
        }
        /// <summary>
        /// 图片宽度（不含边缘）
        /// </summary>
        public int Width
        {
            get { return _widthInPixels; }
        }

        private void SetWidthInPixels(int v)
        {
            _widthInPixels = v;
        }
        /// <summary>
        /// 图片高度（不含边缘）
        /// </summary>
        public int Height
        {
            get { return _heightInPixels; }
        }

        private void SetHeigthInPixels(int v)
        {
            _heightInPixels = v;
        }

        /// <summary>
        /// 每象素字节大小
        /// </summary>
        public int BytesPerPixel
        {
            get { return _bytesPerPixel; }
        }

        private void SetBytesPerPixel(int v)
        {
            _bytesPerPixel = v;
        }


        /// <remarks>
        /// 虚拟的起始位置，从此开始读取stride 读取width  一直到height
        /// </remarks>
        public IntPtr Buffer
        {
            // Handle plus the origin offset, so with a left or top border Buffer lies past the
            // allocation start.
            get { return this.DangerousGetHandle() + _bufferOriginOffset; }
        }

        /// <summary>
        /// 从虚拟起始位置开始的缓冲区大小
        /// </summary>
        public int BufferSizeAtOrigin
        {
            // Bytes from pixel (0,0) to the end of the allocation.
            get { return BufferSize - _bufferOriginOffset; }
        }

        public Int32Thickness BorderInMem
        {
            get { return _borderInMem; }
        }
        private void SetBorderInMem(Int32Thickness v)
        {
            _borderInMem = v;
        }
        #endregion

        /// <summary>
        /// Always includes replication, and adds an in-memory flag for each side whose border is at
        /// least radius wide. For example, radius 2 and border (2,2,1,1) give Repl with Left and
        /// Top.
        /// </summary>
        public IppiBorderType GetBorderType(int radius)
        {
            IppiBorderType type = IppiBorderType.ippBorderRepl;
            if (BorderInMem.Left >= radius) type |= IppiBorderType.ippBorderInMemLeft;
            if (BorderInMem.Top >= radius) type |= IppiBorderType.ippBorderInMemTop;
            if (BorderInMem.Right >= radius) type |= IppiBorderType.ippBorderInMemRight;
            if (BorderInMem.Bottom >= radius) type |= IppiBorderType.ippBorderInMemBottom;
            return type;
        }

        protected override bool ReleaseHandle()
        {
            // Wrapped external memory is neither freed nor counted.
            if (_isDummy)
                return true;

            _count--;
            _totalBufferSizePinned -= BufferSize;
            if (_fromNativeHandle)
                IPP.Free(handle);
            else
                AlignedMemory.Free(handle);
            if (_mem != null)
            {
                _mem.Release();
                _mem = null;
            }
            return true;
        }

        public Int32Rect Bounds { get { return new Int32Rect(0, 0, Width, Height); } }

        /// <summary>
        /// Returns false for a closed or invalid handle. Otherwise it converts the rectangle
        /// starting at (X,Y) into buffer at (0,0), swapping the channel order when the RGB flags
        /// differ, and returns true only on ippStsNoErr.
        /// </summary>
        public bool ConvertPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride, IppFormat dstFormat, bool dstIsRGB = true)
        {
            if (IsClosed || IsInvalid)
                return false;

            return IPP.Convert(GetBuffer(sourceRect.X, sourceRect.Y), Stride, Format, buffer, stride, dstFormat, new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height), IsRGB != dstIsRGB) == IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// A width or height of zero or less stands for the full image size. Each side must hold
        /// stride*(height-1) + width*bytesPerPixel bytes, since the last row needs no padding. For
        /// example, stride 64, 4 rows and 10 pixels at 4 bytes need 64*3 + 40 = 232. It throws if
        /// the handle is invalid or zero.
        /// </summary>
        private void Check(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride, IppFormat format)
        {
            if (buffer == IntPtr.Zero)
                throw new ArgumentNullException("buffer");

            if (stride <= 0)
                throw new ArgumentOutOfRangeException("stride", ErrorMessages.MustBePositive);

            if (sourceRect.Width <= 0)
                sourceRect.Width = Width;
            if (sourceRect.Height <= 0)
                sourceRect.Height = Height;

            if (sourceRect.Width > Width)
                throw new ArgumentOutOfRangeException("sourceRect.Height", string.Format(ErrorMessages.OnlyUpToAreAllowed, Width));
            if (sourceRect.Height > Height)
                throw new ArgumentOutOfRangeException("sourceRect.Height", string.Format(ErrorMessages.OnlyUpToAreAllowed, Height));
            if (stride < 1)
                throw new ArgumentOutOfRangeException("bufferStride", ErrorMessages.MustBePositive);
            if (IsInvalid == false)
            {
                IntPtr handle = DangerousGetHandle();

                if (handle != IntPtr.Zero)
                {
                    int requiredWidth = checked(sourceRect.Width * Format.GetBytesPerPixel());
                    if (Stride < requiredWidth)
                        throw new ArgumentOutOfRangeException("sourceRect.Width", string.Format(ErrorMessages.OnlyUpToAreAllowed, requiredWidth));

                    int requiredSize = checked(Stride * (sourceRect.Height - 1) + requiredWidth);
                    if (BufferSize < requiredSize)
                        throw new ArgumentOutOfRangeException("sourceRect.Height", string.Format(ErrorMessages.OnlyUpToAreAllowed, requiredSize));

                    int bufferRequiredWidth = checked(sourceRect.Width * format.GetBytesPerPixel());
                    if (stride < bufferRequiredWidth)
                        throw new ArgumentOutOfRangeException("bufferStride", string.Format(ErrorMessages.OnlyUpToAreAllowed, bufferRequiredWidth));

                    int bufferRequiredSize = checked(stride * (sourceRect.Height - 1) + bufferRequiredWidth);
                    if (bufferSize < bufferRequiredSize)
                        throw new ArgumentOutOfRangeException("sourceRect.Height", string.Format(ErrorMessages.OnlyUpToAreAllowed, bufferRequiredSize));

                    return;
                }
            }
            throw new ArgumentOutOfRangeException("ippimage");
        }
    }

    /// <summary>
    /// Reference-counted GC memory-pressure registration shared by owners of one allocation.
    /// Pressure is added in the constructor with the count at zero, and removed when Release brings
    /// the count back to zero. Sizes above 8192 bytes go through MemoryPressure and smaller ones
    /// straight to the GC.
    /// </summary>
    public class IppImageMemoryPressure
    {
        private long _gcPressure;
        private int _refCount;

        [SecurityCritical]
        public IppImageMemoryPressure(long gcPressure)
        {
            _gcPressure = gcPressure;
            _refCount = 0;
            if (_gcPressure > 8192L)
                MemoryPressure.Add(_gcPressure);
            else
                System.GC.AddMemoryPressure(_gcPressure);
        }

        public void AddRef()
        {
            Interlocked.Increment(ref _refCount);
        }

        [SecurityCritical]
        public void Release()
        {
            // Only the release that brings the count to zero removes the pressure.
            if (Interlocked.Decrement(ref _refCount) != 0)
                return;

            if (_gcPressure > 8192L)
                MemoryPressure.Remove(_gcPressure);
            else
                System.GC.RemoveMemoryPressure(_gcPressure);

            // Zeroed once the pressure has been removed.
            _gcPressure = 0;
        }
    }
}
