/*
 * Binds BaseControl to McBrowserPageViewModel; the parameterless constructor passes a null view
 * model.
 */
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI;

public class McBrowserPageProxy : BaseControl<McBrowserPageViewModel>
{
    public McBrowserPageProxy() : base(null)
    {
    }

    public McBrowserPageProxy(McBrowserPageViewModel viewModel) : base(viewModel)
    {
    }
}
