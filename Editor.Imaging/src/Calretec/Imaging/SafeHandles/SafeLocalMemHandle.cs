/*
 * Wraps local memory that is freed with LocalFree on release; 0 and -1 count as invalid and are
 * skipped.
 */
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Security.Permissions;

namespace Calretec.Imaging.SafeHandles
{
	[SuppressUnmanagedCodeSecurity]
	[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
	public sealed class SafeLocalMemHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		internal SafeLocalMemHandle()
			: base(ownsHandle: true)
		{
		}

		/// <summary>
		/// When ownsHandle is false, SafeHandle never calls ReleaseHandle, so existingHandle is
		/// wrapped but not freed.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		internal SafeLocalMemHandle(nint existingHandle, bool ownsHandle)
			: base(ownsHandle)
		{
			SetHandle(existingHandle);
		}

		protected override bool ReleaseHandle()
		{
			// LocalFree returns zero on success, so only a zero result reports a successful
			// release.
			return UnsafeNativeMethods.LocalFree(base.handle) == nint.Zero;
		}
	}
}
