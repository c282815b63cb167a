using System.Reactive.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Calretec.BusinessLogic;
using Microsoft.UI.Xaml.Media.Imaging;
using uCoreServices;
using uCoreServices.TreeView;
using uStorage;
using uStorage.Data;

namespace Calretec.WinUI.LibraryNavigation;

public sealed partial class LibraryNavigationView
{
    private bool _libraryJoined;

    /// <summary>
    /// Shows the library in the tree: the fixed sections and the memory cards on top, then the
    /// albums and the folders on disk. A row chosen opens its page; the menus, drops, renames
    /// and deletes run the library's commands and show the tree again.
    /// </summary>
    public void ShowLibrary()
    {
        InstanceExecutor executor = DB.DBInstance.Executor;
        JoinLibrary();
        ViewModel.StaticSections.Clear();
        foreach (TreeNodeBase node in LibraryTree.Sections(executor).Cast<TreeNodeBase>().Concat(LibraryTree.Devices()))
        {
            var row = new NavigationNodeViewModel(NavigationNodeKey.Resolve(node), node) { DisplayName = node.Name };
            ViewModel.RegisterNode(row);
            ViewModel.StaticSections.Add(row);
        }
        ViewModel.SetAlbumsRoot(AlbumRow(executor, LibraryTree.Albums(executor), null));
        ViewModel.NotifyExternalFoldersRebuild();
        // The rows are set here too, since a one-time binding does not see the rows rebuilt.
        SelectorRoot.MenuItemsSource = ViewModel.StaticSections;
        TreeRoot.ItemsSource = ViewModel.Rows;
        ((ILibraryNavigation)ViewModel).Selection_SetByTag(uCoreServices.DataContext.Instance.CurrentState?.SelectedObject);
    }

    private void JoinLibrary()
    {
        if (_libraryJoined)
        {
            return;
        }
        _libraryJoined = true;
        ViewModel.FoldersProjector = root => FolderRow(root, null, Settings.ProjectSettings.TreePanel.LayoutNested);
        ViewModel.RefreshHandler = ShowLibrary;
        ViewModel.FolderCoversRefreshHandler = ShowFolderCovers;
        // CommitRename keeps the editor open on the first value: open while the name is refused.
        ViewModel.RenameHandler = (node, name) =>
        {
            var result = LibraryTreeCommands.Rename(node.SourceNode, name);
            if (result.success)
            {
                node.DisplayName = name.Trim();
            }
            return (!result.success, result.error);
        };
        ViewModel.DeleteRequested += node => ShowChanged(null, false, () => LibraryTreeCommands.Delete(node.SourceNode));
        NodeActivated += node => uCoreServices.DataContext.Instance.Navigate(node.SourceNode);
        MenuActionRequested += (action, node) => ShowChanged(LibraryTreeCommands.Run(action, node?.SourceNode), true);
        TreeDropRequested += (drag, dragged, target) => ShowChanged(LibraryTreeCommands.Drop(drag, dragged, target as ITreeNode), false);
        // The row of what the navigation shows is the selected one (after a tab, Back or a search too).
        Messages.Instance.Observe<NavigationCompleted>().ObserveOnUI()
            .Subscribe(_ => ((ILibraryNavigation)ViewModel).Selection_SetByTag(uCoreServices.DataContext.Instance.CurrentState?.SelectedObject));
    }

    /// <summary>Shows the tree again after a change, with the item changed selected (and, when new, its name in edit).</summary>
    private void ShowChanged(ITreeNode changed, bool rename, Action change = null)
    {
        change?.Invoke();
        ShowLibrary();
        if (changed == null)
        {
            return;
        }
        ((ILibraryNavigation)ViewModel).Set_NewElement(changed);
        if (rename)
        {
            ((ILibraryNavigation)ViewModel).RenameNode(changed);
        }
    }

    /// <summary>A row of the albums with its folders and albums; "My albums" itself is neither renamed nor deleted.</summary>
    private static NavigationNodeViewModel AlbumRow(InstanceExecutor executor, TreeNodeDB item, NavigationNodeViewModel parent)
    {
        var source = item.Object as ITreeNode;
        var row = new NavigationNodeViewModel(NavigationNodeKey.Resolve(source), source)
        {
            DisplayName = item.Name,
            Parent = parent,
            CanRename = parent != null,
            CanDelete = parent != null,
            IsExpanded = parent == null,
        };
        foreach (TreeNodeDB child in LibraryTree.Children(executor, item))
        {
            row.Children.Add(AlbumRow(executor, child, row));
        }
        return row;
    }

    /// <summary>
    /// A row of the folders on disk: nested, each folder under its parent; flat, every stored
    /// folder right under the root.
    /// </summary>
    private static NavigationNodeViewModel FolderRow(VirtualFolderNode node, NavigationNodeViewModel parent, bool nested)
    {
        var row = new NavigationNodeViewModel(NavigationNodeKey.Resolve(node), node) { DisplayName = node.Name, Parent = parent, CanDelete = parent != null };
        IEnumerable<VirtualFolderNode> children = nested ? node.Nodes.OfType<VirtualFolderNode>()
            : parent == null ? Stored(node) : Enumerable.Empty<VirtualFolderNode>();
        foreach (VirtualFolderNode child in children)
        {
            row.Children.Add(FolderRow(child, row, nested));
        }
        return row;
    }

    private static IEnumerable<VirtualFolderNode> Stored(VirtualFolderNode node)
    {
        return node.Nodes.OfType<VirtualFolderNode>().SelectMany(n => (n.Object is FirstPath ? new[] { n } : Array.Empty<VirtualFolderNode>()).Concat(Stored(n)));
    }

    /// <summary>
    /// The rows of the folders on disk show the folder's cover (made by the library from the first
    /// pictures in and under the folder) at the size chosen in the folders menu, or no cover.
    /// </summary>
    private async void ShowFolderCovers()
    {
        Tree_FoldersCover size = Settings.ProjectSettings.TreePanel.FoldersCover;
        InstanceExecutor executor = DB.DBInstance.Executor;
        foreach (NavigationNodeViewModel row in FolderRows(ViewModel.FoldersRoot).ToList())
        {
            byte[] cover = size == Tree_FoldersCover.None || row.SourceNode is not VirtualFolderNode node ? null
                : await Task.Run(() => executor.BuildFolderCover(executor.VirtualFolder_GetContent(node, true).OfType<DbBase>().Take(4).ToList()));
            // A choice made meanwhile has its own pass.
            if (Settings.ProjectSettings.TreePanel.FoldersCover != size)
            {
                return;
            }
            row.CoverSize = size == Tree_FoldersCover.Large ? 48 : 24;
            row.Cover = cover?.Length > 0 ? await CoverImage(cover, row.CoverSize) : null;
        }
    }

    private static async Task<BitmapImage> CoverImage(byte[] cover, double size)
    {
        var image = new BitmapImage { DecodePixelWidth = (int)size };
        using var stream = new MemoryStream(cover).AsRandomAccessStream();
        await image.SetSourceAsync(stream);
        return image;
    }

    private static IEnumerable<NavigationNodeViewModel> FolderRows(NavigationNodeViewModel root)
    {
        return root?.Children.SelectMany(row => FolderRows(row).Prepend(row)) ?? Enumerable.Empty<NavigationNodeViewModel>();
    }
}
