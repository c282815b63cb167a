/*
 * Holds a list of points with a radius and feather for a geometric adjustment, and reports which
 * area it can affect. BoundingBox spans the points grown by the radius. IntersectsWith tests
 * against that box unless InvertMask is set.
 */
using System.Windows;

namespace Calretec.Imaging.BitmapSources;

public partial class GeometryFilterModel : AdjustmentsLayerModel
{
	private Point[] _points;
	private double _radius;
	private double _feather;
	private bool _isClosed = false;
	private bool _isFilled = false;

	public GeometryFilterModel(Point[] points, double radius, double feather)
    {
		Points = points;
        Radius = radius;
        Feather = feather;
    }

    public bool IntersectsWith(Rect bounds)
    {
        // With InvertMask set, any bounds counts as intersecting, whatever the points are.
        if (!InvertMask)
        {
            return BoundingBox.IntersectsWith(bounds);
        }

        return true;
    }

    public Rect BoundingBox
    {
        get
        {
            int i;
            // Points must be non-empty, because Points[0] is read unconditionally. The else-if is
            // enough, since a value below the minimum cannot also exceed the maximum.
            var maxX = Points[0].X;
            var minX = Points[0].X;
            var maxY = Points[0].Y;
            var minY = Points[0].Y;
            for (i = 1; i < Points.Length; i++)
            {
                if (Points[i].X < minX)
                {
                    minX = Points[i].X;
                }
                else if (Points[i].X > maxX)
                {
                    maxX = Points[i].X;
                }

                if (Points[i].Y < minY)
                {
                    minY = Points[i].Y;
                }
                else if (Points[i].Y > maxY)
                {
                    maxY = Points[i].Y;
                }
            }

            var rt = new Rect(minX, minY, maxX - minX, maxY - minY);

            // Inflate grows each side by Radius. Points (10,20) and (50,5) with radius 4 give a
            // box at (6,1) sized 48x23.
            rt.Inflate(Radius, Radius);

            return rt;
        }
    }

    public Point[] Points
    {
        get => _points;
        set => _points = value;
    }

    public double Radius
    {
        get => _radius;
        set => _radius = value;
    }

    public double Feather
    {
        get => _feather;
        set => _feather = value;
    }

    /// <summary>
    /// A feather of 0.3 gives a hardness of 0.7.
    /// </summary>
    public double Hardness => 1 - Feather;

    public bool IsClosed
    {
        get => _isClosed;
        set => _isClosed = value;
    }

    public bool IsFilled
    {
        get => _isFilled;
        set => _isFilled = value;
    }
}
