/*
 * Passes the source's pixels through unchanged while carrying a CodePath value that callers can
 * set and read. Pixel copying, cloning and the freezable copy all defer to the base chained
 * bitmap, with Clone and CloneCurrentValue returning the derived type.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class FocusMaskBitmap : ChainedBitmap
    {
        /// <summary>
        /// Held only for callers; nothing in this class reads it when producing pixels.
        /// </summary>
        private CodePath m_CodePath;

        protected FocusMaskBitmap()
        { }

        public FocusMaskBitmap(BitmapSource source)
            : base(source)
        { }

        public CodePath CodePath
        {
            get { return m_CodePath; }
            set { m_CodePath = value; }
        }

        protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        new public FocusMaskBitmap Clone()
        {
            return (FocusMaskBitmap)base.Clone();
        }

        new public FocusMaskBitmap CloneCurrentValue()
        {
            return (FocusMaskBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
    }
}
