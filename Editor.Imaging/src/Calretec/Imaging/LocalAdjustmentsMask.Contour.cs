namespace Calretec.Imaging
{
    public partial class LocalAdjustmentsMask
    {
        /// <summary>
        /// Values at or below this count as background (half of the full value).
        /// </summary>
        public int BackgroundPixel => (int)threshold;

        /// <summary>
        /// The full-on value of the mask's bit depth (255 or 65535).
        /// </summary>
        public uint Foreground => maxValue;
    }
}
