/*
 * Matches IPFI_IMAGE_DESC field for field and then appends four padding ints, so the two structs
 * cannot stand in for each other in native calls.
 */
using System.Runtime.InteropServices;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IP_IMAGE_DESC
{
	public nint Buffer;

	public int X;

	public int Y;

	public int Width;

	public int Height;

	public int Stride;

	public int BytesPerPixel;

	public int PaddingLeft;

	public int PaddingTop;

	public int PaddingRight;

	public int PaddingBottom;
}
