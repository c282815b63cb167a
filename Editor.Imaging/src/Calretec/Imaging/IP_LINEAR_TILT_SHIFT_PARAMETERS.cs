/*
 * Sigma, a start point, an end point and a midpoint, in sequential layout for native calls.
 */
using System.Runtime.InteropServices;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IP_LINEAR_TILT_SHIFT_PARAMETERS
{
	public float Sigma;

	public float StartX;

	public float StartY;

	public float EndX;

	public float EndY;

	public float MidPoint;
}
