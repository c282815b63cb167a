using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Calretec.Controls
{
    /// <summary>
    /// A button that opens its ContextMenu below itself when clicked.
    /// </summary>
    public class DropDownButton : Button
    {
        protected override void OnClick()
        {
            base.OnClick();
            ContextMenu menu = this.ContextMenu;
            if (menu == null)
                return;
            menu.PlacementTarget = this;
            menu.Placement = PlacementMode.Bottom;
            menu.IsOpen = true;
        }
    }
}
