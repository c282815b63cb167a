/*
 * Asks the Windows shell, through shell32 interop, for the display name of a special folder or a
 * path. For a special folder, the enum value is passed to SHGetFolderLocation to get an item ID
 * list, which SHGetFileInfo then reads. For a path, the string is copied to unmanaged memory and
 * passed in directly. Both overloads return null when a shell call fails, and free their unmanaged
 * memory in a finally block.
 */
using System;
using System.Runtime.InteropServices;
using static System.Environment;

namespace Calretec.Controls.Converters;

public static class LocalizedNameHelper
{
    /// <summary>
    /// Holds a status code returned by value from the shell. A negative value means failure, zero
    /// or above means success, and Exception maps a code to its .NET exception.
    /// </summary>
    public struct HResult
    {
        private int value;

        public int Value => value;

        public Exception Exception => Marshal.GetExceptionForHR(this.value);

        public bool IsSuccess => this.value >= 0;

        public bool IsFailure => this.value < 0;
    }

    [DllImport("shell32")]
    private static extern int SHGetFileInfo(
        IntPtr pIDL,
        uint dwFileAttributes,
        out ShFileInfo psfi,
        uint cbfileInfo,
        uint flags);

    [DllImport("shell32")]
    private static extern HResult SHGetFolderLocation(
        IntPtr hwndOwner,
        int nFolder,
        IntPtr hToken,
        int dwReserved,
        out IntPtr ppidl);

    [DllImport("shell32")]
    private static extern void ILFree(IntPtr pidl);

    public static string? GetDisplayName(SpecialFolder specialFolder)
    {
        var csidl = (int)specialFolder;
        var ppidl = IntPtr.Zero;
        try
        {
            if (SHGetFolderLocation(IntPtr.Zero, csidl, IntPtr.Zero, 0, out ppidl).IsFailure)
            {
                return null;
            }

            // SHGetFileInfo returns zero on failure, which becomes null here instead of an
            // exception.
            return SHGetFileInfo(ppidl, 128U, out var psfi, (uint)Marshal.SizeOf(typeof(ShFileInfo)), 520U) == 0 ? null : psfi.szDisplayName;
        }
        finally
        {
            if (ppidl != IntPtr.Zero)
            {
                ILFree(ppidl);
            }
        }
    }

    public static string? GetDisplayName(string path)
    {
        var psfi = new ShFileInfo();
        var pathPtr = Marshal.StringToHGlobalAnsi(path);
        try
        {
            return SHGetFileInfo(pathPtr, 128U, out psfi, (uint)Marshal.SizeOf(typeof(ShFileInfo)), 512U) == 0 ? null : psfi.szDisplayName;
        }
        finally
        {
            Marshal.FreeHGlobal(pathPtr);
        }
    }

    private struct ShFileInfo
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
