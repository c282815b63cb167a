/*
 * Describes a rotated elliptical adjustment mask with a feathered edge. Evaluate gives full
 * strength inside an inner ellipse scaled by 1 - Feather, fades linearly to zero at the ellipse
 * itself, and flips the result when the mask is inverted. BoundingBox gives an axis-aligned
 * rectangle, widened by the feather, for intersection tests.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Imaging.BitmapSources
{
    public partial class RadialFilterModel : AdjustmentsLayerModel
    {
        private Point _center;
        private double _radiusX;
        private double _radiusY;
        /// <summary>
        /// Feather is a fraction of the radii and defaults to 0.5, so the fade starts at half size.
        /// </summary>
        private double _feather = 0.5;
        private double _angle;
        private bool _smooth;

        public RadialFilterModel(Point center, double radiusX, double radiusY)
        {
            _center = center;
            _radiusX = radiusX;
            _radiusY = radiusY;
        }

        public bool IntersectsWith(Rect bounds)
        {
            if (InvertMask) { return true; }
            else { return BoundingBox.IntersectsWith(bounds); }
        }

        public Rect BoundingBox
        {
            get
            {
                var w = Feather;
                var scale = 1.0 + 0.65 * w;
                var rx = _radiusX * scale;
                var ry = _radiusY * scale;

                var r = new Rect(_center.X - rx, _center.Y - ry, 2.0 * rx, 2.0 * ry);
                // Rotating the rectangle about the center and taking TransformBounds gives the
                // axis-aligned box that encloses the turned ellipse.
                return new RotateTransform(_angle, _center.X, _center.Y).TransformBounds(r);
            }
        }

        public Point Center
        {
            get { return _center; }
            set { _center = value; }
        }

        public double RadiusX
        {
            get { return _radiusX; }
            set { _radiusX = value; }
        }

        public double RadiusY
        {
            get { return _radiusY; }
            set { _radiusY = value; }
        }

        public double Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public double Feather
        {
            get { return _feather; }
            set { _feather = value; }
        }

        public bool IsSmooth
        {
            get { return _smooth; }
            set { _smooth = value; }
        }

        public double Evaluate(Point point)
        {
            var v = (point - _center).Rotated(-_angle);
            var s = v.X / RadiusX;
            var t = v.Y / RadiusY;
            // radius is the normalized elliptical distance and equals 1 on the ellipse edge. With
            // feather 0.5, a radius of 0.75 gives a mask of 1 - 0.25/0.5 = 0.5.
            var radius = Math.Sqrt(s * s + t * t);
            var innerRadius = 1.0 - _feather;
            double mask;
            // With feather 0 the inner radius is 1, so the first two tests cover every case and
            // the division is never reached.
            if (radius <= innerRadius) { mask = 1.0; }
            else if (radius >= 1.0) { mask = 0.0; }
            else { mask = 1.0 - (radius - innerRadius) / _feather; }
            return (_invertMask) ? 1.0 - mask : mask;
        }
    }
}
