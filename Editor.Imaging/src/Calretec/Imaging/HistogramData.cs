/*
 * Holds 256-bin counts for luminance and R, G, B; Add sums another histogram in. MaxHeight never
 * resets and only counts RGB bins 5 to 250, while Peak also counts end bins 0 and 255.
 */
using System;

namespace Calretec.Imaging;

public class HistogramData
{
	public int[] L;

	public int[] R;

	public int[] G;

	public int[] B;

	public int MaxHeight;

	public int Peak;

	public HistogramData()
	{
		L = new int[256];
		R = new int[256];
		G = new int[256];
		B = new int[256];
	}

	public void Add(HistogramData data)
	{
		for (int i = 0; i < 256; i++)
		{
			R[i] += data.R[i];
			G[i] += data.G[i];
			B[i] += data.B[i];
			L[i] += data.L[i];
		}
		for (int j = 5; j < 251; j++)
		{
			MaxHeight = Math.Max(Math.Max(MaxHeight, R[j]), Math.Max(G[j], B[j]));
		}
		Peak = Math.Max(Math.Max(MaxHeight, R[0]), Math.Max(G[0], B[0]));
		Peak = Math.Max(Math.Max(Peak, R[255]), Math.Max(G[255], B[255]));
	}
}
