using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.BusinessLogic;

namespace Calretec.WinUI
{
    /// <summary>A view that draws the thumbnails of a state.</summary>
    public interface IThumbnailsView
    {
    }

    /// <summary>A context menu a view shows at a point.</summary>
    public interface IContextMenu
    {
        object MenuFlyout { get; }

        void Show(object targetElement, object point);
    }

    /// <summary>
    /// The context menu of the thumbnails grid: a flyout whose tagged items publish their Tag as
    /// a menu action (like the image menu).
    /// </summary>
    public sealed class ContextMenu : UserControl, IContextMenu
    {
        private readonly MenuFlyout flyout = new MenuFlyout();

        public ContextMenu()
        {
            FlyoutBinder.Bind(this.flyout, "ThumbsMenu");
        }

        public object MenuFlyout => this.flyout;

        public void Show(object targetElement, object point)
        {
            if (this.flyout.Items.Count == 0)
            {
                // The menu-bar items this menu reuses (found by MainMenu.Translate): their caption and action.
                foreach (KeyValuePair<string, ContextMenuDesc> entry in MenuDescription.ThumbsMenu.Where(e => e.Value.XamlMenuItem != null))
                {
                    this.flyout.Items.Add(new MenuFlyoutItem { Text = entry.Value.XamlMenuItem.Text, Tag = entry.Key });
                }
            }
            foreach (MenuFlyoutItem item in this.flyout.Items.OfType<MenuFlyoutItem>())
            {
                item.Click -= Item_Click;
                item.Click += Item_Click;
            }
            this.flyout.ShowAt((FrameworkElement)targetElement, (Windows.Foundation.Point)point);
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as MenuFlyoutItem)?.Tag is string action)
            {
                Messages.Instance.Publish(new MenuExecuteAction(action));
            }
        }
    }
}

namespace Calretec.ViewModels
{
    /// <summary>What the thumbnails grid shows: the items, or the faces to confirm.</summary>
    public enum ThumbViewMode
    {
        Thumbnails,
        Faces,
    }

    /// <summary>How faces are picked while confirming them.</summary>
    public enum FacesSelectionMode
    {
        None,
        Confirm,
        Reject,
    }
}
