using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Calretec.Imaging.Codecs.Helpers.Native;

internal static partial class Lcms2
{
	// The Little CMS format-word bit fields (lcms2.h macros).
	internal static uint PREMUL_SH(uint m) => m << 23;
	internal static uint FLOAT_SH(uint a) => a << 22;
	internal static uint OPTIMIZED_SH(uint s) => s << 21;
	internal static uint COLORSPACE_SH(uint s) => s << 16;
	internal static uint SWAPFIRST_SH(uint s) => s << 14;
	internal static uint FLAVOR_SH(uint s) => s << 13;
	internal static uint PLANAR_SH(uint p) => p << 12;
	internal static uint ENDIAN16_SH(uint e) => e << 11;
	internal static uint DOSWAP_SH(uint e) => e << 10;
	internal static uint EXTRA_SH(uint e) => e << 7;
	internal static uint CHANNELS_SH(uint c) => c << 3;
	internal static uint BYTES_SH(uint b) => b;
}

/// <summary>
/// An open Little CMS profile, closed with cmsCloseProfile.
/// </summary>
internal sealed class ProfileHandle : SafeHandleZeroOrMinusOneIsInvalid
{
	private ProfileHandle() : base(true)
	{
	}

	protected override bool ReleaseHandle() => Lcms2.CloseProfile(handle);
}

/// <summary>
/// A Little CMS transform, deleted with cmsDeleteTransform.
/// </summary>
internal sealed class TransformHandle : SafeHandleZeroOrMinusOneIsInvalid
{
	private TransformHandle() : base(true)
	{
	}

	protected override bool ReleaseHandle() => Lcms2.DeleteTransform(handle);
}
