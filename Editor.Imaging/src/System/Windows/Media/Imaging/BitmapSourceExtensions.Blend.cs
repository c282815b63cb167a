using System.Runtime.InteropServices;

namespace System.Windows.Media.Imaging
{
    public static partial class BitmapSourceExtensions
    {
        /// <summary>
        /// The colour of one pixel, read through a Bgra32 conversion.
        /// </summary>
        public static Color GetColor(this BitmapSource bitmapSource, int x, int y)
        {
            BitmapSource source = bitmapSource.Format == PixelFormats.Bgra32 ? bitmapSource : new FormatConvertedBitmap(bitmapSource, PixelFormats.Bgra32, null, 0);
            byte[] pixel = new byte[4];
            source.CopyPixels(new Int32Rect(x, y, 1, 1), pixel, 4, 0);
            return Color.FromArgb(pixel[3], pixel[2], pixel[1], pixel[0]);
        }

        private sealed partial class LutBlendContext
        {
            /// <summary>
            /// Blends one row: each destination byte becomes Lut[(source &lt;&lt; 8) + destination].
            /// </summary>
            public unsafe void BlendRow(int y)
            {
                byte* destination = Destination + y * DestinationStride;
                byte* source = Source + y * SourceStride;
                for (int x = 0; x < Width; ++x)
                    destination[x] = Lut[(source[x] << 8) + destination[x]];
            }
        }

        private sealed partial class MultiplyAddBlendContext
        {
            /// <summary>
            /// Blends one row: the multiply result of source and destination is added onto the
            /// destination, byte by byte.
            /// </summary>
            public unsafe void BlendRow(int y)
            {
                byte* destination = (byte*)(Destination + y * DestinationStride);
                byte* source = (byte*)(Source + y * SourceStride);
                int count = Width * PixelSize;
                for (int i = 0; i < count; ++i)
                {
                    byte multiplied = MultiplyLut[(source[i] << 8) + destination[i]];
                    destination[i] = AddLut[(multiplied << 8) + destination[i]];
                }
            }
        }
    }
}
