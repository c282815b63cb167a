/*
 * A user control that edits a description held by an InfoPanelViewModel by switching among the
 * NoField, ViewView and EditView visual states. Init must run before any handler, since every
 * handler reads ViewModel. Taps open EditView with the editor either blank or prefilled. Save
 * hands the editor text to ApplyDescription. Cancel or the accelerator returns to NoField when the
 * description is null or empty, otherwise to ViewView.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Calretec.WinUI.Controls;
using Calretec.WinUI.ViewModels;
using System;

namespace Calretec.WinUI.InfoPanel
{
    public sealed partial class DescriptionPad : UserControl
    {
        public DescriptionPad()
        {
            this.InitializeComponent();
		}

		public InfoPanelViewModel ViewModel { get; private set; }

		private string Ok = ResourceStrings.Buttons.Ok;
		private string Cancel = ResourceStrings.Buttons.Cancel;

        
        public void Init(InfoPanelViewModel model)
        {
            // DataContext is set to the same object so XAML bindings and these handlers share one
            // view model.
            ViewModel = model;
            DataContext= ViewModel;
        }



        private void OnLabelTapped(object sender, TappedRoutedEventArgs e)
        {
            // Editing here starts from a blank editor, not the current description.
            DescriptionEditor.Text = String.Empty;
            VisualStateManager.GoToState(this, nameof(EditView), true);
            DescriptionEditor.Focus(FocusState.Programmatic);
		}
        
        private void OnPlaceholderTapped(object sender, TappedRoutedEventArgs e)
        {
            // Prefills the editor with the current description so it can be revised.
            DescriptionEditor.Text = ViewModel.DescriptionText;
            VisualStateManager.GoToState(this, nameof(EditView), true);
            DescriptionEditor.Focus(FocusState.Programmatic);
        }

        private void OnAcceleratorInvoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
        {
            // Marking the event handled keeps the key press from reaching other handlers.
            args.Handled = true;
			VisualStateManager.GoToState(this, String.IsNullOrEmpty(ViewModel.DescriptionText) ? nameof(NoField) : nameof(ViewView), true);
		}


        private void OnSaveTapped(object sender, TappedRoutedEventArgs e)
        {
            ViewModel.ApplyDescription(DescriptionEditor.Text);
            // Clearing after handing over the text leaves the editor blank for the next edit.
            DescriptionEditor.Text = String.Empty;
		}

        private void OnCancelTapped(object sender, TappedRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, String.IsNullOrEmpty(ViewModel.DescriptionText) ? nameof(NoField) : nameof(ViewView), true);
		}
        
    }
}
