/*
 * Declares the user32, kernel32 and gdi32 calls used for creating, painting and destroying native
 * windows, each taking or returning small structs that wrap raw handles and values. CreateWindowEx
 * and GetModuleHandle are managed wrappers: the first unwraps optional SafeHandles into raw
 * values, the second wraps its result in a handle that is never freed. Paired calls must stay
 * paired: BeginPaint with EndPaint, GetDC with ReleaseDC, CreateSolidBrush with DeleteObject. The
 * structs use sequential layout so their fields match the native memory layout.
 */
using System;
using System.Runtime.InteropServices;

// The Win32 declarations XamlIslandHost and the handle classes use, written by hand in the form of the
// generated set that NativeBool/NativeHandle/SafeNullHandle/SafeInvalidHandle come from (the generator
// package is not served). The names are the ones the code uses: WindowHandle = HWND, Region = HDC,
// Point = RECT, Layout = PAINTSTRUCT, ColorRef = COLORREF, BrushHandle = HBRUSH, GdiObjectHandle = HGDIOBJ,
// LibraryHandle = HMODULE, NativeWindowStyle/NativeWindowExStyle = WINDOW_STYLE/WINDOW_EX_STYLE.
internal static class NativeMethods
{
	[DllImport("user32.dll", EntryPoint = "CreateWindowExW", CharSet = CharSet.Unicode, SetLastError = true)]
	private static extern unsafe WindowHandle CreateWindowExNative(NativeWindowExStyle dwExStyle, string lpClassName, string lpWindowName, NativeWindowStyle dwStyle, int X, int Y, int nWidth, int nHeight, WindowHandle hWndParent, nint hMenu, nint hInstance, void* lpParam);

	/// <summary>
	/// A null hMenu or hInstance is passed as 0. DangerousGetHandle takes no reference on the
	/// SafeHandle, so the caller must keep it alive until this call returns.
	/// </summary>
	internal static unsafe WindowHandle CreateWindowEx(NativeWindowExStyle dwExStyle, string lpClassName, string lpWindowName, NativeWindowStyle dwStyle, int X, int Y, int nWidth, int nHeight, WindowHandle hWndParent, SafeHandle hMenu, SafeHandle hInstance, void* lpParam)
	{
		return CreateWindowExNative(dwExStyle, lpClassName, lpWindowName, dwStyle, X, Y, nWidth, nHeight, hWndParent,
			hMenu?.DangerousGetHandle() ?? 0, hInstance?.DangerousGetHandle() ?? 0, lpParam);
	}

	[DllImport("kernel32.dll", EntryPoint = "GetModuleHandleW", CharSet = CharSet.Unicode, SetLastError = true)]
	private static extern nint GetModuleHandleNative(string lpModuleName);

	// The module handle is not owned: it is never freed.
	internal static SafeNullHandle GetModuleHandle(string lpModuleName)
	{
		return new SafeNullHandle(GetModuleHandleNative(lpModuleName), ownsHandle: false);
	}

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern NativeBool FreeLibrary(LibraryHandle hLibModule);

	[DllImport("user32.dll", SetLastError = true)]
	internal static extern NativeBool DestroyWindow(WindowHandle hWnd);

	/// <summary>
	/// BeginPaint fills lpPaint, and that same Layout must go back to EndPaint on the same window;
	/// EndPaint takes it by in, so it is not copied or changed.
	/// </summary>
	[DllImport("user32.dll")]
	internal static extern Region BeginPaint(WindowHandle hWnd, out Layout lpPaint);

	[DllImport("user32.dll")]
	internal static extern NativeBool EndPaint(WindowHandle hWnd, in Layout lpPaint);

	[DllImport("gdi32.dll")]
	internal static extern BrushHandle CreateSolidBrush(ColorRef color);

	[DllImport("gdi32.dll")]
	internal static extern NativeBool DeleteObject(GdiObjectHandle ho);

	/// <summary>
	/// Each DC from GetDC is handed back through ReleaseDC with the same window.
	/// </summary>
	[DllImport("user32.dll")]
	internal static extern Region GetDC(WindowHandle hWnd);

	[DllImport("user32.dll")]
	internal static extern int ReleaseDC(WindowHandle hWnd, Region hDC);

	/// <summary>
	/// Both calls fill left, top, right and bottom. GetWindowRect gives screen coordinates;
	/// GetClientRect gives client coordinates, so its left and top are 0.
	/// </summary>
	[DllImport("user32.dll", SetLastError = true)]
	internal static extern NativeBool GetWindowRect(WindowHandle hWnd, out Point lpRect);

	[DllImport("user32.dll", SetLastError = true)]
	internal static extern NativeBool GetClientRect(WindowHandle hWnd, out Point lpRect);
}

/// <summary>
/// The flags combine with OR, for example WS_CHILD | WS_VISIBLE for a child window that is shown at
/// once.
/// </summary>
[Flags]
internal enum NativeWindowStyle : uint
{
	WS_VISIBLE = 0x10000000,
	WS_CHILD = 0x40000000,
}

/// <summary>
/// With no members, the only value used is default, which is 0 and means no extended styles.
/// </summary>
[Flags]
internal enum NativeWindowExStyle : uint
{
}

internal readonly struct WindowHandle
{
	internal readonly nint Value;

	internal WindowHandle(nint value)
	{
		Value = value;
	}

	public static explicit operator nint(WindowHandle value) => value.Value;
}

/// <summary>
/// Empty() is default, with Value 0, so comparing a returned DC with it shows whether the call gave
/// none.
/// </summary>
internal readonly struct Region : IEquatable<Region>
{
	internal readonly nint Value;

	internal Region(nint value)
	{
		Value = value;
	}

	internal static Region Empty() => default;

	public static explicit operator nint(Region value) => value.Value;

	public static bool operator ==(Region left, Region right) => left.Value == right.Value;

	public static bool operator !=(Region left, Region right) => !(left == right);

	public bool Equals(Region other) => Value == other.Value;

	public override bool Equals(object obj) => obj is Region other && Equals(other);

	public override int GetHashCode() => Value.GetHashCode();
}

[StructLayout(LayoutKind.Sequential)]
internal struct Point
{
	internal int left;
	internal int top;
	internal int right;
	internal int bottom;
}

/// <summary>
/// The field order and the 32 reserved bytes keep the struct the same size and shape as the native
/// paint struct.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct Layout
{
	internal Region hdc;
	internal NativeBool fErase;
	internal Point rcPaint;
	internal NativeBool fRestore;
	internal NativeBool fIncUpdate;
	internal fixed byte rgbReserved[32];
}

/// <summary>
/// Value uses the 0x00BBGGRR packing, as ColorToWin32Uint produces.
/// </summary>
internal readonly struct ColorRef
{
	internal readonly uint Value;

	internal ColorRef(uint value)
	{
		Value = value;
	}
}

internal readonly struct BrushHandle
{
	internal readonly nint Value;

	internal BrushHandle(nint value)
	{
		Value = value;
	}

	/// <summary>
	/// Converting to nint is implicit, but converting to GdiObjectHandle is explicit, so passing a
	/// brush to DeleteObject needs a cast.
	/// </summary>
	public static implicit operator nint(BrushHandle value) => value.Value;

	public static explicit operator GdiObjectHandle(BrushHandle value) => new GdiObjectHandle(value.Value);
}

internal readonly struct GdiObjectHandle
{
	internal readonly nint Value;

	internal GdiObjectHandle(nint value)
	{
		Value = value;
	}

	public static explicit operator GdiObjectHandle(nint value) => new GdiObjectHandle(value);
}

internal readonly unsafe struct LibraryHandle
{
	internal readonly void* Value;

	internal LibraryHandle(void* value)
	{
		Value = value;
	}

	public static explicit operator LibraryHandle(nint value) => new LibraryHandle((void*)value);
}
