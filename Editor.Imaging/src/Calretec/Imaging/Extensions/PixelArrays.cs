namespace Calretec.Imaging.Utils
{
    /// <summary>
    /// One 24-bit RGB pixel of a managed pixel array.
    /// </summary>
    public struct Rgb8
    {
        public byte R;
        public byte G;
        public byte B;
    }

    /// <summary>
    /// One 32-bit BGRA pixel of a managed pixel array.
    /// </summary>
    public struct Bgra8
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;
    }
}
