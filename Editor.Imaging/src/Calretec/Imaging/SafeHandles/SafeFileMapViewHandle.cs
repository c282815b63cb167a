/*
 * Wraps the address of a mapped file view and unmaps it with UnmapViewOfFile on release; the base
 * class treats 0 and -1 as invalid and never releases them.
 */
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Security.Permissions;

namespace Calretec.Imaging.SafeHandles
{
	[SuppressUnmanagedCodeSecurity]
	[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
	public sealed class SafeFileMapViewHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		internal SafeFileMapViewHandle() : base(ownsHandle: true)
		{
		}

		protected override bool ReleaseHandle()
		{
			return UnsafeNativeMethods.UnmapViewOfFile(base.handle);
		}
	}
}
