/*
 * Turns the mask model's path markup, which is stored in normalised coordinates, into a
 * pixel-space PathGeometry on every read, and turns it back on every write. Both directions go
 * through the same in-place Map walk, with the behaviour's converters. Changes to the model's
 * markup are forwarded as PathGeometry and StartPoint changes. Paths are ordered by their index in
 * the MaskBehavior's PathFilters list.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// A pen-drawn mask. The model keeps its path as path markup in normalised image coordinates;
    /// this view model shows and edits it in image pixels.
    /// </summary>
    public class PathFilterInfoViewModel : AdjustmentsLayerInfoViewModel<PathFilterInfo>, IPathElement
    {
        /// <summary>
        /// Supplies the coordinate converters. When it is a MaskBehavior, it also supplies the path
        /// list that Compare orders by.
        /// </summary>
        private readonly ToolBehavior _behavior;

        public PathFilterInfoViewModel(ToolBehavior behavior, PathFilterInfo model) : base(model)
        {
            _behavior = behavior;
            // StartPoint is derived from PathGeometry, so it is raised along with it; without
            // this, bindings to the start point would go stale.
            model.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(PathFilterInfo.PathGeometry))
                {
                    RaisePropertyChanged(nameof(PathGeometry));
                    RaisePropertyChanged(nameof(StartPoint));
                }
            };
        }

        public PathGeometry PathGeometry
        {
            get
            {
                // Every get parses the markup anew and returns a new object, so edits to the
                // returned geometry reach the model only through the setter. Null or empty markup
                // gives an empty geometry.
                var geometry = string.IsNullOrEmpty(Model.PathGeometry)
                    ? new PathGeometry()
                    : PathGeometry.CreateFromGeometry(Geometry.Parse(Model.PathGeometry));
                return Map(geometry, _behavior.NormalizedPointToPoint);
            }
            set
            {
                // Map changes its argument in place, so the clone keeps the caller's geometry in
                // pixels. The invariant culture keeps the decimal separator in the markup
                // independent of the user's locale.
                var normalized = Map(value.CloneCurrentValue(), _behavior.PointToNormalizedPoint);
                Model.PathGeometry = normalized.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The start point of the first figure, in image pixels.</summary>
        public Point StartPoint => PathGeometryHelper.GetFirstPoint(PathGeometry);

        /// <summary>Path elements are ordered by their place in the tool's list of paths.</summary>
        public int Compare(IPathElement other)
        {
            // Compare returns 0 (equal) when the behaviour is not a MaskBehavior or when other is
            // a different kind of path element. A filter missing from the list has index -1 and
            // sorts first.
            var filters = (_behavior as MaskBehavior)?.PathFilters;
            if (filters == null || other is not PathFilterInfoViewModel otherFilter)
                return 0;
            return filters.IndexOf(this).CompareTo(filters.IndexOf(otherFilter));
        }

        /// <summary>The path is drawn in image pixels, so no further transform applies.</summary>
        public Matrix GetEffectiveRenderTransform() => Matrix.Identity;

        /// <summary>
        /// Rewrites every point of every figure with map and returns the same instance it was
        /// given. For example, the pen's closing point and the Bézier control points are all
        /// converted alike.
        /// </summary>
        private static PathGeometry Map(PathGeometry geometry, System.Func<Point, Point> map)
        {
            foreach (var figure in geometry.Figures)
            {
                figure.StartPoint = map(figure.StartPoint);
                foreach (var segment in figure.Segments)
                {
                    switch (segment)
                    {
                        case LineSegment line: line.Point = map(line.Point); break;
                        case BezierSegment bezier:
                            bezier.Point1 = map(bezier.Point1);
                            bezier.Point2 = map(bezier.Point2);
                            bezier.Point3 = map(bezier.Point3);
                            break;
                        case QuadraticBezierSegment quad:
                            quad.Point1 = map(quad.Point1);
                            quad.Point2 = map(quad.Point2);
                            break;
                        // Poly segments get a new PointCollection built from the mapped points,
                        // instead of having their entries edited.
                        case PolyLineSegment poly: poly.Points = new PointCollection(poly.Points.Select(map)); break;
                        case PolyBezierSegment poly: poly.Points = new PointCollection(poly.Points.Select(map)); break;
                        case PolyQuadraticBezierSegment poly: poly.Points = new PointCollection(poly.Points.Select(map)); break;
                    }
                }
            }
            return geometry;
        }
    }
}
