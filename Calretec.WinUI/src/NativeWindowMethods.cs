/*
 * Declares user32 P/Invoke bindings for sending window messages, releasing mouse capture and
 * replacing a window attribute.
 */
using System.Runtime.InteropServices;

internal static class NativeWindowMethods
{
	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	public static extern nint SendMessage(nint hWnd, int msg, nint wParam, nint lParam);

	[DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
	public static extern bool ReleaseCapture();

	/// <summary>
	/// SetLastError lets callers read the Win32 error code, since a zero return is ambiguous.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW", SetLastError = true)]
	public static extern nint SetWindowLongPtrW(nint hWnd, int index, nint newLong);
}
