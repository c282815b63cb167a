/*
 * Adjustment floats plus blur, then a native pointer to stroke data and its count, all in
 * sequential layout. Strokes must stay valid while native code reads StrokeCount entries.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IPFI_PAINT_FILTER_DESC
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

	public nint Strokes;

	public int StrokeCount;

	public int InvertMask;
}
