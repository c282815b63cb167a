/*
 * Holds an 8- or 16-bit grayscale mask in the unmanaged buffer inherited from BufferedBitmap. It
 * offers per-pixel Get/Set and whole-mask operations: fill with a constant, invert, stamp another
 * mask, or combine with one channel of a BitmapSource by union, exclusion or intersection. A
 * private Flags value records whether the content is constant and whether it is entirely zero or
 * entirely at full value. The whole-mask operations update it and then call
 * RaiseMaskContentChanged so listeners can react. Operations that write the buffer directly wrap
 * their writes in Lock and Unlock and mark the full area dirty.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using Calretec.Imaging.Memory;
using System;
using System.Security;

namespace Calretec.Imaging
{
    public partial class LocalAdjustmentsMask : BufferedBitmap
    {
        /// <summary>
        /// Chosen at construction; it selects byte or ushort access in Get, Set, CombineRows and
        /// Invert.
        /// </summary>
        GrayBitDepth bitDepth;
        /// <summary>
        /// Full mask value: 255 at eight bits, 65535 at sixteen; Invert, FillUnion, FillIntersect
        /// and the flag tests compare against it.
        /// </summary>
        internal uint maxValue;
        /// <summary>
        /// Half of maxValue, rounded down: 127 at eight bits, 32767 at sixteen.
        /// </summary>
        internal uint threshold;
        /// <summary>
        /// Matches the zero-filled buffer the sized constructor creates: constant and all unmasked.
        /// </summary>
        private Flags flags = Flags.IsAllUnmasked | Flags.IsConstant;
        /// <summary>
        /// While true, RaiseMaskContentChanged returns without raising the event.
        /// </summary>
        bool suppressMaskContentChangedEvent = false;


        /// <summary>
        /// Special case, allows other classes to create a Mask instance with no backing data, but with settable PixelWidth, PixelHeight, ...
        /// </summary>
        internal LocalAdjustmentsMask() : base() { }


        /// <summary>
        /// Creates a Gray8 or Gray16 mask at 96 dpi; the buffer is zeroed inside Lock/Unlock and
        /// the whole area is marked dirty so consumers see the initial content.
        /// </summary>
        public LocalAdjustmentsMask(int pixelWidth, int pixelHeight, GrayBitDepth bitDepth) :
            base(pixelWidth, pixelHeight, 96, 96,
            bitDepth == GrayBitDepth.EightBit ? PixelFormats.Gray8 : PixelFormats.Gray16,
            null, 16, 1, 1)
        {
            Lock();
            // All underlying mask data storage is unmanaged memory. Memset the memory to zero.
            MemoryUtil.FillMemory(Buffer, this.BufferSize(), 0);

            AddDirtyRect(new Int32Rect(0, 0, pixelWidth, pixelHeight));
            Unlock();
            this.bitDepth = bitDepth;
            maxValue = (uint)(this.bitDepth == GrayBitDepth.EightBit ? 0xff : 0xffff);
            threshold = maxValue / 2;
        }


        /// <summary>
        /// The content comes from an arbitrary channel, so flags become IsMask with no constant
        /// claims, and the depth follows the source format.
        /// </summary>
        public LocalAdjustmentsMask(BitmapSource bitmapSource, Channel channel) :
            base(bitmapSource.GetChannelImage(channel), 64, 1, 1, true)
        {
            flags = Flags.IsMask;
            bitDepth = bitmapSource.Format.BitDepth();
            maxValue = (uint)(this.bitDepth == GrayBitDepth.EightBit ? 0xff : 0xffff);
            threshold = maxValue / 2;
        }

        /// <summary>
        /// Uses the gray channel of the source.
        /// </summary>
        public LocalAdjustmentsMask(BitmapSource bitmapSource) : this(bitmapSource, Channel.Gray)
        {
        }


        /// <summary>
        /// Row y starts y*Stride bytes into Buffer, and a pixel is one byte at eight bits or two at
        /// sixteen, so (3, 2) at sixteen bits reads offset 2*Stride + 6. Coordinates are not
        /// range-checked and must lie inside the mask.
        /// </summary>
        [SecuritySafeCritical]
        public int Get(int x, int y)
        {
            unsafe
            {
                if (bitDepth == GrayBitDepth.EightBit)
                    return *((byte*)(Buffer + y * Stride) + x);
                else
                    return *(ushort*)((byte*)Buffer + y * Stride + x * 2);
            }
        }


        /// <summary>
        /// Writes at the same offset as Get; the cast truncates value, so at eight bits 300 is
        /// stored as 44. Flags are not updated here and no event is raised.
        /// </summary>
        [SecuritySafeCritical]
        public void Set(int x, int y, uint value)
        {
            unsafe
            {
                if (bitDepth == GrayBitDepth.EightBit)
                    *((byte*)(Buffer + y * Stride) + x) = (byte)value;
                else
                    *(ushort*)((byte*)Buffer + y * Stride + x * 2) = (ushort)value;
            }
        }


        public int Get(Int32Point pt)
        {
            return Get(pt.X, pt.Y);
        }


        public void Set(Int32Point pt, uint value)
        {
            Set(pt.X, pt.Y, value);
        }


        /// <summary>
        /// Called whenever the public contains of the mask changed
        /// </summary>
        public event EventHandler? MaskContentChanged;


        /// <summary>
        /// Bitdepth of this mask
        /// </summary>
        public GrayBitDepth BitDepth
        {
            get
            {
                return bitDepth;
            }
        }


        /// <summary>
        /// Clear the mask to the constant value 1
        /// </summary>
        public void Clear()
        {
            // Fill(1f) yields the full value, so afterwards IsAllMasked and IsConstant are set.
            Fill(1f);
        }


        /// <summary>
        /// Set the mask to a constant value
        /// </summary>
        public unsafe void Fill(float value)
        {
            // The value is a fraction of full scale, clamped and then truncated: at eight bits 0.5
            // becomes 127 and sets only IsConstant, while 1 becomes 255 and also sets IsAllMasked.
            if (Format.Is16Bit())
            {
                ushort v16 = (ushort)float.Clamp(value * 65535, 0, 65535);
                this.ForEachRow(R =>
                {
                    ushort* p = (ushort*)R.Data;
                    for (int i = 0; i < R.PixelWidth; i++)
                        *p++ = v16;
                }, BitmapRowAccess.Write);
                flags = v16 == 0 ? Flags.IsAllUnmasked | Flags.IsConstant : v16 == maxValue ? Flags.IsAllMasked | Flags.IsConstant : Flags.IsConstant;
            }
            else
            {
                byte v8 = (byte)float.Clamp(value * 255, 0, 255);
                this.ForEachRow(R =>
                {
                    byte* p = (byte*)R.Data;
                    for (int i = 0; i < R.PixelWidth; i++)
                        *p++ = v8;
                }, BitmapRowAccess.Write);
                flags = v8 == 0 ? Flags.IsAllUnmasked | Flags.IsConstant : v8 == maxValue ? Flags.IsAllMasked | Flags.IsConstant : Flags.IsConstant;
            }

            RaiseMaskContentChanged();
        }


        /// <summary>
        /// Address of the first byte of row y.
        /// </summary>
        private nint GetRow(int y)
        {
            return Buffer + y * Stride;
        }


        /// <summary>
        /// Applies op pixel by pixel and writes the results into this mask, truncated to the pixel
        /// type. Rows of other are addressed with this mask's Stride, so other must share this
        /// layout, as the Clone used by the channel fills does.
        /// </summary>
        private unsafe void CombineRows(nint other, Func<uint, uint, uint> op)
        {
            for (int y = 0; y < PixelHeight; y++)
            {
                byte* r1 = (byte*)GetRow(y);
                byte* r2 = (byte*)(other + y * Stride);
                for (int x = 0; x < PixelWidth; x++)
                {
                    if (bitDepth == GrayBitDepth.EightBit)
                        r1[x] = (byte)op(r1[x], r2[x]);
                    else
                        ((ushort*)r1)[x] = (ushort)op(((ushort*)r1)[x], ((ushort*)r2)[x]);
                }
            }
        }


        /// <summary>
        /// Invert the mask values
        /// </summary>
        public unsafe void Invert()
        {
            int x, y;
            // Each pixel becomes maxValue minus its value, so 0 and full swap, and 100 becomes 155
            // at eight bits.
            Lock();

            if (BitDepth == GrayBitDepth.EightBit)
            {
                for (y = 0; y < PixelHeight; y++)
                {
                    byte* p = (byte*)GetRow(y);
                    for (x = 0; x < PixelWidth; x++)
                    {
                        byte i = p[x];
                        p[x] = (byte)(maxValue - i);
                    }
                }
            }
            else if (BitDepth == GrayBitDepth.SixteenBit)
            {
                for (y = 0; y < PixelHeight; y++)
                {
                    ushort* p = (ushort*)GetRow(y);
                    for (x = 0; x < PixelWidth; x++)
                    {
                        ushort i = p[x];
                        p[x] = (ushort)(maxValue - i);
                    }
                }
            }

            AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
            Unlock();

            // Swapping the all-masked and all-unmasked flags keeps the cache right without
            // rescanning; IsConstant stays as it was because an inverted constant is still
            // constant.
            if (IsAllMasked)
            {
                IsAllMasked = false;
                IsAllUnmasked = true;
            }
            else if (IsAllUnmasked)
            {
                IsAllUnmasked = false;
                IsAllMasked = true;
            }
            RaiseMaskContentChanged();
        }


        /// <summary>
        /// Fill area, but only where the corresponding value of the other mask is at least 128
        /// </summary>
        public void Fill(int i, int j, uint value, LocalAdjustmentsMask mask)
        {
            // Places the stamp's (0,0) at (i, j) in this mask and skips positions that land
            // outside it, so with i = -2 the stamp's first two columns are dropped. The 128 test
            // applies to the stamp's raw values whatever its depth.
            for (int y = 0; y < mask.PixelHeight; y++)
                for (int x = 0; x < mask.PixelWidth; x++)
                {
                    if (y + j >= 0 && y + j < PixelHeight && x + i >= 0 && x + i < PixelWidth)
                    {
                        if (mask.Get(x, y) >= 128)
                            Set(x + i, y + j, value);
                    }
                }
            // The content is now mixed, so all constant-state flags are cleared.
            flags = Flags.IsMask;
            RaiseMaskContentChanged();
        }


        /// <summary>
        /// Set the mask to a constant value
        /// </summary>
        public void Fill(int value)
        {
            // Every byte of the buffer receives the low byte of value.
            MemoryUtil.FillMemory(Buffer, this.BufferSize(), (byte)value);

            // Flags follow from comparing value with zero and with maxValue.
            flags = value == 0 ? Flags.IsAllUnmasked | Flags.IsConstant : value == maxValue ? Flags.IsAllMasked | Flags.IsConstant : Flags.IsConstant;
            RaiseMaskContentChanged();
        }


        /// <summary>
        /// Fill with the content of a bitmap's channel
        /// </summary>
        public void Fill(BitmapSource bitmapSource, Channel channel)
        {
            // When the depths differ, the source is first converted to Rgba64 or Bgra32 so that
            // the extracted channel has this mask's width per pixel.
            if (bitDepth != bitmapSource.Format.BitDepth())
            {
                bitmapSource = new FormatConvertedBitmap(bitmapSource, bitDepth == GrayBitDepth.SixteenBit ? PixelFormats.Rgba64 : PixelFormats.Bgra32, null, 0.5);
            }

            Lock();
            bitmapSource.CopyChannelPixels(channel, Buffer, this.BufferSize(), this.BufferStride());
            AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
            Unlock();

            // The copied content is arbitrary, so no constant claims remain.
            this.flags = Flags.IsMask;

            RaiseMaskContentChanged();
        }


        /// <summary>
        /// The result is a per-pixel sum capped at the full value, with the other image's channel
        /// copied into a clone-sized buffer.
        /// </summary>
        public unsafe void FillUnion(BitmapSource bitmapSource, Channel channel)
        {
            // The clone only supplies a same-sized, same-stride buffer to receive the channel; its
            // old content is overwritten.
            LocalAdjustmentsMask other = Clone();

            other.Lock();
            this.Lock();

            bitmapSource.CopyChannelPixels(channel, other.Buffer, this.BufferSize(), this.BufferStride());

            // Sums are capped at maxValue: at eight bits 200 + 100 gives 255.
            CombineRows(other.Buffer, (a, b) => Math.Min(maxValue, a + b));

            this.flags = Flags.IsMask;
            this.AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));

            other.Unlock();
            this.Unlock();
            RaiseMaskContentChanged();
        }


        public unsafe void FillExclude(BitmapSource bitmapSource, Channel channel)
        {
            LocalAdjustmentsMask other = Clone();

            other.Lock();
            this.Lock();

            bitmapSource.CopyChannelPixels(channel, other.Buffer, this.BufferSize(), this.BufferStride());

            // The difference stops at zero instead of wrapping the unsigned value: 100 minus 200
            // gives 0, and 200 minus 100 gives 100.
            CombineRows(other.Buffer, (a, b) => a > b ? a - b : 0);

            this.AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
            other.Unlock(); 
            this.Unlock();

            this.flags = Flags.IsMask;
            RaiseMaskContentChanged();
        }


        /// <summary>
        /// The result is the product of the two values scaled back to the pixel range. For example,
        /// at 8 bits 255 * 128 / 255 gives 128 and 128 * 128 / 255 gives 64.
        /// </summary>
        public unsafe void FillIntersect(BitmapSource bitmapSource, Channel channel)
        {
            LocalAdjustmentsMask other = Clone();

            other.Lock();
            this.Lock();

            bitmapSource.CopyChannelPixels(channel, other.Buffer, this.BufferSize(), this.BufferStride());

            // The product is formed in double, divided by maxValue and truncated back to an
            // integer.
            CombineRows(other.Buffer, (a, b) => (uint)((double)a * b / maxValue));

            this.AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight)); 
            other.Unlock();
            this.Unlock();

            this.flags = Flags.IsMask;
            RaiseMaskContentChanged();
        }


        /// <summary>
        /// Sets or clears the given bits in flags.
        /// </summary>
        private void SetFlag(Flags flag, bool value)
        {
            if (value)
                flags |= flag;
            else
                flags &= ~flag;
        }


        /// <summary>
        /// The mask is not constant, there are actual mask values
        /// </summary>
        public bool IsMask
        {
            // IsMask is zero in the enum, so this holds only when no flag bit is set, as after any
            // channel fill or stamp.
            get { return flags == Flags.IsMask; }
        }


        public bool IsAllUnmasked
        {
            get { return (flags & Flags.IsAllUnmasked) != 0; }
            private set { SetFlag(Flags.IsAllUnmasked, value); }
        }


        public bool IsAllMasked
        {
            get { return (flags & Flags.IsAllMasked) != 0; }
            private set { SetFlag(Flags.IsAllMasked, value); }
        }


        public bool IsConstant
        {
            get { return (flags & Flags.IsConstant) != 0; }
            private set { SetFlag(Flags.IsConstant, value); }
        }


        /// <summary>
        /// Call this whenever the effective mask content changes (its pixel values, but not its resolution / color bit depth)
        /// After call all render caches (views, adjustments, thumbnails etc) will be invalidated
        /// </summary>
        public void RaiseMaskContentChanged()
        {
            if (suppressMaskContentChangedEvent)
                return;
            if (MaskContentChanged != null)
                MaskContentChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Adds nothing to the base copy.
        /// </summary>
        protected override void CopyCore(CustomBitmap original, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(original, useCurrentValue, willBeFrozen);
        }


        /// <summary>
        /// Hides the base Clone to return the mask type; FillUnion, FillExclude and FillIntersect
        /// use it for scratch buffers.
        /// </summary>
        public new LocalAdjustmentsMask Clone()
        {
            return (LocalAdjustmentsMask)base.Clone();
        }

        public new LocalAdjustmentsMask CloneCurrentValue()
        {
            return (LocalAdjustmentsMask)base.CloneCurrentValue();
        }


        /// <summary>
        /// Bit flags combined with |; IsMask is the empty combination, meaning no shortcut applies.
        /// </summary>
        private enum Flags
        {
            IsMask = 0,
            IsAllUnmasked = 1,
            IsAllMasked = 2,
            IsConstant = 4
        }
    }
}
