namespace Photolife;

/// <summary>
/// The areas of the main window that the view model fills: four WinUI islands (top bar, toolbar, main
/// area, tree area), a WPF area and three Windows Forms hosts (tree view, keywords, Windows Forms area).
/// </summary>
public interface IMainWindow
{
	void SetTopbar(object content);

	void SetToolbar(object content);

	void SetWinUIArea(object content);

	/// <summary>The tree area: a WinUI island (the library tree).</summary>
	void SetTreeArea(object content);

	void SetWpfsArea(System.Windows.FrameworkElement content);

	System.Windows.FrameworkElement WpfsArea();

	void SetWinformsArea(System.Windows.Forms.Control control);

	void SetTreeView(System.Windows.Forms.Control control);

	void SetKeywords(System.Windows.Forms.Control control);

	/// <summary>Shows or hides the tree area (the toolbar's tree toggle).</summary>
	void ShowTreeArea(bool visible);
}
