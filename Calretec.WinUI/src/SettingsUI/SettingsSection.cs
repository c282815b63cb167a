namespace Calretec.WinUI.SettingsUI;

/// <summary>
/// The items of the navigation list of the settings dialog.
/// </summary>
public enum SettingsSection
{
	/// <summary>
	/// Values name the navigation items in order; reordering changes their numeric values.
	/// </summary>
	General,
	Appearance,
	Import,
	Viewer,
	Accounts,
	Language,
	Apps
}
