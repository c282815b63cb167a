/*
 * Creates a named or unnamed Win32 file mapping of a given size and maps views of it, using the
 * Win32 error as the inner exception. Create returns a read-write mapping. MapView returns a
 * FileMapView that the caller must dispose, and the mapping handle is released on explicit
 * Dispose.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Calretec.Imaging.SafeHandles;
namespace Calretec.Imaging.Memory;
public sealed class MemoryMappedFile : IDisposable
{
    private MemoryMappedFile(SafeFileMappingHandle safeFileMappingHandle, bool isReadOnly)
    {
        SafeFileMappingHandle = safeFileMappingHandle;
        IsReadOnly = isReadOnly;
    }
    ~MemoryMappedFile()
    {
        Dispose(false);
    }
    public void Dispose()
    {
        try
        {
            Dispose(true);
        }
        finally
        {
            GC.SuppressFinalize(this);
        }
    }
    void Dispose(bool disposing)
    {
        if (!disposing || SafeFileMappingHandle == null)
            return;
        SafeFileMappingHandle.Dispose();
        SafeFileMappingHandle = null;
    }
    public static MemoryMappedFile Create(string name, ulong size)
    {
        if (size < 0)
            throw new ArgumentOutOfRangeException(nameof(size), DebugMessages.ArgumentOutOfRange);
        // Passes the invalid handle value as the file, the Win32 way to ask for a mapping that no
        // disk file backs. The wrapper does not own the handle, so disposing it closes nothing.
        var fileMappingHandle = MemoryUtil.CreateFileMapping(new SafeFileHandle(NativeMethods.InvalidHandleValue, false), FileMapProtection.PageReadWrite, size, name);
        if (fileMappingHandle.IsInvalid)
            throw new IOException("Unable to create the file mapping.", GetExceptionForLastWin32Error());
        return new MemoryMappedFile(fileMappingHandle, false);
    }
    public FileMapView MapView(ulong offset, ulong count)
    {
        // View offsets must be a multiple of the system allocation granularity: if that is 65536,
        // 131072 is accepted and 4096 is rejected.
        if ((offset % (ulong)SystemUtil.SystemAllocationGranularity) != 0)
            throw new ArgumentOutOfRangeException(nameof(offset), "Offset has invalid alignment.");
        // Splits the 64-bit offset into high and low 32-bit halves: 0x100000000 gives high 1 and
        // low 0.
        var fileMapViewHandle = NativeMethods.MapViewOfFile(SafeFileMappingHandle, (IsReadOnly ? FileMapAccess.FileMapRead : FileMapAccess.FileMapAllAccess), (uint)(offset >> 32), (uint)(offset & 0xFFFFFFFF), (UIntPtr)count);
        if (fileMapViewHandle.IsInvalid)
            throw new IOException("Unable to map the file mapping view.", GetExceptionForLastWin32Error());
        return new FileMapView(fileMapViewHandle, offset, count);
    }
    /// <summary>
    /// Turns the last Win32 error into a matching .NET exception, used as the inner exception of
    /// the IOException.
    /// </summary>
    private static Exception GetExceptionForLastWin32Error()
    {
        return Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
    }
    public SafeFileMappingHandle SafeFileMappingHandle { get; private set; }
    public bool IsReadOnly { get; private set; }
}
