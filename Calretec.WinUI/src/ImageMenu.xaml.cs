/*
 * Context menu for a photo: the constructor hooks the XAML-declared flyout items to one click
 * handler. On the first Show, entries from the thumbs menu description are added. Each click
 * publishes the item's Tag as a MenuExecuteAction through the shared message bus.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.BusinessLogic;

namespace Calretec.WinUI;

public sealed partial class ImageMenu : UserControl, IContextMenu
{
    public object MenuFlyout => this.ContextMenuFlyout;

    public ImageMenu()
    {
        this.InitializeComponent();
        WireCustomFlyoutItems();
        FlyoutBinder.Bind(this.ContextMenuFlyout, "ImageMenu");
    }

    public void Show(object targetElement, object point)
    {
        // Entries are added only while the flyout has no top-level MenuFlyoutItem, so later calls
        // to Show reuse them instead of adding duplicates.
        if (!this.ContextMenuFlyout.Items.OfType<MenuFlyoutItem>().Any())
        {
            // The menu-bar items the photo's menu reuses (found by MainMenu.Translate): their caption and action.
            foreach (KeyValuePair<string, ContextMenuDesc> entry in MenuDescription.ThumbsMenu.Where(e => e.Value.XamlMenuItem != null))
            {
                var item = new MenuFlyoutItem { Text = entry.Value.XamlMenuItem.Text, Tag = entry.Key };
                // Added items get the same handler as the XAML ones, so both kinds report their
                // Tag the same way.
                item.Click += DebugMenu_Click;
                this.ContextMenuFlyout.Items.Add(item);
            }
        }
        // The target must be a FrameworkElement and the point a Windows.Foundation.Point, or the
        // cast throws.
        this.ContextMenuFlyout.ShowAt((FrameworkElement)targetElement, (Windows.Foundation.Point)point);
    }

    private void DebugMenu_Click(object sender, RoutedEventArgs e)
    {
        // An item whose Tag is missing or not a string publishes nothing.
        string? menuCommand = (sender as MenuFlyoutItem)?.Tag as string;
        if (menuCommand != null)
        {
            Messages.Instance.Publish(new MenuExecuteAction(menuCommand));
        }
    }

    private void WireCustomFlyoutItems()
    {
        if (this.ContextMenuFlyout == null)
        {
            return;
        }

        // Only items present when the constructor runs are wired here; items added later in Show
        // attach their own handler.
        foreach (MenuFlyoutItemBase item in this.ContextMenuFlyout.Items)
        {
            switch (item)
            {
                case MenuFlyoutItem command when command.Tag != null:
                    command.Click += DebugMenu_Click;
                    break;
                // Only one level of submenu is searched, so deeper nested items stay unwired.
                case MenuFlyoutSubItem submenu:
                    foreach (MenuFlyoutItemBase subItem in submenu.Items)
                    {
                        if (subItem is MenuFlyoutItem subCommand && subCommand.Tag != null)
                        {
                            subCommand.Click += DebugMenu_Click;
                        }
                    }
                    break;
            }
        }
    }
}
