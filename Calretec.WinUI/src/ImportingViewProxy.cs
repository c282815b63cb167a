/*
 * Fixes BaseControl's view-model type to ImportingViewModel so ImportingView can derive from it.
 */
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI
{
    public class ImportingViewProxy : BaseControl<ImportingViewModel>
    {
        public ImportingViewProxy():base(null) { }
        public ImportingViewProxy(ImportingViewModel m) : base(m) { }
    }
}
