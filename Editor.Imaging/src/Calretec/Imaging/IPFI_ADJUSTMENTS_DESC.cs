/*
 * Thirteen float adjustment amounts in sequential layout for native calls. Field order fixes each
 * offset, so Temperature is at byte 0 and Sharpening at byte 48.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IPFI_ADJUSTMENTS_DESC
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
}
