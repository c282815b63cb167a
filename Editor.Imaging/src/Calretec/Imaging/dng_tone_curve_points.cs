/*
 * Interpolates a smooth curve through a table of control points with a natural cubic spline. The
 * constructor keeps the caller's array and solves once for the second derivative at every point,
 * stored in _sd. Evaluate returns the end Y values outside the table's x range; inside it, it
 * blends the two bracketing points and adds a cubic correction built from their second
 * derivatives. Points must have strictly increasing X.
 */
using System;
using System.Windows;

namespace Calretec.Imaging;

public class dng_tone_curve_points : dng_1d_function
{
    private Point[] _points;

    /// <summary>
    /// Second derivative at each point, with the same index as _points; the first and last entries
    /// come out as zero.
    /// </summary>
    public double[] _sd;

    public dng_tone_curve_points(Point[] kTable)
    {
        _points = kTable;
        _sd = ComputeSecondDerivatives(_points);
    }

    /// <summary>
    /// Solves the tridiagonal system, with sub, main and super diagonals in columns 0 to 2. It
    /// eliminates below the diagonal from the top down, then above it from the bottom up, and
    /// divides each right-hand side by what remains on the diagonal. It needs at least one point;
    /// an empty array throws IndexOutOfRangeException.
    /// </summary>
    private double[] ComputeSecondDerivatives(Point[] points)
    {
        int row;
        double[,] matrix;
        int down, up;
        int count = points.Length;
        matrix = new double[count, 3];
        double[] rhs = new double[count];
        // Unit rows with a zero right-hand side at both ends pin the end second derivatives to
        // zero, which makes the spline natural.
        matrix[0, 1] = 1d;
        for (row = 1; row < count - 1; row++)
        {
            matrix[row, 0] = (points[row].X - points[row - 1].X) / 6d;
            matrix[row, 1] = (points[row + 1].X - points[row - 1].X) / 3d;
            matrix[row, 2] = (points[row + 1].X - points[row].X) / 6d;
            // The right-hand side is the change in slope across point row.
            rhs[row] = (points[row + 1].Y - points[row].Y) / (points[row + 1].X - points[row].X) - (points[row].Y - points[row - 1].Y) / (points[row].X - points[row - 1].X);
        }

        matrix[count - 1, 1] = 1d;
        int index;
        double[] result;
        for (down = 1; down < count; down++)
        {
            double factor = matrix[down, 0] / matrix[down - 1, 1];
            ref var diagonal = ref matrix[down, 1];
            diagonal = diagonal - factor * matrix[down - 1, 2];
            matrix[down, 0] = 0d;
            rhs[down] -= factor * rhs[down - 1];
        }

        for (up = count - 2; up >= 0; up--)
        {
            double factor = matrix[up, 2] / matrix[up + 1, 1];
            ref var diagonal = ref matrix[up, 1];
            diagonal = diagonal - factor * matrix[up + 1, 0];
            matrix[up, 2] = 0d;
            rhs[up] -= factor * rhs[up + 1];
        }

        result = new double[count];
        for (index = 0; index < count; index++)
        {
            result[index] = rhs[index] / matrix[index, 1];
        }

        return result;
    }

    public override double Evaluate(double x)
    {
        int lower;
        double t, u;
        int upper;
        int last = _points.Length - 1;
        if (x <= _points[0].X)
        {
            return _points[0].Y;
        }

        if (x >= _points[last].X)
        {
            return _points[last].Y;
        }

        for (lower = 0; lower < _points.Length && x > _points[lower + 1].X; lower++)
        {
        }

        upper = lower + 1;
        if (_points.Length <= lower || _points.Length <= upper)
        {
            throw new Exception(Localizer.GetString(1699755187) + lower.ToString() +
                                Localizer.GetString(1699755092) + upper.ToString() +
                                Localizer.GetString(1699774424));
        }

        Point left = _points[lower];
        Point right = _points[upper];
        t = (x - left.X) / (right.X - left.X);
        u = 1d - t;
        double span = right.X - left.X;

        // Example: points (0,0), (1,1), (2,0) give _sd = (0, -3, 0). For x = 0.5, t = u = 0.5 and
        // the linear part is 0.5. The correction is 1/6 × (−0.375 × −3) = 0.1875, so the result is
        // 0.6875.
        return u * left.Y + t * right.Y +
               span * span / 6d * ((u * u * u - u) * _sd[lower] + (t * t * t - t) * _sd[upper]);
    }

}
