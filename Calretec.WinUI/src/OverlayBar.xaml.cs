/*
 * Creates its own view model at construction, sets it as the data context once the XAML is loaded,
 * and gives the view model a reference back to this control.
 */
using Calretec.BusinessLogic;
using Calretec.WinUI.ViewModels;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media.Imaging;

namespace Calretec.WinUI;

public sealed partial class OverlayBar : UserControl
{
    public OverlayBarViewModel ViewModel { get; } = new();

    public OverlayBar()
    {
        this.InitializeComponent();
        DataContext = ViewModel;
        ViewModel.View = this;
    }

}
