using System;

namespace Calretec.WinUI.SettingsUI;

public sealed class AccountChangedEventArgs : EventArgs
{
    #region Fields
	/// <summary>
	/// Set only by the init accessor, so it stays null unless given in an object initializer.
	/// </summary>
	private readonly string error;
	#endregion
	#region Constructors
	/// <summary>
	///   Initializes a new instance of the <see cref = "AccountChangedEventArgs" /> class.
	/// </summary>
	public AccountChangedEventArgs() {}

	/// <summary>
	///   Gets the error description.
	/// </summary>
	/// <value>The error description.</value>
	public string Error
	{
		get { return this.error; }
		init { this.error = value; }
	}
	#endregion
}
