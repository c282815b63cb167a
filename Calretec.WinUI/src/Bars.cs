/*
 * Builds the thumbnail bar entirely in code: nested rows whose visibility and state are bound to
 * ButtonsBarViewModel, with commands and captions taken from it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI
{
    /// <summary>
    /// The bar under the thumbnails: Empty trash, Close safe, Add/Open/Close safe, and the
    /// progress, Cancel and Retry of a web album upload.
    /// </summary>
    public sealed class ButtonsBar : UserControl
    {
        public ButtonsBar()
        {
            // The ViewModel initializer has already run here, so the instance exists and becomes
            // the DataContext that every binding below resolves against.
            DataContext = ViewModel;
            ViewModel.View = this;
            var vm = ViewModel;
            // The outer panel hides every row at once through BarVisibility, whatever the rows'
            // own visibility.
            var panel = new StackPanel().Bind(VisibilityProperty, nameof(vm.BarVisibility));
            // Captions are plain strings read once at construction, not bound, so changing a label
            // field later does not change the button.
            panel.Children.Add(BarBuilder.Row(BarBuilder.Button(vm.emptyTrashLabel, vm.CommandTrashCan))
                .Bind(VisibilityProperty, nameof(vm.TrashcanBarVisibility)));
            panel.Children.Add(BarBuilder.Row(BarBuilder.Button(vm.closeSafeLabel, vm.CommandSafebox))
                .Bind(VisibilityProperty, nameof(vm.SafeboxBarVisibility)));
            // Only the close button's IsEnabled is bound, so it can be greyed out while the add
            // and open buttons stay usable.
            panel.Children.Add(BarBuilder.Row(
                    BarBuilder.Button(vm.addSafeLabel, vm.CommandProtectedAddSafe),
                    BarBuilder.Button(vm.openSafeLabel, vm.CommandProtectedOpen),
                    BarBuilder.Button(vm.closeProtectedLabel, vm.CommandProtectedClose).Bind(IsEnabledProperty, nameof(vm.CloseSafeButtonEnabled)))
                .Bind(VisibilityProperty, nameof(vm.ProtectedBarVisibility)));

            // Kept as a property so code outside the bar can reach the progress bar; its
            // visibility is bound apart from the upload row that holds it.
            UploadProgressBar = new ProgressBar { Width = 240, VerticalAlignment = VerticalAlignment.Center }
                .Bind(ProgressBar.ValueProperty, nameof(vm.WebProgress))
                .Bind(VisibilityProperty, nameof(vm.WebProgressbarVisibility));
            var upload = BarBuilder.Row(
                    new TextBlock { VerticalAlignment = VerticalAlignment.Center }.Bind(TextBlock.TextProperty, nameof(vm.WebStatusLabelText)),
                    UploadProgressBar,
                    BarBuilder.Button(vm.cancelUploadLabel, vm.CommandWebCancel).Bind(VisibilityProperty, nameof(vm.WebCancelUploadButtonVisibility)))
                .Bind(VisibilityProperty, nameof(vm.WebUploadPanelVisibility));
            var retry = BarBuilder.Row(BarBuilder.Button(vm.retryUploadLabel, vm.CommandWebRetry))
                .Bind(VisibilityProperty, nameof(vm.WebRetryPanelVisibility));
            // The web panel stacks the upload and retry rows, each shown on its own, and
            // WebalbumsBarVisibility hides both together.
            var web = new StackPanel().Bind(VisibilityProperty, nameof(vm.WebalbumsBarVisibility));
            web.Children.Add(upload);
            web.Children.Add(retry);
            panel.Children.Add(web);
            Content = panel;
        }

        /// <summary>
        /// The initializer runs before the constructor body, which is why the constructor can use
        /// ViewModel and UploadProgressBar can be set from it.
        /// </summary>
        public ButtonsBarViewModel ViewModel { get; } = new();

        public ProgressBar UploadProgressBar { get; }
    }
}
