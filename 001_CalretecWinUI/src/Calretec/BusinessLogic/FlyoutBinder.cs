using Microsoft.UI.Xaml.Controls;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// Keeps the program's context-menu flyouts by name, so the menu description can reach them,
    /// and gives untitled tagged items their tag as caption.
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
            foreach (MenuFlyoutItem item in flyout.Items.OfType<MenuFlyoutItem>())
            {
                if (string.IsNullOrEmpty(item.Text) && item.Tag is string tag)
                {
                    item.Text = tag.Replace('_', ' ');
                }
            }
        }

        /// <summary>
        /// Binds a flyout under a hidden key: kept like any named flyout, its tagged items get their
        /// caption (the menu then carries its actions by their tags).
        /// </summary>
        public static void axd(MenuFlyout flyout, string key) => Bind(flyout, key);
    }
}
