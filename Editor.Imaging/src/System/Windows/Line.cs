/*
 * Models an infinite line through two points, held in fields that back Start and End. Equality
 * compares both endpoints in order, and Parse reads four invariant-culture numbers as start X,
 * start Y, end X, end Y. Both distance methods interpolate at the unclamped fraction from
 * GetFraction, so they measure to the infinite line.
 */
using System.Globalization;

namespace System.Windows;

public partial struct Line(Point start, Point end) : IFormattable
{
	internal Point startPoint = start;
	internal Point endPoint = end;

	public Line(double startX, double startY, double endX, double endY) : this(new(startX, startY), new(endX, endY))
	{
	}

	public Point Start { get => startPoint; set => startPoint = value; }

	public Point End { get => endPoint; set => endPoint = value; }

	public static bool operator ==(Line line1, Line line2)
		=> line1.Start == line2.Start && line1.End == line2.End;

	public static bool operator !=(Line line1, Line line2)
		=> !(line1 == line2);

	public static bool Equals(Line line1, Line line2)
		=> line1.Start.Equals(line2.Start) ? line1.End.Equals(line2.End) : false;

	public override bool Equals(object? o)
		=> o != null && o is Line && Equals(this, (Line)o);

	public bool Equals(Line value)
		=> Equals(this, value);

	/// <summary>
	/// XOR gives a line and its reverse the same hash, even though == treats them as different.
	/// </summary>
	public override int GetHashCode()
		=> Start.GetHashCode() ^ End.GetHashCode();

	public static Line Parse(string source)
	{
		IFormatProvider cultureInfo = CultureInfo.InvariantCulture;
		TokenizerHelper helper = new(source, cultureInfo);

		Line line = new(
			Convert.ToDouble(helper.NextTokenRequired(), cultureInfo),
			Convert.ToDouble(helper.NextTokenRequired(), cultureInfo),
			Convert.ToDouble(helper.NextTokenRequired(), cultureInfo),
			Convert.ToDouble(helper.NextTokenRequired(), cultureInfo));

		helper.LastTokenRequired();
		return line;
	}

	public override string ToString()
		=> this.ConvertToString(null, null);

	public string ToString(IFormatProvider provider)
		=> this.ConvertToString(null, provider);

	string IFormattable.ToString(string format, IFormatProvider provider)
		=> this.ConvertToString(format, provider);

	public double GetDistanceFromPoint(Point point) => PointExtensions.Distance(PointExtensions.Lerp(Start, End, GetFraction(point)), point);

	public double GetSquaredDistanceFromPoint(Point point) => PointExtensions.DistanceSquared(PointExtensions.Lerp(Start, End, GetFraction(point)), point);

	/// <summary>
	/// Returns t = (point − Start)·(End − Start) / |End − Start|²; for Start (0,0), End (4,0) and
	/// point (2,3) that is 8 / 16 = 0.5, and t outside 0..1 falls beyond an endpoint. Coincident
	/// endpoints give NaN.
	/// </summary>
	public double GetFraction(Point point)
	{
		var deltaPoint = endPoint - startPoint;
		var squaredLength = deltaPoint.LengthSquared;

		return squaredLength.IsZero()
			? double.NaN
			: (point - startPoint).Dot(deltaPoint) / squaredLength;
	}

	public Point? IntersectWithLine(Line line)
	{
		var topY = End.Y - Start.Y;
		var bottomY = line.End.Y - line.Start.Y;
		var leftX = Start.X - End.X;
		var rightX = line.Start.X - line.End.X;
		var commonDenominator = topY * rightX - bottomY * leftX;
		Point? intersect = null;

		// A zero denominator means the lines are parallel or coincident, so null is returned.
		if (commonDenominator != 0)
		{
			var commonNumeratorX = topY * Start.X + leftX * Start.Y;
			var commonNumeratorY = bottomY * line.Start.X + rightX * line.Start.Y;

			// Cramer's rule on both line equations; for (0,0)-(2,2) and (0,2)-(2,0) the
			// denominator is -8 and the result is (1,1).
			intersect = new Point(
				(rightX * commonNumeratorX - leftX * commonNumeratorY) / commonDenominator,
				(topY * commonNumeratorY - bottomY * commonNumeratorX) / commonDenominator);
		}

		return intersect;
	}

	public static explicit operator Segment(Line line) => new(line.startPoint, line.endPoint);
}
