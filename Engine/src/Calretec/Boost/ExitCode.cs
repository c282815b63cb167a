/*
 * Process exit codes: zero is success, and each other value is a distinct outcome.
 */
namespace Calretec.Boost;

public enum ExitCode
{
	Success = 0,
	UnhandledException = 1,
	WmClose = 3,
	SPA5_Invalid = 0x010001,
	SPA5_BadSignature = 0x010002,
	SPA5_Forbidden = 0x010003,
	SPA5_MultInstance = 0x010004
}
