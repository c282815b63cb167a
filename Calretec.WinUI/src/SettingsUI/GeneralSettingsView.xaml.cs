/*
 * Maps tree-panel options, face-processing options and the date-taken format onto checkboxes and a
 * combo box. Init copies the stored values into the controls and builds a fixed list of date
 * formats. Apply copies the control states back into settings. Apply depends on Init having set
 * _settings and _formatList.
 */
using System.Linq;
using Microsoft.UI.Xaml.Controls;
using uCoreServices;
using uPhoto;
using Calretec.UI.Keywords;

namespace Calretec.WinUI.SettingsUI;

public sealed partial class GeneralSettingsView : UserControl, ISettingsSection
{
    #region Private fields

    private ProjectSettings _settings;
    private List<DateFormatValue> _formatList;

    #endregion

    #region Constructors

    public GeneralSettingsView()
    {
        this.InitializeComponent();

        this.MediaSources_gbox.Text = TR.Settings.Sources;
        this.ShowItemCount_cbox.Content = TR.Settings.Show_item_counts;
        this.ShowDuplicates_cbox.Content = TR.Settings.Show_duplicates_if_exists;
        this.ShowMediaTypes_cbox.Content = TR.Tree.Show_Media_Types;
        this.ShowWeb_cbox.Content = TR.Settings.Show_WEB_section;
        this.ShowTimeline_cbox.Content = TR.Tree.Show_Timeline;

        this.DateFormat_gbox.Text = TR.InfoPanel.Date_Taken_Format;

        this.PeopleRecognitionSettings_gbox.Text = TR.Settings.Faces;
        this.StartFacial_cbox.Content = TR.Settings.Start_facial;
        this.AddPersonToKeywords_cbox.Content = TR.Settings.Write_a_person_name;
    }

    #endregion

    #region ISettingsSection implementations

    public void Init(SettingsContext context)
    {
        _settings = context.Settings;

        this.ShowDuplicates_cbox.IsChecked = _settings.TreePanel.ShowNode_Duplicates;
        this.ShowItemCount_cbox.IsChecked = _settings.TreePanel.Show_Numbers;
        this.ShowWeb_cbox.IsChecked = _settings.TreePanel.ShowNode_WEB;
        this.ShowMediaTypes_cbox.IsChecked = _settings.TreePanel.ShowMediaTypes;
        this.ShowTimeline_cbox.IsChecked = _settings.TreePanel.ShowTimeline;

        // The checkbox shows the inverse of the stored DontAutoStartFacial flag; Apply inverts it
        // back.
        this.StartFacial_cbox.IsChecked = !_settings.ImageProcessing.DontAutoStartFacial;
        this.AddPersonToKeywords_cbox.IsChecked = _settings.ImageProcessing.AddPersonNameToKeywords;

        // Rebuilt on every Init; the combo box indices used in Apply follow this order.
        _formatList = new()
        {
            new DateFormatValue { Format = "yyyy.MM.dd HH:mm:ss" },
            new DateFormatValue { Format = "yyyy.MM.dd HH:mm" },
            new DateFormatValue { Format = "dd.MM.yyyy HH:mm:ss" },
            new DateFormatValue { Format = "dd.MM.yyyy HH:mm" },
        };

        this.DateFormat_cbox.ItemsSource = _formatList.Select(f => f.Format).ToList();
        var selectedIndex = _formatList.FindIndex(f => f.Format == _settings.InfoPanel.DateFormat);
        // A stored format that is not in the list gives -1, so the first entry is selected and a
        // later Apply saves "yyyy.MM.dd HH:mm:ss".
        this.DateFormat_cbox.SelectedIndex = selectedIndex < 0 ? 0 : selectedIndex;
    }

    public void Apply()
    {
        // GetValueOrDefault turns an indeterminate (null) checkbox state into false.
        _settings.TreePanel.Show_Numbers = this.ShowItemCount_cbox.IsChecked.GetValueOrDefault();
        _settings.TreePanel.ShowNode_Duplicates = this.ShowDuplicates_cbox.IsChecked.GetValueOrDefault();
        _settings.TreePanel.ShowNode_WEB = this.ShowWeb_cbox.IsChecked.GetValueOrDefault();
        _settings.TreePanel.ShowMediaTypes = this.ShowMediaTypes_cbox.IsChecked.GetValueOrDefault();
        _settings.TreePanel.ShowTimeline = this.ShowTimeline_cbox.IsChecked.GetValueOrDefault();

        _settings.ImageProcessing.DontAutoStartFacial = !this.StartFacial_cbox.IsChecked.GetValueOrDefault();

        // ItemsSource is a projection of _formatList in the same order, so SelectedIndex indexes
        // it directly.
        _settings.InfoPanel.DateFormat = _formatList[this.DateFormat_cbox.SelectedIndex].Format;
        _settings.ImageProcessing.AddPersonNameToKeywords = this.AddPersonToKeywords_cbox.IsChecked.GetValueOrDefault();
    }

    #endregion
}
