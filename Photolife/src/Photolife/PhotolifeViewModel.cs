using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Calretec.BusinessLogic;

namespace Photolife;

/// <summary>
/// The view model of the main window: when the window has loaded it creates the views of the WinUI
/// interface (Calretec.WinUI) and hands each to its area of the window (the library tree to the tree area's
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
		Window.SetTopbar(topbar = new Calretec.WinUI.NavigationBar());
		Window.SetToolbar(new Calretec.WinUI.Toolbar());
		var host = new Calretec.WinUI.AnimatedHost();
		Window.SetWinUIArea(host);
		Window.SetTreeArea(tree = new Calretec.WinUI.LibraryNavigation.LibraryNavigationView());
		// The consumers' library commands and imports have the tree show the library again.
		consumers = new LibraryConsumers { Tree = tree.ViewModel };
		NavigationHost.Attach(host.AnimatedFrame);
		host.RetryLoadRequested += () => LoadLibrary(host);
		LoadLibrary(host);
		JoinCommands(host);
	}

	private LibraryConsumers consumers;

	// The top bar, whose menu strip is the main menu.
	private Calretec.WinUI.NavigationBar topbar;

	private readonly System.Reactive.Disposables.CompositeDisposable joins = new System.Reactive.Disposables.CompositeDisposable();

	/// <summary>
	/// The commands' joins: the main menu gets its captions and actions (and the toolbar its captions
	/// from it), the consumers ask and tell over the main area, the toolbar's toggles show and hide the
	/// tree, info and keywords panels, its dual view opens, and the keywords panel follows its mode and
	/// the selection.
	/// </summary>
	private void JoinCommands(Calretec.WinUI.AnimatedHost host)
	{
		topbar.MenuStrip.Translate(MenuDescription.Xml, MenuDescription.ThumbsMenu);
		Calretec.WinUI.ViewModels.ToolbarViewModel.Instance.Translate();
		Calretec.WinUI.Dialogs.CommandDialogs.Attach(consumers, host);
		ShowPanel(host.InfoPanel, host.GridSplitter, uCoreServices.Settings.ProjectSettings.MainWindow.InfoPanel);
		ShowPanel(host.KeywordsPanel, host.LowPanelSplitter, uCoreServices.Settings.ProjectSettings.MainWindow.KeywordsPanel);
		Messages bus = Messages.Instance;
		joins.Add(bus.Observe<ToolbarToggleTreeview>().ObserveOnUI().Subscribe(e => Window.ShowTreeArea(e.visible)));
		joins.Add(bus.Observe<ToolbarToggleInfopanel>().ObserveOnUI().Subscribe(e => ShowPanel(host.InfoPanel, host.GridSplitter, e.visible)));
		joins.Add(bus.Observe<ToolbarToggleKeywords>().ObserveOnUI().Subscribe(e => ShowPanel(host.KeywordsPanel, host.LowPanelSplitter, e.visible)));
		joins.Add(bus.Observe<ToolbarDualView>().ObserveOnUI().Subscribe(_ => Calretec.WinUI.DualView.Toggle(host)));
		joins.Add(bus.Observe<KeywordSwitchToSearch>().ObserveOnUI().Subscribe(_ => host.KeywordsPanel.InitToSearch(KeywordLists.ForSearch())));
		joins.Add(bus.Observe<KeywordSwitchToEdit>().ObserveOnUI().Subscribe(_ => ShowKeywords(host.KeywordsPanel, edit: true)));
		joins.Add(bus.Observe<ContextSelectionChanged>().Select(_ => 0).Merge(bus.Observe<ContextObjectChanged>().Select(_ => 0))
			.ObserveOnUI().Subscribe(_ => ShowKeywords(host.KeywordsPanel)));
	}

	private static void ShowPanel(Microsoft.UI.Xaml.UIElement panel, Microsoft.UI.Xaml.UIElement splitter, bool visible)
	{
		panel.Visibility = splitter.Visibility = visible ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
	}

	/// <summary>The keywords panel in its mode: the selection's keywords to edit, else the library's to search.</summary>
	private static void ShowKeywords(Calretec.WinUI.Keywords.KeywordPanelView panel, bool edit = false)
	{
		if (edit || panel.ControlMode == Calretec.WinUI.Keywords.KeywordPanelView.ControlModes.Edit)
		{
			var (up, down) = KeywordLists.ForEdit();
			panel.InitToEdit(up, down);
		}
		else
		{
			panel.InitToSearch(KeywordLists.ForSearch());
		}
	}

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
		joins.Dispose();
		// The library saves itself every few hundred commands; the changes since its last save (commands,
		// imported files, settings) are written now.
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
