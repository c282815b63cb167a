namespace Calretec.WinUI.SettingsUI;

/// <summary>
/// The kind of an account (service) connected from the settings UI.
/// </summary>
public enum AccountKind
{
	Flickr,
	Google,
	Gmail,
	/// <summary>
	/// Gmail is listed separately from Google, so each is connected as its own account.
	/// </summary>
	SmugMug
}
