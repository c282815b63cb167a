namespace Calretec.Imaging.Primitives
{
    public partial class BitmapData
    {
        /// <summary>
        /// Writes the pixels (without the border) as four-float pixels with the fourth value 1, the
        /// layout CreateFromBitmapSource reads, row by row with the given stride.
        /// </summary>
        public unsafe void CopyTo(IntPtr buffer, int bufferSize, int stride)
        {
            if ((long)(Height - 1) * stride + Width * sizeof(float4) > bufferSize)
                throw new ArgumentException(nameof(bufferSize));
            for (int y = 0; y < Height; y++)
            {
                var p = (float4*)(buffer + y * stride);
                for (int x = 0; x < Width; x++)
                {
                    Float3 v = this[x, y];
                    p[x] = new float4(v.R, v.G, v.B, 1f);
                }
            }
        }
    }
}
