/*
 * Turns on the blur-behind accent for a WPF window through the user32
 * SetWindowCompositionAttribute call, skipping systems whose reported major version is below 10.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Calretec.Controls
{
	public static class WindowExtensions
	{
		[DllImport("user32.dll", EntryPoint = "SetWindowCompositionAttribute")]
		internal static extern int SetWindowCompositionAttribute(nint hwnd, ref WindowCompositionAttributeData data);

		public static void EnableBlur(this Window window)
		{
			//Only Windows 10 + 11 supports this
			if (Environment.OSVersion.Version.Major < 10) return;

			// Handle is zero until the window's native window exists, so this has to run once the
			// window has been created, for example from SourceInitialized or later.
			var wih = new WindowInteropHelper(window);

			var accent = new AccentPolicy();
			accent.AccentState = AccentState.EnableBlurBehind;
			
			var accentStructSize = Marshal.SizeOf(accent);
			// The accent struct is copied into unmanaged memory because the attribute data carries
			// only a pointer and a size; the block is freed once the call returns.
			var accentPtr = Marshal.AllocHGlobal(accentStructSize);
			Marshal.StructureToPtr(accent, accentPtr, false);

			var data = new WindowCompositionAttributeData();
			data.Attribute = WindowCompositionAttribute.AccentPolicy;
			data.SizeOfData = accentStructSize;
			data.Data = accentPtr;

			SetWindowCompositionAttribute(wih.Handle, ref data);

			Marshal.FreeHGlobal(accentPtr);
		}
	}
}
