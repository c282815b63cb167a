/*
 * A WinUI control that shows the photo library's navigation tree (static sections, albums and
 * folders) on top of a LibraryNavigationViewModel. The constructor binds the view model and sizes
 * the section selector from the visible, expanded rows, and it redoes this whenever sections,
 * their children or two watched properties change. Invoking a row goes through
 * CommitHighlightedNode, which selects the key in the view model and then raises NodeActivated.
 * Scroll requests from the view model load each ancestor and then scroll in proportion to the
 * row's place. Folder layout, cover and sort choices are written to ProjectSettings before the
 * folders are rebuilt. Drags are checked by DragDropCenter.CanDrop and handed out through
 * TreeDropRequested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using global::Windows.ApplicationModel.DataTransfer;
using global::Windows.Foundation;
using global::Windows.System;
using global::Microsoft.UI;
using global::Microsoft.UI.Dispatching;
using global::Microsoft.UI.Text;
using global::Microsoft.UI.Xaml;
using global::Microsoft.UI.Xaml.Controls;
using global::Microsoft.UI.Xaml.Input;
using global::Microsoft.UI.Xaml.Markup;
using global::Microsoft.UI.Xaml.Media;
using uPhoto;
using uPhoto.Controls;
using uCoreServices;
using uCoreServices.Interfaces;
using uCoreServices.TreeView;
using uStorage;
using uStorage.Data;
using Calretec.BusinessLogic;
using DispatcherQueuePriority = Microsoft.UI.Dispatching.DispatcherQueuePriority;

namespace Calretec.WinUI.LibraryNavigation;

public sealed partial class LibraryNavigationView : UserControl, ITreeView
{
    private readonly LibraryNavigationViewModel _viewModel = new();
    /// <summary>
    /// Sections already hooked up; Add returning false stops a node from getting a second set of
    /// handlers when the sections are walked again.
    /// </summary>
    private readonly HashSet<NavigationNodeViewModel> _subscribedSections = new();
    /// <summary>
    /// The row last right-clicked, which the context menu items act on; the album-header button
    /// sets it to null so that its items have no row.
    /// </summary>
    private NavigationNodeViewModel _contextNode;
    /// <summary>
    /// Set on a left press of a renameable row that is already selected, so that the tap that
    /// follows starts a rename instead of counting as a new selection; any other press or key
    /// clears it.
    /// </summary>
    private NavigationNodeViewModel _renameStarter;
    /// <summary>
    /// The node being selected by this view itself; ScrollToKey ignores requests for it, so a
    /// clicked row does not make the tree jump.
    /// </summary>
    private NavigationNodeViewModel _suppressScroll;
    /// <summary>
    /// Static, so every instance shares it: the source node of the tree drag in progress, matched
    /// with the marker text written into the drag data.
    /// </summary>
    private static ITreeNode _draggedTreeNode;
    /// <summary>
    /// The single node now showing drop highlighting; SetDropTarget keeps at most one node flagged.
    /// </summary>
    private NavigationNodeViewModel _dropTarget;

    public LibraryNavigationView()
    {
        // InitializeComponent must run first, because LibraryRowSelector reads the XAML resources
        // and the named menu items are set below.
        InitializeComponent();
        DataContext = ViewModel;

        ViewModel.ScrollToRequested += ScrollToKey;

        // The selector gets the view model before SubscribeSections, because that call already
        // measures the rows.
        LibraryRowSelector.ViewModel = ViewModel;
        SubscribeSections();

        ViewModel.AlbumsHeader.DisplayName = uPhoto.ResourceStrings.Tree.ALBUMS;
        ViewModel.FoldersHeader.DisplayName = uPhoto.ResourceStrings.Tree.FOLDERS;
        FoldersLayoutItem.Text = uPhoto.ResourceStrings.Tree.Folders_layout;
        FlatLayoutItem.Text = uPhoto.ResourceStrings.Tree.Flat_list;
        NestedLayoutItem.Text = uPhoto.ResourceStrings.Tree.Nested_folders;
        FolderCoversItem.Text = uPhoto.ResourceStrings.Tree.Folder_covers;
        NoCoversItem.Text = uPhoto.ResourceStrings.Tree.No_covers;
        SmallCoversItem.Text = uPhoto.ResourceStrings.Tree.Small_covers;
        LargeCoversItem.Text = uPhoto.ResourceStrings.Tree.Large_covers;
        FoldersSortItem.Text = uPhoto.ResourceStrings.Tree.Sort;
        SortNameItem.Text = uPhoto.ResourceStrings.Tree.ByName;
        SortNewestItem.Text = uPhoto.ResourceStrings.Tree.Newest;
        SortOldestItem.Text = uPhoto.ResourceStrings.Tree.Oldest;
        SortRecentChangedItem.Text = uPhoto.ResourceStrings.Tree.RecentChanged;
    }


    public void SetPanelBackground(Microsoft.UI.Xaml.Media.Brush brush)
    {
        // A null brush falls back to transparent, so the panel background is never left unset.
        PanelRoot.Background = brush ?? new SolidColorBrush(Colors.Transparent);
    }

    public LibraryNavigationViewModel ViewModel => _viewModel;

    string ITreeView.GetHeaderText() => uPhoto.ResourceStrings.Tree.LIBRARY;
    string ITreeView.GetAlbumsHeaderText() => uPhoto.ResourceStrings.Tree.ALBUMS;
    public static string AddItemLabel => uPhoto.ResourceStrings.Tooltips.Add_new_item_to_the_Library;
    /// <summary>
    /// Any trailing ':' characters are cut from the resource text so it can serve as a plain label.
    /// </summary>
    public static string FolderCoversLabel => uPhoto.ResourceStrings.Tree.Folder_covers.TrimEnd(':');

    public event Action<NavigationNodeViewModel> NodeActivated;

    public event Action<string, NavigationNodeViewModel> MenuActionRequested;

    private void SubscribeSections()
    {
        // Hooks the top-level collection first, then walks the current nodes and sizes the
        // selector once, so the height is right before any change comes in.
        ViewModel.StaticSections.CollectionChanged += StaticSections_CollectionChanged;
        OnStaticSectionsChanged(ViewModel.StaticSections);
        RebuildSelectorList();
    }

    private void StaticSections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        OnStaticSectionsChanged(ViewModel.StaticSections);
        RebuildSelectorList();
    }

    private void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only the two property names looked up here change the row count (for instance visibility
        // or expansion), so other property changes do not trigger a resize.
        if (e.PropertyName == ResourceLookup.aey(1826995701) || e.PropertyName == ResourceLookup.aey(1826995658))
        {
            RebuildSelectorList();
        }
    }

    private void OnStaticSectionsChanged(IEnumerable<NavigationNodeViewModel> nodes)
    {
        foreach (var node in nodes)
        {
            // Recursion reaches every descendant, so a change deep in the tree also resizes the
            // selector, and the set keeps each node subscribed only once.
            if (_subscribedSections.Add(node))
            {
                node.PropertyChanged += Node_PropertyChanged;
                node.Children.CollectionChanged += (_, _) => RebuildSelectorList();
                OnStaticSectionsChanged(node.Children);
            }
        }
    }

    private void RebuildSelectorList()
    {
        // Collection and property events can be raised off the UI thread; in that case the resize
        // is queued on this control's dispatcher instead of touching SelectorRoot directly.
        if (DispatcherQueue.HasThreadAccess)
        {
            ApplySelectorHeight();
        }
        else
        {
            DispatcherQueue.TryEnqueue(ApplySelectorHeight);
        }
    }

    private void ApplySelectorHeight()
    {
        // With rows of 34 units, three visible top-level rows where one is expanded over two
        // visible children give 5 × 34 = 170, and the height becomes 170 + 14 = 184; with no
        // visible rows it is 0, so the selector collapses.
        double total = EstimateSelectorHeight(ViewModel.StaticSections, 34);
        SelectorRoot.Height = total > 0 ? total + 14 : 0;
    }

    /// <summary>
    /// Adds one row per visible node, descending only into expanded nodes; hidden nodes are skipped
    /// along with their whole subtree.
    /// </summary>
    private static double EstimateSelectorHeight(IEnumerable<NavigationNodeViewModel> nodes, double rowHeight)
    {
        double h = 0;
        foreach (var node in nodes)
        {
            if (!node.IsVisible)
            {
                continue;
            }

            h += rowHeight;
            if (node.IsExpanded)
            {
                h += EstimateSelectorHeight(node.Children, rowHeight);
            }
        }

        return h;
    }


    private NavigationRowTemplateSelector LibraryRowSelector => (NavigationRowTemplateSelector)Resources["TreeRowSelector"];

    public async void ToggleFoldersLayout()
    {
        // Flips the stored nested/flat layout; SetLayoutNestedAsync writes it and rebuilds the
        // folders.
        bool wantNested = !Settings.ProjectSettings.TreePanel.LayoutNested;
        await SetLayoutNestedAsync(wantNested);
    }

    private void ScrollToKey(NavigationNodeViewModel node)
    {
        // A request for the node being selected by CommitHighlightedNode is ignored, which avoids
        // scrolling while the user is clicking.
        if (node == null || ReferenceEquals(node, _suppressScroll))
        {
            return;
        }

        var path = new List<NavigationNodeViewModel>();
        // Walks up through Parent to collect the ancestors; FoldersRoot is left out, so the path
        // starts below it, and after Reverse it runs from the outermost node down to the target.
        for (var n = node; n != null; n = n.Parent)
        {
            if (!ReferenceEquals(n, ViewModel.FoldersRoot))
            {
                path.Add(n);
            }
        }

        path.Reverse();
        // Starts at the outermost node and allows four extra passes on the last node so that the
        // scroll can settle after children load and the layout catches up.
        LoadAndBringItemIntoView(path, 0, 4);
    }

    /// <summary>
    /// Each step is queued at low priority so that earlier layout work runs first; a path of three
    /// nodes takes three queued steps and then up to four repeats of the last, seven at most.
    /// </summary>
    private void LoadAndBringItemIntoView(List<NavigationNodeViewModel> path, int index, int remainingRounds)
    {
        if (index >= path.Count)
        {
            return;
        }

        DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
        {
            // Stops the chain when a node has no controller or its children could not be loaded,
            // because deeper rows would not exist yet.
            if (path[index].Controller?.LoadChildren() != true)
            {
                return;
            }

            FindAndBringRowIntoView(path[index]);

            if (index + 1 >= path.Count)
            {
                // On the last node, the same step is queued again while rounds remain, so the
                // scroll is re-run against the updated extent.
                if (remainingRounds > 0)
                {
                    LoadAndBringItemIntoView(path, index, remainingRounds - 1);
                }

                return;
            }

            LoadAndBringItemIntoView(path, index + 1, remainingRounds);
        });
    }

    /// <summary>
    /// Scrolls in proportion instead of measuring the row container: the target's place among the
    /// visible rows is mapped linearly onto the scroll extent.
    /// </summary>
    private void FindAndBringRowIntoView(NavigationNodeViewModel target)
    {
        var sv = FindScrollViewer(TreeRoot);
        // A missing ScrollViewer or a zero or NaN extent means the tree has not laid out yet, so
        // nothing is changed.
        if (sv == null || !(sv.ExtentHeight > 0))
        {
            return;
        }

        int visibleRowIndex = -1;
        int visibleRowCount = 0;
        foreach (var child in ViewModel.Rows)
        {
            ComputeVisibleRowIndex(child);
        }

        // At least two rows are needed, because the formula divides by count minus one; a target
        // that is hidden or under a collapsed parent gives -1 and is skipped.
        if (visibleRowIndex < 0 || visibleRowCount < 2)
        {
            return;
        }

        // For the row at index 5 of 11 visible rows and an extent of 1000, y = 5 / 10 × 1000 =
        // 500; the last row maps to the full extent.
        double y = (double)visibleRowIndex / (visibleRowCount - 1) * sv.ExtentHeight;
        sv.ChangeView(null, y, null, true);

        // Counts rows in the same depth-first order the tree shows them, recording the running
        // count when it reaches the target.
        void ComputeVisibleRowIndex(NavigationNodeViewModel node)
        {
            if (!node.IsVisible)
            {
                return;
            }

            if (ReferenceEquals(node, target))
            {
                visibleRowIndex = visibleRowCount;
            }

            visibleRowCount++;
            if (node.IsExpanded)
            {
                foreach (var child in node.Children)
                {
                    ComputeVisibleRowIndex(child);
                }
            }
        }
    }

    private bool TryBringRowIntoView(FrameworkElement element)
    {
        FrameworkElement anchor = element;
        if (element is TreeViewItem)
        {
            anchor = FindByName(element, "PartBorder")
                ?? FindByName(element, "PartRoot")
                ?? element;
        }

        if (anchor.ActualWidth <= 0 || anchor.ActualHeight <= 0)
        {
            return false;
        }

        for (var child = (DependencyObject)anchor; child != null; child = VisualTreeHelper.GetParent(child))
        {
            if (child is FrameworkElement fe && (ReferenceEquals(child, PanelRoot) || child is ScrollViewer))
            {
                var transform = anchor.TransformToVisual(fe);
                var top = transform.TransformPoint(new Point(0, 0));
                var bottom = transform.TransformPoint(new Point(anchor.ActualWidth, anchor.ActualHeight));
                if (top.Y < 0 || bottom.Y > fe.ActualHeight)
                {
                    return false;
                }

                if (ReferenceEquals(child, PanelRoot))
                {
                    break;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Depth-first search of the visual tree that returns the first ScrollViewer found, or null
    /// when there is none.
    /// </summary>
    private static ScrollViewer FindScrollViewer(DependencyObject parent)
    {
        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is ScrollViewer sv)
            {
                return sv;
            }

            var inner = FindScrollViewer(child);
            if (inner != null)
            {
                return inner;
            }
        }

        return null;
    }

    private static FrameworkElement FindByName(DependencyObject parent, string name)
    {
        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is FrameworkElement fe && fe.Name == name)
            {
                return fe;
            }

            var inner = FindByName(child, name);
            if (inner != null)
            {
                return inner;
            }
        }

        return null;
    }

    private static FrameworkElement FindByTag(DependencyObject parent, NavigationNodeViewModel node)
    {
        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is FrameworkElement fe && ReferenceEquals(fe.Tag, node))
            {
                return fe;
            }

            var inner = FindByTag(child, node);
            if (inner != null)
            {
                return inner;
            }
        }

        return null;
    }

    private void NavigationView_ItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        // The container's Tag holds the row's node; a missing container or another tag type is
        // ignored.
        if (((FrameworkElement)args.InvokedItemContainer)?.Tag is NavigationNodeViewModel node)
        {
            CommitHighlightedNode(node);
        }
    }

    private void TreeRoot_ItemInvoked(Microsoft.UI.Xaml.Controls.TreeView sender, TreeViewItemInvokedEventArgs args)
    {
        // Header rows are captions and cannot be selected.
        if (args.InvokedItem is not NavigationNodeViewModel node || node.IsHeader)
        {
            return;
        }

        // A press on the selected row that starts a rename is not a new selection.
        if (_renameStarter == node)
        {
            return;
        }

        CommitHighlightedNode(node);
    }

    private void RenameLabel_PointerPressed(object sender, PointerRoutedEventArgs e)
    {
        _renameStarter = null;
        // Rename is armed only for a left-button press on a renameable row that is already the
        // selected one, so the first click on a row just selects it.
        if (sender is FrameworkElement item
            && item.Tag is NavigationNodeViewModel node
            && e.GetCurrentPoint(item).Properties.IsLeftButtonPressed
            && node.CanRename
            && ReferenceEquals(GetSelectedNode(), node))
        {
            _renameStarter = node;
        }
    }

    private void RenameLabel_Tapped(object sender, TappedRoutedEventArgs e)
    {
        // The tap must land on the same node that armed the rename; Handled stops the tap from
        // also acting as a selection.
        if (sender is FrameworkElement item
            && item.Tag is NavigationNodeViewModel node
            && ReferenceEquals(_renameStarter, node))
        {
            ViewModel.BeginRename(node);
            e.Handled = true;
        }
    }

    private void CommitHighlightedNode(NavigationNodeViewModel node)
    {
        if (node == null)
        {
            return;
        }

        // While the folders are busy, clicks on folder nodes are dropped so that the selection
        // does not change under a rebuild.
        if (ViewModel.FoldersBusy && ViewModel.IsInFolders(node))
        {
            return;
        }

        // The try/finally clears the suppression even if Select throws, so later scroll requests
        // for this node are not blocked.
        _suppressScroll = node;
        try
        {
            ViewModel.Select(node.Key);
        }
        finally
        {
            _suppressScroll = null;
        }

        // Raised only after the view model has taken the selection, so listeners see the new
        // SelectedKey.
        NodeActivated?.Invoke(node);
    }

    private void Selector_OnKeyDown(object sender, KeyRoutedEventArgs e)
    {
        _renameStarter = null;
        // While a rename TextBox has focus, F2 and Delete belong to the text, so the tree does not
        // act on them.
        if (FocusManager.GetFocusedElement(XamlRoot) is TextBox)
        {
            return;
        }

        var node = GetSelectedNode();
        if (node == null)
        {
            return;
        }

        if (e.Key == VirtualKey.F2)
        {
            ViewModel.BeginRename(node);
            e.Handled = true;
        }
        else if (e.Key == VirtualKey.Delete)
        {
            if (node.CanDelete)
            {
                ViewModel.RequestDelete(node);
            }

            // Delete is marked handled even when the node cannot be deleted, so the key goes no
            // further.
            e.Handled = true;
        }
    }

    private NavigationNodeViewModel GetSelectedNode()
    {
        // Prefers the tree's own selection; if that is empty or a header, it falls back to the
        // view model's key, limited to album and folder nodes.
        var sel = TreeRoot.SelectedItem ?? TreeRoot.SelectedNode?.Content;
        if (sel is NavigationNodeViewModel node && !node.IsHeader)
        {
            return node;
        }

        node = ViewModel.FindByKey(ViewModel.SelectedKey);
        return node != null && ViewModel.IsInAlbumsOrFolders(node) ? node : null;
    }

    private void RenameBox_Loaded(object sender, RoutedEventArgs e)
    {
        // Only a box whose node is in edit mode takes focus, and selecting all the text lets
        // typing replace the name at once.
        if (sender is TextBox box && box.Tag is NavigationNodeViewModel node && node.IsEditing)
        {
            box.Focus(FocusState.Programmatic);
            box.SelectAll();
        }
    }

    private void RenameBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (sender is not TextBox box || box.Tag is not NavigationNodeViewModel node)
        {
            return;
        }

        if (e.Key == VirtualKey.Enter)
        {
            ViewModel.CommitRename(node);
            e.Handled = true;
        }
        else if (e.Key == VirtualKey.Escape)
        {
            ViewModel.CancelRename(node);
            e.Handled = true;
        }
    }

    private void RenameBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox box && box.Tag is NavigationNodeViewModel node && node.IsEditing)
        {
            // Leaving the box commits the edit, as Enter does; the IsEditing check skips boxes
            // whose edit has already ended.
            ViewModel.CommitRename(node);
        }
    }


    private void PaneRoot_RightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        // Only album and folder rows get this menu; right clicks on sections and headers fall
        // through unhandled.
        if (sender is not FrameworkElement fe || fe.Tag is not NavigationNodeViewModel node || !ViewModel.IsInAlbumsOrFolders(node))
        {
            return;
        }

        _contextNode = node;
        // Selects the row before showing the menu, so the menu's actions and the main view refer
        // to the same item.
        ViewModel.Select(node.Key);

        var source = node.SourceNode;
        var isAlbum = source is Album;
        var isSmartAlbum = source is SmartAlbum;
        var isLiveAlbum = source is LiveAlbum;
        var isFolder = source is Folder;
        var isVirtualFolder = source is VirtualFolderNode;

        // The menu items are shown or hidden by the type of the node's source object; a source
        // that matches none of the types gets only the shared items.
        AddPhotosItem.Visibility = BoolToVisibility(isAlbum || isSmartAlbum);
        EditSmartAlbumItem.Visibility = BoolToVisibility(isSmartAlbum);
        RefreshAlbumItem.Visibility = BoolToVisibility(isLiveAlbum);
        RenameItem.IsEnabled = node.CanRename;
        DeleteItem.IsEnabled = node.CanDelete;
        // The delete item's Tag carries an action name, which differs for virtual folder nodes.
        DeleteItem.Tag = isVirtualFolder ? "RemoveFolder" : "DeleteAlbum";

        FoldersContextSeparator.Visibility = VirtualFolderItem1.Visibility = VirtualFolderItem2.Visibility = BoolToVisibility(isVirtualFolder);
        FolderItem1.Visibility = FolderItem2.Visibility = FolderItem3.Visibility = FolderItem4.Visibility = BoolToVisibility(isFolder);

        FlyoutBinder.BindTreeMenu(FoldersLayoutMenu, ResourceLookup.aey(1826985710));
        FoldersLayoutMenu.ShowAt(fe, e.GetPosition(fe));
        e.Handled = true;
    }

    private void RenameItem_Click(object sender, RoutedEventArgs e)
    {
        if (_contextNode != null)
        {
            ViewModel.BeginRename(_contextNode);
        }
    }

    private void DeleteItem_Click(object sender, RoutedEventArgs e)
    {
        if (_contextNode != null && _contextNode.CanDelete)
        {
            ViewModel.RequestDelete(_contextNode);
        }
    }

    private void ExportItem_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement fe && fe.Tag is string actionName)
        {
            MenuActionRequested?.Invoke(actionName, _contextNode);
        }
    }

    private void FoldersLayoutButton_Click(object sender, RoutedEventArgs e)
    {
        // Refreshes the radio checks from the stored settings each time before showing, because
        // the layout can also change through ToggleFoldersLayout.
        bool nested = Settings.ProjectSettings.TreePanel.LayoutNested;
        FlatLayoutItem.IsChecked = !nested;
        NestedLayoutItem.IsChecked = nested;

        Tree_FoldersCover cover = Settings.ProjectSettings.TreePanel.FoldersCover;
        NoCoversItem.IsChecked = cover == Tree_FoldersCover.None;
        SmallCoversItem.IsChecked = cover == Tree_FoldersCover.Small;
        LargeCoversItem.IsChecked = cover == Tree_FoldersCover.Large;

        Tree_SortAlbums sort = Settings.ProjectSettings.TreePanel.FoldersSort;
        SortNameItem.IsChecked = sort == Tree_SortAlbums.ByName;
        SortNewestItem.IsChecked = sort == Tree_SortAlbums.Newest;
        SortOldestItem.IsChecked = sort == Tree_SortAlbums.Oldest;
        SortRecentChangedItem.IsChecked = sort == Tree_SortAlbums.RecentChanged;

        FoldersLayoutFlyout.ShowAt((FrameworkElement)sender);
    }

    private async void FoldersSortItem_Click(object sender, RoutedEventArgs e)
    {
        // Acts only for a checked item whose Tag parses as a sort value, and does nothing when
        // that sort is already stored, which avoids a needless rebuild.
        if (sender is not RadioMenuFlyoutItem item || !item.IsChecked || item.Tag is not string token
            || !Enum.TryParse(token, out Tree_SortAlbums sort)
            || Settings.ProjectSettings.TreePanel.FoldersSort == sort)
        {
            return;
        }

        Settings.ProjectSettings.TreePanel.FoldersSort = sort;
        // The rebuild keeps the current nested or flat layout and only applies the new order.
        await ViewModel.RebuildFolders(Settings.ProjectSettings.TreePanel.LayoutNested);
    }

    private async void FoldersLayoutItem_Click(object sender, RoutedEventArgs e)
    {
        if (sender is RadioMenuFlyoutItem item && item.IsChecked
            && item.Tag is string token && bool.TryParse(token, out bool nested))
        {
            await SetLayoutNestedAsync(nested);
        }
    }

    private async Task SetLayoutNestedAsync(bool nested)
    {
        // An unchanged layout returns early, so neither the settings write nor the folder rebuild
        // happens.
        if (Settings.ProjectSettings.TreePanel.LayoutNested == nested)
        {
            return;
        }

        Settings.ProjectSettings.TreePanel.LayoutNested = nested;
        await ViewModel.RebuildFolders(nested);
    }

    private void FolderCoversItem_Click(object sender, RoutedEventArgs e)
    {
        if (sender is RadioMenuFlyoutItem item && item.IsChecked && item.Tag is string token &&
            Enum.TryParse<Tree_FoldersCover>(token, out var cover))
        {
            // The cover size is saved even when it is unchanged; the view model refreshes the
            // covers only if a handler is set.
            Settings.ProjectSettings.TreePanel.FoldersCover = cover;
            ViewModel.FolderCoversRefreshHandler?.Invoke();
        }
    }

    public static Microsoft.UI.Xaml.Controls.IconElement GlyphToIcon(string glyph, Microsoft.UI.Xaml.Media.FontFamily fontFamily)
    {
        // A null or empty glyph gives no icon at all, instead of an empty FontIcon.
        return string.IsNullOrEmpty(glyph)
            ? null
            : new FontIcon { Glyph = glyph, FontFamily = fontFamily };
    }

    public static Thickness RowPadding(bool isCaption)
    {
        // Caption rows are pulled 40 units to the left and other rows keep their padding.
        return new Thickness(isCaption ? -40 : 0, 0, 0, 0);
    }

    public static Visibility CoverVisibility(bool hasCover) => hasCover ? Visibility.Visible : Visibility.Collapsed;
    /// <summary>
    /// A glyph shows only when the row has no cover and has a glyph to show, so the two never
    /// appear together.
    /// </summary>
    public static Visibility GlyphVisibility(string glyph, bool hasCover) => !hasCover && !string.IsNullOrEmpty(glyph) ? Visibility.Visible : Visibility.Collapsed;
    /// <summary>
    /// A blank or whitespace glyph is replaced with a fixed default glyph.
    /// </summary>
    public static string FolderGlyph(string glyph) => string.IsNullOrWhiteSpace(glyph) ? "\uE8B7" : glyph;
    public static Visibility FolderGlyphVisibility(bool hasCover) => hasCover ? Visibility.Collapsed : Visibility.Visible;
    public static Visibility BoolToVisibility(bool v) => v ? Visibility.Visible : Visibility.Collapsed;
    public static Visibility InvertBoolToVisibility(bool v) => v ? Visibility.Collapsed : Visibility.Visible;

    public static Microsoft.UI.Xaml.Media.Brush DropTargetForeground(bool isDropTarget)
    {
        // Builds a new brush on each call from the current theme colour, using the accent-text
        // colour for the node under a drop.
        return new SolidColorBrush(isDropTarget
            ? Theme.Current.TextOnAccentFillColorPrimaryBrush
            : Theme.Current.TextFillColorPrimaryBrush);
    }

    public static bool Not(bool v) => !v;
    public static bool HasError(string error) => !string.IsNullOrEmpty(error);

    public static string FormatLabel(string name, string badgeText, bool showBadge)
    {
        // For example, "Trips", "12", true gives "Trips (12)"; with showBadge false only the name
        // is returned.
        return showBadge ? $"{name} ({badgeText})" : name;
    }


    public event Action<Drag, object, object> TreeDropRequested;

    private void Selector_OnDragItemsStarting(Microsoft.UI.Xaml.Controls.TreeView sender, TreeViewDragItemsStartingEventArgs args)
    {
        // Only a single non-header row that has a source node in albums or folders can be dragged;
        // anything else cancels the drag.
        if (args.Items.Count != 1 || args.Items[0] is not NavigationNodeViewModel { SourceNode: not null, IsHeader: false } node || !ViewModel.IsInAlbumsOrFolders(node))
        {
            args.Cancel = true;
            return;
        }

        // The node itself is kept in the static field and only a marker string goes into the data
        // package; GetDraggedObject matches the two.
        _draggedTreeNode = node.SourceNode;
        args.Data.SetText("TreeNode");
        args.Data.RequestedOperation = DataPackageOperation.Move;
    }

    /// <summary>
    /// Runs when a drag ends, whether it was dropped or cancelled, so the stored node and the
    /// highlight are cleared.
    /// </summary>
    private void Selector_OnDragItemsCompleted(Microsoft.UI.Xaml.Controls.TreeView sender, TreeViewDragItemsCompletedEventArgs args)
    {
        ClearTreeDrag();
    }

    private void ClearTreeDrag()
    {
        _draggedTreeNode = null;
        SetDropTarget(null);
    }

    private void SetDropTarget(NavigationNodeViewModel node)
    {
        // Setting the same node again returns early, so repeated DragOver events do not toggle its
        // flag.
        if (ReferenceEquals(_dropTarget, node))
        {
            return;
        }

        if (_dropTarget != null)
        {
            _dropTarget.IsDropTarget = false;
        }

        _dropTarget = node;
        if (_dropTarget != null)
        {
            _dropTarget.IsDropTarget = true;
        }
    }

    private static bool IsMediaDrag(Drag drag)
        => drag == Drag.Photos || drag == Drag.Folders;

    /// <summary>
    /// Tree nodes are moved; any other payload, such as a list of media items, is copied.
    /// </summary>
    private static DataPackageOperation DropOperationFor(object dragged)
        => dragged is ITreeNode ? DataPackageOperation.Move : DataPackageOperation.Copy;

    /// <summary>
    /// The pane, toolbar, separator area and tree all share the same handlers, which work out the
    /// target row from the pointer's place in TreeRoot.
    /// </summary>
    private void Pane_DragOver(object sender, DragEventArgs e) => HandleDragOver(e);
    private void Pane_Drop(object sender, DragEventArgs e) => HandleDrop(e);
    private void Toolbar_DragOver(object sender, DragEventArgs e) => HandleDragOver(e);
    private void Toolbar_Drop(object sender, DragEventArgs e) => HandleDrop(e);
    private void SeparatorArea_DragOver(object sender, DragEventArgs e) => HandleDragOver(e);
    private void SeparatorArea_Drop(object sender, DragEventArgs e) => HandleDrop(e);
    private void TreeRoot_DragOver(object sender, DragEventArgs e) => HandleDragOver(e);
    private void TreeRoot_Drop(object sender, DragEventArgs e) => HandleDrop(e);

    private void CreateAlbumButton_Click(object sender, RoutedEventArgs e)
    {
        // The header's items create in "My albums", not in the row last right-clicked.
        _contextNode = null;
        FlyoutBinder.BindTreeMenu(CreateAlbumFlyout, ResourceLookup.aey(1826985710));
        CreateAlbumFlyout.ShowAt((FrameworkElement)sender);
    }

    private static NavigationNodeViewModel GetNodeAt(UIElement element, Windows.Foundation.Point p)
    {
        // The point is made relative to the window, as FindElementsInHostCoordinates expects, and
        // the first hit element tagged with a node is taken.
        foreach (var found in VisualTreeHelper.FindElementsInHostCoordinates(element.TransformToVisual(null).TransformPoint(p), element))
        {
            if (found is FrameworkElement { Tag: NavigationNodeViewModel node })
            {
                return node;
            }
        }

        return null;
    }

    private NavigationNodeViewModel GetTargetNode(DragEventArgs e)
    {
        var node = GetNodeAt(TreeRoot, e.GetPosition(TreeRoot));
        // Headers and rows outside albums and folders give null, which CanDrop receives as having
        // no target.
        if (node == null || node.IsHeader || !ViewModel.IsInAlbumsOrFolders(node))
        {
            return null;
        }

        return node;
    }

    private static object GetDraggedObject(DragEventArgs e)
    {
        // A drag without text is treated as empty text and matches neither case below, so null is
        // returned.
        var text = e.DataView.Contains(StandardDataFormats.Text)
            ? e.DataView.GetTextAsync().GetAwaiter().GetResult()
            : string.Empty;
        // The marker counts only while a drag from this tree is in progress; otherwise the text is
        // checked as a media-item list.
        if (text == "TreeNode" && _draggedTreeNode != null)
        {
            return _draggedTreeNode;
        }

        // Every occurrence of the prefix is removed, and the rest is kept as a comma-separated id
        // list that LoadThumbs resolves inside a read session.
        if (text.StartsWith(Constants.MediaItemPrefix))
        {
            var payload = new ThumbDropPayload
            {
                rawText = text.Replace(Constants.MediaItemPrefix, string.Empty),
                thumbs = null
            };
            DBSessionRead.Run(uStorage.DB.DBInstance, payload.LoadThumbs);
            return payload.thumbs;
        }

        return null;
    }

    private void HandleDragOver(DragEventArgs e)
    {
        // Runs on every DragOver, working out the payload and the target row again each time.
        var dragged = GetDraggedObject(e);
        var node = GetTargetNode(e);

        var operation = DragDropCenter.CanDrop(dragged, node?.SourceNode, this);
        // Only photo or folder drags highlight the row under the pointer; other operations, and
        // Drag.None, clear the highlight.
        SetDropTarget(IsMediaDrag(operation) ? node : null);
        e.AcceptedOperation = operation == Drag.None ? DataPackageOperation.None : DropOperationFor(dragged);
        ApplyDragUiOverride(e, operation, node?.DisplayName);
        e.Handled = true;
    }


    private void HandleDrop(DragEventArgs e)
    {
        var dragged = GetDraggedObject(e);
        var target = GetTargetNode(e)?.SourceNode;
        // The check is repeated at drop time rather than relying on the last DragOver, because the
        // pointer or the payload may differ.
        var operation = DragDropCenter.CanDrop(dragged, target, this);
        if (operation != Drag.None)
        {
            TreeDropRequested?.Invoke(operation, dragged, target);
        }

        // Cleared after every drop, accepted or not, so no highlight or stored tree node is left
        // behind.
        ClearTreeDrag();
        e.Handled = true;
    }

    private void PanelRoot_DragOver(object sender, DragEventArgs e)
    {
        var dragged = GetDraggedObject(e);
        // Drops on the panel background have no target node, so CanDrop decides with a null
        // target.
        var operation = DragDropCenter.CanDrop(dragged, null, this);
        SetDropTarget(null);
        e.AcceptedOperation = operation == Drag.None ? DataPackageOperation.None : DropOperationFor(dragged);
        ApplyDragUiOverride(e, operation, null);
        e.Handled = true;
    }

    private void PanelRoot_DragLeave(object sender, DragEventArgs e)
    {
        SetDropTarget(null);
    }

    private static void ApplyDragUiOverride(DragEventArgs e, Drag operation, string targetName)
    {
        // Some drag sources provide no UI override; in that case the caption is left alone.
        if (e.DragUIOverride == null)
        {
            return;
        }

        if (operation == Drag.CreateAndAdd)
        {
            e.DragUIOverride.Caption = uPhoto.ResourceStrings.Tree.DragCreateAlbum;
        }
        else if (IsMediaDrag(operation))
        {
            // With a target, the caption is the add-to-album text followed by a space and the
            // row's display name; without one, only the text.
            e.DragUIOverride.Caption = string.IsNullOrEmpty(targetName)
                ? uPhoto.ResourceStrings.Tree.DragAddToAlbum
                : uPhoto.ResourceStrings.Tree.DragAddToAlbum + " " + targetName;
        }
        else
        {
            // Operations without their own caption clear the override and fall back to the
            // system's default drag visuals.
            e.DragUIOverride.Clear();
        }
    }

    private void PanelRoot_Drop(object sender, DragEventArgs e)
    {
        var dragged = GetDraggedObject(e);
        var operation = DragDropCenter.CanDrop(dragged, null, this);
        if (operation != Drag.None)
        {
            TreeDropRequested?.Invoke(operation, dragged, null);
        }

        ClearTreeDrag();
        e.Handled = true;
    }

    private sealed partial class ThumbDropPayload
    {
        public List<IThumbObject> thumbs;
        public string rawText;

        /// <summary>Loads the objects whose ids the drag text lists; unknown ids are skipped.</summary>
        public void LoadThumbs()
        {
            // "12, x,,30" gives the tokens "12", "x" and "30" after the empty entry is dropped and
            // the rest are trimmed; "x" fails to parse and becomes null, and like any id that does
            // not resolve to an IThumbObject it is removed by the Where.
            thumbs = rawText.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(t => int.TryParse(t, out var id) ? uStorage.DB.DBInstance.Executor.ObjectNullable(id) as IThumbObject : null)
                .Where(t => t != null)
                .ToList();
        }
    }
}
