using System;
using System.Threading.Tasks;
using Calretec.BusinessLogic;

namespace Photolife;

/// <summary>
/// The view model of the main window: when the window has loaded it creates the views of the WinUI
/// interface (part 001) and hands each to its area of the window (the library tree to the tree area's
/// island). No Windows Forms control exists for the tree view, keywords and Windows Forms hosts, and no WPF
/// view for the WPF area: those stay empty.
/// </summary>
public class PhotolifeViewModel
{
	public IMainWindow Window { get; set; }

	// NavigationBar to the top bar, Toolbar to the toolbar, AnimatedHost (the pages, info panel and film strip)
	// to the main WinUI area, LibraryNavigationView (the library tree) to the tree area.
	// Then the consumers of the bus start, the navigation shows its states in the host's frame, and the
	// library loads off the UI thread; the host shows the outcome and asks again on Retry.
	public void WindowLoaded()
	{
		Window.SetTopbar(new Calretec.WinUI.NavigationBar());
		Window.SetToolbar(new Calretec.WinUI.Toolbar());
		var host = new Calretec.WinUI.AnimatedHost();
		Window.SetWinUIArea(host);
		Window.SetTreeArea(tree = new Calretec.WinUI.LibraryNavigation.LibraryNavigationView());
		consumers = new LibraryConsumers();
		NavigationHost.Attach(host.AnimatedFrame);
		host.RetryLoadRequested += () => LoadLibrary(host);
		LoadLibrary(host);
	}

	private LibraryConsumers consumers;

	// The library tree (LibraryNavigationView), in the tree area of the window.
	private Calretec.WinUI.LibraryNavigation.LibraryNavigationView tree;

	/// <summary>Once the library is loaded, the tree shows it and the navigation goes to its start.</summary>
	private void ShowLibrary()
	{
		tree.ShowLibrary();
		uCoreServices.DataContext.Instance.Navigate(LibraryTree.Start);
	}

	private void LoadLibrary(Calretec.WinUI.AnimatedHost host)
	{
		var queue = host.DispatcherQueue;
		Task.Run(() =>
		{
			try
			{
				uStorage.DB.Init();
				libraryLoaded = true;
				queue.TryEnqueue(host.SetLibraryLoaded);
				queue.TryEnqueue(ShowLibrary);
				// The new files of the tracked folders come in after the load.
				consumers.LibraryLoaded();
			}
			catch (Exception ex)
			{
				queue.TryEnqueue(() => host.SetLibraryLoadFailed(ex.Message));
			}
		});
	}

	// Set once the library has loaded: only then is there a library to save at the end.
	private volatile bool libraryLoaded;

	public void WindowClosing()
	{
		consumers?.Dispose();
		// The library saves itself every few hundred commands; those since its last save are written now.
		if (libraryLoaded && !uStorage.DB.DBInstance.DbLog.IsQueueEmpty())
		{
			uStorage.DB.DBInstance.sSaveDB();
		}
	}

	/// <summary>
	/// The window's message hook: every message goes on to the window unhandled.
	/// </summary>
	public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
	{
		return IntPtr.Zero;
	}
}
