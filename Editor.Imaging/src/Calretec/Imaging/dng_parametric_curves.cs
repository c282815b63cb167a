namespace Calretec.Imaging;

/// <summary>
/// Cubic Hermite evaluation between two knots given with their slopes.
/// </summary>
public static class dng_spline_solver
{
	public static double EvaluateSplineSegment(double x, double x0, double y0, double s0, double x1, double y1, double s1)
	{
		double a = x1 - x0;
		double b = (x - x0) / a;
		double c = (x1 - x) / a;
		return ((y0 * (2.0 - c + b) + (s0 * a * b)) * (c * c)) +
			   ((y1 * (2.0 - b + c) - (s1 * a * c)) * (b * b));
	}
}

/// <summary>
/// ICC parametric curve, function type 0: Y = X^g.
/// </summary>
public class dng_parametric_curve_type_0 : dng_1d_function
{
	protected readonly double g;

	public dng_parametric_curve_type_0(float gamma)
	{
		g = gamma;
	}

	public override double Evaluate(double x) => x <= 0 ? 0 : Math.Pow(x, g);
}

/// <summary>
/// ICC parametric curve, function type 1 (g, a, b): Y = (aX + b)^g for X &gt;= -b/a, else 0.
/// </summary>
public class dng_parametric_curve_type_1 : dng_1d_function
{
	protected readonly double g, a, b;

	public dng_parametric_curve_type_1(float[] p)
	{
		g = p[0]; a = p[1]; b = p[2];
	}

	public override double Evaluate(double x) => x >= -b / a ? Math.Pow(Math.Max(a * x + b, 0), g) : 0;
}

/// <summary>
/// ICC parametric curve, function type 2 (g, a, b, c): Y = (aX + b)^g + c for X &gt;= -b/a, else c.
/// </summary>
public class dng_parametric_curve_type_2 : dng_1d_function
{
	protected readonly double g, a, b, c;

	public dng_parametric_curve_type_2(float[] p)
	{
		g = p[0]; a = p[1]; b = p[2]; c = p[3];
	}

	public override double Evaluate(double x) => x >= -b / a ? Math.Pow(Math.Max(a * x + b, 0), g) + c : c;
}

/// <summary>
/// ICC parametric curve, function type 3 (g, a, b, c, d): Y = (aX + b)^g for X &gt;= d, else cX.
/// </summary>
public class dng_parametric_curve_type_3 : dng_1d_function
{
	protected readonly double g, a, b, c, d;

	public dng_parametric_curve_type_3(float[] p)
	{
		g = p[0]; a = p[1]; b = p[2]; c = p[3]; d = p[4];
	}

	public override double Evaluate(double x) => x >= d ? Math.Pow(Math.Max(a * x + b, 0), g) : c * x;
}

/// <summary>
/// ICC parametric curve, function type 4 (g, a, b, c, d, e, f): Y = (aX + b)^g + e for X &gt;= d,
/// else cX + f.
/// </summary>
public class dng_parametric_curve_type_4 : dng_1d_function
{
	protected readonly double g, a, b, c, d, e, f;

	public dng_parametric_curve_type_4(float[] p)
	{
		g = p[0]; a = p[1]; b = p[2]; c = p[3]; d = p[4]; e = p[5]; f = p[6];
	}

	public override double Evaluate(double x) => x >= d ? Math.Pow(Math.Max(a * x + b, 0), g) + e : c * x + f;
}

/// <summary>
/// sRGB primaries (to the D50 PCS) with the sRGB tone curve.
/// </summary>
public class dng_space_sRGB : dng_color_space
{
	public static readonly dng_space_sRGB Instance = new dng_space_sRGB();

	private dng_space_sRGB()
	{
		SetMatrixToPCS(new dng_matrix_3by3(0.4361, 0.3851, 0.1431,
										   0.2225, 0.7169, 0.0606,
										   0.0139, 0.0971, 0.7141));
	}

	public override dng_1d_function GammaFunction => dng_function_GammaEncode_sRGB.Instance;

	/// <summary>The sRGB display profile, made from these primaries and this curve.</summary>
	public override byte[] ICCProfileBytes => MatrixProfile("sRGB IEC61966-2.1");
}

/// <summary>
/// ProPhoto (ROMM) primaries with a linear (gamma 1) tone curve.
/// </summary>
public class dng_space_ProPhotoGamma1 : dng_color_space
{
	public static readonly dng_space_ProPhotoGamma1 Instance = new dng_space_ProPhotoGamma1();

	private dng_space_ProPhotoGamma1()
	{
		SetMatrixToPCS(new dng_matrix_3by3(0.7977, 0.1352, 0.0313,
										   0.2880, 0.7119, 0.0001,
										   0.0000, 0.0000, 0.8249));
	}

	public override dng_1d_function GammaFunction => dng_1d_identity.Instance;
}

/// <summary>
/// ProPhoto (ROMM) primaries with the 1.8 tone curve.
/// </summary>
public class dng_space_ProPhoto : dng_color_space
{
	public static readonly dng_space_ProPhoto Instance = new dng_space_ProPhoto();

	private dng_space_ProPhoto()
	{
		SetMatrixToPCS(new dng_matrix_3by3(0.7977, 0.1352, 0.0313,
										   0.2880, 0.7119, 0.0001,
										   0.0000, 0.0000, 0.8249));
	}

	public override dng_1d_function GammaFunction => dng_function_GammaEncode_1_8.Instance;
}
