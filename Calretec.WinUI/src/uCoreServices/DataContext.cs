using System.Collections.Concurrent;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Import;
using Calretec.BusinessLogic.Models;
using Microsoft.UI.Xaml.Controls;
using uCoreServices.Enumerations;
using uPhoto;
using uPhoto.Controls;

namespace uCoreServices
{
    /// <summary>
    /// One place of the navigation: the object shown (a tree node, an album, a photo…), its items,
    /// the selection, the filter and the page that shows it.
    /// </summary>
    public class uState
    {
        public uState(object selectedObject)
        {
            SelectedObject = selectedObject;
        }

        public object SelectedObject { get; set; }

        /// <summary>The page showing this state, once it is built.</summary>
        public UserControl View { get; set; }

        public ObservableCollectionEx<ThumbInfo> Thumbs { get; } = new ObservableCollectionEx<ThumbInfo>();

        public ObservableCollectionEx<ThumbInfo> Selection { get; } = new ObservableCollectionEx<ThumbInfo>();

        public ObservableCollectionEx<GroupInfo> Groups { get; } = new ObservableCollectionEx<GroupInfo>();

        public ThumbnailsFilter Filter { get; set; } = new ThumbnailsFilter();

        public ThumbnailsFilter GetFilter() => Filter;
    }

    /// <summary>
    /// The navigation state of the program: the current state, the way back, the selection and
    /// the filters. The host shows the pages (<see cref="ShowState"/>); the library fills the items
    /// of a state (<see cref="LoadItems"/>).
    /// </summary>
    public sealed partial class DataContext
    {
        public static DataContext Instance { get; } = new DataContext();

        private readonly Stack<uState> history = new Stack<uState>();
        private readonly ObservableCollectionEx<ThumbInfo> none = new ObservableCollectionEx<ThumbInfo>();

        /// <summary>The item last clicked without Shift: where a Shift click's range starts.</summary>
        private ThumbInfo anchor;

        public uState CurrentState { get; private set; }

        public bool CanGoBack => this.history.Count > 0;

        /// <summary>The place before the current one (the list a shown item was opened from), or null.</summary>
        public uState PreviousState => CanGoBack ? this.history.Peek() : null;

        public ObservableCollectionEx<ThumbInfo> Selection => CurrentState?.Selection ?? this.none;

        public ObservableCollectionEx<ThumbInfo> Thumbnails => CurrentState?.Thumbs ?? this.none;

        /// <summary>The import running now, shown by the import progress page.</summary>
        public Job_Import ImportJob { get; set; }

        /// <summary>Last RAW file decoded and how many were imported (written to the crash log).</summary>
        public string LastRawFile { get; set; }

        public int ImportedRAWCount { get; set; }

        /// <summary>The last navigations, newest last (written to the crash log).</summary>
        public ConcurrentQueue<string> CallStack { get; } = new ConcurrentQueue<string>();

        /// <summary>Shows the page of a state; the flag tells a move back.</summary>
        public Action<uState, bool> ShowState { get; set; }

        /// <summary>Gives the items of an object (a node, an album…), or null when it has none.</summary>
        public Func<object, IEnumerable<ThumbInfo>> LoadItems { get; set; }

        /// <summary>Tells whether an item passes a filter; by default by the kind of the item.</summary>
        public Func<ThumbInfo, FilterOption, bool> FilterMatch { get; set; } = MatchByType;

        public void Navigate(object target)
        {
            if (target == null)
            {
                return;
            }
            if (CurrentState != null)
            {
                this.history.Push(CurrentState);
            }
            var state = new uState(target);
            Reload(state);
            Enter(state, false);
        }

        /// <summary>Goes back to the state before; the argument is the object shown now.</summary>
        public void NavigationBackExec(object current)
        {
            if (!CanGoBack)
            {
                return;
            }
            Enter(this.history.Pop(), true);
        }

        public void ChangeFilter(ThumbnailsFilter filter)
        {
            if (CurrentState == null)
            {
                return;
            }
            CurrentState.Filter = filter?.Clone() ?? new ThumbnailsFilter();
            ApplyFilter(CurrentState);
            Messages.Instance.Publish(new ContextObjectChanged(CurrentState));
        }

        public void HolidaysFilterChange(HolidayFilter filter)
        {
            Settings.ProjectSettings.Family.HolidayFilter = filter ?? new HolidayFilter();
            Refresh();
        }

        public void FoldersLayoutChange(bool nested)
        {
            Settings.ProjectSettings.ThumbViewer.Folders_ShowNestedContent = nested;
            Refresh();
        }

        /// <summary>Reloads the items of the current state (after the library or a setting changed).</summary>
        public void Refresh()
        {
            if (CurrentState == null)
            {
                return;
            }
            Reload(CurrentState);
            Messages.Instance.Publish(new ContextObjectChanged(CurrentState));
        }

        public void SetSelection(IEnumerable<ThumbInfo> items)
        {
            if (CurrentState == null)
            {
                return;
            }
            List<ThumbInfo> selected = items?.Where(i => i != null).Distinct().ToList() ?? new List<ThumbInfo>();
            foreach (ThumbInfo item in CurrentState.Thumbs)
            {
                item.IsSelected = selected.Contains(item);
            }
            CurrentState.Selection.SetContent(selected);
            Messages.Instance.Publish(new ContextSelectionChanged(CurrentState));
        }

        /// <summary>
        /// Selects as a click on an item of a list does: the item alone; with Ctrl the item is
        /// added or taken away; with Shift the items from the last item clicked to this one, in
        /// the order shown (with Ctrl as well, added to the selection). A click on no item (null)
        /// clears the selection.
        /// </summary>
        public void Select(IList<ThumbInfo> shown, ThumbInfo item, bool ctrl, bool shift)
        {
            List<ThumbInfo> selected = ctrl ? Selection.ToList() : new List<ThumbInfo>();
            int from = this.anchor == null ? -1 : shown.IndexOf(this.anchor);
            int to = item == null ? -1 : shown.IndexOf(item);
            if (shift && from >= 0 && to >= 0)
            {
                selected.AddRange(shown.Skip(Math.Min(from, to)).Take(Math.Abs(to - from) + 1));
            }
            else
            {
                if (item != null && !(ctrl && selected.Remove(item)))
                {
                    selected.Add(item);
                }
                this.anchor = item;
            }
            SetSelection(selected);
        }

        /// <summary>
        /// Shows the next (step 1) or previous (step -1) item of the list the shown item was
        /// opened from; the way back still leads to that list.
        /// </summary>
        public void NavigateSibling(int step)
        {
            if (CurrentState == null || !CanGoBack)
            {
                return;
            }
            List<ThumbInfo> items = this.history.Peek().Thumbs.Where(t => t.IsVisible).ToList();
            int index = items.FindIndex(t => ReferenceEquals(t.DBObject, CurrentState.SelectedObject));
            if (index < 0 || index + step < 0 || index + step >= items.Count)
            {
                return;
            }
            NavigateInList(items[index + step].DBObject);
        }

        /// <summary>
        /// Shows an item of the list the shown item was opened from (a photo of the film strip);
        /// the way back still leads to that list.
        /// </summary>
        public void NavigateInList(object target)
        {
            if (target == null)
            {
                return;
            }
            var state = new uState(target);
            Reload(state);
            Enter(state, false);
        }

        public ThumbInfo GetFirstVisibleThumbnail() =>
            CurrentState?.Thumbs.FirstOrDefault(i => i.IsVisibleThumb && i.IsPointingMouse);

        private void Reload(uState state)
        {
            IEnumerable<ThumbInfo> items = LoadItems?.Invoke(state.SelectedObject);
            if (items != null)
            {
                List<ThumbInfo> before = state.Selection.ToList();
                state.Thumbs.SetContent(items);
                // Reloaded items are new objects: an item stays selected when it, or its library
                // object, was.
                List<ThumbInfo> kept = state.Thumbs.Where(t => before.Contains(t) || (t.DBObject != null && before.Any(b => ReferenceEquals(b.DBObject, t.DBObject)))).ToList();
                kept.ForEach(t => t.IsSelected = true);
                state.Selection.SetContent(kept);
                // A state showing one of its items (the viewer) has that item selected, so the
                // commands act on what is shown.
                ThumbInfo shown = state.Thumbs.FirstOrDefault(t => ReferenceEquals(t.DBObject, state.SelectedObject));
                if (shown != null && state.Selection.Count == 0)
                {
                    shown.IsSelected = true;
                    state.Selection.SetContent(new[] { shown });
                }
            }
            ApplyFilter(state);
        }

        private void ApplyFilter(uState state)
        {
            FilterOption option = state.Filter.Filter;
            foreach (ThumbInfo item in state.Thumbs)
            {
                item.IsVisible = option == FilterOption.None || FilterMatch(item, option);
            }
        }

        private void Enter(uState state, bool back)
        {
            CurrentState = state;
            CallStack.Enqueue((back ? "Back: " : "Navigate: ") + (state.SelectedObject?.GetType().Name ?? "null"));
            while (CallStack.Count > 20 && CallStack.TryDequeue(out _))
            {
            }
            ShowState?.Invoke(state, back);
            Messages.Instance.Publish(new ContextObjectChanged(state));
            Messages.Instance.Publish(new NavigationCompleted());
        }

        /// <summary>
        /// Kinds and formats: the chosen kinds (photos, videos) and the chosen formats (basic, RAW)
        /// must each match when any is chosen.
        /// </summary>
        private static bool MatchByType(ThumbInfo item, FilterOption option)
        {
            FilterOption kinds = option & (FilterOption.Photos | FilterOption.Videos);
            if (kinds != FilterOption.None
                && !((kinds.HasFlag(FilterOption.Photos) && (item.Type == ItemType.Photo || item.Type == ItemType.RawImage))
                     || (kinds.HasFlag(FilterOption.Videos) && item.Type == ItemType.Video)))
            {
                return false;
            }
            FilterOption formats = option & (FilterOption.Basic | FilterOption.RAW | FilterOption.Heic);
            if (formats != FilterOption.None
                && !((formats.HasFlag(FilterOption.Basic) && item.Type == ItemType.Photo)
                     || (formats.HasFlag(FilterOption.RAW) && item.Type == ItemType.RawImage)))
            {
                return false;
            }
            return true;
        }
    }
}
