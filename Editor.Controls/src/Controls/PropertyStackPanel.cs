/*
 * A StackPanelEx that sets Spacing to 5 on construction; callers may still change it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class PropertyStackPanel : StackPanelEx
    {
        public PropertyStackPanel()
        {
            Spacing = 5;
        }
    }
}
