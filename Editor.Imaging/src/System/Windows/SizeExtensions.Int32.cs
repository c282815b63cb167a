namespace System.Windows
{
    public static partial class SizeExtensions
    {
        /// <summary>
        /// The size rounded to whole pixels.
        /// </summary>
        public static Int32Size ToInt32Size(this Size size) => new Int32Size((int)Math.Round(size.Width), (int)Math.Round(size.Height));
    }
}
