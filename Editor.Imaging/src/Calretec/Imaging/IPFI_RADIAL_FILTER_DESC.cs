/*
 * Shares the leading adjustment floats and Blur with the other filter descriptors. It then gives
 * an ellipse as center, two radii, angle and feather, and ends with the int InvertMask.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IPFI_RADIAL_FILTER_DESC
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

	public float CenterX;

	public float CenterY;

	public float RadiusX;

	public float RadiusY;

	public float Angle;

	public float Feather;

	public int InvertMask;
}
