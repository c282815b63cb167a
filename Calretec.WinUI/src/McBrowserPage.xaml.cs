/*
 * Page bound to McBrowserPageViewModel, handing the injected view model to its base.
 */
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI;

public sealed partial class McBrowserPage : McBrowserPageProxy
{
    public McBrowserPage(McBrowserPageViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
