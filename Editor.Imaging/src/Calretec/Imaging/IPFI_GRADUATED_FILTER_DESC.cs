/*
 * Starts with the thirteen adjustment floats of IPFI_ADJUSTMENTS_DESC in the same order. It then
 * adds blur, start and end points, a midpoint, and the int fields InvertMask and Type, all in
 * sequential layout.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IPFI_GRADUATED_FILTER_DESC
{
	public float Temperature;

	public float Tint;

	public float Exposure;

	public float Brightness;

	public float Contrast;

	public float Blacks;

	public float Shadows;

	public float Highlights;

	public float Whites;

	public float Clarity;

	public float Saturation;

	public float Vibrance;

	public float Sharpening;

	public float Blur;

	public float StartX;

	public float StartY;

	public float EndX;

	public float EndY;

	public float MidPoint;

	public int InvertMask;

	public int Type;
}
