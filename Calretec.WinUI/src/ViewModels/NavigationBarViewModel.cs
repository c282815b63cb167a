/*
 * Drives the navigation bar through observable properties and through the SelectorBar items of the
 * attached NavigationBar view. The constructor subscribes to five message types, each delivered on
 * the UI thread and routed by overload resolution to one OnNavigationBarToggle handler.
 * NavigationCompleted recomputes the back button, headline messages fill the text properties, and
 * button messages rebuild, retitle or reselect the tabs. Each tab keeps its node in Tag; tapping a
 * tab publishes NavigationToNode with that node, and tabs are found again by comparing Tag with a
 * node by reference.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Calretec.WinUI;
using Calretec.BusinessLogic;
using Calretec.Models;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using uCoreServices;
using uCoreServices.TreeView;
using uPhoto;
using static uPhoto.ResourceStrings;
using Windows.Foundation;

namespace Calretec.WinUI.ViewModels;

// INotifyPropertyChanged.
public partial class NavigationBarViewModel : ContextViewModel
{
	// Properties
	[ObservableProperty]
	private Visibility btnBackVisibility = Visibility.Collapsed;

	[ObservableProperty]
	private Visibility tabsVisibility = Visibility.Collapsed;

	[ObservableProperty]
	private Visibility headlinesVisibility = Visibility.Collapsed;

	[ObservableProperty]
	private Visibility locationVisibility = Visibility.Collapsed;

	[ObservableProperty]
	private string headlineText;

	[ObservableProperty]
	private string sublineText;

	[ObservableProperty]
	private string locationText;

	// Buttons
	internal string BackLabel = frmMain.Back;
	internal string SearchLabel = General.Search;

	// Update alert
	internal string InsidersBuildLabel = ResourceStrings.NavigationBar.Insiders_build;
	internal string InsidersBuildMessage = ResourceStrings.NavigationBar.Insiders_build_Message;

	// Commands
	public ICommand CommandBack = new RelayCommand(() => uCoreServices.DataContext.Instance.NavigationBackExec(uCoreServices.DataContext.Instance.CurrentState.SelectedObject));

	// Constructor
	public NavigationBarViewModel()
	{
		// All five subscriptions are kept in Subscriptions, so disposing it detaches every handler.
		Subscriptions.Add(
			 Messages.Instance.Observe<NavigationCompleted>()
						.ObserveOnUI()
						.Subscribe(o => OnNavigationBarToggle(o)));

		Subscriptions.Add(
			 Messages.Instance.Observe<NavigationBarToggleHeadlines>()
					.ObserveOnUI()
					.Subscribe(o => OnNavigationBarToggle(o)));

		Subscriptions.Add(
			 Messages.Instance.Observe<NavigationBarButtons>()
					.ObserveOnUI()
					.Subscribe(o => OnNavigationBarToggle(o)));

		Subscriptions.Add(
			 Messages.Instance.Observe<NavigationBarButtonTextChanged>()
					.ObserveOnUI()
					.Subscribe(o => OnNavigationBarToggle(o)));

		Subscriptions.Add(
			 Messages.Instance.Observe<NavigationBarButtonsFocus>()
					.ObserveOnUI()
					.Subscribe(o => OnNavigationBarToggle(o)));
	}

	/// <summary>
	/// Null until a NavigationBar view is set as View; the tab and search members below need the
	/// view attached, since they reach its controls through this property.
	/// </summary>
	Calretec.WinUI.NavigationBar? NavigationBar => View as Calretec.WinUI.NavigationBar;

	/// <summary>
	/// Detaches Tapped from every old item before clearing the strip, so removed items keep no
	/// handler on this view model, then adds one item per node in list order. With null nodes the
	/// strip stays empty, and visible only sets TabsVisibility.
	/// </summary>
	internal void ApplyButtons(bool visible, List<Node_Base> nodes, Node_Base selected)
	{
		TabsVisibility = visible ? Visibility.Visible : Visibility.Collapsed;

		// Remove
		foreach (var t in NavigationBar.SectionBar.Items)
			t.Tapped -= NavigationBarButton_Click;

		NavigationBar.SectionBar.Items.Clear();

		if (nodes != null)
		{
			// Add some tabs
			nodes?.
				Select(p => new SelectorBarItem()
				{
					Tag = p,
					Text = GetText(p)
				}).ToList()
				.ForEach(p => NavigationBar.SectionBar.Items.Add(p));

			// Add
			foreach (var t in NavigationBar.SectionBar.Items)
				t.Tapped += NavigationBarButton_Click;
		}

		// Update selected item
		var selectedItem = NavigationBar.SectionBar.Items.FirstOrDefault(p => p.Tag == selected);
		// When selected is null or is not among the nodes, no item gets marked as selected.
		if (selectedItem != null)
			selectedItem.IsSelected = true;
	}

	/// <summary>
	/// Year, month and photo nodes get fixed localized captions and any other node shows its Name,
	/// so a text-change message only alters the caption of those other nodes.
	/// </summary>
	static string GetText(Node_Base node)
		=> node switch
		{
			Node_Years => Tree.Years,
			Node_Months => Tree.Months,
			Node_Photos => Tree.Photos,
			_ => node.Name,
		};

	/// <summary>
	/// Tag is the node the item was built from in ApplyButtons.
	/// </summary>
	void NavigationBarButton_Click(object sender, TappedRoutedEventArgs e)
		=> Messages.Instance.Publish(new NavigationToNode((sender as SelectorBarItem).Tag as Node_Base));

	// Buttons
	internal void SelectNode(Node_Base selected)
	{
		// Unlike ApplyButtons, this shows the strip whatever it holds and leaves the items as they
		// are.
		TabsVisibility = Visibility.Visible;

		// Focus the button under the index
		var selectedItem = NavigationBar.SectionBar.Items.FirstOrDefault(p => p.Tag == selected);
		if (selectedItem != null)
			selectedItem.IsSelected = true;
	}

	public void ClearSearch()
		=> NavigationBar.SearchBox.Text = string.Empty;

	// Messages
	void OnNavigationBarToggle(NavigationCompleted e)
	{
		// The import browser hides the back button even when history allows going back.
		var noBack = DataContext.Instance.CurrentState?.SelectedObject is Node_ImportBrowser;
		BtnBackVisibility = (DataContext.Instance.CanGoBack && !noBack) ? Visibility.Visible : Visibility.Collapsed;
	}

	void OnNavigationBarToggle(NavigationBarToggleHeadlines e)
	{
		// All four texts are copied even when visible is false, so hiding also replaces the old
		// texts.
		HeadlinesVisibility = e.visible ? Visibility.Visible : Visibility.Collapsed;
		HeadlineText = e.headline;
		SublineText = e.subline;
		LocationText = e.location;
		// The location line depends only on the text being non-empty, not on HeadlinesVisibility.
		LocationVisibility = string.IsNullOrEmpty(e.location) ? Visibility.Collapsed : Visibility.Visible;
	}

	void OnNavigationBarToggle(NavigationBarButtons e)
		=> ApplyButtons(e.visible, e.nodes, e.selected);

	void OnNavigationBarToggle(NavigationBarButtonTextChanged e)
	{
		// Update the text of the button for the node
		var selectedItem = NavigationBar.SectionBar.Items.FirstOrDefault(p => p.Tag == e.node);
		// A node without a tab is ignored.
		if (selectedItem != null)
			selectedItem.Text = GetText(e.node);
	}

	void OnNavigationBarToggle(NavigationBarButtonsFocus e)
		=> SelectNode(e.selected);
}
