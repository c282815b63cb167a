/*
 * Hosts one page at a time as its content and swaps pages with a chosen theme transition.
 * Navigations run one at a time: while a switch is in progress, further requests wait in a queue
 * and run in order as each switch finishes. Each switch finishes in a callback posted to the
 * dispatcher queue. That callback notifies the old and new pages, clears the busy flag, records
 * the pages and state in the shared shell arguments and dispatches an event. The frame also
 * accepts files dragged in from outside, highlighting the target and publishing an import request
 * when the drop is allowed.
 */
using Calretec.BusinessLogic;
using Calretec.WinUI.Infrastructure;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using uCoreServices;
using uPhoto.Controls;
using System.Linq;
using uPhoto;

namespace Calretec.WinUI;

public sealed class AnimatedFrame : ContentControl, IMainFrame
{
	/// <summary>
	/// True from the start of InternalNavigate until its posted completion runs
	/// OnAnimationCompleted; while it is set, OnNavigate queues requests instead of running them.
	/// </summary>
	private bool contentSwitchInProgress;
	private readonly Queue<Action> actionQueue = new();
	/// <summary>
	/// These transition instances are shared, and setTransition rewrites their offsets before each
	/// switch; the collections below wrap them once, so only the offsets change.
	/// </summary>
	private readonly ContentThemeTransition slideRight = new() { };
	private readonly EntranceThemeTransition entrance = new() { IsStaggeringEnabled = false };
	private readonly TransitionCollection TransitionsNothing = [];
	private readonly TransitionCollection TransitionsSlideRight;
	private readonly TransitionCollection TransitionsEntrance;

	public UIElement CurrentControl => Content as UIElement;

	public AnimatedFrame()
	{
		IsTabStop = false;
		HorizontalContentAlignment = HorizontalAlignment.Stretch;
		VerticalContentAlignment = VerticalAlignment.Stretch;
		TransitionsSlideRight = [slideRight];
		TransitionsEntrance = [entrance];
		AllowDrop = true;
		DragEnter += OnContent_DragEnter;
		DragOver += OnContent_DragOver;
		// DragStarting binds to the overload taking DragStartingEventArgs, which has an empty
		// body.
		DragStarting += OnContent_DragEnter;
		DragLeave += OnContent_DragLeave;
		Drop += OnContent_Drop;

		// Without this resource the frame keeps its default background.
		if (Application.Current.Resources.TryGetValue("SystemColorControlHighlightColorBrush", out object resource))
		{
			Background = resource as Brush;
		}
	}

	public void Navigate(Type controlType, CompletedAnimationFromTo callback, uState state, NavigationTransition transition = NavigationTransition.Slide)
	{
		OnNavigate((UIElement)Activator.CreateInstance(controlType), callback, state, transition);
	}

	public void Navigate(UserControl newControl, CompletedAnimationFromTo callback, uState state, NavigationTransition transition = NavigationTransition.Slide)
	{
		OnNavigate(newControl, callback, state, transition);
	}

	public void GoBack(UserControl newControl, CompletedAnimationFromTo callback, uState state, NavigationTransition transition = NavigationTransition.Slide)
	{
		OnNavigate(newControl, callback, state, transition, true);
	}

	private void OnNavigate(UIElement element, CompletedAnimationFromTo callback, uState state, NavigationTransition transition, bool goingBack = false)
	{
		if (!contentSwitchInProgress)
		{
			InternalNavigate(element, callback, state, transition, goingBack);
		}
		else
		{
			// The lambda captures every argument, so the queued request runs later with exactly
			// these values.
			actionQueue.Enqueue(() => InternalNavigate(element, callback, state, transition, goingBack));
		}
	}

	private void InternalNavigate(UIElement element, CompletedAnimationFromTo callback, uState state, NavigationTransition transition, bool goingBack)
	{

		contentSwitchInProgress = true;
		try
		{
			var previousElement = Content as UIElement;
			var nAction = new NavigationAction(previousElement, element, state, callback);
			// Navigating to the page already shown skips the callbacks and the transition. Passing
			// nulls means no completion or after-navigation calls reach it, though the busy flag
			// is still cleared and the shell args get null page names.
			if (previousElement == element)
			{
				element.Visibility = Visibility.Visible;
				NavigationCompleted(nAction, null, null);
			}
			else
			{
				(previousElement as INavigationCallbacks)?.OnNavigatingFrom();
				(element as INavigationCallbacks)?.OnNavigatingTo();
				element.Visibility = Visibility.Visible;
				// The offsets must be set before Content changes, because the content transition
				// is applied when the content is replaced.
				setTransition(transition, goingBack);
				Content = element;
				NavigationCompleted(nAction, previousElement, element);
			}
		}
		catch
		{
			// On failure the flag is cleared and the next queued request starts before the
			// exception propagates, so the queue does not stall.
			OnAnimationCompleted();
			throw;
		}
	}

	/// <summary>
	/// Only one request is dequeued here; it sets the flag again, and its own completion dequeues
	/// the next, so queued navigations run in order, each after the previous one finishes.
	/// </summary>
	private void OnAnimationCompleted()
	{
		contentSwitchInProgress = false;
		if (actionQueue.Count > 0)
		{
			actionQueue.Dequeue().Invoke();
		}
	}

	private void NavigationCompleted(NavigationAction navigationAction, UIElement previousElement, UIElement newElement)
	{
		// Posting to the dispatcher queue makes the completion run on the UI thread after the
		// current call has returned.
		DispatcherQueue.TryEnqueue(delegate
		{
			if (previousElement != null && previousElement is ICompletedAnimationFrom completedAnimationFrom)
			{
				completedAnimationFrom.Completed();
			}
			if (newElement != null && newElement is ICompletedAnimationTo { } completedAnimationTo)
			{
				completedAnimationTo.Completed();
			}
			// The switch is done: the page left and the page entered get their after-navigation calls.
			(previousElement as INavigationCallbacks)?.OnNavigatedFrom();
			(newElement as INavigationCallbacks)?.OnNavigatedTo();
			// This runs before the shell args are updated, so a queued navigation may start here;
			// its own completion is posted, so it still finishes after this one.
			OnAnimationCompleted();
			SharedShellArgs instance = SharedShellArgs.Instance;
			// Page names are full type names from ToString, or null when there is no page.
			instance.FromPage = (previousElement == null) ? null : previousElement.GetType().ToString();
			instance.ToPage = ((newElement == null) ? null : newElement.GetType().ToString());
			instance.State = navigationAction.toState;
			CentralCollectSink.Instance.Dispatch(
				eventCode: 1391,
				data: navigationAction);
		});
	}

	private void setTransition(NavigationTransition transition, bool back)
	{
		switch (transition)
		{
			case NavigationTransition.Supress:
				ContentTransitions = TransitionsNothing;
				break;
			case NavigationTransition.Entrance:
				entrance.FromHorizontalOffset = 0.0;
				// Forward entrances come in from 80 below, going back from 80 above.
				entrance.FromVerticalOffset = (back ? -80.0 : 80.0);
				ContentTransitions = TransitionsEntrance;
				break;
			default:
				{
					switch (transition)
					{
						case NavigationTransition.Slide:
							// Forward slides come in from 200 to the right and back slides from
							// 200 to the left; DrillIn ignores the direction.
							slideRight.HorizontalOffset = (back ? -200.0 : 200.0);
							slideRight.VerticalOffset = 0.0;
							break;
						case NavigationTransition.DrillIn:
							slideRight.HorizontalOffset = 0.0;
							slideRight.VerticalOffset = 100.0;
							break;
						// Any other value reuses the slide transition with no offset.
						default:
							slideRight.HorizontalOffset = 0.0;
							slideRight.VerticalOffset = 0.0;
							break;
					}
					ContentTransitions = TransitionsSlideRight;
					break;
				}
		}
	}

	private void OnContent_DragEnter(object sender, DragEventArgs e)
	{

		// The text is read synchronously, and a drag with no text counts as empty text. Drags
		// whose text begins with "uPhoto" are not accepted as file drops here.
		string text = (e.DataView.Contains(StandardDataFormats.Text) ? e.DataView.GetTextAsync().GetAwaiter().GetResult() : string.Empty);
		if (!text.StartsWith("uPhoto") && e.DataView.Contains(StandardDataFormats.StorageItems))
		{
			e.AcceptedOperation = DataPackageOperation.Copy;
			e.DragUIOverride.Caption = ResourceStrings.Common.CopyHere;
			e.Handled = true;
			// The Home page shows its own drop spot instead of the frame's border.
			if (CurrentControl is Home home)
			{
				home.ActivateSpot();
				return;
			}
			BorderBrush = new SolidColorBrush(Microsoft.UI.Colors.Goldenrod);
			BorderThickness = new Thickness(3.0);
		}
	}

	private void OnContent_DragOver(object sender, DragEventArgs e)
	{
		var text = (e.DataView.Contains(StandardDataFormats.Text) ? e.DataView.GetTextAsync().GetAwaiter().GetResult() : string.Empty);
		if (!text.StartsWith("uPhoto") && e.DataView.Contains(StandardDataFormats.StorageItems))
		{
			var array = (from p in e.DataView.GetStorageItemsAsync().GetAwaiter().GetResult()
						 select p.Path).ToArray();
			Drag drop = DragDropCenter.CanDrop(array, null, this);
			// A zero Drag result refuses the drop, so no operation is offered.
			e.AcceptedOperation = ((drop != 0) ? DataPackageOperation.Copy : DataPackageOperation.None);
			e.Handled = true;
		}
	}

	private void OnContent_DragEnter(UIElement sender, DragStartingEventArgs args)
	{
	}

	private void OnContent_DragLeave(object sender, DragEventArgs e)
	{
		if (CurrentControl is Home home)
		{
			home.ResetSpot();
			return;
		}
		BorderBrush = null;
		BorderThickness = new Thickness(0.0);
	}

	private void OnContent_Drop(object sender, DragEventArgs e)
	{
		BorderBrush = null;
		BorderThickness = new Thickness(0.0);
		if (CurrentControl is Home home)
		{
			home.ResetSpot();
		}
		// Drop does not apply the "uPhoto" text check. Only a Copy result from CanDrop publishes
		// the import, and the event is marked handled either way.
		if (e.DataView.Contains(StandardDataFormats.StorageItems))
		{
			var files = (from p in e.DataView.GetStorageItemsAsync().GetAwaiter().GetResult()
						 select p.Path).ToList();
			Drag drop = DragDropCenter.CanDrop(files, null, this);
			if (drop == Drag.Copy)
			{
				Messages.Instance.Publish(new AppImportFilesRequestedDragDrop(files));
			}
			e.Handled = true;
		}
	}
}
