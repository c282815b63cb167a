namespace Calretec.Imaging
{
    public partial class BetterFormatConvertedBitmapTest
    {
        /// <summary>
        /// Scales a 16-bit channel to 0..1.
        /// </summary>
        private const float OneOver65535 = 1f / 65535f;
    }
}
