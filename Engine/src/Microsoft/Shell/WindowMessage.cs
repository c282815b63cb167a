namespace Microsoft.Shell;

/// <summary>
/// Win32 window message numbers, as handed to <see cref="NativeMethods.MessageHandler"/>.
/// </summary>
public enum WindowMessage
{
	Null = 0x0000,
	Close = 0x0010,
	CopyData = 0x004A,
}
