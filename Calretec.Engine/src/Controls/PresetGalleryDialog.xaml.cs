/*
 * Shows the presets of every group as one flat list, grouped by each preset's GroupName, and
 * closes as soon as the user picks one. The constructor flattens the groups into a list, wraps it
 * in a CollectionViewSource view, adds grouping when the view supports it, binds it to the list
 * and subscribes to selection changes. The handler stores the picked item in SelectedPreset, sets
 * DialogResult to true and closes, so callers read SelectedPreset once ShowDialog returns true.
 */
using Calretec.Controls;
using Calretec.Engine.Models;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Calretec.Engine.Controls;

/// <summary>
/// Logique d'interaction pour PresetGalleryDialog.xaml
/// </summary>
public partial class PresetGalleryDialog : Window
{
    public PresetGalleryDialog(ObservableCollection<PresetGroup> groups)
    {
        InitializeComponent();

        var cvs = new CollectionViewSource();
        // ToList takes a snapshot, so presets or groups added to the collection later do not
        // appear in the open dialog.
        cvs.Source = groups.SelectMany(g => g.Presets).ToList();

        if (cvs.View.CanGroup)
        {
            var groupDescription = new PropertyGroupDescription(nameof(Preset.GroupName));
            // Presets sharing a GroupName value form one group; group headers follow the order in
            // which categories first appear.
            cvs.View.GroupDescriptions.Add(groupDescription);
        }

        PresetGalleryList.ItemsSource = cvs.View;

        PresetGalleryList.SelectionChanged += OnSelectionChanged;
    }

    public static readonly DependencyProperty SelectedPresetProperty = DependencyProperty.Register(
        nameof(SelectedPreset), typeof(Preset), typeof(PresetGalleryDialog),
        new PropertyMetadata(default(Preset), OnSelectedPresetChanged));

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The as cast yields null when the selection is cleared or the item is not a Preset.
        SelectedPreset = PresetGalleryList.SelectedItem as Preset;
        DialogResult = true;
        Close();
    }

    public Preset SelectedPreset
    {
        get => (Preset)GetValue(SelectedPresetProperty);
        set => SetValue(SelectedPresetProperty, value);
    }

    private static void OnSelectedPresetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => ((PresetGalleryDialog)d).OnSelectedPresetChanged((Preset)e.OldValue, (Preset)e.NewValue);

    /// <summary>
    /// Empty hook that derived dialogs can override to react when SelectedPreset changes.
    /// </summary>
    protected virtual void OnSelectedPresetChanged(Preset oldValue, Preset newValue)
    {
    }
}
