/*
 * Produces bitmaps whose pixels are computed when CopyPixelsCore is asked for a rectangle. Each
 * class first fills the caller's buffer with the matching region of its source, then runs an IPP
 * alpha routine in place on that buffer. AlphaCompBitmap composites a second bitmap with that
 * region using a chosen IPP alpha type. AlphaBlendBitmap reuses its fields to add over or
 * premultiplied-over blending, size matching through RepeatedBitmap and an option to blend as if
 * the destination were opaque. AlphaPremultBitmap premultiplies the source by its alpha, and a
 * separate event-args class carries a progress value, a dirty rectangle and an image's raw
 * pointer, size and stride.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
    /// <summary>
    /// Blends two bitmaps together.
    /// </summary>
    public class AlphaCompBitmap : Calretec.Imaging.ChainedBitmap
    {
        /// <summary>
        /// Second operand of the composite; this class reads it at the same sourceRect as the
        /// source, with no resizing.
        /// </summary>
        protected BitmapSource _watermark;
        protected IppiAlphaType _alphaType;
        /// <summary>
        /// Four-channel format that both operands are brought to before compositing; it is also the
        /// format this bitmap reports.
        /// </summary>
        protected PixelFormat _format;

        protected AlphaCompBitmap() { }

        /// <summary>
        /// Initializes a new instance of the AlphaCompBitmap class.
        /// </summary>
        public AlphaCompBitmap(BitmapSource a, BitmapSource b, IppiAlphaType alphaType = IppiAlphaType.ippAlphaPlus)
            : base(a)
        {
            _watermark = b;
            _alphaType = alphaType;

            _format = a.Format;
            // A source with four channels keeps its format; otherwise the format is widened to a
            // four-channel one of the same channel width, e.g. a three-channel source with one
            // byte per channel becomes Bgra32. Other channel widths keep the source format.
            if (a.ChannelCount() != 4)
            {
                switch (a.Format.BytesPerChannel())
                {
                    case 1:
                        _format = PixelFormats.Bgra32;
                        break;
                    case 2:
                        _format = PixelFormats.Rgba64;
                        break;
                    case 4:
                        _format = PixelFormats.Rgba128Float;
                        break;
                }
            }
        }

        public override PixelFormat Format
        {
            get { return _format; }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            // When the formats differ, the source is converted into _format while it is copied, so
            // the IPP call below always receives four interleaved channels.
            if (Source.Format != _format)
            {
                Source.ConvertPixels(sourceRect, buffer, bufferSize, stride, IPP.GetIppFormat(_format), _format.IsRGB());
            }
            else
            {
                Source.CopyPixels(sourceRect, buffer, bufferSize, stride);
            }

            using IppImage image = new IppImage(_watermark, sourceRect, 0, IPP.GetIppFormat(_format), _format.IsRGB());
            // The watermark region matching sourceRect has just been loaded in _format, and the
            // channel width now picks the 8u, 16u or 32f IPP variant.
            int bytesPerChannel = this.Format.BytesPerChannel();
            // The buffer holds only the requested region, so the IPP rectangle starts at 0,0 with
            // sourceRect's size; a 20x10 request at (100,50) is composited as (0,0,20,10).
            Int32Rect rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

            switch (bytesPerChannel)
            {
                case 1:
                    // In-place composite: the watermark image is the first operand, and the
                    // caller's buffer is both the second operand and the result, with _alphaType
                    // selecting the IPP rule.
                    IPP.AlphaComp_8u_AC4IR(image, image.Stride, buffer, stride, rect, _alphaType);
                    break;
                case 2:
                    IPP.AlphaComp_16u_AC4IR(image, image.Stride, buffer, stride, rect, _alphaType);
                    break;
                case 4:
                    IPP.AlphaComp_32f_AC4IR(image, image.Stride, buffer, stride, rect, _alphaType);
                    break;
            }
        }
    }

    /// <summary>
    /// Blends two bitmaps together, optionally using premultiplied alpha.
    /// </summary>
    public class AlphaBlendBitmap : Calretec.Imaging.AlphaCompBitmap
    {
        /// <summary>
        /// When set, the blend treats each destination pixel as fully opaque and afterwards writes
        /// back the source's own alpha values, so only colour channels change.
        /// </summary>
        private bool alphaToOne;

        protected AlphaBlendBitmap() { }

        /// <summary>
        /// Initializes a new instance of the AlphaBlendBitmap class.
        /// </summary>
        public AlphaBlendBitmap(BitmapSource a, BitmapSource b, bool premult = false, bool alphaToOne = false)
            : base(a, b, premult ? IppiAlphaType.ippAlphaOverPremul : IppiAlphaType.ippAlphaOver)
        {
            this.alphaToOne = alphaToOne;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            if (Source.Format != _format)
            {
                Source.ConvertPixels(sourceRect, buffer, bufferSize, stride, IPP.GetIppFormat(_format), _format.IsRGB());
            }
            else
            {
                Source.CopyPixels(sourceRect, buffer, bufferSize, stride);
            }

            BitmapSource watermark = _watermark;
            // A watermark whose bounds differ from the source is wrapped in a RepeatedBitmap of
            // this bitmap's pixel size, so reading it at sourceRect lines up with the source
            // region.
            if (watermark.Bounds() != Source.Bounds())
            {
                watermark = new RepeatedBitmap(watermark, PixelWidth, PixelHeight);
            }

            using IppImage image = new IppImage(watermark, sourceRect, 0, IPP.GetIppFormat(_format), _format.IsRGB());
            int bytesPerChannel = this.Format.BytesPerChannel();
            var type = _alphaType;
            Int32Rect rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

            switch (bytesPerChannel)
            {
                case 1:
                    // Alpha-to-one sequence: save the fourth channel of every pixel into a
                    // one-channel image, force it to the maximum value, composite, then copy the
                    // saved values back. The alpha channel starts at byte offset 3 here (three
                    // channels of one byte), at 6 for 16-bit and at 12 for 32-bit float.
                    if (alphaToOne)
                    {
                        var img1C = new IppImage(rect.Width, rect.Height, IppFormat.ippFormat_8u_C1);
                        IPP.Copy_8u_C4C1R(buffer + 3, stride, img1C, img1C.Stride, rect);
                        IPP.Set_8u_C4CR(255, buffer + 3, stride, rect);
                        IPP.AlphaComp_8u_AC4IR(image, image.Stride, buffer, stride, rect, type);
                        IPP.Copy_8u_C1C4R(img1C, img1C.Stride, buffer + 3, stride, rect);
                        img1C.Dispose();
                    }
                    else
                    {
                        IPP.AlphaComp_8u_AC4IR(image, image.Stride, buffer, stride, rect, type);
                    }
                    break;
                case 2:
                    if (alphaToOne)
                    {
                        var img1C = new IppImage(rect.Width, rect.Height, IppFormat.ippFormat_16u_C1);
                        IPP.Copy_16u_C4C1R(buffer + 6, stride, img1C, img1C.Stride, rect);
                        // 65535 is the fully opaque value for 16-bit channels, matching 255 for
                        // 8-bit and 1.0 for float below.
                        IPP.Set_16u_C4CR(65535, buffer + 6, stride, rect);
                        IPP.AlphaComp_16u_AC4IR(image, image.Stride, buffer, stride, rect, type);
                        IPP.Copy_16u_C1C4R(img1C, img1C.Stride, buffer + 6, stride, rect);
                        img1C.Dispose();
                    }
                    else
                    {
                        IPP.AlphaComp_16u_AC4IR(image, image.Stride, buffer, stride, rect, type);
                    }
                    break;
                case 4:
                    if (alphaToOne)
                    {
                        var img1C = new IppImage(rect.Width, rect.Height, IppFormat.ippFormat_32f_C1);
                        IPP.Copy_32f_C4C1R(buffer + 12, stride, img1C, img1C.Stride, rect);
                        IPP.Set_32f_C4CR(1.0F, buffer + 12, stride, rect);
                        IPP.AlphaComp_32f_AC4IR(image, image.Stride, buffer, stride, rect, type);
                        IPP.Copy_32f_C1C4R(img1C, img1C.Stride, buffer + 12, stride, rect);
                        img1C.Dispose();
                    }
                    else
                    {
                        IPP.AlphaComp_32f_AC4IR(image, image.Stride, buffer, stride, rect, type);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Converts a BitmapSource with Alpha to premultiplied alpha.
    /// </summary>
    public class AlphaPremultBitmap : Calretec.Imaging.ChainedBitmap
    {
        protected AlphaPremultBitmap() { }

        /// <summary>
        /// Initializes a new instance of the AlphaPremultBitmap class.
        /// </summary>
        public AlphaPremultBitmap(BitmapSource source)
            : base(source)
        {
        }

        /// <summary>
        /// The inherited copy fills the buffer with source pixels in the reported format;
        /// premultiplication then scales each pixel's colour channels by its alpha in place, again
        /// with a zero-origin rectangle the size of the request.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            int bytesPerChannel = this.Format.BytesPerChannel();
            Int32Rect rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

            switch (bytesPerChannel)
            {
                case 1:
                    IPP.AlphaPremul_8u_AC4IR(buffer, stride, rect);
                    break;
                case 2:
                    IPP.AlphaPremul_16u_AC4IR(buffer, stride, rect);
                    break;
                // Only 8- and 16-bit channels are handled; a 32-bit float format, or any other
                // width, throws NotSupportedException.
                default:
                    throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// Event data built from an IppImage: it keeps that image's buffer address, size and stride
    /// rather than a copy of the pixels, alongside the progress value, dirty rectangle and view
    /// flag.
    /// </summary>
    public class AlphaProgressNotificationEventArgs : EventArgs
    {
        public AlphaProgressNotificationEventArgs(double progress, IppImage alpha, Int32Rect dirtyRect, bool isInView = false)
        {
            Progress = progress;
            Buffer = alpha.Buffer;
            BufferSize = alpha.BufferSize;
            Stride = alpha.Stride;
            IsInView = isInView;
            DirtyRect = dirtyRect;
        }

        bool isInView;
        public bool IsInView
        {
            get { return isInView; }
            private set { isInView = value; }
        }

        bool cancel;
        /// <summary>
        /// Cancel is the only property with a public setter, so a handler can set it and the code
        /// that raised the event can read it back.
        /// </summary>
        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        double progress;
        public double Progress
        {
            get { return progress; }
            private set { progress = value; }
        }

        Int32Rect dirtyRect;
        public Int32Rect DirtyRect
        {
            get { return dirtyRect; }
            private set { dirtyRect = value; }
        }

        nint buffer;
        public nint Buffer
        {
            get { return buffer; }
            private set { buffer = value; }
        }

        int bufferSize;
        public int BufferSize
        {
            get { return bufferSize; }
            private set { bufferSize = value; }
        }

        int stride;
        public int Stride
        {
            get { return stride; }
            private set { stride = value; }
        }
    }
}
