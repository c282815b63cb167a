namespace GraphicProcessor.Commands;

/// <summary>
/// Outcome of a command. Succesfull is 0, so a nonzero result means failure.
/// </summary>
public enum ResultCode
{
	Succesfull = 0,
	Success = Succesfull,
	FailedToRead,
	FailedToWrite,
	FailedToWriteInStream,
	FileNotFound,
	FileFormatIsNotSupported,
	FormatIsNotSupported
}

/// <summary>
/// Called by CommandBase.RunCommand when a command has finished.
/// </summary>
public delegate void AsyncCommandCallback(CommandBase cmd);
