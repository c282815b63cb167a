/*
 * Declares Windows Color System bindings in mscms.dll and the structs they fill. The bindings open
 * profiles, read headers and tagged elements, find the color directory and standard profiles, and
 * build transforms that translate color arrays. A caller opens a profile from a Profile descriptor
 * and queries it through the returned handle. It then passes profile handles with intents to
 * CreateMultiProfileTransform and feeds that transform to TranslateColors.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows;

internal static class ColorManagement
{
    /// <summary>
    /// Together these attributes skip the runtime's unmanaged-code permission stack walk on each
    /// call.
    /// </summary>
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        /// <summary>
        /// This binding, TranslateColors, OpenColorProfile, GetColorDirectory and
        /// GetStandardColorSpaceProfile all omit SetLastError, so Marshal.GetLastWin32Error is not
        /// reliable after them.
        /// </summary>
        [DllImport("mscms.dll", EntryPoint = "CreateMultiProfileTransform")]
        internal static extern ColorTransformHandle CreateMultiProfileTransform(nint[] profiles, uint nProfiles, uint[] intents, uint nIntents, uint dwFlags, uint indexPreferredCmm);

        /// <summary>
        /// Takes a raw nint, not the ColorTransformHandle wrapper that CreateMultiProfileTransform
        /// returns.
        /// </summary>
        [DllImport("mscms.dll", EntryPoint = "DeleteColorTransform", SetLastError = true)]
        internal static extern bool DeleteColorTransform(nint hColorTransform);

        [DllImport("mscms.dll", EntryPoint = "TranslateColors")]
        internal static extern int TranslateColors(ColorTransformHandle transform, nint inputColors, uint colorCount, uint inputType, nint outputColors, uint outputType);

        /// <summary>
        /// The Profile is passed by ref, and its ProfileData pointer must stay valid for the call.
        /// </summary>
        [DllImport("mscms.dll", EntryPoint = "OpenColorProfile")]
        internal static extern SafeProfileHandle OpenColorProfile(ref Profile profile, uint desiredAccess, uint shareMode, uint creationMode);

        [DllImport("mscms.dll", EntryPoint = "CloseColorProfile", SetLastError = true)]
        internal static extern bool CloseColorProfile(nint hProfile);

        [DllImport("mscms.dll", EntryPoint = "GetColorProfileHeader", SetLastError = true)]
        internal static extern bool GetColorProfileHeader(SafeProfileHandle profile, out ProfileHeader pHeader);

        [DllImport("mscms.dll", EntryPoint = "GetCountColorProfileElements", SetLastError = true)]
        internal static extern bool GetCountColorProfileElements(SafeProfileHandle profile, out uint pTotalTags);

        /// <summary>
        /// Binds the same native function with ref instead of out, so callers must initialize the
        /// variable before the call.
        /// </summary>
        [DllImport("mscms.dll", EntryPoint = "GetCountColorProfileElements", SetLastError = true)]
        internal static extern bool GetCountColorProfileElementsByRef(SafeProfileHandle profile, ref uint data);

        [DllImport("mscms.dll", EntryPoint = "GetColorProfileElementTag", SetLastError = true)]
        internal static extern bool GetColorProfileElementTag(SafeProfileHandle profile, uint index, out uint tag);

        [DllImport("mscms.dll", EntryPoint = "GetColorProfileElementTag", SetLastError = true)]
        internal static extern bool GetColorProfileElementTagByRef(SafeProfileHandle profile, uint index, ref uint tag);

        /// <summary>
        /// Three bindings share this entry point and differ in buffer type (byte[] or nint) and in
        /// ref or out for the reference flag. In all three, size is ref, so it carries a value in
        /// and back out.
        /// </summary>
        [DllImport("mscms.dll", EntryPoint = "GetColorProfileElement", SetLastError = true)]
        internal static extern bool GetColorProfileElement(SafeProfileHandle profile, uint tag, uint offset, ref uint size, byte[] buffer, out bool reference);

        [DllImport("mscms.dll", EntryPoint = "GetColorProfileElement", SetLastError = true)]
        internal static extern bool GetColorProfileElement(SafeProfileHandle profile, uint tag, uint offset, ref uint size, nint buffer, ref bool reference);

        [DllImport("mscms.dll", EntryPoint = "GetColorProfileElement", SetLastError = true)]
        internal static extern bool GetColorProfileElementByRef(SafeProfileHandle profile, uint tag, uint offset, ref uint size, byte[] buffer, ref bool reference);

        /// <summary>
        /// CharSet.Auto picks the Unicode or ANSI export. BestFitMapping false stops near-match
        /// substitution under ANSI. The StringBuilder's capacity sets the buffer passed to native
        /// code.
        /// </summary>
        [DllImport("mscms.dll", EntryPoint = "GetColorDirectory", CharSet = CharSet.Auto, BestFitMapping = false)]
        internal static extern int GetColorDirectory(nint machineName, StringBuilder buffer, out uint size);

        [DllImport("mscms.dll", EntryPoint = "GetStandardColorSpaceProfile", CharSet = CharSet.Auto, BestFitMapping = false)]
        internal static extern int GetStandardColorSpaceProfile(nint machineName, uint profileId, StringBuilder profileName, out uint size);

        [DllImport("mscms.dll", EntryPoint = "GetColorProfileFromHandle", SetLastError = true)]
        internal static extern bool GetColorProfileFromHandle(SafeProfileHandle profile, byte[] buffer, ref uint size);
    }

    /// <summary>
    /// GetColorProfileHeader fills these fields in declared order under the default sequential
    /// layout, so adding, removing or resizing a field shifts every later offset.
    /// </summary>
    public struct ProfileHeader
    {
        public uint Size;

        public uint CmmType;

        public uint Version;

        public uint ProfileClass;

        public ColorStructs.ProfileColorSpace DataColorSpace;

        public uint ConnectionSpace;

        public uint DateTime0;

        public uint DateTime1;

        public uint DateTime2;

        public uint Signature;

        public uint Platform;

        public uint ProfileFlags;

        public uint Manufacturer;

        public uint Model;

        public uint Attributes0;

        public uint Attributes1;

        public uint RenderingIntent;

        public uint IlluminantX;

        public uint IlluminantY;

        public uint IlluminantZ;

        public uint Creator;

        public ReservedBuffer Reserved;

        /// <summary>
        /// Size = 44 reserves 44 bytes even though only the first byte is named, so the rest can be
        /// reached only through a pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 44)]
        [UnsafeValueType]
        public struct ReservedBuffer
        {
            public byte Value;
        }
    }

    /// <summary>
    /// ProfileData is an unmanaged pointer that the garbage collector does not track. The DataSize
    /// bytes behind it must be pinned or native and must stay alive through OpenColorProfile.
    /// </summary>
    public struct Profile
    {
        public ColorStructs.ProfileDataType ProfileType;

        public unsafe void* ProfileData;

        public uint DataSize;
    }
}
