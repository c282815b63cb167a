namespace Calretec.WinUI.ViewModels;

/// <summary>
/// Why the main window shows the ortho view instead of the raster view.
/// </summary>
public enum OrthoViewMode {
	/// <summary>
	/// None means the raster view is shown; the other values give the reason to switch.
	/// </summary>
	None,
	EditingFace,
	Renaming
}
