/*
 * Blends a texture image over the pixels of its source bitmap. The constructor fetches the texture
 * at the requested level through Texture.GetBitmap, which serves a pooled, frozen copy. On each
 * pixel copy, the base class first fills the buffer from the source. The texture is then mapped
 * onto the source size with a scale, an offset and, for mismatched orientations, a quarter turn.
 * SSE.XMImageBlend then blends it into the buffer in place using the chosen mode and intensity.
 * CopyCore carries every setting to clones, which share the same texture image.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class TexturedBitmap : ChainedBitmap
    {
        #region Fields

        float _Intensity;
        MemoryBitmap _TextureImage;
        float _OffsetX;
        float _OffsetY;
        TextureBlendMode _Mode;
        bool _Linear;
        bool _Fill;
        CodePath _CodePath;
        #endregion

        #region Constructor
        protected TexturedBitmap()
        {
        }

        public TexturedBitmap(BitmapSource source, Texture texture, TextureBlendMode mode, bool linear, double intensity, bool fill, double offsetX, double offsetY, int level=0)
            : base(source)
        {
            _Intensity = (float)intensity;
            _TextureImage = texture.GetBitmap(level, false);
            _Linear = linear;
            _Fill = fill;
            _OffsetX = (float)offsetX;
            _OffsetY = (float)offsetY;
            _Mode = mode;
        }
        #endregion



        public CodePath CodePath { get => _CodePath; set => _CodePath = value; }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Unlike the TextureX server which returns tiled image regardless of which scale parameter is given,
            // this class process the source into final image so we need calculate the actual texture size strictly.
            bool textureLandscape = _TextureImage.PixelWidth > _TextureImage.PixelHeight;
            // The texture is rotated only when both images are non-square and one is landscape
            // while the other is portrait.
            bool srcLandscape = PixelWidth > PixelHeight;
            bool rotated = _TextureImage.PixelWidth != _TextureImage.PixelHeight && PixelWidth != PixelHeight // must be not square.
                && textureLandscape != srcLandscape;
            var finalTextureWidth = rotated ? _TextureImage.PixelHeight : _TextureImage.PixelWidth;
            var finalTextureHeight = rotated ? _TextureImage.PixelWidth : _TextureImage.PixelHeight;
            // Ratios of texture size to source size. For example, a 400x200 texture on a 200x200
            // source gives 2 and 1.
            var widthRatio = finalTextureWidth / (double)PixelWidth;
            var heightRatio = finalTextureHeight / (double)PixelHeight;
            // Different similarity ratio is brought by pixel rounded
            var similarRatio = Math.Min(widthRatio, heightRatio);
            // Without fill, both axes use the smaller ratio, so the texture keeps its aspect and
            // covers the source on the tighter side; in the example both become 1. With fill, each
            // axis scales on its own and the texture is stretched to the source.
            if (!_Fill)
            {
                widthRatio = similarRatio;
                heightRatio = similarRatio;
            }
            else if (rotated)
            {
                // Compensate with rotated texture size.
                var tmp = widthRatio;
                widthRatio = heightRatio;
                heightRatio = tmp;
            }
            // Offsets place the overhanging part of the texture. In the example the width overhang
            // is 1*200-400 = -200, so an offset of 0.5 shifts the texture left by 100 and centers
            // it. Fill ignores offsets.
            var positionX = _Fill ? 0 : (widthRatio * PixelWidth - finalTextureWidth) * _OffsetX;
            var positionY = _Fill ? 0 : (heightRatio * PixelHeight - finalTextureHeight) * _OffsetY;

            // Scaling by the inverse ratio maps texture pixels onto source pixels, and the
            // translation is divided by the same ratio.
            var stransform = new System.Windows.Media.CompositeTransform()
            {
                ScaleX = 1 / widthRatio,
                ScaleY = 1 / heightRatio,
                TranslateX = positionX / widthRatio,
                TranslateY = positionY / heightRatio,
            };
            if (rotated)
            {
                // A -90 degree turn about the origin leaves the texture above the top edge; the
                // extra vertical translation by the scaled texture height brings it back.
                stransform.Rotation = -90;
                stransform.CenterX = 0;
                stransform.CenterY = 0;
                stransform.TranslateX = stransform.TranslateX;
                stransform.TranslateY = stransform.TranslateY + finalTextureHeight / widthRatio;
            }
            var mat = stransform.Value;

            // The WPF double-precision matrix is narrowed to the float layout that the blend
            // routine takes.
            var tmat = new XMMatrixF
            {
                M11 = (float)mat.M11,
                M12 = (float)mat.M12,
                M21 = (float)mat.M21,
                M22 = (float)mat.M22,
                OffsetX = (float)mat.OffsetX,
                OffsetY = (float)mat.OffsetY,
            };
            var texSize = new Int32Size(_TextureImage.PixelWidth, _TextureImage.PixelHeight);
            var srcSize = new Int32Size(PixelWidth, PixelHeight);
            // Blends into the same buffer the base copy just filled, so the base call above must
            // come first.
            SSE.XMImageBlend(_TextureImage.Buffer, _TextureImage.Stride, ref texSize, buffer, stride, ref sourceRect, ref tmat, (uint)_Mode, _Intensity, true);
        }

        #region Freezable

        public new TexturedBitmap Clone()
        {
            return (TexturedBitmap)base.Clone();
        }

        public new TexturedBitmap CloneCurrentValue()
        {
            return (TexturedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The texture image is shared with the source by reference, not duplicated. A source
            // that is not a TexturedBitmap copies only base state.
            if (sourceBitmap is TexturedBitmap source)
            {
                _Intensity = source._Intensity;
                _TextureImage = source._TextureImage;
                _OffsetX = source._OffsetX;
                _OffsetY = source._OffsetY;
                _Mode = source._Mode;
                _Linear = source._Linear;
                _Fill = source._Fill;
                _CodePath = source._CodePath;
            }
        }

        #endregion

    }
}
