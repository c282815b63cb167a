/*
 * Wraps a file-mapping handle and closes it with CloseHandle on release; 0 and -1 count as invalid
 * and are not released.
 */
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Security.Permissions;

namespace Calretec.Imaging.SafeHandles
{
	[SuppressUnmanagedCodeSecurity]
	[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
	public sealed class SafeFileMappingHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		internal SafeFileMappingHandle() : base(ownsHandle: true)
		{
		}

		protected override bool ReleaseHandle()
		{
			// CloseHandle's result is passed straight through as the release outcome.
			return UnsafeNativeMethods.CloseHandle(base.handle);
		}
	}
}
