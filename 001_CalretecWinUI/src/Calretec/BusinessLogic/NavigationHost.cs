using Calretec.Models;
using Calretec.ViewModels;
using Calretec.WinUI;
using Calretec.WinUI.ViewModels;
using Microsoft.UI.Xaml.Controls;
using uCoreServices;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// Shows the navigation's states in the main frame: builds the page of each state (the view
    /// model creates its view) and moves the frame to it, forward or back.
    /// </summary>
    public static class NavigationHost
    {
        /// <summary>Makes the frame show every state the navigation enters from now on.</summary>
        public static void Attach(IMainFrame frame)
        {
            // The bus hands ObserveOnUI messages to the frame's UI thread.
            if (frame is Microsoft.UI.Xaml.DependencyObject ui && MessagesExtensions.UIScheduler == null)
            {
                MessagesExtensions.UIScheduler = new System.Reactive.Concurrency.SynchronizationContextScheduler(
                    new Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(ui.DispatcherQueue));
            }
            DataContext.Instance.ShowState = (state, back) =>
            {
                state.View ??= PageFor(state);
                if (back)
                {
                    frame.GoBack(state.View, null, state);
                }
                else
                {
                    frame.Navigate(state.View, null, state);
                }
            };
        }

        /// <summary>The page of a state: the import browser, people, duplicates, or the thumbnails of the items.</summary>
        public static UserControl PageFor(uState state)
        {
            switch (state.SelectedObject)
            {
                case Node_ImportBrowser:
                    return new ImportBrowserPageViewModel(typeof(ImportBrowserPage), state).View;
                case Node_Faces:
                    return new PeoplePageViewModel(typeof(PeoplePage), state, new ThumbsViewModel(typeof(ThumbsGridView), state)).View;
                case Node_Duplicates:
                    return new DuplicatesViewModel(typeof(DuplicatesPage), state).View;
                case Import.Job_Import:
                    return new ImportingViewModel(typeof(ImportingView), state).View;
                case Calretec.UI.DriveNode:
                    return new McBrowserPageViewModel(typeof(McBrowserPage), state).View;
                case StorePage store:
                    return store;
                default:
                    return new ThumbsViewModel(typeof(ThumbsGridView), state).View;
            }
        }
    }
}
