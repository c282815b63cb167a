/*
 * Maps linear values to gamma-encoded ones and back. It has a general power-law encoder whose toe
 * near zero is a spline segment, two fixed-gamma copies with precomputed constants and shared
 * instances, and the standard sRGB curve. Evaluate encodes and EvaluateInverse decodes.
 */
namespace Calretec.Imaging;
public class dng_function_GammaEncode : dng_1d_function {
	readonly double fInvGamma, fGamma, fX1, fY1, fSlope1;
	public dng_function_GammaEncode(double gamma) {
		if (gamma < 1d) {
			throw new ArgumentOutOfRangeException(bb.mr(1699755642));
		}

		fGamma = gamma;
		fInvGamma = 1d / gamma;
		// fX1 is twice the x at which x^(1/gamma − 1) equals 32. fY1 and fSlope1 are the power
		// curve's value and derivative there, so the spline below fX1 meets the curve with
		// matching value and slope. For gamma 1.8: fX1 = 2·32^(−2.25) ≈ 0.000821, fY1 ≈ 0.0193 and
		// fSlope1 ≈ 13.06, the constants hard-coded in the 1.8 class.
		fX1 = Math.Pow(32d, 1d / (fInvGamma - 1d)) * 2d;
		fY1 = Math.Pow(fX1, fInvGamma);
		fSlope1 = fInvGamma * Math.Pow(fX1, fInvGamma - 1d);
	}
	public override bool IsIdentity() => fGamma.IsClose(1d);
	public override double Evaluate(double x) {
		if (x <= fX1) {
			return dng_spline_solver.EvaluateSplineSegment(x, 0d, 0d, 32d, fX1, fY1, fSlope1);
		}

		return Math.Pow(x, fInvGamma);
	}
	public override double EvaluateInverse(double y) {
		// Only the spline toe goes through the base class's inverse; zero and everything from fY1
		// up use the exact inverse power.
		if (y > 0d && y < fY1) {
			return base.EvaluateInverse(y);
		}

		return Math.Pow(y, fGamma);
	}
}
public class dng_function_GammaEncode_1_8 : dng_1d_function {
	public dng_function_GammaEncode_1_8() {
	}
	static dng_1d_function sInstance = new dng_function_GammaEncode_1_8();
	public override double Evaluate(double x) {
		if (x <= 0.00082118790552) {
			return dng_spline_solver.EvaluateSplineSegment(x, 0d, 0d, 32d, 0.00082118790552, 0.019310851, 13.064306598);
		}

		return Math.Pow(x, 0.5555555555555556);
	}
	public override double EvaluateInverse(double y) {
		if (y > 0d && y < 0.019310851) {
			return base.EvaluateInverse(y);
		}

		return Math.Pow(y, 1.8);
	}

	public static dng_1d_function Instance => sInstance;
}
public class dng_function_GammaEncode_2_2 : dng_1d_function {
	public dng_function_GammaEncode_2_2() {
	}
	static dng_1d_function sInstance = new dng_function_GammaEncode_2_2();
	public override double Evaluate(double x) {
		if (x <= 0.0034800731) {
			return dng_spline_solver.EvaluateSplineSegment(x, 0d, 0d, 32d, 0.0034800731, 0.0763027458, 9.9661890075);
		}

		return Math.Pow(x, 0.45454545454545453);
	}
	public override double EvaluateInverse(double y) {
		if (y > 0d && y < 0.0763027458) {
			return base.EvaluateInverse(y);
		}

		return Math.Pow(y, 2.2);
	}

	public static dng_1d_function Instance => sInstance;
}
public class dng_function_GammaEncode_sRGB : dng_1d_function {
	public dng_function_GammaEncode_sRGB() {
	}
	static dng_1d_function sInstance = new dng_function_GammaEncode_sRGB();
	public override double Evaluate(double x) {
		// The sRGB curve is a linear 12.92·x segment up to 0.0031308, then 1.055·x^(1/2.4) −
		// 0.055; the inverse uses the reciprocals 1/12.92 and 1/1.055.
		if (x <= 0.0031308) {
			return x * 12.92;
		}

		return 1.055 * Math.Pow(x, 0.4166666666666667) - 0.055;
	}
	public override double EvaluateInverse(double y) {
		if (y <= 0.040449936) {
			return y * 0.07739938080495357;
		}

		return Math.Pow((y + 0.055) * 0.9478672985781991, 2.4);
	}

	public static dng_1d_function Instance => sInstance;
}
