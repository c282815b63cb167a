/*
 * Extends Size with tolerance comparison, aspect ratio, and fitting a size to an aspect ratio,
 * either inside it or around it.
 */
namespace System.Windows
{
    public static partial class SizeExtensions
    {
        public static bool IsClose (this Size size1, Size size2) =>
            size1.Width.IsClose (size2.Width) && size1.Height.IsClose (size2.Height);

        public static double Aspect(this Size size) => size.Width / size.Height;

        public static Size Constrain(this Size size, Size otherSize, bool rotateToFit = true,
            bool zoomToFill = false) => size.Constrain (otherSize.Aspect(), rotateToFit, zoomToFill);

        /// <summary>
        /// With rotateToFit, the aspect is flipped to at least 1 and the longer side of the result
        /// follows the longer side of size. Example: 300 × 100 at aspect 2 gives min(150, 100) =
        /// 100, so 200 × 100; with zoomToFill, max gives 300 × 150.
        /// </summary>
        public static Size Constrain(this Size size, double aspect, bool rotateToFit = true,
            bool zoomToFill = false)
        {
            if (rotateToFit && aspect < 1)
                aspect = 1.0 / aspect;

            if (!rotateToFit || size.Width >= size.Height)
            {
                double scale = zoomToFill ? Math.Max (size.Width / aspect, size.Height) :
                    Math.Min (size.Width / aspect, size.Height);
                return new Size (scale * aspect, scale);
            }

            double invscale = zoomToFill ? Math.Max (size.Width, size.Height / aspect) : 
                Math.Min (size.Width, size.Height / aspect);

            return new Size (invscale, invscale * aspect);
        }
    }
}
