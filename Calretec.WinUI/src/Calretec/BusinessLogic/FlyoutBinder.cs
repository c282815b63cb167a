using Microsoft.UI.Xaml.Controls;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// Keeps the program's context-menu flyouts by name, so the menu description can reach them.
    /// </summary>
    public static class FlyoutBinder
    {
        public static Dictionary<string, MenuFlyout> Flyouts { get; } = new Dictionary<string, MenuFlyout>();

        public static void Bind(MenuFlyout flyout, string name)
        {
            if (flyout == null || name == null)
            {
                return;
            }
            Flyouts[name] = flyout;
        }

        /// <summary>
        /// Binds a tree's flyout under a hidden key: kept like any named flyout, and its items, which
        /// carry their actions by their tags, get their captions by tag from MenuDescription.TreeMenu.
        /// </summary>
        public static void BindTreeMenu(MenuFlyout flyout, string key)
        {
            Bind(flyout, key);
            foreach (MenuFlyoutItem item in flyout.Items.OfType<MenuFlyoutItem>())
            {
                if (item.Tag is string tag && MenuDescription.TreeMenu.TryGetValue(tag, out string caption))
                {
                    item.Text = caption;
                }
            }
        }
    }
}
