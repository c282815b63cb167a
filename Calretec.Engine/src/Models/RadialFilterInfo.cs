/*
 * A radial mask shaped as a rotated ellipse on an adjustment layer. `Evaluate` gives 1 inside the
 * inner ellipse, 0 from the edge outward and a linear ramp over the feather band between, flipped
 * when `InvertMask` is set. `RelativeDistance` is the same elliptical distance without the ramp.
 */
using Calretec.Core.MVVM;
using Calretec.Engine.Properties;
using System;
using System.Windows;

namespace Calretec.Engine.Models
{
    public class RadialFilterInfo : AdjustmentsLayerInfo
    {
        /// <summary>
        /// Width of the feather band as a fraction of the radius; 0.5 ramps from half the radius
        /// out to the edge.
        /// </summary>
        double _feather = 0.5;
        Point _center;
        double _radiusX;
        double _radiusY;
        double _angle;

        public RadialFilterInfo()
        {

        }

        public RadialFilterInfo(Point center, double radiusX, double radiusY)
        {
            // Fields are set directly here, so building an instance raises no change
            // notifications.
            this._center = center;
            this._radiusX = radiusX;
            this._radiusY = radiusY;
        }

        public Point Center
        {
            get { return _center; }
            set { SetAndRaisePropertyChanged(ref _center, value); }
        }

        public double RadiusX
        {
            get { return _radiusX; }
            set { SetAndRaisePropertyChanged(ref _radiusX, value); }
        }

        public double RadiusY
        {
            get { return _radiusY; }
            set { SetAndRaisePropertyChanged(ref _radiusY, value); }
        }

        public double Angle
        {
            get { return _angle; }
            set { SetAndRaisePropertyChanged(ref _angle, value); }
        }

        public double Feather
        {
            get { return _feather; }
            set { SetAndRaisePropertyChanged(ref _feather, value); }
        }

        /// <summary>
        /// Axis vectors of the ellipse before rotation is applied.
        /// </summary>
        public Vector BasisX
        {
            get { return new Vector(RadiusX, 0); }
        }

        public Vector BasisY
        {
            get { return new Vector(0, RadiusY); }
        }

        public double RelativeDistance(Point point)
        {
            // The offset is rotated by the negative angle into the ellipse's own axes, then each
            // axis is divided by its radius, so the result is 1 on the edge, below 1 inside and
            // above 1 outside.
            Vector v = (point - this._center).Rotated(-this._angle);
            double dx = v.X / RadiusX;
            double dy = v.Y / RadiusY;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public double Evaluate(Point point)
        {

            Vector v = (point - this._center).Rotated(-this._angle);
            double dx = v.X / RadiusX;
            double dy = v.Y / RadiusY;
            double distanceNorm = Math.Sqrt(dx * dx + dy * dy);

            // Example with Feather 0.5: inner is 0.5, so a distance of 0.75 gives 1 - 0.25/0.5 =
            // 0.5. With Feather 0 the edge is hard and the ramp branch, which would divide by
            // zero, is never reached.
            double inner = 1.0 - Feather;
            double outer = 1.0;

            double falloff;
            if (distanceNorm <= inner)
                falloff = 1.0;
            else if (distanceNorm >= outer)
                falloff = 0.0;
            else
            {
                falloff = 1.0 - ((distanceNorm - inner) / (outer - inner));
            }

            if (InvertMask)
            {
                return 1.0 - falloff;
            }
            else
            {
                return falloff;
            }
        }
    }
}
