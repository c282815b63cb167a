/*
 * Creates its own view model when constructed, makes it the data context for bindings, and gives
 * it a reference back to this control.
 */
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Calretec.BusinessLogic;
using Calretec.WinUI.Dialogs;
using Calretec.WinUI.ViewModels;
using Windows.Storage.Pickers;

namespace Calretec.WinUI;

public sealed partial class FaceConfirmation : UserControl
{
    private readonly FaceConfirmationViewModel _viewModel = new();

    public FaceConfirmation()
    {
        InitializeComponent();
        DataContext = ViewModel;
        // The view model gets this control only after InitializeComponent has run.
        ViewModel.View = this;
    }

    public FaceConfirmationViewModel ViewModel { get => _viewModel; }
}
