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
        /// Binds a flyout under a hidden key: kept like any named flyout (its items carry their actions
        /// by their tags; their captions are the program's hidden strings, not given here).
        /// </summary>
        public static void axd(MenuFlyout flyout, string key) => Bind(flyout, key);
    }
}
