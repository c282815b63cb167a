/*
 * Base for point transforms around the image centre: a subclass supplies Transform using the
 * coefficients a, b and c, and the constructor derives the scale factors from the centre-to-corner
 * distance.
 */
using System.Media;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Calretec.Imaging
{
    public abstract class Distortion
    {
        public abstract Point Transform(Point point);

        protected Size _imageSize;

        protected Point _center;

        protected double _normScale;
        protected double _unnormScale;

        protected double _a;
        protected double _b;
        protected double _c;

        public Distortion(Size imageSize, double a, double b = 0.0, double c = 0.0)
        {
            _a = a;
            _b = b;
            _c = c;
            _imageSize = imageSize;
            _center = new Point(_imageSize.Width / 2, _imageSize.Height / 2);
            var r1 = _center.Distance(new Point(0, 0));
            _normScale = 1 / r1;
            // _unnormScale is reset to 1 before the corner is mapped, so Transform runs with a
            // neutral scale during that call; r1 / r2 then gives the factor that would return the
            // mapped corner to its original distance, e.g. 500 / 400 = 1.25.
            _unnormScale = 1.0;
            var r2 = _center.Distance(Transform(new Point(0, 0)));
            _unnormScale = r1 / r2;
        }
    }
}
