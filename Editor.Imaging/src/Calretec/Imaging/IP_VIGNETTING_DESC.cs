/*
 * Three float coefficients, K1 to K3, in sequential layout for interop.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IP_VIGNETTING_DESC
{
	public float K1;

	public float K2;

	public float K3;
}
