/*
 * Thin static wrappers over native memory, status and file-mapping calls. The overloads that take
 * signed lengths reinterpret the bits with unchecked casts instead of range-checking them. The
 * copy wrappers take the source first and pass the destination first to the native call. The
 * 64-bit sizes and offsets are split into high and low 32-bit halves. Security attributes are
 * built only when inheritance or a security descriptor is requested. When a descriptor is used,
 * its bytes stay pinned until the native mapping call returns.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;
using Calretec.Imaging.SafeHandles;
using NativeMethods = Calretec.Imaging.Memory.NativeMethods;

namespace Calretec.Imaging.Memory
{
	public static class MemoryUtil
	{
		public static void ZeroMemory(IntPtr destination, UInt64 length)
		{
			NativeMethods.ZeroMemory(destination, new UIntPtr(length));
		}

		/// <summary>
		/// The unchecked cast keeps the two's-complement bits, so no overflow exception is raised;
		/// for example, 4096 stays 4096.
		/// </summary>
		public static void ZeroMemory(IntPtr destination, Int64 length)
		{
			NativeMethods.ZeroMemory(destination, new UIntPtr(unchecked((UInt64)length)));
		}

		public static void ZeroMemory(IntPtr destination, UInt32 length)
		{
			NativeMethods.ZeroMemory(destination, new UIntPtr(length));
		}

		public static void ZeroMemory(IntPtr destination, Int32 length)
		{
			NativeMethods.ZeroMemory(destination, new UIntPtr(unchecked((UInt32)length)));
		}

		/// <summary>
		/// The public parameter order is source then destination, but the native call receives the
		/// destination first. Keep this order in mind when changing either layer.
		/// </summary>
		public static void CopyUnmanagedMemory(IntPtr source, IntPtr destination, UInt64 length)
		{
			NativeMethods.CopyUnmanagedMemory(destination, source, new UIntPtr(length));
		}

		public static void CopyUnmanagedMemory(IntPtr source, IntPtr destination, Int64 length)
		{
			NativeMethods.CopyUnmanagedMemory(destination, source, new UIntPtr(unchecked((UInt64)length)));
		}

		public static void CopyUnmanagedMemory(IntPtr source, IntPtr destination, UInt32 length)
		{
			NativeMethods.CopyUnmanagedMemory(destination, source, new UIntPtr(length));
		}

		public static void CopyUnmanagedMemory(IntPtr source, IntPtr destination, Int32 length)
		{
			NativeMethods.CopyUnmanagedMemory(destination, source, new UIntPtr(unchecked((UInt32)length)));
		}

		public static void FillMemory(IntPtr destination, UInt64 length, Byte fill)
		{
			NativeMethods.FillMemory(destination, new UIntPtr(length), fill);
		}

		public static void FillMemory(IntPtr destination, UInt32 length, Byte fill)
		{
			NativeMethods.FillMemory(destination, new UIntPtr(length), fill);
		}

		public static void FillMemory(IntPtr destination, Int32 length, Byte fill)
		{
			NativeMethods.FillMemory(destination, new UIntPtr(unchecked((UInt32)length)), fill);
		}

		/// <summary>
		/// Returns null when GlobalMemoryStatusEx reports failure. TryGetMemoryStatus gives the
		/// same outcome as a bool with an out value.
		/// </summary>
		public static MemoryStatus GetMemoryStatus()
		{
			NativeMethods.MEMORYSTATUSEX lpBuffer = new NativeMethods.MEMORYSTATUSEX();
			if (NativeMethods.GlobalMemoryStatusEx(lpBuffer))
			{
				return new MemoryStatus(lpBuffer);
			}
			return null;
		}

		public static bool TryGetMemoryStatus(out MemoryStatus status)
		{
			NativeMethods.MEMORYSTATUSEX lpBuffer = new NativeMethods.MEMORYSTATUSEX();
			if (NativeMethods.GlobalMemoryStatusEx(lpBuffer))
			{
				status = new MemoryStatus(lpBuffer);
				return true;
			}
			else
			{
				status = null;
				return false;
			}
		}

		/// <summary>
		/// FileShare.Read does not include Inheritable, so ParseShare returns null here and no
		/// security attributes are built.
		/// </summary>
		public static SafeFileMappingHandle CreateFileMapping(SafeFileHandle handle, FileMapProtection protection, UInt64 maxSize, String name)
		{
			NativeMethods.SecurityAttributes sa = ParseShare(FileShare.Read);
			// For example, maxSize 0x1_0000_0010 passes high 1 and low 0x10; a maxSize of 0 passes
			// 0 and 0.
			return NativeMethods.CreateFileMapping(handle, sa, protection, (UInt32)(maxSize >> 32), (UInt32)maxSize, name);
		}

		public static SafeFileMappingHandle CreateFileMapping(SafeFileHandle handle, FileShare share, FileMapProtection protection, UInt64 maxSize, String name)
		{
			NativeMethods.SecurityAttributes sa = ParseShare(share);
			return NativeMethods.CreateFileMapping(handle, sa, protection, (UInt32)(maxSize >> 32), (UInt32)maxSize, name);
		}

		/// <summary>
		/// The security descriptor stays pinned by the GCHandle from ParseShareAndSecurity. The
		/// finally block frees it after the native call, even if that call throws.
		/// </summary>
		public static SafeFileMappingHandle CreateFileMapping(SafeFileHandle handle, FileShare share, FileSecurity fileSecurity, FileMapProtection protection, UInt64 maxSize, String name)
		{
			Object fileSecurityHandle;
			NativeMethods.SecurityAttributes sa = ParseShareAndSecurity(share, fileSecurity, out fileSecurityHandle);

			try
			{
				return NativeMethods.CreateFileMapping(handle, sa, protection, (UInt32)(maxSize >> 32), (UInt32)maxSize, name);
			}
			finally
			{
				if (fileSecurityHandle != null)
				{
					((GCHandle)fileSecurityHandle).Free();
				}
			}
		}

		/// <summary>
		/// The offset is split into high and low halves in the same way as the mapping size; the
		/// byte count passes through as a pointer-sized unsigned value.
		/// </summary>
		public static SafeFileMapViewHandle MapViewOfFile(SafeFileMappingHandle handle, FileMapAccess desiredAccess, UInt64 fileOffset, UInt64 dwNumerOfBytesToMap)
		{
			return NativeMethods.MapViewOfFile(handle, desiredAccess, (UInt32)(fileOffset >> 32), (UInt32)fileOffset, new UIntPtr(dwNumerOfBytesToMap));
		}

		/// <summary>
		/// Returns null unless share includes Inheritable. Otherwise it builds attributes with
		/// nLength set to their marshalled size and the inherit flag set to 1.
		/// </summary>
		[SecuritySafeCritical]
		private static NativeMethods.SecurityAttributes ParseShare(FileShare share)
		{
			NativeMethods.SecurityAttributes sa = null;
			if ((share & FileShare.Inheritable) != 0)
			{
				sa = new NativeMethods.SecurityAttributes();
				sa.nLength = Marshal.SizeOf(sa);
				sa.bInheritHandle = 1;
			}
			return sa;
		}

		/// <summary>
		/// Builds attributes when either inheritance or a security object is requested. The
		/// descriptor is serialised to bytes and pinned with a GCHandle, which is returned boxed
		/// through fileSecurityHandle so the caller can free it. The pointer taken inside fixed
		/// stays usable after the block because the GCHandle pin keeps the array in place.
		/// </summary>
		[SecuritySafeCritical]
		unsafe private static NativeMethods.SecurityAttributes ParseShareAndSecurity(FileShare share, FileSecurity fileSecurity, out Object fileSecurityHandle)
		{
			fileSecurityHandle = null;
			NativeMethods.SecurityAttributes sa = null;
			if ((share & FileShare.Inheritable) != 0 || fileSecurity != null)
			{
				sa = new NativeMethods.SecurityAttributes();
				sa.nLength = Marshal.SizeOf(sa);

				if ((share & FileShare.Inheritable) != 0)
				{
					sa.bInheritHandle = 1;
				}
				if (fileSecurity != null)
				{
					Byte[] desc = fileSecurity.GetSecurityDescriptorBinaryForm();
					fileSecurityHandle = GCHandle.Alloc(desc, GCHandleType.Pinned);
					fixed (Byte* buf = desc)
					{
						sa.lpSecurityDescriptor = buf;
					}
				}
			}
			return sa;
		}

	}
}
