using Calretec.Models;
using Calretec.ViewModels;
using Calretec.WinUI;
using Calretec.WinUI.ViewModels;
using Microsoft.UI.Xaml.Controls;
using uCoreServices;
using System.Reactive.Linq;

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
            // The toolbar's slideshow plays the photos shown full screen.
            Messages.Instance.Observe<ToolbarClickHandler>().Where(e => e.item == uPhoto.Controls.ContextItem.SubSlideshow)
                .Subscribe(_ => Slideshow.Start((Microsoft.UI.Xaml.FrameworkElement)frame));
        }

        /// <summary>
        /// The kind of page that shows a state: the import browser and progress, people,
        /// duplicates, places (the map), a memory card, one photo (the viewer), the start page
        /// while the library holds no photo, else the thumbnails of the items.
        /// </summary>
        public static Type PageTypeFor(uState state)
        {
            return state.SelectedObject switch
            {
                Node_ImportBrowser => typeof(ImportBrowserPage),
                Node_Faces => typeof(PeoplePage),
                Node_Duplicates => typeof(DuplicatesPage),
                Import.Job_Import => typeof(ImportingView),
                Node_Places => typeof(Map),
                Calretec.UI.DriveNode => typeof(McBrowserPage),
                StorePage => typeof(StorePage),
                uStorage.Data.PictureFile => typeof(ImageView),
                Node_Photos when state.Thumbs.Count == 0 => typeof(Home),
                _ => typeof(ThumbnailsPage),
            };
        }

        /// <summary>The page of a state, of the kind <see cref="PageTypeFor"/> names.</summary>
        public static UserControl PageFor(uState state) => Pages[PageTypeFor(state)](state);

        private static readonly Dictionary<Type, Func<uState, UserControl>> Pages = new Dictionary<Type, Func<uState, UserControl>>
        {
            [typeof(ImportBrowserPage)] = s => new ImportBrowserPageViewModel(typeof(ImportBrowserPage), s).View,
            [typeof(PeoplePage)] = s => new PeoplePageViewModel(typeof(PeoplePage), s, new ThumbsViewModel(typeof(ThumbsGridView), s)).View,
            [typeof(DuplicatesPage)] = Duplicates,
            [typeof(ImportingView)] = s => new ImportingViewModel(typeof(ImportingView), s).View,
            [typeof(Map)] = MapOf,
            [typeof(McBrowserPage)] = s => new McBrowserPageViewModel(typeof(McBrowserPage), s).View,
            [typeof(StorePage)] = s => (StorePage)s.SelectedObject,
            [typeof(ImageView)] = Viewer,
            [typeof(Home)] = _ => new Home(),
            [typeof(ThumbnailsPage)] = s => new ThumbnailsPage(new ThumbsViewModel(typeof(ThumbsGridView), s)),
        };

        private static UserControl Duplicates(uState state)
        {
            var model = new DuplicatesViewModel(typeof(DuplicatesPage), state);
            model.Init(LibraryTree.DuplicatesOf(uStorage.DB.DBInstance.Executor));
            return model.View;
        }

        /// <summary>The map with the photos of the state (those with a GPS position).</summary>
        private static UserControl MapOf(uState state)
        {
            var map = new Map();
            map.ViewModel.LoadPhotos(state.Thumbs.Select(t => t.DBObject).OfType<uStorage.Data.PictureFile>().ToList());
            return map;
        }

        /// <summary>The viewer of one photo; its film strip shows the list the photo was opened from.</summary>
        private static UserControl Viewer(uState state)
        {
            var model = new ImageViewModel(typeof(ImageView), state);
            uState list = DataContext.Instance.PreviousState ?? state;
            model.View.FilmStripGL.Initialize(list.Thumbs.Where(t => t.DBObject is uStorage.Data.PictureFile));
            return model.View;
        }
    }
}
