/*
 * Describes a pixel region inside a native buffer: its origin, size, row stride and bytes per
 * pixel.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IPFI_IMAGE_DESC
{
	public nint Buffer;

	public int X;

	public int Y;

	public int Width;

	public int Height;

	public int Stride;

	public int BytesPerPixel;
}
