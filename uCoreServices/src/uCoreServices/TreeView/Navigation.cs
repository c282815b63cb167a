/*
 * Declares the contracts of the sidebar tree: a base node known only by its name, a view that
 * supplies header texts, delegate types for node events, and ILibraryNavigation.
 * ILibraryNavigation covers the data source, selection, expansion, renaming, display options and
 * the events a host subscribes to.
 */
using System;
using System.Collections.Generic;

namespace uCoreServices.TreeView
{
    /// <summary>A fixed node of the sidebar tree, known by its name.</summary>
    public abstract class TreeNodeBase : ITreeNode
    {
        /// <summary>
        /// Auto-property with no initializer, so a node's Name is null until something assigns it.
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>The sidebar tree view: its header texts.</summary>
    public interface ITreeView
    {
        string GetHeaderText();
        string GetAlbumsHeaderText();
    }

    public delegate void NodeMouseClick(ITreeNode node);
    public delegate void NodeContextMenu(ITreeNode node);
    public delegate void RenameNodeRequested(ITreeNode node, string newName);
    /// <summary>
    /// Unlike the other node delegates it returns a value; when several handlers are attached,
    /// raising the event yields only the last handler's result.
    /// </summary>
    public delegate bool RenameNodeIsAvailable(ITreeNode node);
    public delegate void DeleteNodeRequested(ITreeNode node);

    /// <summary>The library navigation tree: its nodes, selection, expansion, renaming and events.</summary>
    public interface ILibraryNavigation
    {
        ITreeNode DataSource { get; set; }
        ITreeNode SelectedNode { get; }
        bool Show_Numbers { get; set; }
        List<ITreeNode> Nodes_GraphicNumber { get; }

        void ExpandNode(ITreeNode node);
        void CollapseNode(ITreeNode node);
        bool IsNodeVisible(ITreeNode node);
        bool IsNodeExpanded(ITreeNode node);
        List<ITreeNode> GetExpandedNodes();
        void RefreshDataSource();
        void Refresh();
        void Selection_Clear();
        void Selection_SetByNode(ITreeNode node);
        void Selection_SetByTag(object tag);
        void Set_NewElement(ITreeNode node);
        void RenameNode(ITreeNode node);
        void CompleteRename();
        void SetRotation(object node, bool applyRotation);
        void SetFontMagnification(int value);

        event EventHandler OnAddButtonClick;
        event EventHandler OnFoldersLayoutChange;
        /// <summary>
        /// Carries an int with the click, unlike the two plain EventHandler events above it.
        /// </summary>
        event EventHandler<int> OnAddItemButtonClick;
        event NodeMouseClick OnNodeMouseClick;
        event NodeContextMenu OnContextMenuRequested;
        event RenameNodeRequested OnRenameNodeRequested;
        event RenameNodeIsAvailable OnRenameNodeIsAvailable;
        event DeleteNodeRequested OnDeleteNodeRequested;
    }
}
