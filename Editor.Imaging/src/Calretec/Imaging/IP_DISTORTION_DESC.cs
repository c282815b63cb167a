/*
 * A model number and three float coefficients, in sequential layout for native calls.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IP_DISTORTION_DESC
{
	public int Model;

	public float K1;

	public float K2;

	public float K3;
}
