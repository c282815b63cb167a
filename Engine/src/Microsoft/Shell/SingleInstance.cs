using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Shell;

/// <summary>
/// Implemented by an application that accepts the command line of another started instance.
/// </summary>
public interface ISingleInstanceApp
{
	bool SignalExternalCommandLineArgs(IList<string> args);
}

[SuppressUnmanagedCodeSecurity]
internal static class NativeMethods
{
	/// <summary>
	/// Splits a command line into arguments with the shell's rules; the returned block is freed
	/// with LocalFree.
	/// </summary>
	[DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
	private static extern nint CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

	/// <summary>
	/// Frees a block of local memory previously allocated through a call to the 
    /// LocalAlloc function.
	/// </summary>
	/// <param name="hMem">Handle assigned to the local memory through LocalAlloc.</param>
	/// <returns>NULL if it succeeds, the handle if it fails.</returns>
	[DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
	private static extern nint LocalFree(nint hMem);

    /// <summary>
    /// Handler for window messages; setting handled tells the caller the message was processed.
    /// </summary>
    public delegate nint MessageHandler(WindowMessage uMsg, nint wParam, nint lParam, out bool handled);
}
