/*
 * Shows and edits one picture's file details, its rating and its caption inside the info panel.
 * Init must run before any handler or Show, because every one of them reads ViewModel. Show copies
 * the view model's values into the named controls, and the tap and accelerator handlers send edits
 * back through ApplyCaption and ApplyRating. The caption area moves between the edit, hide and
 * display visual states, and the hide or display choice depends on whether Model.Caption is empty.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI.InfoPanel
{
    public sealed partial class FilePad : UserControl
    {
        #region private fields
        private string _insertMessage = ResourceStrings.Buttons.Ok;
        private string _panelMessage = ResourceStrings.Buttons.Cancel;
        #endregion

        #region constructor
        public FilePad()
        {
            InitializeComponent();
        }
        #endregion

        #region public properties
        /// <summary>
        /// Stays null until Init is called.
        /// </summary>
        public InfoPanelViewModel ViewModel { get; private set; }
        #endregion

        #region public method
        /// <summary>
        /// The view model also becomes the DataContext, so XAML bindings in this control resolve
        /// against the shared panel view model.
        /// </summary>
        public void Init(InfoPanelViewModel m)
        {
            ViewModel = m;
            DataContext = ViewModel;
        }
        #endregion

        #region private events
        #region internal methods
        /// <summary>
        /// Empties the edit box and switches to EditState, then focuses the box so the user can
        /// type right away.
        /// </summary>
        internal void OnClearCaptionTapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            _captionEdit.Text = String.Empty;
            VisualStateManager.GoToState(this, "EditState", true);
            _captionEdit.Focus(FocusState.Programmatic);
        }
        
        internal void OnRestoreCaptionTapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Puts the caption stored in the model back into the edit box, which drops any unsaved
            // typing.
            _captionEdit.Text = ViewModel.Model.Caption;
            VisualStateManager.GoToState(this, "EditState", true);
            _captionEdit.Focus(FocusState.Programmatic);
        }
        
        internal void OnSaveTapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // The text is applied first and the box cleared after, so the cleared box does not
            // overwrite the caption just saved.
            ViewModel.ApplyCaption(_captionEdit.Text);
            _captionEdit.Text = string.Empty;
        }

        internal void OnStateTapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Model.Caption decides the state: null or "" gives CaptionHideState, and text such as
            // "Beach" gives CaptionDisplayState.
            VisualStateManager.GoToState(this, string.IsNullOrEmpty(ViewModel.Model.Caption) 
                ? "CaptionHideState" : "CaptionDisplayState", true);
        }
        internal void OnKeyboardAcceleratorInvoked(Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs e)
        {
            // Marking the accelerator handled stops other handlers from processing the same key
            // press.
            e.Handled = true;
            VisualStateManager.GoToState(this, string.IsNullOrEmpty(ViewModel.Model.Caption)
                ? "CaptionHideState" : "CaptionDisplayState", true);
        }

        private void OnSaveAcceleratorInvoked(Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs e)
        {
            // Does the same as OnSaveTapped, reached through a keyboard shortcut instead of a tap.
            ViewModel.ApplyCaption(_captionEdit.Text);
            _captionEdit.Text = string.Empty;
        }

        #endregion

        /// <summary>
        /// Fires for user changes and for programmatic ones, including the reset in SetRating, but
        /// not while Show puts the shown picture's rating in.
        /// </summary>
        private void OnRatingValueChanged(Microsoft.UI.Xaml.Controls.RatingControl sender, object args)
        {
            if (!_showing)
            {
                ViewModel.ApplyRating(sender.Value);
            }
        }

        /// <summary>
        /// While this is true, OnRatingValueChanged does not write rating changes back to the view
        /// model.
        /// </summary>
        private bool _showing;

        /// <summary>The picture shown: its name, date taken (a tap changes it), file, rating and caption.</summary>
        internal void Show()
        {
            _headerText.Text = ViewModel.Filename ?? string.Empty;
            _subHeaderText.Text = ViewModel.DateText ?? string.Empty;
            _detailText.Text = ViewModel.FilePath ?? string.Empty;
            _captionText.Text = ViewModel.Model.Caption ?? string.Empty;
            _addCaptionText.Text = ViewModel.TitleHintText;
            _showing = true;
            // A rating of 3 is shown as 3, while 0 or less becomes -1, which RatingControl treats
            // as no rating.
            _rating.Value = ViewModel.Rating > 0 ? ViewModel.Rating : -1;
            _showing = false;
            // The state is set without transitions, so switching pictures does not animate the
            // caption area.
            VisualStateManager.GoToState(this, string.IsNullOrEmpty(ViewModel.Model.Caption) ? "CaptionHideState" : "CaptionDisplayState", false);
        }

        private void OnDateTapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Publishes a ChangeDate action through the shared message bus instead of changing the
            // date here.
            Calretec.BusinessLogic.Messages.Instance.Publish(new Calretec.BusinessLogic.MenuExecuteAction("ChangeDate"));
        }

        public void SetRating()
        {
            // _showing is false here, so the change handler passes -1 on to ViewModel.ApplyRating.
            _rating.Value = -1;
        }
        #endregion
    }
}
