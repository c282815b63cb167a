/*
 * Scalar curves used as lookup sources: a brush falloff, a black-point ramp with a quadratic knee,
 * a tone curve for negative exposure, linear interpolation over a float table, and a hue equalizer
 * interpolating between hue stops around a 360-degree circle, plus a variant that turns its result
 * into a power-of-two factor. Each fixes its parameters at construction and keeps no further
 * state.
 */
namespace Calretec.Imaging;
public class dng_function_brush : dng_1d_function {
	protected bool _isLinear;
	protected double _radius, _feather, _actualFeather, _hardness, _actualRadius;
	protected double _falloffStart, _falloffLength, _sigma, _rounding;
	public dng_function_brush(double radius, double hardness, bool linear) {
		_isLinear = linear;
		_radius = radius;
		_hardness = hardness;
		_feather = 1 - hardness;
		_actualFeather = _feather;
		// With radius 10 and hardness 0.5, the actual radius is 13.25, falloff starts at 6.625 and
		// lasts 6.625. The Gaussian width 6.625/2.355 ≈ 2.81 is stored as −0.5/σ² ≈ −0.0632, so
		// Evaluate(3) = exp(9·−0.0632) ≈ 0.57.
		_actualRadius = _radius + _radius * 0.65 * _actualFeather;
		_falloffStart = _radius * (-0.65 * _hardness * _hardness + 1.65 * _hardness);
		_falloffLength = _actualRadius - _falloffStart;
		_sigma = _falloffLength / (_isLinear ? 3.5 : 2.355);
		_sigma = -0.5 / (_sigma * _sigma);
		_rounding = MathHelper.Lerp(_falloffStart, _falloffStart + _falloffLength, 0.9);
	}
	public override double Evaluate(double d) {
		if (d < 0) {
			return 1;
		}

		// Negative d gives 1 and d beyond the falloff length gives 0; between them the value is
		// the Gaussian exp(−d²/2σ²).
		if (d > _falloffLength) {
			return 0;
		}

		var value = Math.Exp(d * d * _sigma);
		if (_isLinear || d <= _rounding) {
			return value;
		} else {
			// Past the rounding point the Gaussian is blended toward 0 by t = 1 − √(1 − r³), with
			// r measured in tenths of the falloff length.
			var r = (d - _rounding) / (_falloffLength * 0.1);
			var t = 1 - Math.Sqrt(1 - r * r * r);
			return MathHelper.Lerp(value, 0, t);
		}
	}
}
public class dng_function_exposure_ramp : dng_1d_function {
	public double fSlope;
	public double fBlack;
	public double fRadius;
	public double fQScale;
	public dng_function_exposure_ramp(double white, double black, double minBlack) {
		fSlope = 1.0 / (white - black);
		fBlack = black;
		fRadius = 0.0;
		fQScale = 0.0;
		// The knee half-width is the smaller of half minBlack and a sixteenth of white − black.
		// fQScale = slope/(4·radius) makes the quadratic meet the line at black + radius with
		// equal value and slope. White 1, black 0.1 and minBlack 0.05 give radius 0.025 and
		// fQScale ≈ 11.1; at x = 0.125 both pieces give ≈ 0.0278.
		fRadius = Math.Min(0.5 * minBlack, 0.0625 / fSlope);
		if (fRadius > 0.0) {
			fQScale = fSlope / (4.0 * fRadius);
		} else {
			fQScale = 0.0;
		}
	}
	public override double Evaluate(double x) {
		if (x <= fBlack - fRadius) {
			return 0.0;
		}

		if (x >= fBlack + fRadius) {
			return Math.Min((x - fBlack) * fSlope, 1.0);
		} else {
			var u = x - (fBlack - fRadius);
			return fQScale * u * u;
		}
	}
}
public class dng_function_exposure_tone : dng_1d_function {
	protected bool fIsNOP;
	protected double fSlope;
	protected double a, b, c;
	public dng_function_exposure_tone(double exposure) {
		fIsNOP = exposure >= 0.0;
		fSlope = 0.0;
		a = 0.0;
		b = 0.0;
		c = 0.0;
		if (fIsNOP) {
			return;
		}

		fSlope = Math.Pow(2, exposure);
		// The quadratic above 0.25 passes through (1, 1) and joins the line x·slope at 0.25 with
		// the same value and slope. Exposure −1 gives slope 0.5, a ≈ 0.889, b ≈ 0.056 and c ≈
		// 0.056, so Evaluate(0.5) ≈ 0.306.
		a = 16.0 / 9.0 * (1.0 - fSlope);
		b = fSlope - 0.5 * a;
		c = 1.0 - a - b;
	}
	public override double Evaluate(double x) {
		if (fIsNOP) {
			return x;
		}

		if (x <= 0.25) {
			return x *= fSlope;
		}

		return (a * x + b) * x + c;
	}
}
public class dng_gamma_curve : dng_1d_function {
	private readonly float[] table;
	public dng_gamma_curve(float[] kTable) {
		table = kTable;
	}
	public override double Evaluate(double x) {
		// x in [0, 1] spans the table's Length − 1 intervals, and the clamp makes x outside that
		// range extrapolate the end segments. With 5 entries and x = 0.6, s = 2.4 and the result
		// is 0.6·table[2] + 0.4·table[3]. x = 1 clamps to index 3 with fraction 1.
		var s = x * (table.Length - 1);
		var index = IntHelper.Clamp((int)s, 0, table.Length - 2);
		var start = (double)index;
		var fraction = (float)(s - start);
		return table[index] * (1.0 - fraction) + (double)table[index + 1] * fraction;
	}
}
public class dng_hue_equalizer_function : dng_1d_function {
	double[] _hueStops, _indices;
	double _xscale, _baseValue, _minValue, _maxValue;
	public dng_hue_equalizer_function(double[] hueStops, double[] indices, float xscale = 1f, float baseValue = 0f, float minValue = float.MinValue, float maxValue = float.MaxValue) {
		_hueStops = hueStops;
		_indices = indices;
		_baseValue = baseValue;
		_minValue = minValue;
		_maxValue = maxValue;
		_xscale = xscale;
	}
	public double Range(double x, double min, double max) {
		var width = max - min;
		return x - width * Math.Floor((x - min) / width);
	}
	public override double Evaluate(double x) {
		x *= _xscale;
		// This wraps x into [hueStops[0], hueStops[0] + 360). The scan below needs ascending
		// stops, the last no lower than any wrapped x.
		x -= 360 * Math.Floor((x - _hueStops[0]) / 360);
		var lower = 0;
		while (x > _hueStops[lower + 1]) {
			lower++;
		}

		var upper = lower + 1;
		var baseValue = _baseValue;
		double result;
		if (x.IsClose(_hueStops[lower])) {
			result = baseValue + _indices[lower];
		} else if (x.IsClose(_hueStops[upper])) {
			result = baseValue + _indices[upper];
		} else {
			var t = (x - _hueStops[lower]) / (_hueStops[upper] - _hueStops[lower]);
			result = baseValue + MathHelper.Lerp(_indices[lower], _indices[upper], t);
		}

		return result.Clamp(_minValue, _maxValue);
	}
}
public class dng_hue_equalizer_function_luminance : dng_hue_equalizer_function {
	double[] _hueStops, _indices;
	double _xscale, _baseValue, _minValue, _maxValue;
	public dng_hue_equalizer_function_luminance(double[] hueStops, double[] indices, float xscale = 1f, float baseValue = 0f, float minValue = float.MinValue, float maxValue = float.MaxValue)
		: base(hueStops, indices, xscale, baseValue, minValue, maxValue) {
		_hueStops = hueStops;
		_indices = indices;
		_baseValue = baseValue;
		_minValue = minValue;
		_maxValue = maxValue;
		_xscale = xscale;
	}
	/// <summary>
	/// The equalized value v becomes the factor 2^−v: a result of 1 gives 0.5 and −1 gives 2.
	/// </summary>
	public override double Evaluate(double x) => double.Pow(2, -base.Evaluate(x));
}
