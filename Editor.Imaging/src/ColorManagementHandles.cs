using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// A colour transform of the Windows colour system, deleted with DeleteColorTransform.
/// </summary>
internal sealed class ColorTransformHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    private ColorTransformHandle() : base(true)
    {
    }

    protected override bool ReleaseHandle() => ColorManagement.NativeMethods.DeleteColorTransform(handle);
}

/// <summary>
/// An open colour profile of the Windows colour system, closed with CloseColorProfile.
/// </summary>
internal sealed class SafeProfileHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    private SafeProfileHandle() : base(true)
    {
    }

    protected override bool ReleaseHandle() => ColorManagement.NativeMethods.CloseColorProfile(handle);
}

internal static partial class ColorStructs
{
    /// <summary>
    /// How a PROFILE structure gives its data (PROFILE_FILENAME, PROFILE_MEMBUFFER).
    /// </summary>
    public enum ProfileDataType : uint
    {
        FileName = 1,
        MemoryBuffer = 2,
    }

    /// <summary>
    /// ICC colour space signature of a profile header.
    /// </summary>
    public enum ProfileColorSpace : uint
    {
        XYZ = 0x58595A20,
        Lab = 0x4C616220,
        Luv = 0x4C757620,
        YCbCr = 0x59436272,
        Yxy = 0x59787920,
        Rgb = 0x52474220,
        Gray = 0x47524159,
        Hsv = 0x48535620,
        Hls = 0x484C5320,
        Cmyk = 0x434D594B,
        Cmy = 0x434D5920,
    }
}
