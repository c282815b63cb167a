namespace Calretec.Imaging;

/// <summary>
/// Sampled Gaussian kernels of a given sigma, centred in an odd number of taps.
/// </summary>
public class Gaussian
{
	private readonly double _sigma;

	public Gaussian(double sigma)
	{
		_sigma = sigma;
	}

	public double Sigma => _sigma;

	/// <summary>
	/// The density at each integer offset from the centre; with normalize the taps sum to 1.
	/// </summary>
	public float[] KernelFloat(int size, bool normalize = true)
	{
		var kernel = new float[size];
		int centre = size / 2;
		if (_sigma <= 0)
		{
			kernel[centre] = 1f;
			return kernel;
		}
		double a = 1.0 / (Math.Sqrt(2.0 * Math.PI) * _sigma);
		double b = -1.0 / (2.0 * _sigma * _sigma);
		for (int i = 0; i < size; i++)
		{
			double x = i - centre;
			kernel[i] = (float)(a * Math.Exp(b * x * x));
		}
		if (normalize)
			Normalize(kernel);
		return kernel;
	}

	/// <summary>
	/// Each tap is the integral of the density over its pixel, so narrow kernels keep their
	/// weight; the taps sum to 1.
	/// </summary>
	public float[] KernelFloatPrecise(int size)
	{
		var kernel = new float[size];
		int centre = size / 2;
		if (_sigma <= 0)
		{
			kernel[centre] = 1f;
			return kernel;
		}
		double scale = 1.0 / (Math.Sqrt(2.0) * _sigma);
		for (int i = 0; i < size; i++)
		{
			double x = i - centre;
			kernel[i] = (float)(0.5 * (Erf((x + 0.5) * scale) - Erf((x - 0.5) * scale)));
		}
		Normalize(kernel);
		return kernel;
	}

	private static void Normalize(float[] kernel)
	{
		double sum = 0;
		foreach (float k in kernel)
			sum += k;
		if (sum == 0)
			return;
		for (int i = 0; i < kernel.Length; i++)
			kernel[i] = (float)(kernel[i] / sum);
	}

	/// <summary>
	/// Error function (Abramowitz and Stegun 7.1.26, error below 1.5e-7).
	/// </summary>
	private static double Erf(double x)
	{
		double sign = x < 0 ? -1 : 1;
		x = Math.Abs(x);
		double t = 1.0 / (1.0 + 0.3275911 * x);
		double y = 1.0 - (((((1.061405429 * t - 1.453152027) * t) + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(-x * x);
		return sign * y;
	}
}
