using Microsoft.UI.Xaml.Controls;

namespace Calretec.BusinessLogic
{
    /// <summary>A context menu entry: the menu-bar item that carries the same command, once the menu is translated.</summary>
    public class ContextMenuDesc
    {
        public MenuFlyoutItem XamlMenuItem { get; set; }
    }
}
