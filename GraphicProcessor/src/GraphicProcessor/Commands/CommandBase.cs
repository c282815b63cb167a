using System;
using System.Threading;
using uCoreServices.Logger;

namespace GraphicProcessor.Commands;

/// <summary>
/// Base for work items; a caller waits on IsCompleted or supplies Callback, and reads Exception and
/// Result afterwards.
/// </summary>
public abstract class CommandBase
{
	/// <summary>
	///     Represents the administrative data of the actual command.
	/// </summary>
	protected CommandBase()
	{ }

	/// <summary>
	/// Manual reset keeps the handle signalled after completion, so every waiter, including ones
	/// that arrive late, is released.
	/// </summary>
	public EventWaitHandle IsCompleted = new(false, EventResetMode.ManualReset);

	/// <summary>
	///     Set to indicate an error that was thrown in the IsCompleted code.
	/// </summary>
	public Exception Exception;

	/// <summary>
	///     Returns the result status of the command.
	/// </summary>
	public ResultCode Result;

	/// <summary>
	///     Command callback function reference. Used when calling the isCompleted calls back.
	/// </summary>
	public AsyncCommandCallback Callback;

	/// <summary>
	///     Tag information here.
	/// </summary>
	public object Tag;

	/// <summary>
	///     Runs the command. This function can be either called async or sync.
	///     When the command is finished, IsCompleted is set and the callback is invoked.
	/// </summary>
	/// <param name="cmd">The command to run.</param>
	public static CommandBase RunCommand(CommandBase cmd)
	{
		cmd.ExecuteCore();
		// Waiters are released before the callback runs, so they may resume while the callback is
		// still executing.
		cmd.IsCompleted.Set();

		cmd.Callback?.Invoke(cmd);
		if (cmd.Exception != null)
		{
			// The exception is logged only after the callback has had a chance to see it.
			Logger.Instance.Log(cmd.Exception.ToString());
		}

		return cmd;
	}

	internal abstract void ExecuteCore();
}
