/*
 * Evaluates a five-component Gaussian mixture over 3-component colors: the two-argument indexer
 * gives one component's density from its cached inverse covariance and determinant, and the color
 * indexer weights those by coefs and sums them. UpdateCovariance refreshes that cache from covs
 * and must run after a covariance changes.
 */
using System;
using System.Windows;

namespace Calretec.Imaging;

public class GMM
{
	private IppImage gmmImage;

	private float[] coefs;

	private float3[] means;

	private float[] covdets;

	private float3x3[] covs;

	private float3x3[] covInvs;

	public GMM()
	{
		gmmImage = new IppImage(1, 65, IppFormat.ippFormat_32f_C2, default(Int32Thickness), true);
		coefs = new float[5];
		means = new float3[5];
		covdets = new float[5];
		covs = new float3x3[5];
		covInvs = new float3x3[5];
		for (int i = 0; i < 5; i++)
		{
			if (coefs[i] > 0.0)
			{
				UpdateCovariance(i);
			}
		}
	}

	public double this[float3 color]
	{
		get
		{
			float sum = 0f;
			for (int i = 0; i < 5; i++)
			{
				sum += coefs[i] * this[i, color];
			}
			return sum;
		}
	}

	public float this[int ci, float3 color]
	{
		get
		{
			float result = 0f;
			if (coefs[ci] > 0.0)
			{
				float3 offset = color - means[ci];
				// Quadratic form offsetᵀ·inverse·offset, with OffsetX and OffsetY as the third-row
				// entries; an identity inverse and offset (1, 2, 2) give 9.
				double distance = offset.X * ((double)offset.X * covInvs[ci].M11 + (double)offset.Y * covInvs[ci].M21 + (double)offset.Z * covInvs[ci].OffsetX) + offset.Y * ((double)offset.X * covInvs[ci].M12 + (double)offset.Y * covInvs[ci].M22 + (double)offset.Z * covInvs[ci].OffsetY) + offset.Z * ((double)offset.X * covInvs[ci].M13 + (double)offset.Y * covInvs[ci].M23 + (double)offset.Z * covInvs[ci].M33);
				// No (2π)^(-3/2) factor is applied; determinant 1 and distance 9 give exp(−4.5) ≈
				// 0.011.
				result = 1f / (float)Math.Sqrt(covdets[ci]) * (float)Math.Exp(-0.5 * distance);
			}
			return result;
		}
	}

	private void UpdateCovariance(int index)
	{
		if (!(coefs[index] <= 0.0))
		{
			covdets[index] = covs[index].Determinant;
			float3x3 inverse = covs[index];
			inverse.Invert();
			covInvs[index] = inverse;
		}
	}
}
