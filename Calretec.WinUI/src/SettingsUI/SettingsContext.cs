using System;
using System.Collections.Generic;

using uCoreServices;

namespace Calretec.WinUI.SettingsUI;

/// Inputs required to populate and apply the settings dialog. The caller fills in the
/// project settings; the callbacks wire the controls that touch UI/dialog services.
public sealed class SettingsContext
{
	public required ProjectSettings Settings { get; init; }
	public SettingsSection InitialSection { get; init; }
	/// <summary>
	/// Null means no particular account is preselected.
	/// </summary>
	public AccountKind? InitialAccount { get; init; }
	public bool RawExtensionInstalled { get; init; }
	public bool HeicExtensionInstalled { get; init; }

	/// Lets the user change the local photo store path.
	public Action? ChangeStorePath { get; init; }

	/// Opens the folders tracking dialog.
	public Action? ShowKnownFolders { get; init; }

	/// Creates the connector rows for the Accounts section.
	public Func<Action<Action>, IReadOnlyList<IAccountConnector>>? CreateAccountConnectors { get; init; }

	/// <summary>
	/// Settable only within this assembly, so the host window supplies it after creation; it stays
	/// zero until then.
	/// </summary>
	public nint WindowHandle { get; private set; }

	internal void SetWindowHandle(nint handle)
	{
		WindowHandle = handle;
	}
}
