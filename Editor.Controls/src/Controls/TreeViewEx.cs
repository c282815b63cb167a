/*
 * Keeps a TreeView's selected item in step with an attached property in both directions.
 * TreeViewEx stores in its Tag the item container that last raised a Selected or Unselected event.
 * TreeViewExtensions adds an attached SelectedItem property: setting it finds the matching
 * TreeViewItem and selects or deselects it, expanding collapsed nodes when the search has to
 * descend. The tree's own SelectedItemChanged then writes the new selection back into the
 * property.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Calretec.Controls
{
    public class TreeViewEx : TreeView
    {
        public TreeViewEx() : base()
        {
            // Selected and Unselected bubble up from every TreeViewItem, so one handler on the
            // tree sees them all.
            AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(OnItemSelected));
            AddHandler(TreeViewItem.UnselectedEvent, new RoutedEventHandler(OnItemUnselected));
            SelectedItemChanged += OnSelectedItemChanged;
        }

        void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        private static void OnItemSelected(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            // sender is the tree the handler is attached to, and OriginalSource is the container
            // that raised the event; the attached SelectedItem callback reads this Tag to deselect
            // without a search.
            element.Tag = e.OriginalSource;
        }

        private static void OnItemUnselected(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.Tag = e.OriginalSource;
        }

    }

    public class TreeViewExtensions
    {
        /// <summary>
        /// The default is a fresh object rather than null, so a first assignment of null still
        /// differs from the default and runs the callback.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.RegisterAttached(
            "SelectedItem", typeof(Object), typeof(TreeViewExtensions), new PropertyMetadata(new Object(),
            (d, e) =>
            {
                // Handle attached property changed.
                var treeView = d as TreeView;
                if (treeView == null)
                {
                    return;
                }

                // Add a handler for the SelectedItemChanged event.
                treeView.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
                // Removing before adding keeps a single subscription however often the property
                // changes, and it makes later user selections flow back into the property.
                treeView.SelectedItemChanged += OnTreeViewSelectedItemChanged;

                // Try to set the selected item.
                if (e.NewValue == null)
                {
                    if (e.OldValue == null)
                    {
                        return;
                    }
                    // Deselection first tries the container cached in Tag by TreeViewEx, then a
                    // top-level container, then a full search.
                    var treeViewItem = treeView.Tag as TreeViewItem;
                    if (treeViewItem != null)
                    {
                        treeViewItem.IsSelected = false;
                        return;
                    }
                    treeViewItem = treeView.ItemContainerGenerator.ContainerFromItem(e.OldValue) as TreeViewItem;
                    if (treeViewItem != null)
                    {
                        treeViewItem.IsSelected = false;
                        return;
                    }
                    for (int ii = 0; ii < treeView.Items.Count; ii++)
                    {
                        Select(e.OldValue, treeView.ItemContainerGenerator.ContainerFromIndex(ii) as TreeViewItem, false);
                    }
                    return;
                }

                // Search for the item to select, starting out by only searching at depth 0 which means only searching the
                // direct children of the TreeView.
                var childTreeViewItem = treeView.ItemContainerGenerator.ContainerFromItem(e.NewValue) as TreeViewItem;
                // A top-level item is found without expanding anything.
                if (childTreeViewItem != null)
                {
                    childTreeViewItem.IsSelected = true;
                    return;
                }

                // Search for the item to select.
                for (int ii = 0; ii < treeView.Items.Count; ii++)
                {
                    // Every root is searched, even after a match.
                    Select(e.NewValue, treeView.ItemContainerGenerator.ContainerFromIndex(ii) as TreeViewItem, true);
                }
            }
        ));

        public static Object GetSelectedItem(DependencyObject obj)
        {
            return obj.GetValue(SelectedItemProperty);
        }

        public static void SetSelectedItem(DependencyObject obj, Object value)
        {
            obj.SetValue(SelectedItemProperty, value);
        }

        private static void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SetSelectedItem(sender as TreeView, e.NewValue);
        }

        /// <summary>
        /// Depth-first search below treeViewItem that sets IsSelected to select on each container
        /// holding item, and returns whether any was found.
        /// </summary>
        private static bool Select(object item, TreeViewItem treeViewItem, bool select)
        {
            if (treeViewItem == null)
            {
                return false;
            }

            bool wasExpanded = false;

            if (!treeViewItem.IsExpanded)
            {
                treeViewItem.IsExpanded = true;
                // Containers for children exist only once the node is expanded and laid out, so a
                // collapsed node is opened before looking inside it.
                treeViewItem.UpdateLayout();
                wasExpanded = true;
            }

            // See if the item is a child of this node.
            var selectedTreeViewItem = treeViewItem.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (selectedTreeViewItem != null)
            {
                // Returning here leaves this node expanded, so the direct parent of a match stays
                // open; nodes opened only to search deeper are collapsed again below.
                selectedTreeViewItem.IsSelected = select;
                return true;
            }


            bool itemFound = false;

            // Search this nodes children for the item to select.
            for (int ii = 0; ii < treeViewItem.Items.Count; ii++)
            {
                TreeViewItem treeViewSubItem = treeViewItem.ItemContainerGenerator.ContainerFromIndex(ii) as TreeViewItem;

                if (Select(item, treeViewSubItem, select))
                {
                    itemFound = true;
                }
            }

            if (wasExpanded)
            {
                treeViewItem.IsExpanded = false;
                treeViewItem.UpdateLayout();
            }

            return itemFound;
        }
    }
}
