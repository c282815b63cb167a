using System.Globalization;
using System.Text;

namespace Calretec.Imaging;

/// <summary>
/// A small dense matrix of doubles (at most 4x4), rows addressed as matrix[row][col].
/// </summary>
public class dng_matrix : IFormattable
{
    protected int fRows;
    protected int fCols;
    protected double[][] fData;

    public dng_matrix()
    {
        fData = Allocate(0, 0);
    }

    public dng_matrix(int rows, int cols)
    {
        if (rows < 1 || rows > 4 || cols < 1 || cols > 4)
            throw new ArgumentOutOfRangeException(nameof(rows));
        fRows = rows;
        fCols = cols;
        fData = Allocate(rows, cols);
    }

    public dng_matrix(dng_matrix m)
    {
        fRows = m.fRows;
        fCols = m.fCols;
        fData = Allocate(fRows, fCols);
        for (int r = 0; r < fRows; r++)
            Array.Copy(m.fData[r], fData[r], fCols);
    }

    private static double[][] Allocate(int rows, int cols)
    {
        var data = new double[rows][];
        for (int r = 0; r < rows; r++)
            data[r] = new double[cols];
        return data;
    }

    public int Rows => fRows;

    public int Cols => fCols;

    public bool IsEmpty => fRows == 0 || fCols == 0;

    public double[] this[int row] => fData[row];

    public double this[int row, int col]
    {
        get => fData[row][col];
        set => fData[row][col] = value;
    }

    public void SetIdentity(int count)
    {
        fRows = count;
        fCols = count;
        fData = Allocate(count, count);
        for (int i = 0; i < count; i++)
            fData[i][i] = 1d;
    }

    public static dng_matrix Identity(int count)
    {
        var m = new dng_matrix(count, count);
        for (int i = 0; i < count; i++)
            m.fData[i][i] = 1d;
        return m;
    }

    public bool IsIdentity() => AlmostIdentity(0d);

    /// <summary>
    /// True when the matrix is square and no entry differs from the identity by more than slop.
    /// </summary>
    public bool AlmostIdentity(double slop)
    {
        if (fRows != fCols)
            return false;
        for (int r = 0; r < fRows; r++)
            for (int c = 0; c < fCols; c++)
                if (Math.Abs(fData[r][c] - (r == c ? 1d : 0d)) > slop)
                    return false;
        return true;
    }

    public double MaxEntry()
    {
        double m = double.MinValue;
        for (int r = 0; r < fRows; r++)
            for (int c = 0; c < fCols; c++)
                m = Math.Max(m, fData[r][c]);
        return m;
    }

    public double MinEntry()
    {
        double m = double.MaxValue;
        for (int r = 0; r < fRows; r++)
            for (int c = 0; c < fCols; c++)
                m = Math.Min(m, fData[r][c]);
        return m;
    }

    public void Scale(double factor)
    {
        for (int r = 0; r < fRows; r++)
            for (int c = 0; c < fCols; c++)
                fData[r][c] *= factor;
    }

    public void Round(double factor)
    {
        double inverse = 1d / factor;
        for (int r = 0; r < fRows; r++)
            for (int c = 0; c < fCols; c++)
                fData[r][c] = Math.Round(fData[r][c] * factor) * inverse;
    }

    /// <summary>
    /// The entries row after row, as floats.
    /// </summary>
    public float[] ToRowMajorArray32()
    {
        var result = new float[fRows * fCols];
        for (int r = 0; r < fRows; r++)
            for (int c = 0; c < fCols; c++)
                result[r * fCols + c] = (float)fData[r][c];
        return result;
    }

    public double[] ToRowMajorArray()
    {
        var result = new double[fRows * fCols];
        for (int r = 0; r < fRows; r++)
            for (int c = 0; c < fCols; c++)
                result[r * fCols + c] = fData[r][c];
        return result;
    }

    public static dng_matrix Transpose(dng_matrix a)
    {
        var result = new dng_matrix(a.fCols, a.fRows);
        for (int r = 0; r < a.fRows; r++)
            for (int c = 0; c < a.fCols; c++)
                result.fData[c][r] = a.fData[r][c];
        return result;
    }

    public static dng_matrix operator *(dng_matrix a, dng_matrix b) => Multiply(a, b);

    public static dng_matrix Multiply(dng_matrix a, dng_matrix b)
    {
        if (a.fCols != b.fRows)
            throw new ArgumentException(nameof(b));
        var result = new dng_matrix(a.fRows, b.fCols);
        for (int r = 0; r < a.fRows; r++)
            for (int c = 0; c < b.fCols; c++)
            {
                double sum = 0d;
                for (int k = 0; k < a.fCols; k++)
                    sum += a.fData[r][k] * b.fData[k][c];
                result.fData[r][c] = sum;
            }
        return result;
    }

    public static dng_matrix operator *(double scale, dng_matrix a)
    {
        var result = new dng_matrix(a);
        result.Scale(scale);
        return result;
    }

    public static dng_matrix operator *(dng_matrix a, double scale) => scale * a;

    public static dng_matrix operator +(dng_matrix a, dng_matrix b)
    {
        if (a.fRows != b.fRows || a.fCols != b.fCols)
            throw new ArgumentException(nameof(b));
        var result = new dng_matrix(a);
        for (int r = 0; r < a.fRows; r++)
            for (int c = 0; c < a.fCols; c++)
                result.fData[r][c] += b.fData[r][c];
        return result;
    }

    /// <summary>
    /// The inverse of a square matrix (Gauss-Jordan with partial pivoting), or for a non-square
    /// one the pseudo-inverse (AᵀA)⁻¹Aᵀ.
    /// </summary>
    public static dng_matrix Invert(dng_matrix a)
    {
        if (a.fRows != a.fCols)
        {
            if (a.fRows > a.fCols)
            {
                dng_matrix at = Transpose(a);
                return Invert(at * a) * at;
            }
            dng_matrix t = Transpose(a);
            return Transpose(Invert(a * t) * a);
        }

        int n = a.fRows;
        var m = new double[n, 2 * n];
        for (int r = 0; r < n; r++)
        {
            for (int c = 0; c < n; c++)
                m[r, c] = a.fData[r][c];
            m[r, n + r] = 1d;
        }

        for (int col = 0; col < n; col++)
        {
            int pivot = col;
            for (int r = col + 1; r < n; r++)
                if (Math.Abs(m[r, col]) > Math.Abs(m[pivot, col]))
                    pivot = r;
            if (Math.Abs(m[pivot, col]) < 1e-300)
                throw new InvalidOperationException("Matrix is singular.");
            if (pivot != col)
                for (int c = 0; c < 2 * n; c++)
                    (m[col, c], m[pivot, c]) = (m[pivot, c], m[col, c]);
            double p = m[col, col];
            for (int c = 0; c < 2 * n; c++)
                m[col, c] /= p;
            for (int r = 0; r < n; r++)
            {
                if (r == col)
                    continue;
                double f = m[r, col];
                if (f == 0d)
                    continue;
                for (int c = 0; c < 2 * n; c++)
                    m[r, c] -= f * m[col, c];
            }
        }

        var result = new dng_matrix(n, n);
        for (int r = 0; r < n; r++)
            for (int c = 0; c < n; c++)
                result.fData[r][c] = m[r, n + c];
        return result;
    }

    public override string ToString() => ToString(null, null);

    public string ToString(string format, IFormatProvider provider)
    {
        provider ??= CultureInfo.CurrentCulture;
        var sb = new StringBuilder();
        for (int r = 0; r < fRows; r++)
        {
            if (r > 0)
                sb.Append("; ");
            for (int c = 0; c < fCols; c++)
            {
                if (c > 0)
                    sb.Append(' ');
                sb.Append(fData[r][c].ToString(format, provider));
            }
        }
        return sb.ToString();
    }
}

/// <summary>
/// A 3x3 matrix, entries given row by row.
/// </summary>
public class dng_matrix_3by3 : dng_matrix
{
    public dng_matrix_3by3() : base(3, 3)
    {
    }

    public dng_matrix_3by3(dng_matrix m) : base(m)
    {
        if (m.Rows != 3 || m.Cols != 3)
            throw new ArgumentException(nameof(m));
    }

    public dng_matrix_3by3(double a00, double a01, double a02, double a10, double a11, double a12, double a20, double a21, double a22) : base(3, 3)
    {
        fData[0][0] = a00; fData[0][1] = a01; fData[0][2] = a02;
        fData[1][0] = a10; fData[1][1] = a11; fData[1][2] = a12;
        fData[2][0] = a20; fData[2][1] = a21; fData[2][2] = a22;
    }

    /// <summary>
    /// A diagonal matrix.
    /// </summary>
    public dng_matrix_3by3(double a00, double a11, double a22) : base(3, 3)
    {
        fData[0][0] = a00;
        fData[1][1] = a11;
        fData[2][2] = a22;
    }
}

/// <summary>
/// A 4x3 matrix: three rows of input-channel weights (one column per output channel) and a fourth
/// row of offsets, entries given row by row.
/// </summary>
public class dng_matrix_4by3 : dng_matrix
{
    public dng_matrix_4by3() : base(4, 3)
    {
    }

    public dng_matrix_4by3(double a00, double a01, double a02, double a10, double a11, double a12, double a20, double a21, double a22, double a30, double a31, double a32) : base(4, 3)
    {
        fData[0][0] = a00; fData[0][1] = a01; fData[0][2] = a02;
        fData[1][0] = a10; fData[1][1] = a11; fData[1][2] = a12;
        fData[2][0] = a20; fData[2][1] = a21; fData[2][2] = a22;
        fData[3][0] = a30; fData[3][1] = a31; fData[3][2] = a32;
    }

    /// <summary>
    /// The IPP colour-twist layout Ipp32f[3][4], flattened: for each output channel its three
    /// input weights and then its offset.
    /// </summary>
    public float[] ToIpp32f_3x4()
    {
        var twist = new float[12];
        for (int output = 0; output < 3; output++)
        {
            for (int input = 0; input < 3; input++)
                twist[output * 4 + input] = (float)fData[input][output];
            twist[output * 4 + 3] = (float)fData[3][output];
        }
        return twist;
    }
}
