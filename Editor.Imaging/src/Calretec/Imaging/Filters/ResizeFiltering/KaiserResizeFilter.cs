/*
 * Kaiser-windowed sinc kernel of radius 3: GetValue multiplies Sinc(x) by BesselI0(Beta·√(1 −
 * (x/3)²)) / BesselI0(Beta), so the window is 1 at the centre and falls to 1/BesselI0(Beta) at the
 * edge.
 */
using System;

namespace Calretec.Imaging.Filters.ResizeFiltering;

public sealed class KaiserResizeFilter : ResizeFilterBase
{
	private static readonly double Beta = Math.Exp(Math.Log(11.1225968) * 0.4) + 1.5014944;

	private static double BesselI0(double x)
	{
		double halfX = 0.5 * x;
		double sum = 1.0;
		double term = 1.0;
		int k = 0;
		// Adds squared series terms ((x/2)^k / k!)² until one drops below 1e-16 of the running
		// sum.
		for (double squaredTerm = 1.0; squaredTerm > sum * 1E-16; sum += squaredTerm)
		{
			k++;
			term *= halfX / k;
			squaredTerm = term * term;
		}
		return sum;
	}

	public override double GetValue(double x)
	{
		if (x < 0.0)
		{
			x = 0.0 - x;
		}
		if (x >= DefaultRadius)
		{
			return 0.0;
		}
		double ratio = x / DefaultRadius;
		return Clean(Sinc(x) * (BesselI0(Beta * Math.Sqrt(1.0 - ratio * ratio)) / BesselI0(Beta)));
	}

	public override double DefaultRadius => 3.0;
}
