/*
 * Builds lookup tables that map normalized input levels (0 to 1) to output levels, either straight
 * from a formula (gamma, contrast) or by sampling a Bezier-shaped point list (exposure, shadow,
 * highlight) and resampling it through GetTable. GetTable walks each list once, finds the segment
 * under every output sample and intersects a vertical line with it using IntersectLines, so each
 * list has to run from x 0 to x 1 with X never falling. A static, lock-guarded dictionary lets
 * callers store and fetch built tables by string ID.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Calretec.Imaging.Helpers;

public class ToneCurveHelper
{
	private static readonly object cacheLock = new object();

	/// <summary>
	/// Static, so it is shared by every caller; each ID holds at most one table.
	/// </summary>
	private static Dictionary<string, Array> cache = new Dictionary<string, Array>();

	/// <summary>
	/// Reads under cacheLock, like the add, remove and clear methods. Returns null when
	/// the ID has no entry.
	/// </summary>
	public static Array GetFromCache(string cacheID)
	{
		lock (cacheLock)
		{
			if (cache.TryGetValue(cacheID, out var table))
			{
				return table;
			}
			return null;
		}
	}

	public static void ClearCache()
	{
		lock (cacheLock)
		{
			cache.Clear();
		}
	}

	/// <summary>
	/// An existing entry for the same ID is replaced, not kept.
	/// </summary>
	public static void AddToCache(string cacheID, Array array)
	{
		lock (cacheLock)
		{
			cache[cacheID] = array;
		}
	}

	public static void RemoveFromCache(string cacheID)
	{
		lock (cacheLock)
		{
			cache.Remove(cacheID);
		}
	}

	/// <summary>
	/// Byte and UShort sources get one entry per possible input value (256 or 65536); any other
	/// source uses the caller's count, which must be at least 2 because callers divide by
	/// sampleCount - 1.
	/// </summary>
	private static int GetSampleCount(TableType sourceType, int sampleCountForFloat)
	{
		int result;
		if (sourceType == TableType.UShort)
		{
			result = 65536;
		}
		else if (sourceType == TableType.Byte)
		{
			result = 256;
		}
		else
		{
			result = sampleCountForFloat;
		}
		return result;
	}

	public static Array GetGammaTable(TableType sourceType, TableType destinationType, double gamma, int sampleCountForFloat = 65536)
	{
		int sampleCount = GetSampleCount(sourceType, sampleCountForFloat);
		double step = 1.0 / (sampleCount - 1);
		switch (destinationType)
		{
		case TableType.Byte:
		{
			byte[] table = new byte[sampleCount];
			for (int i = 0; i < sampleCount; i++)
			{
				// Adding 0.5 before the cast rounds to nearest; e.g. 256 samples, i = 128, gamma
				// 2.2: (128/255)^2.2 ≈ 0.2195, times 255 ≈ 55.97, plus 0.5 gives 56.
				table[i] = (byte)(Math.Pow(i * step, gamma) * 255.0 + 0.5);
			}
			return table;
		}
		case TableType.UShort:
		{
			ushort[] table = new ushort[sampleCount];
			for (int j = 0; j < sampleCount; j++)
			{
				table[j] = (ushort)(Math.Pow(j * step, gamma) * 65535.0 + 0.5);
			}
			return table;
		}
		default:
		{
			float[] table = new float[sampleCount];
			for (int k = 0; k < sampleCount; k++)
			{
				table[k] = (float)Math.Pow(k * step, gamma);
			}
			return table;
		}
		}
	}

	public static Array GetContrastTable(TableType sourceType, TableType destinationType, double contrast, double midPoint, int sampleCountForFloat = 65536)
	{
		int sampleCount = GetSampleCount(sourceType, sampleCountForFloat);
		float step = 1f / (sampleCount - 1);
		switch (destinationType)
		{
		case TableType.Byte:
		{
			return new byte[sampleCount];
		}
		case TableType.UShort:
		{
			ushort[] table = new ushort[sampleCount];
			for (int i = 0; i < sampleCount; i++)
			{
				// t steps from 0 at the first entry to exactly 1 at the last.
				float t = i * step;
				float a = t.Smoothstep((float)midPoint);
				float f = t.Lerp(a, (float)contrast);
				table[i] = (ushort)((double)f * 65535.0 + 0.5);
			}
			return table;
		}
		default:
		{
			return new float[sampleCount];
		}
		}
	}

	public Array GetExposureTable(double exposure, int count, Type destinationType)
	{
		List<Point> list = new List<Point>();
		Point start = new Point(0.0, 0.0);
		Point end = new Point(1.0, 1.0);
		// Zero exposure leaves only the two end points, so GetTable yields the identity line.
		if (exposure == 0.0)
		{
			list.Add(start);
			list.Add(end);
		}
		else
		{
			// Each step of exposure doubles or halves the slope of the line y = slope * x that
			// places the control point.
			double slope = Math.Pow(2.0, exposure);
			double dy = 0.95;
			if (exposure < 0.0)
			{
				// Beta is the fraction along the vertical line x = 0.95, which is the y value
				// there; e.g. exposure -1 gives slope 0.5 and h = (0.95, 0.475), bending the curve
				// down.
				IntersectLines(start, new Point(1.0, slope), new Point(dy, 0.0), new Point(dy, 1.0), out var _, out var beta);
				Point h = new Point(dy, beta);
				for (int i = 0; i <= 256; i++)
				{
					Point item = CubicBezier(i / 255.0, start, end, h, h);
					list.Add(item);
				}
				list.Add(new Point(1.0, 1.0));
			}
			else
			{
				// Here beta is the x where y = slope * x reaches 0.95; e.g. exposure 1 gives slope
				// 2 and h = (0.475, 0.95), bending the curve up.
				IntersectLines(start, new Point(1.0, slope), new Point(0.0, dy), new Point(1.0, dy), out var _, out var beta);
				Point h2 = new Point(beta, dy);
				for (int j = 0; j <= 256; j++)
				{
					Point item = CubicBezier(j / 255.0, start, end, h2, h2);
					list.Add(item);
				}
				list.Add(new Point(1.0, 1.0));
			}
		}
		return GetTable(list, count, destinationType);
	}

	public Array GetShadowTable3(double shadow, int count, Type destinationType)
	{
		List<Point> list = new List<Point>();
		// The exponent doubles shadow; e.g. shadow 0.5 gives slope 2, beta 0.5 and control (0.5,
		// 1).
		float slope = (float)Math.Pow(2.0, shadow * 2.0);
		Point start = new Point(0.0, 0.0);
		Point end = new Point(1.0, 1.0);
		// No crossing is found when the slope is 1 or below, and beta then stays 0.
		IntersectLines(start, new Point(1.0, slope), new Point(0.0, 1.0), new Point(1.0, 1.0), out var _, out var beta);
		Point control = new Point(beta, 1.0);
		for (int i = 0; i < 255; i++)
		{
			// The first control point is halfway from the origin to control, e.g. (0.25, 0.5); the
			// second sits on the start point.
			Point item = CubicBezier(i / 255.0, start, end, start + (control - start) * 0.5, start);
			list.Add(item);
		}
		list.Add(new Point(1.0, 1.0));
		return GetTable(list, count, destinationType);
	}

	public Array GetShadowTable(double intensity, int count, Type destinationType, double gamma = 2.4)
	{
		List<Point> list = new List<Point>();
		double slope = Math.Pow(2.0, intensity);
		// With the default gamma 2.4 this is 0.5^2.4, about 0.19.
		double blendWidth = Math.Pow(0.5, gamma);
		for (int i = 0; i < 255; i++)
		{
			double x = i / 255.0;
			double y = x * slope;
			Point item = new Point(x, y);
			item.X = item.X.Lerp(x, x.Smoothstep(0.0, blendWidth));
			item.Y = item.Y.Lerp(x, x.Smoothstep(0.0, blendWidth));
			list.Add(item);
		}
		list.Add(new Point(1.0, 1.0));
		return GetTable(list, count, destinationType);
	}

	public Array GetHighlightTable(double intensity, int count, Type destinationType, double gamma = 2.4)
	{
		List<Point> list = new List<Point>();
		// Mirrors GetShadowTable: the exponent is negated, and the blend width with gamma 2.4 is
		// about 0.81.
		double slope = Math.Pow(2.0, 0.0 - intensity);
		double blendWidth = 1.0 - Math.Pow(0.5, gamma);
		for (int i = 0; i < 255; i++)
		{
			double x = i / 255.0;
			double y = x * slope;
			Point item = new Point(x, y);
			// Subtracting from 1 flips the curve, so X falls as i grows.
			item.X = 1.0 - item.X.Lerp(x, x.Smoothstep(0.0, blendWidth));
			item.Y = 1.0 - item.Y.Lerp(x, x.Smoothstep(0.0, blendWidth));
			list.Add(item);
		}
		list.Add(new Point(0.0, 0.0));
		// Reversing makes X rise again, as GetTable needs, and puts the appended (0, 0) first.
		list.Reverse();
		return GetTable(list, count, destinationType);
	}

	public Array GetShadowTable2(double intensity, int count)
	{
		List<Point> list = new List<Point>();
		Point a = new Point(0.0, 0.0);
		Point end = new Point(1.0, 1.0);
		Point h = new Point(0.0, 0.0);
		// Non-negative intensity lifts the control point up the y axis, e.g. 1 gives (0, 0.25);
		// negative intensity moves it along the x axis, e.g. -1 gives (0.25, 0).
		Point b = ((!(intensity < 0.0)) ? (h + new Vector(0.0, 0.25) * intensity) : (h + new Vector(0.25, 0.0) * (0.0 - intensity)));
		for (int i = 0; i < 255; i++)
		{
			double x = i / 255.0;
			Point curvePoint = QuadraticBezier(x, a, end, b);
			double t = x.Smoothstep(0.0, 0.2);
			curvePoint.X = curvePoint.X.Lerp(x, t);
			curvePoint.Y = curvePoint.Y.Lerp(x, t);
			list.Add(curvePoint);
		}
		list.Add(new Point(1.0, 1.0));
		// No destination type is passed, so GetTable returns a float array.
		return GetTable(list, count);
	}

	public Array GetHighlightTable(double intensity, int count)
	{
		List<Point> list = new List<Point>();
		Point p = new Point(0.5, 0.5);
		Point point = new Point(1.0, 1.0);
		// The control point moves across the diagonal; e.g. intensity 1 gives (0.5, 1.0) and -1
		// gives (1.0, 0.5).
		Point h = new Point(0.75, 0.75) + new Vector(-0.25, 0.25) * intensity;
		// Puts a straight segment from the origin to (0.5, 0.5) in front of the curve.
		list.Add(new Point(0.0, 0.0));
		for (int i = 0; i < 256; i++)
		{
			Point item = QuadraticBezier(i / 255.0, p, point, h);
			list.Add(item);
		}
		return GetTable(list, count);
	}

	public Array GetShadowTableQuadraticBezier(double intensity, int count)
	{
		List<Point> list = new List<Point>();
		Point p = new Point(0.0, 0.0);
		Point p2 = new Point(0.5, 0.5);
		// E.g. intensity 1 gives (0, 0.5); the curve covers only 0 to 0.5 and the appended (1, 1)
		// adds a straight upper segment.
		Point h = new Point(0.25, 0.25) + new Vector(-0.25, 0.25) * intensity;
		for (int i = 0; i < 256; i++)
		{
			Point item = QuadraticBezier(i / 255.0, p, p2, h);
			list.Add(item);
		}
		list.Add(new Point(1.0, 1.0));
		return GetTable(list, count);
	}

	public Array GetHighlightTableQuadraticBezier(double intensity, int count)
	{
		List<Point> list = new List<Point>();
		Point p = new Point(0.5, 0.5);
		Point point = new Point(1.0, 1.0);
		// Builds the same points as the two-argument GetHighlightTable.
		Point h = new Point(0.75, 0.75) + new Vector(-0.25, 0.25) * intensity;
		list.Add(new Point(0.0, 0.0));
		for (int i = 0; i < 256; i++)
		{
			Point item = QuadraticBezier(i / 255.0, p, point, h);
			list.Add(item);
		}
		return GetTable(list, count);
	}

	/// <summary>
	/// Needs points sorted by X, running from x 0 to x 1, and count of at least 2; segment only
	/// moves forward, so the whole list is read once across all samples.
	/// </summary>
	public static Array GetTable(IList<Point> points, int count, Type destinationType = null)
	{
		int segment = 0;
		if (destinationType == null)
		{
			destinationType = typeof(float);
		}
		if (destinationType == typeof(float))
		{
			float[] table = new float[count];
			for (int i = 0; i < count; i++)
			{
				// E.g. count 256 and i = 128 gives x ≈ 0.502.
				double x = i / (double)(count - 1);
				// Advances until x lies within the current segment's X range; a point list that
				// doesn't reach x runs past its end.
				while (x < points[segment].X || x > points[segment + 1].X)
				{
					segment++;
				}
				// If no crossing is found, for example on a vertical segment, the entry keeps its
				// default of 0.
				if (IntersectLines(new Point(x, 0.0), new Point(x, 1.0), points[segment], points[segment + 1], out var _, out var beta))
				{
					Point crossing = points[segment] + (points[segment + 1] - points[segment]) * beta;
					table[i] = (float)crossing.Y;
				}
			}
			return table;
		}
		if (destinationType == typeof(ushort))
		{
			ushort[] table = new ushort[count];
			for (int j = 0; j < count; j++)
			{
				double x = j / (double)(count - 1);
				while (x < points[segment].X || x > points[segment + 1].X)
				{
					segment++;
				}
				if (IntersectLines(new Point(x, 0.0), new Point(x, 1.0), points[segment], points[segment + 1], out var _, out var beta))
				{
					Point crossing = points[segment] + (points[segment + 1] - points[segment]) * beta;
					table[j] = (ushort)(crossing.Y * 65535.0 + 0.5);
				}
			}
			return table;
		}
		if (destinationType == typeof(byte))
		{
			byte[] table = new byte[count];
			for (int k = 0; k < count; k++)
			{
				double x = k / (double)(count - 1);
				while (x < points[segment].X || x > points[segment + 1].X)
				{
					segment++;
				}
				if (IntersectLines(new Point(x, 0.0), new Point(x, 1.0), points[segment], points[segment + 1], out var _, out var beta))
				{
					Point crossing = points[segment] + (points[segment + 1] - points[segment]) * beta;
					table[k] = (byte)(crossing.Y * 255.0 + 0.5);
				}
			}
			return table;
		}
		// Only float, ushort and byte tables are built.
		throw new NotSupportedException();
	}

	/// <summary>
	/// t = 0 gives start and t = 1 gives end; control pulls the curve in between.
	/// </summary>
	private Point QuadraticBezier(double t, Point start, Point end, Point control)
	{
		double u = 1.0 - t;
		double uSquared = u * u;
		return new Point(uSquared * start.X + 2.0 * t * u * control.X + Math.Pow(t, 2.0) * end.X, uSquared * start.Y + 2.0 * t * u * control.Y + Math.Pow(t, 2.0) * end.Y);
	}

	private Point CubicBezier(double t, Point start, Point end, Point control1, Point control2)
	{
		double u = 1.0 - t;
		double uSquared = u * u;
		double uCubed = uSquared * u;
		return new Point(start.X * uCubed + control1.X * 3.0 * t * uSquared + control2.X * 3.0 * Math.Pow(t, 2.0) * u + end.X * Math.Pow(t, 3.0), start.Y * uCubed + control1.Y * 3.0 * t * uSquared + control2.Y * 3.0 * Math.Pow(t, 2.0) * u + end.Y * Math.Pow(t, 3.0));
	}

	/// <summary>
	/// Returns true only when the two segments cross within both of them; GetTable and the exposure
	/// and shadow builders use beta as the fraction along the second segment. Both outputs stay 0
	/// when it returns false.
	/// </summary>
	private static bool IntersectLines(Point s1p0, Point s1p1, Point s2p0, Point s2p1, out double alpha, out double beta)
	{
		double a1 = s1p1.Y - s1p0.Y;
		double a2 = s2p1.Y - s2p0.Y;
		double b1 = s1p0.X - s1p1.X;
		double b2 = s2p0.X - s2p1.X;
		double determinant = a1 * b2 - a2 * b1;
		alpha = 0.0;
		beta = 0.0;
		// Parallel or nearly parallel directions give no single crossing.
		if (Math.Abs(determinant) < 1E-06)
		{
			return false;
		}
		Vector direction2 = s2p1 - s2p0;
		Vector direction1 = s1p1 - s1p0;
		Vector offset = s1p0 - s2p0;
		double alphaNumerator = offset.PerpDot(direction2);
		double denominator = direction2.PerpDot(direction1);
		// Each numerator must lie between 0 and the denominator, on whichever side of zero the
		// denominator is, so both ratios end up within 0 to 1.
		if (denominator > 0.0)
		{
			if (alphaNumerator < 0.0 || alphaNumerator > denominator)
			{
				return false;
			}
		}
		else if (alphaNumerator > 0.0 || alphaNumerator < denominator)
		{
			return false;
		}
		double betaNumerator = offset.PerpDot(direction1);
		if (denominator > 0.0)
		{
			if (betaNumerator < 0.0 || betaNumerator > denominator)
			{
				return false;
			}
		}
		else if (betaNumerator > 0.0 || betaNumerator < denominator)
		{
			return false;
		}
		alpha = alphaNumerator / denominator;
		beta = betaNumerator / denominator;
		return true;
	}
}
