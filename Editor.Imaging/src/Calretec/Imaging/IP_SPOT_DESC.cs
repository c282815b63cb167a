/*
 * Source, destination and mask buffer pointers, each with its own stride, plus the destination
 * size, in sequential layout for native calls.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace Calretec.Imaging;

[StructLayout(LayoutKind.Sequential)]
public struct IP_SPOT_DESC
{
	public nint SourceBuffer;

	public int SourceStride;

	public nint DestinationBuffer;

	public int DestinationStride;

	public nint MaskBuffer;

	public int MaskStride;

	public Int32Size DstSize;
}
