using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.250+ed8d12c13e.RR")]
internal sealed class SafeInvalidHandle : SafeHandle
{
	private static readonly nint InvalidHandleValue = new nint(-1L);

	public override bool IsInvalid
	{
		get
		{
			if (handle.ToInt64() != -1)
			{
				return handle.ToInt64() == 0;
			}
			return true;
		}
	}

	internal SafeInvalidHandle()
		: base(InvalidHandleValue, ownsHandle: true)
	{
	}

	internal SafeInvalidHandle(nint preexistingHandle, bool ownsHandle = true)
		: base(InvalidHandleValue, ownsHandle)
	{
		SetHandle(preexistingHandle);
	}

	protected override bool ReleaseHandle()
	{
		return NativeMethods.DeleteObject((GdiObjectHandle)handle);
	}
}
