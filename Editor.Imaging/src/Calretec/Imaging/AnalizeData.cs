/*
 * Minimum and maximum floats for red, green, blue and luminance, in sequential layout for native
 * interop.
 */
using System.Runtime.InteropServices;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct AnalizeData
{
	public float RedMin;

	public float RedMax;

	public float GreenMin;

	public float GreenMax;

	public float BlueMin;

	public float BlueMax;

	public float LuminanceMin;

	public float LuminanceMax;
}
