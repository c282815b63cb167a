/*
 * Gives DuplicatesPage a non-generic base built on BaseControl<DuplicatesViewModel>, so the page
 * can be created with a view model or with none.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Calretec.WinUI.Dialogs;
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI;

public class DuplicatesPageProxy : BaseControl<DuplicatesViewModel>
{
    public DuplicatesPageProxy(DuplicatesViewModel dataContext) : base(dataContext)
    {
    }

    /// <summary>
    /// Passes null, so a page built this way starts without a view model.
    /// </summary>
    public DuplicatesPageProxy() : base(null) { }
}

public sealed partial class DuplicatesPage : DuplicatesPageProxy
{
    public DuplicatesPage()
    {
        InitializeComponent();
    }

    public DuplicatesPage(DuplicatesViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
