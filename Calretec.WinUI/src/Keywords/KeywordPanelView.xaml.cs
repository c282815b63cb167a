/*
 * A user control that shows either a keyword search view or a keyword edit view and keeps its
 * caption, shift hint, action row and segmented selector in step with the active one. InitToSearch
 * and InitToEdit are the only places that set the mode, load keywords into the chosen view and
 * move the selector to match. When the user flips the selector, it publishes a switch message
 * instead of changing the mode itself, so the mode changes only when one of the Init methods is
 * called later. GetByBadge and Refresh route to whichever view the mode selects.
 */
using System;
using System.Collections.Generic;
using Calretec.BusinessLogic;
using Calretec.UI.Keywords;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using uPhoto;
using uCoreServices;

namespace Calretec.WinUI.Keywords
{
    public sealed partial class KeywordPanelView : UserControl
    {
        public enum ControlModes { None, Search, Edit };

        /// <summary>
        /// Starts as None, the enum's default value, until an Init method runs; GetByBadge and
        /// Refresh treat None the same as Search.
        /// </summary>
        private ControlModes _controlMode;
        /// <summary>
        /// Set only while SetSegmentedSelection changes the selector from code, so the selection
        /// handler can tell those changes apart from user clicks.
        /// </summary>
        private bool _inSegmentedSelectionChange;
        
        public KeywordPanelView()
        {
            InitializeComponent();
        }

        public ControlModes ControlMode { get { return _controlMode; } }

        private void SetControlMode(ControlModes mode)
        {
            _controlMode = mode;
        }

        public KeywordsEdit KeywordsControl { get { return EditView; } }

        private string SingleShiftClickHelpLabel()
        {
            return ResourceStrings.Keyword.Shift_click;
        }

        private string SearchModeLabel()
        {
            return ResourceStrings.Buttons.Search;
        }

        private string EditModeLabel()
        {
            return ResourceStrings.Buttons.Edit;
        }

        private string NkLabel()
        {
            return ResourceStrings.Keyword.New_keywords;
        }

        private string KeywordEditPlaceholder()
        {
            return ResourceStrings.Keyword.TypeNewKeywordsHere___;
        }

        private string AddButtonLabel()
        {
            return ResourceStrings.Buttons.Add;
        }

        private string EzToolTip()
        {
            return ResourceStrings.General.Help;
        }
     
        // Functions

        public void InitToSearch(List<KeywordInfo> keywords)
        {
            SetControlMode(ControlModes.Search);
            TextBlockKeywordsCaption.Text = ResourceStrings.Keyword.Keywords__Search;
            TextBlockShiftModifier.Visibility = Visibility.Visible;
            GridActionRow.Visibility = Visibility.Collapsed;
            SearchView.SetKeywords(keywords);
            SearchView.Visibility = Visibility.Visible;
            EditView.Visibility = Visibility.Collapsed;
            
            // Index 0 is the search segment, matching the handler's test for 0.
            SetSegmentedSelection(0);
        }

        public void UpdateSearchKeywords(List<KeywordInfo> keywords)
        {
            SearchView.SetKeywords(keywords);
        }

        public void InitToEdit(List<KeywordInfo> keywordsUp, List<KeywordInfo> keywordsDown)
        {
            SetControlMode(ControlModes.Edit);
            TextBlockKeywordsCaption.Text = ResourceStrings.Keyword.Keywords__Edit;
            TextBlockShiftModifier.Visibility = Visibility.Collapsed;
            GridActionRow.Visibility = Visibility.Visible;
            TextBoxNewKeywords.Text = string.Empty;
            EditView.SetKeywords(keywordsUp, keywordsDown);
            EditView.Visibility = Visibility.Visible;
            SearchView.Visibility = Visibility.Collapsed;
            
            // Index 1 is the edit segment; the handler treats any index other than 0 as edit.
            SetSegmentedSelection(1);
        }

        public IEnumerable<KeywordInfo> GetByBadge(KeywordBadgeType type)
        {
            // Only Edit goes to EditView; both None and Search read from SearchView.
            return _controlMode == ControlModes.Edit ? EditView.GetByBadge(type) : SearchView.GetByBadge(type);
        }

        public void Refresh()
        {
            switch (_controlMode)
            {
                case ControlModes.Edit:
                    EditView.Refresh();
                    break;
                default:
                    SearchView.Refresh();
                    break;
            }
        }
        
        private void SetSegmentedSelection(int index)
        {
            // Any selection change raised while the index is set here is ignored, so initialising
            // a mode does not publish a switch message for that same mode.
            _inSegmentedSelectionChange = true;
            SegmentedModeSelector.SelectedIndex = index;
            _inSegmentedSelectionChange = false;
        }
        
        private void SegmentedModeSelector_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            if (_inSegmentedSelectionChange)
                return;
            
            // An index of -1, meaning nothing is selected, also falls through to the edit message.
            if (SegmentedModeSelector.SelectedIndex == 0)
            {
                Messages.Instance.Publish(new KeywordSwitchToSearch());
            }
            else
            {
                Messages.Instance.Publish(new KeywordSwitchToEdit());
            }
        }

        private void TextBoxNewKeywords_OnTextChanged(object? sender, TextChangedEventArgs e)
        {
            // Trimming means text made only of spaces, such as "  ", leaves Add disabled, and the
            // suggestion filter gets the trimmed text.
            string text = TextBoxNewKeywords.Text.Trim();
            ButtonAddKeywords.IsEnabled = text.Length > 0;
            EditView.FilterSuggestions(text);
        }

        private void AddKeywordsAccelerator_OnInvoked(Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            HandleKeyAdd();
        }

        private void Button_OnClick(object? sender, RoutedEventArgs e)
        {
            HandleKeyAdd();
        }

        private void HandleKeyAdd()
        {
            // With no selected items, the warning is shown and the typed text stays in the box,
            // because the method returns before clearing it.
            if (uCoreServices.DataContext.Instance.CurrentState.Selection.Count == 0)
            {
                EditView.ShowSelectPhotosWarning();
                return;
            }
            string userText = TextBoxNewKeywords.Text.Trim();
            // The box is cleared before publishing, and all the trimmed input is sent as one
            // string; blank input is cleared but publishes nothing.
            TextBoxNewKeywords.Text = string.Empty;
            if (userText.Length > 0)
                Messages.Instance.Publish(new KeywordAddKeywords(userText));
        }

        private void HyperlinkButton_OnClick(object? sender, RoutedEventArgs e)
        {
            // Opens the Shift_click_Up_Down resource string through the platform shell, with no
            // arguments.
            Calretec.Platform.Process.StartShell(ResourceStrings.Keyword.Shift_click_Up_Down, null);
        }
    }
}
