/*
 * Declares the import browser page, which receives its view model through a non-generic proxy
 * class derived from BaseControl.
 */
using Windows.Foundation.Collections;
using Calretec.WinUI.ViewModels;
using ImportBrowser = Calretec.WinUI.ImportBrowser;
using uCoreServices.FAL;

#nullable enable
#pragma warning disable 612, 618, CS9195, CS1591
namespace Calretec.WinUI;

public sealed partial class ImportBrowserPage : ImportBrowserPageProxy
{
    public ImportBrowserPage(ImportBrowserPageViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }
}

public class ImportBrowserPageProxy : BaseControl<ImportBrowserPageViewModel>
{
    /// <summary>
    /// Passes a null view model to the base. The page itself uses the constructor that takes a view
    /// model.
    /// </summary>
    public ImportBrowserPageProxy() : base(null!)
    {
    }

    public ImportBrowserPageProxy(ImportBrowserPageViewModel viewModel)
        : base(viewModel)
    {
    }
}
