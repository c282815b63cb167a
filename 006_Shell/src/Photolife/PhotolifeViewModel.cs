using System;

namespace Photolife;

/// <summary>
/// The view model of the main window: when the window has loaded it creates the views of the WinUI
/// interface (part 001) and hands each to its area of the window. No Windows Forms control exists for the
/// tree view, keywords and Windows Forms hosts, and no WPF view for the WPF area: those stay empty.
/// </summary>
public class PhotolifeViewModel
{
	public IMainWindow Window { get; set; }

	// NavigationBar to the top bar, Toolbar to the toolbar, AnimatedHost (the pages, info panel and film strip)
	// to the main WinUI area.
	public void WindowLoaded()
	{
		Window.SetTopbar(new Calretec.WinUI.NavigationBar());
		Window.SetToolbar(new Calretec.WinUI.Toolbar());
		Window.SetWinUIArea(new Calretec.WinUI.AnimatedHost());
	}

	public void WindowClosing()
	{
	}

	/// <summary>
	/// The window's message hook: every message goes on to the window unhandled.
	/// </summary>
	public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
	{
		return IntPtr.Zero;
	}
}
