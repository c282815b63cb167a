/*
 * Code-behind for the main page that holds the animated frame. It shows the library's loading,
 * failure and loaded states, a database warning and a news line, and it passes navigation on to
 * the frame. Key presses are forwarded to the current page unless focus is in a text-entry
 * control. File drops stay off until SetLibraryLoaded turns them on.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml;
using Calretec.WinUI.Infrastructure;
using Microsoft.UI.Xaml.Input;
using Calretec.WinUI.Keywords;
using uCoreServices;
using AppSettings;
using uPhoto;

namespace Calretec.WinUI;

public sealed partial class AnimatedHost : Page
{
	/// <summary>
	/// Set on Loaded; until then the pixel sizes use a scale of 1.0. For example, a scale of 1.5
	/// and a height of 600 give a PixelsHeight of 900.
	/// </summary>
	double? RasterizationScale;

	public int PixelsHeight => Convert.ToInt32((RasterizationScale ?? 1.0) * ActualHeight);

	/// <summary>
	/// The width is measured from the center column only, not the whole page.
	/// </summary>
	public int PixelsWidth => Convert.ToInt32((RasterizationScale ?? 1.0) * ColumnCenter.ActualWidth);

	public AnimatedHostViewModel Model => DataContext as AnimatedHostViewModel;

	public AnimatedHost()
	{
		InitializeComponent();
		PreviewKeyDown += OnControl_KeyDown;
		PreviewKeyUp += OnControl_KeyUp;
		Loaded += OnControl_Loaded;
		DataContext = new AnimatedHostViewModel();
		// Files can't be dropped until the library has loaded; SetLibraryLoaded enables dropping.
		AnimatedFrame.AllowDrop = false;
		SetLibraryLoading();
		News.OpenNews.Click += (_, _) => Calretec.BusinessLogic.Messages.Instance.Publish(new Calretec.BusinessLogic.MenuExecuteAction("News"));
		// Started without awaiting, so the constructor returns at once and the news fills in when
		// the check answers.
		_ = ShowNewsAsync();
	}

	/// <summary>
	/// The news line under the pages: the news of the state the store's purchase check answers (as
	/// the start page's news block has it); its button opens the store.
	/// </summary>
	private async Task ShowNewsAsync()
	{
		(_, News.NewsText.Text, string button) = NewsBlockView.Texts((await StoreStandIn.Validate()).success, false);
		News.OpenNews.Content = button;
	}

	public event Action RetryLoadRequested;

	public void SetLibraryLoading()
	{
		LibraryErrorBar.IsOpen = false;
		LibraryErrorBar.Visibility = Visibility.Collapsed;
		// The loading text names the library root folder taken from the app settings.
		LibraryLoadingText.Text = string.Format(ResourceStrings.Library.LoadingLibrary, AppSetting.RootPath);
		LibraryLoadingText.Visibility = Visibility.Visible;
	}

	public void SetLibraryLoadFailed(string error)
	{
		LibraryLoadingText.Visibility = Visibility.Collapsed;
		LibraryErrorBar.Title = ResourceStrings.Library.LoadFailedTitle;
		LibraryErrorBar.Message = string.Format(ResourceStrings.Library.LoadFailedMessage, AppSetting.RootPath, error);
		RetryButton.Content = ResourceStrings.Library.Retry;
		RetryButton.IsEnabled = true;
		LibraryErrorBar.Visibility = Visibility.Visible;
		LibraryErrorBar.IsOpen = true;
	}

	public void SetLibraryLoaded()
	{
		LibraryLoadingText.Visibility = Visibility.Collapsed;
		LibraryErrorBar.IsOpen = false;
		LibraryErrorBar.Visibility = Visibility.Collapsed;
		AnimatedFrame.AllowDrop = true;
	}

	private void OnRetryLoad_Click(object sender, RoutedEventArgs e)
	{
		// The button stays disabled until SetLibraryLoadFailed enables it again, so repeated
		// clicks raise no extra requests while loading.
		RetryButton.IsEnabled = false;
		SetLibraryLoading();
		RetryLoadRequested?.Invoke();
	}

	public void SetDatabaseUnavailable(bool unavailable)
	{
		// The texts are filled in only when the bar is shown; hiding it leaves the last texts in
		// place.
		if (unavailable)
		{
			DatabaseErrorBar.Title = ResourceStrings.Library.DatabaseUnavailableTitle;
			DatabaseErrorBar.Message = string.Format(ResourceStrings.Library.DatabaseUnavailableMessage, AppSetting.Folder_Db);
		}
		DatabaseErrorBar.IsOpen = unavailable;
		DatabaseErrorBar.Visibility = (unavailable ? Visibility.Visible : Visibility.Collapsed);
	}

	private void OnControl_Loaded(object sender, RoutedEventArgs e)
	{
		// The scale is read once when the page loads, so later changes to the window's scale are
		// not picked up here.
		RasterizationScale = XamlRoot.RasterizationScale;
	}

	private void OnControl_KeyUp(object sender, KeyRoutedEventArgs e)
	{
		var focusedElement = FocusManager.GetFocusedElement(XamlRoot);
		// Keys typed into text boxes, suggestion boxes or rating controls are not forwarded, so
		// they don't trigger the page's key handling; the event is not marked handled either way.
		if (!(focusedElement is TextBox) && !(focusedElement is AutoSuggestBox) && !(focusedElement is RatingControl))
		{
			(AnimatedFrame.CurrentControl as IKeyEventReceiver)?.PreviewKeyUp(sender, e.Key);
		}
	}

	private void OnControl_KeyDown(object sender, KeyRoutedEventArgs e)
	{
		var focusedElement = FocusManager.GetFocusedElement(XamlRoot);
		if (!(focusedElement is TextBox) && !(focusedElement is AutoSuggestBox) && !(focusedElement is RatingControl))
		{
			(AnimatedFrame.CurrentControl as IKeyEventReceiver)?.PreviewKeyDown(sender, e.Key);
		}
	}

	public void Navigate(UserControl newPage, CompletedAnimationFromTo callback, uState state, NavigationTransition transition = NavigationTransition.Slide)
	{
		// Goes through the frame's queue, so a call made during a switch runs after that switch
		// completes.
		AnimatedFrame.Navigate(newPage, callback, state, transition: transition);
	}

	public void GoBack(UserControl newPage, CompletedAnimationFromTo callback, uState state, NavigationTransition transition = NavigationTransition.Slide)
	{
		AnimatedFrame.GoBack(newPage, callback, state, transition: transition);
	}
}
