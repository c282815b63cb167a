/*
 * Presents a geometry filter model in view coordinates. The model keeps points and radius in
 * normalized or relative form, and every read or write goes through the owning tool's conversion
 * methods. From the points it builds a frozen polyline Geometry and an OuterGeometry that widens
 * the polyline by the radius. Both are cached, and OnPropertyChanged drops them when Points,
 * Radius, IsClosed or IsFilled change. Contains and Distance serve hit testing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors;

public class GeometryFilterInfoViewModel(ToolBehavior behavior, GeometryFilterInfo model) : AdjustmentsLayerInfoViewModel<GeometryFilterInfo>(model)
{
    private readonly ToolBehavior owner = behavior;
    private Geometry? geometryCache;
    private Geometry? outerGeometryCache;
    private Geometry? extraGeometryCache;

    /// <summary>
    /// Clears only the caches the changed property affects and raises change notices for the
    /// derived geometry properties so bindings read them again. A Radius change keeps the inner
    /// Geometry cached, because only the widening depends on the radius.
    /// </summary>
    protected override void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(sender, e);

        if (e.PropertyName == nameof(Points))
        {
            geometryCache = null;
            outerGeometryCache = null;
            extraGeometryCache = null;

            RaisePropertyChanged(nameof(Geometry));
            RaisePropertyChanged(nameof(Distance));
            RaisePropertyChanged(nameof(OuterGeometry));

            return;
        }

        if (e.PropertyName == nameof(Radius))
        {
            outerGeometryCache = null;
            extraGeometryCache = null;

            RaisePropertyChanged(nameof(OuterGeometry));
            return;
        }

        if (e.PropertyName == nameof(IsClosed))
        {
            geometryCache = null;
            outerGeometryCache = null;
            extraGeometryCache = null;

            RaisePropertyChanged(nameof(Geometry));
            RaisePropertyChanged(nameof(OuterGeometry));
            return;
        }

        if (e.PropertyName == nameof(IsFilled))
        {
            geometryCache = null;
            outerGeometryCache = null;
            extraGeometryCache = null;

            RaisePropertyChanged(nameof(Geometry));
            RaisePropertyChanged(nameof(OuterGeometry));
        }
    }

    public Point StartPoint
    {
        get => owner.NormalizedPointToPoint(Model.Points[0]);
        set
        {
            if (StartPoint == value)
            {
                return;
            }
            // A new array is assigned so the Points change notification is raised and the caches
            // are cleared.
            var points = Model.Points.ToArray();
            points[0] = owner.PointToNormalizedPoint(value);
            Model.Points = points;
        }
    }

    /// <summary>
    /// A shape with a single point has no polyline and is drawn as a circle of Radius.
    /// </summary>
    public bool IsIsolatedPoint => Model.Points.Length is 1;

    public Point[] Points
    {
        // Each read converts the whole model array and returns a new array, so callers can change
        // it without touching the model.
        get => Model.Points.Select(point => owner.NormalizedPointToPoint(point)).ToArray();
        set => Model.Points = value.Select(point => owner.PointToNormalizedPoint(point)).ToArray();
    }

    public double Radius
    {
        // Radius is converted between the absolute view value and the model's relative value
        // through the owner.
        get => owner.RadiusMaxRelativeToAbsolute(Model.Radius);
        set
        {
            if (Radius == value)
            {
                return;
            }
            Model.Radius = owner.RadiusMaxAbsoluteToRelative(value);
        }
    }

    public Geometry? Geometry
    {
        get
        {
            if (IsIsolatedPoint)
            {
                return null;
            }

            if (geometryCache is null)
            {
                Point[] points = Points;
                StreamGeometry geometry = new();
                using (var ctx = geometry.Open())
                {
                    // Fill and closing of the figure follow the model flags; the remaining points
                    // are added as stroked segments with smooth joins.
                    ctx.BeginFigure(points[0], IsFilled, IsClosed);
                    ctx.PolyLineTo([.. points.Skip(1)], true, true);
                }
                // Freezing makes the cached geometry unmodifiable, so it can be reused until the
                // next invalidation.
                geometry.Freeze();
                geometryCache = geometry;
            }

            return geometryCache;
        }
    }

    /// <summary>
    /// The pen is twice Radius wide with round caps, so widening a line with it covers every point
    /// within Radius of the line, rounded at the ends.
    /// </summary>
    private Pen CirclePen() => new(Brushes.Black, Radius * 2)
    {
        StartLineCap = PenLineCap.Round,
        EndLineCap = PenLineCap.Round,
    };

    public Geometry? OuterGeometry
    {
        get
        {
            if (IsIsolatedPoint)
            {
                var renderRadius = Radius;
                // The single-point circle is built again on each read instead of being cached.
                return new EllipseGeometry(StartPoint, renderRadius, renderRadius);
            }

            if (outerGeometryCache is null)
            {
                var renderGeometry = Geometry!.GetWidenedPathGeometry(CirclePen()).GetOutlinedPathGeometry();
                if (IsFilled)
                {
                    // A filled shape also covers its interior, not just the band around the line.
                    renderGeometry = Geometry.Combine(Geometry, renderGeometry, GeometryCombineMode.Union, null);
                }
                renderGeometry.Freeze();
                outerGeometryCache = renderGeometry;

                return renderGeometry;
            }

            return outerGeometryCache;
        }
    }

    public bool Contains(Point hitPoint, double tolerance)
    {
        if (Model.Points.Length is 1)
        {
            // For a single point, a hit is anything inside the circle of Radius widened by the
            // tolerance.
            return StartPoint.Distance(hitPoint) < Radius + tolerance;
        }

        if (IsFilled && Geometry!.FillContains(hitPoint, tolerance, ToleranceType.Absolute))
        {
            return true;
        }

        // Otherwise a hit anywhere on the radius band counts, using the same pen as OuterGeometry.
        return Geometry!.StrokeContains(CirclePen(), hitPoint, tolerance, ToleranceType.Absolute);

    }

    public double Distance(Point point)
    {
        var points = Points;

        if (points.Length is 1)
        {
            return point.Distance(points[0]);
        }

        // Starts from the closing segment from last to first point only on a closed shape. The
        // square root is taken once at the end, on squared distances.
        double minDist = IsClosed ? point.ClosestPointDistanceSquaredOnLineSegment(points[0], points[^1]) : double.MaxValue;
        for (int i = 1; i < points.Length; i++)
        {
            // Example: for an open shape (0,0), (10,0), (10,10) and the point (5,3), the squared
            // distances are 9 and 25, which gives 3. When the shape is closed, the segment from
            // (0,0) to (10,10) gives 2, so the result is about 1.41.
            minDist = Math.Min(minDist, point.ClosestPointDistanceSquaredOnLineSegment(points[i - 1], points[i]));
        }
        return Math.Sqrt(minDist);
    }

    public double Feather
    {
        // Feather, IsFilled and IsClosed pass straight through to the model with no conversion.
        get => Model.Feather;
        set => Model.Feather = value;
    }

    public bool IsFilled
    {
        get => Model.IsFilled;
        set => Model.IsFilled = value;
    }

    public bool IsClosed
    {
        get => Model.IsClosed;
        set => Model.IsClosed = value;
    }

    private Point NormalizedPointToPoint(Point point) => owner.NormalizedPointToPoint(point);

    private Point PointToNormalizedPoint(Point point) => owner.PointToNormalizedPoint(point);
}
