/*
 * A dialog that edits the rows of a smart album model. The constructor takes the model and fills
 * the title and button texts from the model's name and the resource strings. The Add and remove
 * buttons edit the model's rows. OK runs Save, and a FormatException from Save cancels the click.
 */
using Calretec.WinUI.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI.Dialogs;

/// <summary>The conditions of a smart album, a row each; OK saves them, and stays open on a date or number it can't read.</summary>
public sealed partial class SmartAlbumEditor : ContentDialog
{
    public SmartAlbumEditor(SmartAlbumEditorViewModel model)
    {
        Model = model;
        InitializeComponent();
        Title = model.Name;
        PrimaryButtonText = ResourceStrings.Buttons.Ok;
        CloseButtonText = ResourceStrings.Buttons.Cancel;
        MatchAllBox.Content = ResourceStrings.SmartAlbums.Match_all_conditions;
        AddButton.Content = ResourceStrings.Buttons.Add;
    }

    public SmartAlbumEditorViewModel Model { get; }

    private void SmartAlbumEditor_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        try
        {
            Model.Save();
        }
        catch (FormatException)
        {
            // Cancelling keeps the dialog open with its rows. Only FormatException is caught, so
            // any other failure of Save passes on.
            args.Cancel = true;
        }
    }

    private void AddButton_Click(object sender, RoutedEventArgs e) => Model.Add();

    /// <summary>
    /// Each remove button's Tag must hold its row's view model, or the cast throws.
    /// </summary>
    private void RemoveButton_Click(object sender, RoutedEventArgs e) => Model.Rows.Remove((SmartAlbumConditionViewModel)((FrameworkElement)sender).Tag);
}
