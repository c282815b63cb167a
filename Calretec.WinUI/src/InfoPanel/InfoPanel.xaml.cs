/*
 * Hosts the info panel and owns the one view model that it hands to every child pad. The
 * constructor sets that model as DataContext, registers the panel as its View and calls Init on
 * each pad before calling Attach last. ShowModel switches the panel between file, multiple and
 * collection layouts and refreshes the file, description and location pads. A tap expands or
 * collapses the extra camera information, and every resize stores the panel width in the project
 * settings.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI.InfoPanel
{
    public sealed partial class InfoPanel : UserControl
    {
        #region private fields
        private string _message = ResourceStrings.Exif.Show_More;
        /// <summary>
        /// One instance is created with the panel and never replaced, so every pad shares the same
        /// state.
        /// </summary>
        private readonly InfoPanelViewModel _viewModel = new();
        #endregion

        #region constructor
        public InfoPanel()
        {
            InitializeComponent();
            DataContext = ViewModel;
            ViewModel.View = this;
            keywordsSection.Init(ViewModel);
            facesSection.Init(ViewModel);
            _cameraPad.Init(ViewModel);
            exifTagsSection.Init(ViewModel);
            filePadSection.Init(ViewModel);
            descriptionSection.Init(ViewModel);
            locationSection.Init(ViewModel);
            multiplePadSection.Init(ViewModel);
            collectionPadSection.Init(ViewModel);
            // Attach runs only after View and every pad's Init have been set.
            ViewModel.Attach();

            SizeChanged += OnSizeChanged;
        }
        #endregion

        #region public properties
        public InfoPanelViewModel ViewModel => _viewModel;
        #endregion

        /// <summary>Shows the pads of what the model shows now: FileState, MultipleState or CollectionState.</summary>
        internal void ShowModel(string state)
        {
            // The panel state is set first, then the file pad reloads its fields from the view
            // model.
            VisualStateManager.GoToState(this, state, false);
            filePadSection.Show();
            // An empty or null description selects NoField, and any text selects ViewView.
            VisualStateManager.GoToState(descriptionSection, string.IsNullOrEmpty(ViewModel.DescriptionText) ? "NoField" : "ViewView", false);
            locationSection.Update();
        }

        public void SetPanelBackground(Brush brush)
        {
            _infoPanel.Background = brush;
        }
        #region event methods
        private void Main_CameraTapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // isExpanded is flipped together with the visual state, so true moves to
            // NoMoreInfoState and false, and false does the reverse.
            if (ViewModel.isExpanded)
            {
                VisualStateManager.GoToState(this, "NoMoreInfoState", true);
                ViewModel.isExpanded = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "MoreInfoState", true);
                ViewModel.isExpanded = true;
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A zero width, as before layout or while hidden, is not stored, so it cannot replace
            // the saved width.
            if(ActualWidth > 0)
            {
                // Convert.ToInt32 rounds to the nearest whole number, so a width of 320.6 is
                // stored as 321.
                uCoreServices.Settings.ProjectSettings.InfoPanel.Width = Convert.ToInt32(ActualWidth);
            }
        }
        #endregion
    }
}
