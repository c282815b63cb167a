/*
 * Code-behind for a user control whose only logic is loading its XAML layout in the constructor.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Calretec.BusinessLogic;
using Calretec.WinUI;

namespace Calretec.WinUI;

public sealed partial class NewsPanel : UserControl
{
    public NewsPanel()
    {
        InitializeComponent();
    }
}
