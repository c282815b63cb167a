/*
 * Visualises the source's alpha channel as a selection preview. The BlackAndWhite view replaces
 * each pixel with its alpha as gray. Other non-default views blend an overlay colour over each
 * pixel in proportion to its transparency. The default view leaves the copied pixels as they are.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class ChromaKeyBitmap : ChainedBitmap
    {
        private SelectionView _selectionView;
        private Color _overlayColor;
        private float _opacity;
        private bool _invertSelection;

        protected ChromaKeyBitmap() : base() { }

        public ChromaKeyBitmap(BitmapSource source, SelectionView view, Color overlayColor, double opacity = 0.5, bool invert = false) : base(source)
        {
            _selectionView = view;
            _overlayColor = overlayColor;
            _opacity = (float)opacity;
            _invertSelection = invert;

            // OnBlack and OnWhite ignore the colour and opacity passed in and use black or white
            // at full opacity.
            if (_selectionView == SelectionView.OnBlack)
            {
                _overlayColor = Colors.Black;
                _opacity = 1;
            }
            else if (_selectionView == SelectionView.OnWhite)
            {
                _overlayColor = Colors.White;
                _opacity = 1;
            }
        }
        protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, System.IntPtr buffer, int bufferSize, int stride)
        {
            int width = sourceRect.Width;
            int height = sourceRect.Height;
            var localrect = new System.Windows.Int32Rect(0, 0, width, height);

            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Extracts byte 3 of each four-byte pixel into a one-channel mask, then expands it
            // back to gray with alpha 255. Fully selected pixels become white and transparent ones
            // black.
            if (_selectionView == SelectionView.BlackAndWhite)
            {
                var alphaMask = new IppImage(width, height, IppFormat.ippFormat_8u_C1, default(System.Windows.Int32Thickness), true);
                IPP.Copy_8u_C4C1R(buffer + 3, stride, alphaMask, alphaMask.Stride, localrect);
                IPP.GrayToRGB_8u_C1C4R(
                    alphaMask, alphaMask.Stride,
                    buffer, stride,
                    roisize: localrect, 255);
                alphaMask.Dispose();
            }
            else if (_selectionView != default(SelectionView))
            {
                unsafe
                {
                    float inv255mix = 1.0f / 255;
                    for (int iy = 0; iy < height; ++iy)
                    {
                        var p = (byte*)(buffer + iy * stride);
                        for (int ix = 0; ix < width; ++ix)
                        {
                            // The overlay weight grows with transparency: pixel alpha 0 at opacity
                            // 0.5 gives a = 0.5, and alpha 255 gives a = 0. Adding 0.5 rounds to
                            // the nearest value, and channels are in BGRA order.
                            float a = (float)(1.0 - p[3] * inv255mix) * _opacity;
                            float ainv = 1.0f - a;
                            p[0] = (byte)(_overlayColor.B * a + ainv * p[0] + 0.5);
                            p[1] = (byte)(_overlayColor.G * a + ainv * p[1] + 0.5);
                            p[2] = (byte)(_overlayColor.R * a + ainv * p[2] + 0.5);
                            p[3] = 255;
                            p += 4;
                        }
                    }
                }
            }
        }
    }
}
