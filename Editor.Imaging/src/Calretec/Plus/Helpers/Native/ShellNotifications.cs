/*
 * Declares the shell32 SHChangeNotify entry point, which notifies the Windows shell that items
 * have changed.
 */
using System;
using System.Runtime.InteropServices;

namespace Calretec.Plus.Helpers.Native;

internal sealed class ShellNotifications
{
	[DllImport("shell32.dll")]
	private static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

	public ShellNotifications()
	{
	}
}
