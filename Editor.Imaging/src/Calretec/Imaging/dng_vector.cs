/*
 * A small vector of one to four doubles. Values live in a fixed four-slot array and fCount says
 * how many are active, so loops, comparisons, formatting and the Max/Min entries run over only the
 * first fCount slots. Arithmetic operators and their named twins return new vectors whose length
 * follows the first operand. Negate, Scale, Round, SetIdentity and Clear change the vector in
 * place. Matrix products check the column count and yield one entry per matrix row, while Parse
 * and FormatVector convert to and from a separator-delimited list.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Calretec.Imaging;

public class dng_vector : IFormattable
{
    /// <summary>
    /// Number of active entries in fData; 0 means empty, as left by the default constructor and by
    /// Clear.
    /// </summary>
    internal int fCount;

    /// <summary>
    /// Always four slots; entries past fCount may hold stale values, and members that loop over
    /// fCount ignore them.
    /// </summary>
    internal double[] fData = new double[4];

    public dng_vector()
    {
    }

    /// <summary>
    /// Rejects counts outside 1 to 4 with ArgumentOutOfRangeException; active entries start at
    /// zero.
    /// </summary>
    public dng_vector(int count)
    {
        if (count < 1 || count > 4)
        {
            throw new ArgumentOutOfRangeException(Localizer.GetString(1699755097));
        }

        fCount = count;
        for (int i = 0; i < fCount; i++)
        {
            fData[i] = 0d;
        }
    }

    /// <summary>
    /// Copies the count and only the active entries of v.
    /// </summary>
    public dng_vector(dng_vector v)
    {
        fCount = v.fCount;
        for (int i = 0; i < fCount; i++)
        {
            fData[i] = v.fData[i];
        }
    }

    /// <summary>
    /// X, Y, Z, W and the indexer read slots directly without checking fCount, so they can reach
    /// entries beyond the active length.
    /// </summary>
    public double X
    {
        get => fData[0];
        set => fData[0] = value;
    }

    public double Y
    {
        get => fData[1];
        set => fData[1] = value;
    }

    public double Z
    {
        get => fData[2];
        set => fData[2] = value;
    }

    public double W
    {
        get => fData[3];
        set => fData[3] = value;
    }

    public int Count => fCount;

    /// <summary>
    /// Euclidean norm over the active entries, e.g. (3,4) gives 5; LengthSquared is the same sum
    /// without the square root.
    /// </summary>
    public double Length
    {
        get
        {
            if (fCount == 0)
            {
                return 0d;
            }

            double sum = 0d;
            for (int i = 0; i < fCount; i++)
            {
                sum += fData[i] * fData[i];
            }

            return Math.Sqrt(sum);
        }
    }

    public double LengthSquared
    {
        get
        {
            if (fCount == 0)
            {
                return 0d;
            }

            double sum = 0d;
            for (int i = 0; i < fCount; i++)
            {
                sum += fData[i] * fData[i];
            }

            return sum;
        }
    }

    public static dng_vector operator -(dng_vector vector)
    {
        dng_vector result = new dng_vector(vector.Count);
        for (int i = 0; i < vector.Count; i++)
        {
            result.fData[i] = -vector.fData[i];
        }

        return result;
    }

    public void Negate()
    {
        for (int i = 0; i < Count; i++)
        {
            fData[i] = -fData[i];
        }
    }

    public static dng_vector operator +(dng_vector vector1, dng_vector vector2)
    {
        return Add(vector1, vector2);
    }

    public static dng_vector Add(dng_vector vector1, dng_vector vector2)
    {
        // Length comes from vector1 only; vector2's slots are read at the same indices whatever
        // its own count. Subtract and the component-wise Multiply work the same way.
        int count = vector1.Count;
        if (count == 0)
        {
            return new dng_vector();
        }

        dng_vector result = new dng_vector(count);
        for (int i = 0; i < count; i++)
        {
            result.fData[i] = vector1.fData[i] + vector2.fData[i];
        }

        return result;
    }

    public static dng_vector operator -(dng_vector vector1, dng_vector vector2)
    {
        return Subtract(vector1, vector2);
    }

    public static dng_vector Subtract(dng_vector vector1, dng_vector vector2)
    {
        int count = vector1.Count;
        if (count == 0)
        {
            return new dng_vector();
        }

        dng_vector result = new dng_vector(count);
        for (int i = 0; i < count; i++)
        {
            result.fData[i] = vector1.fData[i] - vector2.fData[i];
        }

        return result;
    }

    public static dng_vector operator *(dng_vector vector, double scalar)
    {
        return Multiply(vector, scalar);
    }

    public static dng_vector Multiply(dng_vector vector, double scalar)
    {
        int count = vector.Count;
        if (count == 0)
        {
            return new dng_vector();
        }

        dng_vector result = new dng_vector(count);
        for (int i = 0; i < count; i++)
        {
            result.fData[i] = vector.fData[i] * scalar;
        }

        return result;
    }

    public static dng_vector operator *(double scalar, dng_vector vector)
    {
        return Multiply(vector, scalar);
    }

    public static dng_vector Multiply(double scalar, dng_vector vector)
    {
        return Multiply(vector, scalar);
    }

    public static dng_vector operator /(dng_vector vector, double scalar)
    {
        // Division multiplies by the reciprocal, so a zero scalar yields infinities or NaN rather
        // than an exception.
        return Multiply(vector, 1d / scalar);
    }

    public static dng_vector Divide(dng_vector vector, double scalar)
    {
        return Multiply(vector, 1d / scalar);
    }

    public static dng_vector operator *(dng_vector vector, dng_matrix matrix)
    {
        return Multiply(vector, matrix);
    }

    /// <summary>
    /// Both operand orders compute the matrix-by-column-vector product; the side the vector is on
    /// does not change the result.
    /// </summary>
    public static dng_vector operator *(dng_matrix matrix, dng_vector vector)
    {
        return Multiply(vector, matrix);
    }

    public static dng_vector Multiply(dng_vector vector, dng_matrix matrix)
    {
        // Each result entry is the dot product of one matrix row with the vector. The result
        // length is matrix.Rows, which the dng_vector constructor limits to 1 to 4. Example: rows
        // (1,0) and (2,3) times (4,5) give (4, 23).
        if (matrix.Cols != vector.Count)
        {
            throw new ArgumentException(Localizer.GetString(1699755135));
        }

        dng_vector result = new dng_vector(matrix.Rows);
        for (int row = 0; row < result.Count; row++)
        {
            result.fData[row] = 0d;
            for (int col = 0; col < matrix.Cols; col++)
            {
                double entry = matrix[row][col];
                double component = vector[col];
                result.fData[row] += entry * component;
            }
        }

        return result;
    }

    public static dng_vector Multiply(dng_matrix matrix, dng_vector vector)
    {
        return Multiply(vector, matrix);
    }

    public static dng_vector operator *(dng_vector vector1, dng_vector vector2)
    {
        return Multiply(vector1, vector2);
    }

    /// <summary>
    /// Component-wise product, not a dot product; Dot gives the scalar sum.
    /// </summary>
    public static dng_vector Multiply(dng_vector vector1, dng_vector vector2)
    {
        int count = vector1.Count;
        if (count == 0)
        {
            return new dng_vector();
        }

        dng_vector result = new dng_vector(count);
        for (int i = 0; i < count; i++)
        {
            result.fData[i] = vector1.fData[i] * vector2.fData[i];
        }

        return result;
    }

    /// <summary>
    /// Euclidean distance, taken as the square root of the dot product of the difference with
    /// itself; e.g. (1,1) and (4,5) are 5 apart.
    /// </summary>
    public static double Distance(dng_vector vector1, dng_vector vector2)
    {
        dng_vector difference = vector1 - vector2;
        return Math.Sqrt(Dot(difference, difference));
    }

    public static double Dot(dng_vector vector1, dng_vector vector2)
    {
        double sum = 0d;
        for (int i = 0; i < vector1.Count; i++)
        {
            sum += vector1.fData[i] * vector2.fData[i];
        }

        return sum;
    }

    /// <summary>
    /// Only resets the count; the old values stay in fData until they are overwritten.
    /// </summary>
    public void Clear()
    {
        fCount = 0;
    }

    /// <summary>
    /// Sets count entries to 1, the neutral value for the component-wise Multiply. Count is not
    /// range-checked here; above 4 the loop throws IndexOutOfRangeException.
    /// </summary>
    public void SetIdentity(int count)
    {
        fCount = count;
        for (int i = 0; i < count; i++)
        {
            fData[i] = 1d;
        }
    }

    public double this[int index]
    {
        get => fData[index];
        set => fData[index] = value;
    }

    public static bool operator ==(dng_vector vector1, dng_vector vector2)
    {
        // Vectors of different lengths are never equal. Entries compare with double equality, so a
        // NaN entry makes a vector unequal to itself. A null operand throws
        // NullReferenceException.
        if (vector1.Count != vector2.Count)
        {
            return false;
        }

        for (int i = 0; i < vector1.Count; i++)
        {
            if (vector1.fData[i] != vector2.fData[i])
            {
                return false;
            }
        }

        return true;
    }

    public static bool operator !=(dng_vector vector1, dng_vector vector2)
    {
        return !(vector1 == vector2);
    }

    public static bool Equals(dng_vector vector1, dng_vector vector2)
    {
        return vector1 == vector2;
    }

    public override bool Equals(object o)
    {
        if (o == null || !(o is dng_vector))
        {
            return false;
        }

        return Equals(this, (dng_vector)o);
    }

    public bool Equals(dng_vector value)
    {
        return Equals(this, value);
    }

    /// <summary>
    /// XOR of the active entries' hashes: equal vectors hash alike, and reordered entries such as
    /// (1,2) and (2,1) collide.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 0;
        for (int i = 0; i < Count; i++)
        {
            hash ^= fData[i].GetHashCode();
        }

        return hash;
    }

    /// <summary>
    /// Each token is read with the invariant culture, fills the next slot and raises fCount. A
    /// fifth token runs past the four slots and throws IndexOutOfRangeException.
    /// </summary>
    public static dng_vector Parse(string source)
    {
        TokenizerHelper tokenizerHelper = new TokenizerHelper(source, CultureInfo.InvariantCulture);
        dng_vector result = new dng_vector();
        while (tokenizerHelper.NextToken())
        {
            result.fData[result.fCount++] =
                Convert.ToDouble(tokenizerHelper.GetCurrentToken(), CultureInfo.InvariantCulture);
        }

        return result;
    }

    public override string ToString()
    {
        return FormatVector(null, null);
    }

    public string ToString(IFormatProvider provider)
    {
        return FormatVector(null, provider);
    }

    string IFormattable.ToString(string format, IFormatProvider provider)
    {
        return FormatVector(format, provider);
    }

    /// <summary>
    /// Joins the active entries, each formatted with format and provider, using the numeric list
    /// separator chosen for provider.
    /// </summary>
    internal string FormatVector(string format, IFormatProvider provider)
    {
        return string.Join(TokenizerHelper.GetNumericListSeparator(provider).ToString(),
            Enumerable.Select<double, string>(Enumerable.Take<double>(fData, fCount), (d) => d.ToString(format, provider)));
    }

    public bool IsEmpty => fCount == 0;

    public bool NotEmpty => !(IsEmpty);

    /// <summary>
    /// Largest active entry; an empty vector gives 0 rather than the exception Enumerable.Max
    /// throws on an empty sequence.
    /// </summary>
    public double MaxEntry
    {
        get
        {
            if (fCount != 0)
            {
                return Enumerable.Max(Enumerable.Take(fData, fCount));
            }

            return 0d;
        }
    }

    /// <summary>
    /// Smallest active entry; an empty vector gives 0 in the same way.
    /// </summary>
    public double MinEntry
    {
        get
        {
            if (fCount != 0)
            {
                return Enumerable.Min(Enumerable.Take(fData, fCount));
            }

            return 0d;
        }
    }

    public void Scale(double factor)
    {
        for (int i = 0; i < Count; i++)
        {
            fData[i] *= factor;
        }
    }

    /// <summary>
    /// Rounds each entry to the nearest multiple of 1/factor; with factor 100, 0.1234 becomes
    /// Round(12.34) × 0.01 = 0.12. Math.Round here uses round-half-to-even.
    /// </summary>
    public void Round(double factor)
    {
        double inverse = 1d / factor;
        for (int i = 0; i < Count; i++)
        {
            fData[i] = Math.Round(fData[i] * factor) * inverse;
        }
    }

    /// <summary>
    /// Puts the entries on the diagonal of a new Count × Count matrix; other cells keep whatever
    /// value dng_matrix starts them at.
    /// </summary>
    public dng_matrix AsDiagonal()
    {
        dng_matrix result = new dng_matrix(Count, Count);
        for (int i = 0; i < Count; i++)
        {
            result[i][i] = fData[i];
        }

        return result;
    }

    /// <summary>
    /// Returns the entries as a Count × 1 column matrix.
    /// </summary>
    public dng_matrix AsColumn()
    {
        dng_matrix result = new dng_matrix(Count, 1);
        for (int i = 0; i < Count; i++)
        {
            result[i][0] = fData[i];
        }

        return result;
    }
}
