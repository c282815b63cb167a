using System.Windows.Media.Imaging;
using Calretec.WinUI.ViewModels;

namespace Calretec.BusinessLogic
{
    /// <summary>The single-photo ("ortho") view: its decoding steps, hit test, persons and tiles.</summary>
    public static class OrthoView
    {
        /// <summary>The steps of decoding a photo for the single-photo view ("ortho" view).</summary>
        public enum OrthoPhase
        {
            Idle,
            OrthoInit,
            OrthoProcessing,
            OrthoProcessed,
            OrthoTextureing,
            OrthoError,
            OrthoComplete,
        }

        /// <summary>Which picture the view draws: the cached background image or the full-resolution tiles.</summary>
        public enum OrthoScaleMode
        {
            OrthoBgCache,
            OrthoHiRes,
        }

        /// <summary>What is under the pointer in the single-photo view (a face, its border, the photo).</summary>
        public class OrthoHitInfo
        {
        }

        /// <summary>A person offered for a face of the photo.</summary>
        public class PersonItem
        {
        }

        /// <summary>
        /// One tile of the full-resolution pyramid of a photo: its pixels, size and place (in
        /// pixels of the photo).
        /// </summary>
        public sealed class OrthoTile : IDisposable
        {
            /// <summary>How many tiles the photo being shown has (its textures are made for that many).</summary>
            public static int TextureCount { get; private set; }

            public OrthoTile(OrthoState state, WriteableBitmap bitmap, int width, int height, System.Drawing.Point coordinate)
            {
                State = state;
                Bitmap = bitmap;
                Width = width;
                Height = height;
                Coordinate = coordinate;
            }

            public OrthoState State { get; }

            public WriteableBitmap Bitmap { get; private set; }

            public int Width { get; }

            public int Height { get; }

            public System.Drawing.Point Coordinate { get; }

            public static void PrepareTextures(int count)
            {
                TextureCount = count;
            }

            public void Dispose()
            {
                Bitmap = null;
            }
        }
    }
}
