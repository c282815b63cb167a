/*
 * Backs a navigation pane made of fixed static sections, album-related trees and a folder tree,
 * and adapts it to the logic layer through the explicit ILibraryNavigation members. Each root
 * setter registers its subtree in a key index and rebuilds the flat Rows list, and logic-layer
 * lookups resolve ITreeNode instances to keys with NavigationNodeKey.Resolve before going through
 * that index. Select is the main path for moving selection; it guards against re-entry and raises
 * ScrollToRequested. Folder rebuilds run the storage rebuild off the UI thread and use a
 * generation counter so that only the newest rebuild publishes its tree and its busy and error
 * state. Expansion and selection are carried by key onto the newly projected nodes, and host code
 * supplies rename, refresh, cover refresh and projection behaviour through handler properties.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Calretec.BusinessLogic;
using uCoreServices.TreeView;

namespace Calretec.WinUI.LibraryNavigation
{
    /// <summary>Catalog / album tree. Implements <see cref="ILibraryNavigation"/> so logic is shared.</summary>
    public partial class LibraryNavigationViewModel : ObservableObject, ILibraryNavigation
    {
        /// <summary>
        /// Fixed list of static section nodes that is never replaced. It is not part of Rows, and
        /// SelectedStaticSection and CompleteRename search it.
        /// </summary>
        private readonly ObservableCollection<NavigationNodeViewModel> staticSections = new ObservableCollection<NavigationNodeViewModel>();

        public ObservableCollection<NavigationNodeViewModel> StaticSections
        {
            get { return staticSections; }
        }

        /// <summary>
        /// Set through SetAlbumsRoot. Its source node is what ILibraryNavigation.DataSource
        /// reports.
        /// </summary>
        private NavigationNodeViewModel albumsRoot;

        public NavigationNodeViewModel AlbumsRoot
        {
            get
            {
                return albumsRoot;
            }

            private set
            {
                SetProperty(ref albumsRoot, value);
            }
        }

        private NavigationNodeViewModel mediaTypesRoot;

        public NavigationNodeViewModel MediaTypesRoot
        {
            get
            {
                return mediaTypesRoot;
            }

            private set
            {
                SetProperty(ref mediaTypesRoot, value);
            }
        }

        private NavigationNodeViewModel sharedAlbumsRoot;

        public NavigationNodeViewModel SharedAlbumsRoot
        {
            get
            {
                return sharedAlbumsRoot;
            }

            private set
            {
                SetProperty(ref sharedAlbumsRoot, value);
            }
        }

        private NavigationNodeViewModel foldersRoot;

        public NavigationNodeViewModel FoldersRoot
        {
            get
            {
                return foldersRoot;
            }

            private set
            {
                SetProperty(ref foldersRoot, value);
            }
        }

        /// <summary>Static section headers placed in <see cref="Rows"/>.</summary>
        private readonly NavigationNodeViewModel albumsHeader = new NavigationNodeViewModel(null, null) { IsHeader = true };
        private readonly NavigationNodeViewModel foldersHeader = new NavigationNodeViewModel(null, null) { IsHeader = true };

        /// <summary>
        /// Both header objects live as long as the view model, so every RebuildRows places the same
        /// instances and the sequence comparison can match them.
        /// </summary>
        public NavigationNodeViewModel AlbumsHeader
        {
            get
            {
                return albumsHeader;
            }
        }

        public NavigationNodeViewModel FoldersHeader
        {
            get
            {
                return foldersHeader;
            }
        }

        /// <summary>
        /// Flattened top-level rows: album sections, then the folders.
        /// </summary>
        private ObservableCollection<NavigationNodeViewModel> rows = new ObservableCollection<NavigationNodeViewModel>();

        /// <summary>
        /// The private setter swaps the whole collection, which RebuildRows does only when the
        /// computed rows differ.
        /// </summary>
        public ObservableCollection<NavigationNodeViewModel> Rows
        {
            get
            {
                return rows;
            }

            private set
            {
                SetProperty(ref rows, value);
            }
        }

        /// <summary>
        /// Key-to-node index shared by every registered tree. A duplicate key overwrites the
        /// earlier entry, so the last registered node wins.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, NavigationNodeViewModel> index = new System.Collections.Generic.Dictionary<string, NavigationNodeViewModel>();

        /// <summary>
        /// The toolkit generates SelectedKey from this field. Because of the attribute, each change
        /// also raises a change notification for Rows.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Rows))]
        private string selectedKey;

        /// <summary>
        /// Node highlighted by the last Select or folder rebuild. Select checks it to decide
        /// whether to raise ScrollToRequested.
        /// </summary>
        private NavigationNodeViewModel currentSelection;

        /// <summary>
        /// Set for the duration of Select's body, so property-change handlers that call back into
        /// Select return at once instead of nesting.
        /// </summary>
        private bool suppressSelectionEvent;

        private readonly System.Collections.Generic.List<uCoreServices.TreeView.ITreeNode> numberedNodes = new System.Collections.Generic.List<uCoreServices.TreeView.ITreeNode>();

        /// <summary>
        /// Builds the flat list in this order: albums header, then media types, shared albums and
        /// albums (each only when set), then the folders header, then the folder root's children.
        /// Example: with only albums and folders set and two top-level folders A and B, the list is
        /// header, albums, header, A, B.
        /// </summary>
        private void RebuildRows()
        {
            var rebuilt = new System.Collections.Generic.List<NavigationNodeViewModel> { AlbumsHeader };

            if (MediaTypesRoot != null)
            {
                rebuilt.Add(MediaTypesRoot);
            }

            if (SharedAlbumsRoot != null)
            {
                rebuilt.Add(SharedAlbumsRoot);
            }

            if (AlbumsRoot != null)
            {
                rebuilt.Add(AlbumsRoot);
            }

            rebuilt.Add(FoldersHeader);

            if (FoldersRoot != null)
            {
                // RebuildRows does not list the folders root itself. Its children sit directly
                // under the folders header.
                rebuilt.AddRange(FoldersRoot.Children);
            }

            // The collection is replaced only when the rows actually changed, so the view rebinds once.
            if (!System.Linq.Enumerable.SequenceEqual(rows, rebuilt))
            {
                Rows = new ObservableCollection<NavigationNodeViewModel>(rebuilt);
            }
        }

        /// <summary>Topmost ancestor of the node.</summary>
        public static NavigationNodeViewModel RootOf(NavigationNodeViewModel node)
        {
            // Walks Parent links up to a node with no parent. A node without a parent is its own
            // root.
            while (node.Parent != null)
            {
                node = node.Parent;
            }

            return node;
        }

        public bool IsInFolders(NavigationNodeViewModel node)
        {
            // Compares by reference with the current FoldersRoot, so nodes from a replaced folder
            // tree report false.
            return FoldersRoot != null && RootOf(node) == FoldersRoot;
        }

        public bool IsInAlbumsOrFolders(NavigationNodeViewModel node)
        {
            // Nodes under media types, shared albums or a static section fall outside both trees
            // and return false.
            return IsInFolders(node) || (AlbumsRoot != null && RootOf(node) == AlbumsRoot);
        }

        public NavigationNodeViewModel SelectedStaticSection
        {
            get
            {
                // Linear search by key. Returns null when nothing is selected or when the selected
                // key belongs to a node that is not a static section.
                return SelectedKey == null ? null : System.Linq.Enumerable.FirstOrDefault(StaticSections, e => e.Key == SelectedKey);
            }
        }

        public void RegisterNode(NavigationNodeViewModel node)
        {
            // Nodes with a null key are skipped, so they can never be found by key.
            if (node.Key != null)
            {
                index[node.Key] = node;
            }
        }

        public NavigationNodeViewModel FindByKey(string key)
        {
            // A null key returns null before reaching the Dictionary, which would throw on a null
            // key.
            return (key != null && index.TryGetValue(key, out var found)) ? found : null;
        }

        /// <summary>
        /// SetAlbumsRoot, SetMediaTypesRoot and SetSharedAlbumsRoot only add to the index. Entries
        /// from a tree they replace stay until the same key is registered again.
        /// </summary>
        public void SetAlbumsRoot(NavigationNodeViewModel root)
        {
            AlbumsRoot = root;
            registerSubtree(root);
            RebuildRows();
        }

        public void SetMediaTypesRoot(NavigationNodeViewModel root)
        {
            MediaTypesRoot = root;
            registerSubtree(root);
            RebuildRows();
        }

        public void SetSharedAlbumsRoot(NavigationNodeViewModel root)
        {
            SharedAlbumsRoot = root;
            registerSubtree(root);
            RebuildRows();
        }

        public void SetFoldersRoot(NavigationNodeViewModel root)
        {
            // Drop the previous folder tree's nodes from the key index before registering the new one.
            unregisterSubtree(FoldersRoot);
            FoldersRoot = root;
            registerSubtree(root);
            RebuildRows();
        }

        /// <summary>
        /// Recursive walk that removes this subtree's entries. A null node is a no-op, which covers
        /// the first call, when no folder tree exists yet.
        /// </summary>
        private void unregisterSubtree(NavigationNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            // Only drop the entry if it still points at this node — a new generation may already own the key.
            if (node.Key != null && index.TryGetValue(node.Key, out var existing) && existing == node)
            {
                index.Remove(node.Key);
            }

            foreach (var child in node.Children)
            {
                unregisterSubtree(child);
            }
        }

        /// <summary>
        /// Pre-order walk that registers the node, then each descendant. Under duplicate keys, the
        /// node registered later in the walk wins.
        /// </summary>
        private void registerSubtree(NavigationNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            RegisterNode(node);

            foreach (var child in node.Children)
            {
                registerSubtree(child);
            }
        }

        /// <summary>Scroll request raised by <see cref="Select"/> when the selection moves to a known node.</summary>
        public event System.Action<NavigationNodeViewModel> ScrollToRequested;

        /// <summary>Programmatic selection; syncs <see cref="SelectedKey"/>, which clears any other active selection (static or catalog).</summary>
        public void Select(string key)
        {
            // Nested calls from handlers during an ongoing Select are dropped, including any
            // attempt to select a different key.
            if (suppressSelectionEvent)
            {
                return;
            }

            // Captured before SelectedKey changes. Selecting the already-selected key still
            // re-applies IsSelected and expansion, but raises no scroll request.
            var changed = key != SelectedKey;

            suppressSelectionEvent = true;

            try
            {
                // The previous node is looked up by the old key, so a node that is no longer
                // indexed keeps its IsSelected flag.
                var previous = FindByKey(SelectedKey);

                if (previous != null)
                {
                    previous.IsSelected = false;
                }

                currentSelection = FindByKey(key);

                if (currentSelection != null)
                {
                    currentSelection.IsSelected = true;

                    // Expands every ancestor so the selected node can be reached in the tree.
                    for (var parent = currentSelection.Parent; parent != null; parent = parent.Parent)
                    {
                        parent.IsExpanded = true;
                    }
                }

                // Assigned last, so handlers of the SelectedKey change see the nodes already
                // updated. A key with no indexed node is still stored.
                SelectedKey = key;
            }
            finally
            {
                suppressSelectionEvent = false;
            }

            // Raised outside the guarded block, so a handler may call Select again. Example:
            // Select("x") from null with "x" indexed raises once; a second Select("x") does not.
            if (currentSelection != null && changed)
            {
                ScrollToRequested?.Invoke(currentSelection);
            }
        }

        public void ClearSelection()
        {
            // With a null key FindByKey finds nothing, so only the previous node is cleared and
            // SelectedKey becomes null.
            Select(null);
        }

        /// <summary>Applies an inline rename; returns the editing flag and the validation error.</summary>
        public System.Func<NavigationNodeViewModel, string, (bool success, string error)> RenameHandler { get; set; }

        /// <summary>
        /// Invoked at the end of each successful folders rebuild, both in-app and external.
        /// </summary>
        public System.Action FolderCoversRefreshHandler { get; set; }

        /// <summary>Raised when deletion of a node is requested.</summary>
        public event System.Action<NavigationNodeViewModel> DeleteRequested;

        public void RequestDelete(NavigationNodeViewModel node)
        {
            // With no subscriber nothing happens; this class does not remove the node itself.
            DeleteRequested?.Invoke(node);
        }

        public void BeginRename(NavigationNodeViewModel node)
        {
            // Ignoring a node already in edit mode keeps text the user has typed from being reset
            // to the display name.
            if (node == null || !node.CanRename || node.IsEditing)
            {
                return;
            }

            node.EditText = node.DisplayName;
            node.IsEditing = true;
        }

        public void CancelRename(NavigationNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            // Leaves EditText and RenameError unchanged.
            node.IsEditing = false;
        }

        public string CommitRename(NavigationNodeViewModel node)
        {
            if (node == null)
            {
                return null;
            }

            // With no RenameHandler the result is (false, null), which ends editing and clears any
            // earlier error.
            var (success, error) = RenameHandler?.Invoke(node, node.EditText) ?? (false, null);

            // The first tuple element is written straight to IsEditing. The error is both stored
            // for binding and returned to the caller.
            node.IsEditing = success;
            RenameError = error;
            return error;
        }

        [ObservableProperty]
        private string renameError;

        /// <summary>How to project the (nested or flat) virtual folder volume tree into view models.</summary>
        public System.Func<uStorage.VirtualFolderNode, NavigationNodeViewModel> FoldersProjector { get; set; }

        /// <summary>
        /// Generates FoldersBusy. Its change hook mirrors the value onto the folders header.
        /// </summary>
        [ObservableProperty]
        private bool foldersBusy;

        /// <summary>
        /// Holds the message of the current generation's failed rebuild. It is cleared whenever a
        /// rebuild starts.
        /// </summary>
        [ObservableProperty]
        private string foldersError;

        /// <summary>
        /// Generated partial hook, so every change of FoldersBusy, including the one from
        /// NotifyExternalFoldersRebuild, reaches the header.
        /// </summary>
        partial void OnFoldersBusyChanged(bool value)
        {
            FoldersHeader.IsBusy = value;
        }

        // Monotonic rebuild generation: a newer rebuild (nested toggled again, or a bulk move landing)
        // orphans all older ones, which then must neither publish their tree nor reset the busy /
        // error state the newer rebuild owns.
        private int rebuildGeneration;

        // Captured when a rebuild starts: whether the tree being rebuilt is nested.
        private bool nextRebuildNested = true;

        /// <summary>
        /// Uses whatever FoldersProjector holds at the time of the call.
        /// </summary>
        public System.Threading.Tasks.Task RebuildFolders(bool nested)
        {
            return RebuildFolders(nested, FoldersProjector);
        }

        /// <summary>For external rebuilds: bump the generation so a stale in-flight rebuild can't
        /// overwrite the newer tree, then project the rebuilt tree keeping expansion and selection.</summary>
        public void NotifyExternalFoldersRebuild()
        {
            NotifyExternalFoldersRebuild(FoldersProjector);
        }

        public async System.Threading.Tasks.Task RebuildFolders(bool nested, System.Func<uStorage.VirtualFolderNode, NavigationNodeViewModel> project)
        {
            // Each call takes a new generation number. From this point any earlier call still
            // awaiting compares unequal.
            var generation = ++rebuildGeneration;
            nextRebuildNested = nested;

            FoldersBusy = true;
            FoldersError = null;

            // Expansion and selection are captured by key before the await, because the nodes they
            // refer to are about to be replaced.
            var expanded = collectExpanded(FoldersRoot);
            var selected = SelectedKey;

            try
            {
                // Rebuilding the virtual folder tree (in the layout and sort chosen) and reading it
                // run off the UI thread. Everything after the await runs on the captured context,
                // so the view-model updates stay on the UI thread.
                var tree = await System.Threading.Tasks.Task.Run(() =>
                {
                    uStorage.DB.DBInstance.ExecCommand(new uStorage.Command.RebuildFoldersTree(true, nested));
                    return uStorage.DB.DBInstance.Executor.VirtualFolders;
                });

                // A stale rebuild returns here; the finally block still runs but leaves
                // FoldersBusy to the newer rebuild. Example: generation 3 starts, then 4. When 3
                // resumes, 3 != 4, so it discards its tree and busy stays true until 4 ends.
                if (generation != rebuildGeneration)
                {
                    return;
                }

                // The rebuilt tree is applied inside a write session that is disposed right after.
                using (var session = new uStorage.DBSessionWrite(uStorage.DB.DBInstance))
                {
                    uStorage.DB.DBInstance.Executor.Folders_ApplyRebuiltTree(tree);
                }

                // A tree that is not a VirtualFolderNode reaches the projector as null.
                var root = project(tree as uStorage.VirtualFolderNode);

                // Replaces the old folder tree's index entries before expansion is restored on the
                // new nodes.
                SetFoldersRoot(root);
                restoreExpanded(root, expanded);

                // The old selected key is looked up in the new index. A match is marked selected
                // directly, without Select, so SelectedKey is unchanged and no scroll request is
                // raised.
                var reselected = FindByKey(selected);

                if (reselected != null)
                {
                    reselected.IsSelected = true;
                    currentSelection = reselected;
                }

                // A selected key that no longer exists anywhere in the index moves selection to
                // the folder root. A key still held by an album node keeps the selection.
                if (selected != null && FindByKey(selected) == null)
                {
                    Select(NavigationNodeKey.Resolve(FoldersRoot.SourceNode));
                }

                FolderCoversRefreshHandler?.Invoke();
            }
            catch (System.Exception ex)
            {
                // Failures of a stale rebuild are dropped so they cannot overwrite the newer
                // rebuild's error state.
                if (generation == rebuildGeneration)
                {
                    FoldersError = ex.Message;
                }
            }
            finally
            {
                if (generation == rebuildGeneration)
                {
                    FoldersBusy = false;
                }
            }
        }

        public void NotifyExternalFoldersRebuild(System.Func<uStorage.VirtualFolderNode, NavigationNodeViewModel> project)
        {
            // Bumping the generation orphans any in-flight RebuildFolders. Busy is cleared at once
            // because that rebuild will no longer clear it.
            ++rebuildGeneration;
            FoldersBusy = false;

            var expanded = collectExpanded(FoldersRoot);
            var selected = SelectedKey;

            // The in-memory tree is already rebuilt; project it fresh and carry the
            // tree state (expansion + selection) over onto the new nodes.
            var root = project(uStorage.DB.DBInstance.Executor.VirtualFolders as uStorage.VirtualFolderNode);
            SetFoldersRoot(root);
            restoreExpanded(root, expanded);

            // A surviving key is not re-marked as selected here. Only a vanished key triggers the
            // fallback to the folder root.
            if (selected != null && FindByKey(selected) == null)
            {
                Select(NavigationNodeKey.Resolve(FoldersRoot.SourceNode));
            }

            FolderCoversRefreshHandler?.Invoke();
        }

        /// <summary>
        /// Collects the keys of expanded nodes in a subtree. A null subtree yields an empty set.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> collectExpanded(NavigationNodeViewModel node)
        {
            var result = new System.Collections.Generic.HashSet<string>();
            collectExpanded(node, result);
            return result;
        }

        private static void collectExpanded(NavigationNodeViewModel node, System.Collections.Generic.HashSet<string> result)
        {
            if (node == null)
            {
                return;
            }

            // Expanded nodes without a key could not be matched later, so they are left out.
            if (node.IsExpanded && node.Key != null)
            {
                result.Add(node.Key);
            }

            foreach (var child in node.Children)
            {
                collectExpanded(child, result);
            }
        }

        /// <summary>
        /// Only ever sets IsExpanded to true. Nodes whose keys are absent keep the state the
        /// projector gave them.
        /// </summary>
        private static void restoreExpanded(NavigationNodeViewModel node, System.Collections.Generic.HashSet<string> expanded)
        {
            if (node == null)
            {
                return;
            }

            if (node.Key != null && expanded.Contains(node.Key))
            {
                node.IsExpanded = true;
            }

            foreach (var child in node.Children)
            {
                restoreExpanded(child, expanded);
            }
        }

        /// <summary>
        /// The keys come from a HashSet, so the list has no duplicates and no defined order.
        /// </summary>
        public System.Collections.Generic.List<string> GetExpandedFolderKeys()
        {
            return System.Linq.Enumerable.ToList(collectExpanded(FoldersRoot));
        }

        /// <summary>Expands the folders whose keys are given.</summary>
        public void RestoreExpandedFolderKeys(System.Collections.Generic.IEnumerable<string> keys)
        {
            // A null sequence becomes an empty set, which expands nothing.
            restoreExpanded(FoldersRoot, new System.Collections.Generic.HashSet<string>(keys ?? System.Linq.Enumerable.Empty<string>()));
        }

        /// <summary>Invoked when the logic layer asks the tree to refresh.</summary>
        public System.Action RefreshHandler { get; set; }

        uCoreServices.TreeView.ITreeNode ILibraryNavigation.DataSource
        {
            get
            {
                // Reports only the albums tree's source node, or null when no albums root is set.
                return AlbumsRoot?.SourceNode;
            }

            // The view owns its tree; assigning it back from the logic layer is intentionally inert.
            set
            {
            }
        }

        uCoreServices.TreeView.ITreeNode ILibraryNavigation.SelectedNode
        {
            get
            {
                // Null when nothing is selected or when the selected key has no indexed node.
                return FindByKey(SelectedKey)?.SourceNode;
            }
        }

        bool ILibraryNavigation.Show_Numbers
        {
            get
            {
                // Reads and writes the shared project setting directly; nothing is stored on this
                // view model.
                return uCoreServices.Settings.ProjectSettings.TreePanel.Show_Numbers;
            }

            set
            {
                uCoreServices.Settings.ProjectSettings.TreePanel.Show_Numbers = value;
            }
        }

        System.Collections.Generic.List<uCoreServices.TreeView.ITreeNode> ILibraryNavigation.Nodes_GraphicNumber
        {
            get
            {
                // The same list instance is returned on every call.
                return numberedNodes;
            }
        }

        void ILibraryNavigation.ExpandNode(uCoreServices.TreeView.ITreeNode node)
        {
            // Expand and collapse both resolve the node to a key. Nodes not in the index are
            // ignored.
            setExpanded(node, true);
        }

        void ILibraryNavigation.CollapseNode(uCoreServices.TreeView.ITreeNode node)
        {
            setExpanded(node, false);
        }

        private void setExpanded(uCoreServices.TreeView.ITreeNode node, bool expanded)
        {
            var view = FindByKey(NavigationNodeKey.Resolve(node));

            if (view != null)
            {
                view.IsExpanded = expanded;
            }
        }

        bool ILibraryNavigation.IsNodeVisible(uCoreServices.TreeView.ITreeNode node)
        {
            // Unknown nodes report false, as they do for IsNodeExpanded.
            return FindByKey(NavigationNodeKey.Resolve(node))?.IsVisible ?? false;
        }

        bool ILibraryNavigation.IsNodeExpanded(uCoreServices.TreeView.ITreeNode node)
        {
            return FindByKey(NavigationNodeKey.Resolve(node))?.IsExpanded ?? false;
        }

        System.Collections.Generic.List<uCoreServices.TreeView.ITreeNode> ILibraryNavigation.GetExpandedNodes()
        {
            var result = new System.Collections.Generic.List<uCoreServices.TreeView.ITreeNode>();
            // Covers only the folders tree, and returns source nodes rather than view models.
            collectExpanded(FoldersRoot, result);
            return result;
        }

        private static void collectExpanded(NavigationNodeViewModel node, System.Collections.Generic.List<uCoreServices.TreeView.ITreeNode> result)
        {
            if (node == null)
            {
                return;
            }

            if (node.IsExpanded && node.SourceNode != null)
            {
                result.Add(node.SourceNode);
            }

            foreach (var child in node.Children)
            {
                collectExpanded(child, result);
            }
        }

        void ILibraryNavigation.RefreshDataSource()
        {
            // RefreshDataSource and Refresh both just invoke RefreshHandler; with no handler set
            // they do nothing.
            RefreshHandler?.Invoke();
        }

        void ILibraryNavigation.Refresh()
        {
            RefreshHandler?.Invoke();
        }

        void ILibraryNavigation.Selection_Clear()
        {
            Select(null);
        }

        void ILibraryNavigation.Selection_SetByNode(uCoreServices.TreeView.ITreeNode node)
        {
            // The resolved key is passed on even when no node holds it, so SelectedKey can name a
            // node that is not shown.
            Select(NavigationNodeKey.Resolve(node));
        }

        void ILibraryNavigation.Selection_SetByTag(object tag)
        {
            // Accepts either a tree node or a Node_Base, in which case its TreeNode is used. Other
            // tags are ignored.
            var node = tag as uCoreServices.TreeView.ITreeNode ?? (tag as uCoreServices.TreeView.Node_Base)?.TreeNode;

            if (node != null)
            {
                var key = NavigationNodeKey.Resolve(node);

                // Unlike Selection_SetByNode, only keys present in the index are selected.
                if (FindByKey(key) != null)
                {
                    Select(key);
                }
            }
        }

        void ILibraryNavigation.Set_NewElement(uCoreServices.TreeView.ITreeNode node)
        {
            var view = FindByKey(NavigationNodeKey.Resolve(node));

            if (view == null)
            {
                return;
            }

            // Selects first, then sets IsNew, and only for nodes already in the index.
            Select(view.Key);
            view.IsNew = true;
        }

        void ILibraryNavigation.RenameNode(uCoreServices.TreeView.ITreeNode node)
        {
            // For unknown nodes BeginRename receives null and does nothing.
            BeginRename(FindByKey(NavigationNodeKey.Resolve(node)));
        }

        void ILibraryNavigation.CompleteRename()
        {
            // Searches albums, then folders, then each static section, and commits the first
            // editing node found. The media types and shared albums trees are not searched here.
            var editing = (FindEditingNode(AlbumsRoot)
                ?? FindEditingNode(FoldersRoot)
                ?? System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Select(StaticSections, FindEditingNode), e => e != null));

            if (editing != null)
            {
                CommitRename(editing);
            }
        }

        /// <summary>
        /// Pre-order depth-first search: a node in edit mode is returned before any of its
        /// descendants, and siblings are checked in order.
        /// </summary>
        internal static NavigationNodeViewModel FindEditingNode(NavigationNodeViewModel node)
        {
            if (node == null)
            {
                return null;
            }

            if (node.IsEditing)
            {
                return node;
            }

            return System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Select(node.Children, FindEditingNode), e => e != null);
        }

        void ILibraryNavigation.SetRotation(object node, bool applyRotation)
        {
            // Objects that are not ITreeNode are ignored. For indexed nodes, IsBusy mirrors
            // applyRotation.
            var view = node as uCoreServices.TreeView.ITreeNode != null ? FindByKey(NavigationNodeKey.Resolve(node as uCoreServices.TreeView.ITreeNode)) : null;

            if (view != null)
            {
                view.IsBusy = applyRotation;
            }
        }

        /// <summary>
        /// Accepts the value and does nothing with it.
        /// </summary>
        void ILibraryNavigation.SetFontMagnification(int value)
        {
        }

        /// <summary>
        /// Subscriptions to these interface events are accepted and discarded, so handlers attached
        /// through ILibraryNavigation are never called.
        /// </summary>
        event System.EventHandler ILibraryNavigation.OnAddButtonClick
        {
            add
            {
            }

            remove
            {
            }
        }

        event System.EventHandler ILibraryNavigation.OnFoldersLayoutChange
        {
            add
            {
            }

            remove
            {
            }
        }

        event System.EventHandler<int> ILibraryNavigation.OnAddItemButtonClick
        {
            add
            {
            }

            remove
            {
            }
        }

        event NodeMouseClick ILibraryNavigation.OnNodeMouseClick
        {
            add
            {
            }

            remove
            {
            }
        }

        event NodeContextMenu ILibraryNavigation.OnContextMenuRequested
        {
            add
            {
            }

            remove
            {
            }
        }

        event RenameNodeRequested ILibraryNavigation.OnRenameNodeRequested
        {
            add
            {
            }

            remove
            {
            }
        }

        event RenameNodeIsAvailable ILibraryNavigation.OnRenameNodeIsAvailable
        {
            add
            {
            }

            remove
            {
            }
        }

        /// <summary>
        /// Like the events above, adding or removing a handler here has no effect.
        /// </summary>
        event DeleteNodeRequested ILibraryNavigation.OnDeleteNodeRequested
        {
            add
            {
            }

            remove
            {
            }
        }
    }
}
