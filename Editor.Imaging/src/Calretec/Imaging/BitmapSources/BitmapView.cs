/*
 * Presents an existing raw pixel buffer as a bitmap with a given size, DPI, format and palette,
 * without copying the buffer. CopyPixelsCore copies a rectangle out of that buffer into the
 * caller's buffer, row by row. The view neither allocates nor frees the memory behind Buffer.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources
{
    public class BitmapView : CustomBitmap
    {
        #region local adjustment

        /// <summary>
        /// Address of pixel (0,0); rows are m_stride bytes apart.
        /// </summary>
        private IntPtr m_imgData;
        private int m_stride;
        private int m_imgWidth;
        private int m_imgHeight;
        private double m_dpiX;
        private double m_dpiY;
        private BitmapPalette m_palette;
        private PixelFormat m_format;
        private int m_imgSize;

        public BitmapView(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, IntPtr buffer, int bufferSize, int stride)
        {
            m_imgWidth = pixelWidth;
            m_imgHeight = pixelHeight;
            m_dpiX = dpiX;
            m_dpiY = dpiY;
            m_format = pixelFormat;
            m_palette = palette;
            m_imgData = buffer;
            m_stride = stride;
            m_imgSize = bufferSize;
        }

        public IntPtr Buffer
        {
            get { return m_imgData; }
        }

        public int BufferSize
        {
            get { return m_imgSize; }
        }

        public int Stride
        {
            get { return m_stride; }
        }

        public override int PixelWidth
        {
            get { return m_imgWidth; }
        }

        public override int PixelHeight
        {
            get { return m_imgHeight; }
        }

        public override double DpiX
        {
            get { return m_dpiX; }
        }

        public override double DpiY
        {
            get { return m_dpiY; }
        }

        public override PixelFormat Format
        {
            get { return m_format; }
        }

        public override BitmapPalette Palette
        {
            get { return m_palette; }
        }

        #endregion

        /// <summary>
        /// Casts the base clone to this type.
        /// </summary>
        public new BitmapView Clone()
        {
            return (BitmapView)base.Clone();
        }

        public new BitmapView CloneCurrentValue()
        {
            return (BitmapView)base.CloneCurrentValue();
        }

        /// <summary>
        /// Starts at byte X·bytesPerPixel + Y·stride and copies Height rows of Width·bytesPerPixel
        /// bytes each. With 4 bytes per pixel, X 10, Y 2 and stride 4000, the copy starts at byte
        /// 8040.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            int bytePerPixel = m_format.BytesPerPixel();
            BufferUtil.CopyPixelBuffer(buffer, bufferSize, stride, 0, m_imgData, m_imgSize, m_stride,
                sourceRect.X * bytePerPixel + sourceRect.Y * m_stride,
                sourceRect.Height, sourceRect.Width * bytePerPixel);
        }
    }
}
