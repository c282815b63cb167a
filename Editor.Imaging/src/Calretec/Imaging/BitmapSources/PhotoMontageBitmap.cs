using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Represents a <see cref="PhotoMontageBitmap"/> source.
    /// </summary>
    public class PhotoMontageBitmap : ChainedBitmap
    {
        private string _background;
        private BitmapSource _foreground;
        private Int32Size _npixSize;
        private Int32Size _pixSize;
        private double _scale;
        private Matrix _foregroundMatrix;

        protected PhotoMontageBitmap() { }

        public PhotoMontageBitmap(string background, Int32Size originalBackgroundSize, BitmapSource foreground, double scale) : base(foreground)
        {
            _scale = scale;
            _background = background;
            _foreground = foreground;
            _npixSize = originalBackgroundSize;
            // The output size is the background size times scale, rounded up. For example, 1001 at
            // a scale of 0.5 gives 501.
            _pixSize = new Int32Size((int)Math.Ceiling(originalBackgroundSize.Width * scale), (int)Math.Ceiling(originalBackgroundSize.Height * scale));
        }

        public Matrix ForegroundMatrix
        {
            get { return _foregroundMatrix; }
            set { _foregroundMatrix = value; }
        }

        public override int PixelWidth
        {
            get { return _pixSize.Width; }
        }

        public override int PixelHeight
        {
            get { return _pixSize.Height; }
        }

        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            Matrix reverse = new Matrix();
            reverse.Scale(1.0 / _scale, 1.0 / _scale);

            Int32Rect curRect = new Int32Rect(0, 0, _npixSize.Width, _npixSize.Height);
            // The requested output region is mapped back into original background pixels and
            // clipped to the background.
            Int32Rect bgRect = reverse.Transform(sourceRect.AsRect()).AsInt32Rect().Intersect(curRect);

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // The background is decoded straight to the requested patch size, so only the patch is
            // read and scaled.
            bi.DecodePixelWidth = sourceRect.Width;
            bi.DecodePixelHeight = sourceRect.Height;
            bi.SourceRect = bgRect;
            bi.UriSource = new Uri(_background);
            bi.EndInit();
            bi.Freeze();

            // Convert image format if needed - but only because we decided to
            // represent photomontage using premultiplied Bgra32 format instead
            // of Bgr32; if we had decided to use Bgr32, then no transformation
            // would be necessary, and we could even pass nullptr as output buffer
            // so that it would read directly into our result buffer.
            Int32Rect destinationRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            FormatConvertedBitmap convBitmap = new FormatConvertedBitmap(bi, this.Format, null, 0.0);
            convBitmap.Freeze();
            convBitmap.CopyPixels(destinationRect, buffer, bufferSize, stride);

            // Inverse of foreground matrix
            float3x3 inv = new float3x3(this.ForegroundMatrix);
            // The foreground matrix maps foreground pixels to output pixels. Its inverse finds the
            // source region that the output patch needs.
            inv.Invert();

            // Intersection of foreground and updated picel patch (with floor & ceiling)
            Int32Rect originalForegroundRect = new Int32Rect(0, 0, this.Source.PixelWidth, this.Source.PixelHeight);
            // Rounding outward ensures that partially covered foreground pixels are included.
            Int32Rect fgRect = inv.Transform(sourceRect.AsRect()).AsInt32RectRoundOut().Intersect(originalForegroundRect);

            // Nothing to composite?
            if (!fgRect.HasArea) { return; }

            // A 1-pixel border gives the bilinear warp a neighbour at the patch edges.
            using IppImage src = new IppImage(this.Source, fgRect, 1);
            IPP.WarpPerspectiveLinear_8u_C4R(
                (IntPtr)src,
                new Int32Size(this.Source.PixelWidth, this.Source.PixelHeight), src.Stride, fgRect,
                buffer, new Int32Size(this.PixelWidth, this.PixelHeight), stride, sourceRect.TopLeft(), sourceRect.Size(),
                new float3x3(this.ForegroundMatrix).ToDoubleArray2D(true),
                false
                );
        }
    }
}
