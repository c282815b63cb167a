/*
 * Wraps one GrabCutShapeInfo mask for GrabCutBehavior. The model keeps normalized points and a
 * relative brush size; this class converts them through the behavior into its working coordinates.
 * HitTest and GetGeometry build frozen geometries lazily from those converted points.
 * OnPropertyChanged drops the cached pieces that depend on Points, BrushSize or Shape, so the next
 * call rebuilds them.
 */
using Calretec.Engine.Models;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors;

public class GrabCutShapeInfoViewModel : LayerInfoViewModel<GrabCutShapeInfo>
{
    /// <summary>
    /// Source of every coordinate and brush-size conversion between the model's normalized values
    /// and working units.
    /// </summary>
    private GrabCutBehavior mBehavior;

    /// <summary>
    /// Cached converted points, fill geometry, outline geometry and stroke pen; null means rebuild
    /// on next use.
    /// </summary>
    private Point[]? mPoints;
    private Geometry? mGeometry;
    private Geometry? mOutlineGeometry;
    private Pen? mPen;

    public GrabCutShapeInfoViewModel(GrabCutBehavior behavior, GrabCutShapeInfo model)
        : base(model)
    {
        mBehavior = behavior;
    }

    /// <summary>
    /// A Points change clears all four caches. A BrushSize change clears only the pen and the
    /// outline. A Shape change clears both geometries but keeps the points and the pen.
    /// </summary>
    protected override void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Points))
        {
            mPen = null;
            mGeometry = null;
            mOutlineGeometry = null;
            mPoints = null;
        }
        else if (e.PropertyName == nameof(BrushSize))
        {
            mPen = null;
            mOutlineGeometry = null;
        }
        else if (e.PropertyName == nameof(Shape))
        {
            mGeometry = null;
            mOutlineGeometry = null;
        }
    }

    /// <summary>
    /// A stroke is hit when the point lies within half the brush width plus the tolerance of any
    /// segment. A one-point stroke has no segments, so it never hits. Any other shape is treated as
    /// a closed, filled polygon through its points.
    /// </summary>
    public bool HitTest(Point point, double tolerance = 0)
    {
        mPoints ??= Points;

        if (Shape == GrabCutShapeType.Stroke)
        {
            double halfBrushWidth = BrushSize / 2 + tolerance;

            for (int i = 1; i < mPoints.Length; ++i)
            {
                var dist = CollisionHelper.ClosestPointDistanceOnLineSegment(point, mPoints[i - 1], mPoints[i]);

                if (dist <= halfBrushWidth)
                    return true;
            }

            return false;
        }

        if (mGeometry == null)
        {
            var geometry = new StreamGeometry();

            using (var context = geometry.Open())
            {
                context.BeginFigure(mPoints[0], true, true);
                context.PolyLineTo(mPoints.Skip(1).ToArray(), true, true);
            }

            geometry.Freeze();

            mGeometry = geometry;
        }

        return mGeometry.FillContains(point);
    }

    /// <summary>
    /// Returns the mask's drawable area. A Geometry shape is mapped from the model's stored
    /// geometry through the behavior's unnormalize matrix. A stroke becomes the round-capped band
    /// it paints. Other shapes return their complement: the whole normalized unit square, converted
    /// to working size, minus the shape.
    /// </summary>
    public Geometry GetGeometry()
    {
        if (Shape == GrabCutShapeType.Geometry)
        {
            if (mGeometry == null)
            {
                var geometry = Model.AbbreviatedGeometry.ToGeometry();

                var matrix = mBehavior.ActiveViewModel.UnnormalizeMatrix();

                var transform = new Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY);

                geometry.Transform = new MatrixTransform(transform);

                geometry.Freeze();

                mGeometry = geometry;
            }

            return mGeometry;
        }

        mPoints ??= Points;

        // A single point becomes a circle of diameter BrushSize for strokes, and an empty geometry
        // for anything else.
        if (mPoints.Length == 1)
        {
            if (Shape != GrabCutShapeType.Stroke)
                return Geometry.Empty;

            // Ellipse
            var halfBrushWidth = BrushSize * 0.5;

            return new EllipseGeometry(mPoints[0], halfBrushWidth, halfBrushWidth);
        }

        if (mGeometry == null)
        {
            if (Shape == GrabCutShapeType.Stroke || Shape == GrabCutShapeType.Rectangle)
            {
                var geometry = new StreamGeometry();

                using (var context = geometry.Open())
                {
                    // A stroke is an open, unfilled polyline. A rectangle is closed and filled, so
                    // the Exclude step below removes its area.
                    context.BeginFigure(mPoints[0],
                            Shape != GrabCutShapeType.Stroke,
                            Shape != GrabCutShapeType.Stroke);
                    context.PolyLineTo(mPoints.Skip(1).ToArray(), true, true);
                }

                geometry.Freeze();

                mGeometry = geometry;
            }
            else
            {
                // Shapes other than stroke and rectangle are drawn as a closed Catmull-Rom spline
                // through their points.
                var path = GeometryHelper.GetPathGeometryFromCatmullRomSpline(mPoints, 1.0 / 6.0, true);

                path.Freeze();

                mGeometry = path;
            }
        }

        if (mPen == null)
        {
            mPen = new Pen(Brushes.Black, BrushSize)
            {
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round,
            };
        }

        if (mOutlineGeometry == null)
        {
            if (Shape == GrabCutShapeType.Stroke)
            {
                var outline = mGeometry.GetWidenedPathGeometry(mPen).GetOutlinedPathGeometry();

                outline.Freeze();

                mOutlineGeometry = outline;
            }
            else
            {
                var size = mBehavior.NormalizedPointToPoint(new Point(1, 1));

                var complement = Geometry.Combine(
                    new RectangleGeometry(new Rect(0, 0, size.X, size.Y)),
                    mGeometry!,
                    GeometryCombineMode.Exclude,
                    null);

                complement.Freeze();

                mOutlineGeometry = complement;
            }
        }

        return mOutlineGeometry;
    }

    /// <summary>
    /// Converts the point to normalized form and assigns a new, extended array to the model, rather
    /// than changing the existing one in place.
    /// </summary>
    public void Append(Point point)
    {
        var normalized = mBehavior.PointToNormalizedPoint(point);

        var points = Model.Points.ToList();

        points.Add(normalized);

        Model.Points = points.ToArray();
    }

    /// <summary>
    /// Stores the four corners in the order top-left, top-right, bottom-right, bottom-left, each
    /// normalized through the behavior.
    /// </summary>
    public void Rect(Rect rect)
    {
        Model.Points = [
            mBehavior.PointToNormalizedPoint(RectExtensions.TopLeft(rect)),
            mBehavior.PointToNormalizedPoint(RectExtensions.TopRight(rect)),
            mBehavior.PointToNormalizedPoint(RectExtensions.BottomRight(rect)),
            mBehavior.PointToNormalizedPoint(RectExtensions.BottomLeft(rect))];
    }

    /// <summary>
    /// Each get builds a new array through NormalizedPointToPoint; each set normalizes the given
    /// points into a new model array.
    /// </summary>
    public Point[] Points
    {
        get => Model.Points.Select(a => mBehavior.NormalizedPointToPoint(a)).ToArray();
        set => Model.Points = value.Select(a => mBehavior.PointToNormalizedPoint(a)).ToArray();
    }

    public double BrushSize
    {
        // The comparison in the setter happens in absolute units; only a changed value is
        // converted back to relative form for the model.
        get => mBehavior.RadiusMaxRelativeToAbsolute(Model.BrushSize);
        set
        {
            if (BrushSize == value)
                return;

            Model.BrushSize = mBehavior.RadiusMaxAbsoluteToRelative(value);
        }
    }

    public int Value
    {
        get => Model.Value;
        set => Model.Value = value;
    }

    public GrabCutShapeType Shape
    {
        get => Model.Shape;
        set => Model.Shape = value;
    }
}
