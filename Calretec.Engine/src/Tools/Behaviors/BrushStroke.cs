/*
 * Turns a pointer path into evenly spaced stamp positions by keying two envelopes on cumulative
 * path length and sampling them at fixed length intervals; Begin must run before Append, since
 * Append uses the envelopes Begin creates.
 */
using System.Collections.Generic;
using System.Windows;


namespace Calretec.Engine.Tools.Behaviors
{
    public class BrushStroke
    {
        public BrushStroke(double radius, double feather, double spacing)
        {
            // _radius ends up holding the diameter; the stroke width then grows by 65% per unit of
            // feather, e.g. radius 10 and feather 1 give 20 + 13 = 33.
            _stroke_w = radius * 2;
            _radius = _stroke_w;
            _stroke_w += 0.65f * _stroke_w * feather;
            Spacing = spacing;
        }

        Envelope _xSample;
        Envelope _ySample;
        Point _lastPoint;
        public double Spacing { get { return _spacing; } set { _spacing = value; } }
        double _spacing;
        double _stroke_w = 30;
        double _radius;
        EnvelopeShape _easing = EnvelopeShape.EaseInOut;

        int _i = 0;
        double _dist = 0;

        public void Begin(Point startPoint)
        {
            // Initialize x and y envelopes
            _xSample = new Envelope();
            _ySample = new Envelope();

            // Add first sample points
            _xSample.AddKeyFrame(new EnvelopeKey(startPoint.X, 0, _easing));
            _ySample.AddKeyFrame(new EnvelopeKey(startPoint.Y, 0, _easing));
            _lastPoint = startPoint;
            _i = 0;
            _dist = 0;

        }

        public List<Point> Append(Point point)
        {
            var result = new List<Point>();
            double radiusStep = _radius * Spacing;
            double dist = point.Distance(_lastPoint);

            // Keyframe times are running path length, not clock time, so the envelopes can be
            // evaluated at any distance along the stroke.
            _xSample.AddKeyFrame(new EnvelopeKey(point.X, _xSample.EndTime + dist, _easing));
            _ySample.AddKeyFrame(new EnvelopeKey(point.Y, _ySample.EndTime + dist, _easing));


            _dist += dist;

            // Leftover distance carries into the next call; with step 5 and a 12-unit move, points
            // at 5 and 10 are emitted and 2 is kept.
            while (_dist >= radiusStep)
            {
                _i++;
                _dist -= radiusStep;
                result.Add(new Point(
                        _xSample.Evaluate(_i * radiusStep),
                        _ySample.Evaluate(_i * radiusStep)));
            }
            _lastPoint = point;

            return result;
        }

    }

}
