/*
 * A WPF dialog that collects a preset name, a destination folder and a choice of properties before
 * a process preset is saved or updated. The constructor fills Folders with checkable menu items
 * for the user preset group and each manager group, followed by a separator and a create-folder
 * item. It then selects a starting folder and picks an untitled name that no existing file uses.
 * The Check methods set IsSerialized on visible properties, and Ok validates the name, applies the
 * selection for the current mode and closes the dialog. The dialog is its own DataContext, so the
 * XAML binds directly to its commands, dependency properties and filtered property lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Calretec.Controls;
using Calretec.Controls.Commands;
using Calretec.Engine.Models;
using Calretec.Engine.Properties;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Calretec.Engine.Controls
{
    /// <summary>
    /// Interaction logic for CreateProcessPresetDialog.xaml
    /// </summary>
    public partial class CreateProcessPresetDialog
    {
        #region Fields

        /// <summary>
        /// Holds MenuItem and Separator objects for the folder menu. The separator and the
        /// create-folder item stay at the end, and CreateNewFolder relies on that order when it
        /// inserts.
        /// </summary>
        private readonly ObservableCollection<object> folders = [];

        /// <summary>
        /// In update mode the name and new-folder controls are hidden, and both the untitled-name
        /// search and the replace prompt are skipped.
        /// </summary>
        private readonly bool isUpdate;

        private readonly PresetManager presetManager;

        #endregion

        #region CTors

        /// <summary>
        /// Commands are created and Folders is filled before SelectFolder runs, so the starting
        /// folder's menu item can be checked. SelectedFolder must be set before the name search,
        /// which reads its FileName.
        /// </summary>
        public CreateProcessPresetDialog(PresetManager presetManager, List<PropertyToSerialize> propertiesToSerialize, bool allowCreateFolder, PresetGroup initialFolder = null, bool isUpdate = false, bool simpleDialog = false)
        {
            PropertiesToSerialize = propertiesToSerialize;
            this.presetManager = presetManager;

            InitializeComponent();

            // This only hides the new-folder control; the create-folder menu item is still added
            // to Folders below.
            if (!allowCreateFolder)
            {
                NewFolderControl.Visibility = Visibility.Collapsed;
            }

            this.isUpdate = isUpdate;
            // Update mode hides the new-folder control whatever allowCreateFolder says.
            if (this.isUpdate)
            {
                OkButton.Content = StringTable.CreatePresetDialog_Update;
                NewFolderControl.Visibility = Visibility.Collapsed;
                NameControl.Visibility = Visibility.Collapsed;
                Title = StringTable.CreatePresetDialog_Title_Update;
            }

            // Each CanExecute predicate takes an object argument that it ignores, so that it
            // matches the command signature.
            OkCommand = new RelayCommandOld(Ok, CanOk);
            CreateNewFolderCommand = new RelayCommandOld(CreateNewFolder);
            SelectFolderCommand = new RelayCommand<PresetGroup>(SelectFolder);
            CheckAllCommand = new RelayCommandOld(CheckAll, HasVisibleProperties);
            CheckNoneCommand = new RelayCommandOld(CheckNone, HasVisibleStandardProperties);
            CheckAutoCommand = new RelayCommandOld(CheckAuto, HasVisibleAffectRenderProperties);
            CheckAppCommand = new RelayCommandOld(CheckApp, HasVisibleAppProperties);

            // The user preset group is the first entry, ahead of the manager's other groups.
            MenuItem userPresetGroup = new MenuItem();
            userPresetGroup.IsCheckable = true;
            userPresetGroup.Command = SelectFolderCommand;
            userPresetGroup.CommandParameter = this.presetManager.UserPresetGroup;
            userPresetGroup.Header = this.presetManager.UserPresetGroup.Name;
            userPresetGroup.HorizontalAlignment = HorizontalAlignment.Stretch;
            userPresetGroup.VerticalAlignment = VerticalAlignment.Center;
            Folders.Add(userPresetGroup);

            foreach (PresetGroup g in this.presetManager.Groups)
            {
                MenuItem group = new MenuItem();
                group.IsCheckable = true;
                group.Command = SelectFolderCommand;
                group.CommandParameter = g;
                group.Header = g.Name;
                group.HorizontalAlignment = HorizontalAlignment.Stretch;
                group.VerticalAlignment = VerticalAlignment.Center;
                Folders.Add(group);
            }

            // The separator and the create-folder item close the list; folders created later are
            // inserted in front of them.
            Folders.Add(new System.Windows.Controls.Separator());

            MenuItem newFolder = new MenuItem();
            newFolder.Command = CreateNewFolderCommand;
            newFolder.Header = StringTable.CreatePresetDialog_CreateNewFolder;
            newFolder.HorizontalAlignment = HorizontalAlignment.Stretch;
            newFolder.VerticalAlignment = VerticalAlignment.Center;
            Folders.Add(newFolder);

            // A menu item is checked only if its CommandParameter is this exact instance. A group
            // equal in content but a different object leaves every item unchecked, although
            // SelectedFolder is still set.
            if (initialFolder != null)
            {
                SelectFolder(initialFolder);
            }
            else
            {
                SelectFolder(this.presetManager.UserPresetGroup);
            }

            string name = StringTable.CreatePresetDialog_UntitledPreset;
            // The loop first tests the plain untitled name, then numbered variants starting at 2,
            // until no file with that name plus Preset.Extension exists in the selected folder.
            // For example, if the plain name and number 2 both exist, the result uses number 3. In
            // update mode the condition is false at once, so the plain name is kept.
            for (int number = 2; !isUpdate && System.IO.File.Exists(System.IO.Path.Combine(SelectedFolder.FileName, name + Preset.Extension)); name = string.Format(StringTable.CreatePresetDialog_UntitledPreset_WithNumbering, StringTable.CreatePresetDialog_UntitledPreset, number++)) { }

            PresetName = name;
            DataContext = this;
            // The dependency property defaults to Partial, but this line always overrides it.
            // Update mode uses Partial when any visible property has one of the listed provider
            // types; otherwise the mode is Standard.
            CreatePresetMode = isUpdate && HasVisibleProperties(null) ? CreatePresetMode.Partial : CreatePresetMode.Standard;

            // The metadata button is useful only when a visible property comes from one of the
            // five standard provider types.
            if (!HasVisibleStandardProperties(null))
            {
                MetadataButton.Visibility = Visibility.Collapsed;
            }

            // The handler below keeps the dialog vertically centred as its height changes.
            SizeChanged += CreateProcessPresetDialog_SizeChanged;
        }

    #endregion

        #region Properties

        public static readonly DependencyProperty PresetNameProperty = DependencyProperty.Register(nameof(PresetName), typeof(string), typeof(CreateProcessPresetDialog), new PropertyMetadata(null, PresetName_Changed));

        public static readonly DependencyProperty SelectedFolderProperty = DependencyProperty.Register(nameof(SelectedFolder), typeof(PresetGroup), typeof(CreateProcessPresetDialog), new PropertyMetadata(null, SelectedFolder_Changed));

        public static readonly DependencyProperty CreatePresetModeProperty = DependencyProperty.Register(nameof(CreatePresetMode), typeof(CreatePresetMode), typeof(CreateProcessPresetDialog), new PropertyMetadata(CreatePresetMode.Partial, CreatePresetMode_Changed));

        public RelayCommandOld CreateNewFolderCommand
        {
            get;
            set;
        }

        public RelayCommand<PresetGroup> SelectFolderCommand
        {
            get;
            set;
        }

        public RelayCommandOld OkCommand
        {
            get;
            set;
        }

        public RelayCommandOld CheckAllCommand
        {
            get;
            set;
        }

        public RelayCommandOld CheckNoneCommand
        {
            get;
            set;
        }

        public RelayCommandOld CheckAutoCommand
        {
            get;
            set;
        }

        public RelayCommandOld CheckAppCommand
        {
            get;
            set;
        }

        /// <summary>
        /// The query runs again on each enumeration, so later changes to IsVisible affect every
        /// later command call.
        /// </summary>
        public IEnumerable<PropertyToSerialize> VisibleProperties => PropertiesToSerialize.Where((PropertyToSerialize x) => x.IsVisible);

        /// <summary>
        /// True when any visible property's provider is one of seven types, including
        /// VectorGraphics and PluginBase.
        /// </summary>
        private bool HasVisibleProperties(object a) => VisibleProperties.Any((PropertyToSerialize x) => x.ProviderType == typeof(ImageGenerator) || x.ProviderType == typeof(AdjustmentLine) || x.ProviderType == typeof(AdjustmentColorItem) || x.ProviderType == typeof(AdjustmentCurve) || x.ProviderType == typeof(AdjustmentColorParametersItem) || x.ProviderType == typeof(VectorGraphics) || x.ProviderType == typeof(PluginBase));

        /// <summary>
        /// Same test without VectorGraphics and PluginBase. CanOk in Partial mode, Check None and
        /// the metadata button all depend on it.
        /// </summary>
        private bool HasVisibleStandardProperties(object a) => VisibleProperties.Any((PropertyToSerialize x) => x.ProviderType == typeof(ImageGenerator) || x.ProviderType == typeof(AdjustmentLine) || x.ProviderType == typeof(AdjustmentColorItem) || x.ProviderType == typeof(AdjustmentCurve) || x.ProviderType == typeof(AdjustmentColorParametersItem));

        /// <summary>
        /// True when a visible property's provider is outside the seven listed types, or is one of
        /// them and IsStandard is set. This gates CheckAuto.
        /// </summary>
        private bool HasVisibleAffectRenderProperties(object a) => VisibleProperties.Any((PropertyToSerialize x) => (x.ProviderType != typeof(ImageGenerator) && x.ProviderType != typeof(AdjustmentLine) && x.ProviderType != typeof(VectorGraphics) && x.ProviderType != typeof(AdjustmentColorItem) && x.ProviderType != typeof(AdjustmentCurve) && x.ProviderType != typeof(AdjustmentColorParametersItem) && x.ProviderType != typeof(PluginBase)) || ((x.ProviderType == typeof(ImageGenerator) || x.ProviderType == typeof(AdjustmentLine) || x.ProviderType == typeof(VectorGraphics) || x.ProviderType == typeof(AdjustmentColorItem) || x.ProviderType == typeof(AdjustmentCurve) || x.ProviderType == typeof(AdjustmentColorParametersItem) || x.ProviderType == typeof(PluginBase)) && x.IsStandard));

        /// <summary>
        /// Only six types are excluded here; PluginBase is not among them, so a PluginBase property
        /// enables CheckApp.
        /// </summary>
        private bool HasVisibleAppProperties(object a) => VisibleProperties.Any((PropertyToSerialize x) => x.ProviderType != typeof(ImageGenerator) && x.ProviderType != typeof(AdjustmentLine) && x.ProviderType != typeof(VectorGraphics) && x.ProviderType != typeof(AdjustmentColorItem) && x.ProviderType != typeof(AdjustmentCurve) && x.ProviderType != typeof(AdjustmentColorParametersItem));

        /// <summary>
        /// When a property has sub-properties, only those are changed and the parent's own
        /// IsSerialized is left as it is. The same pattern holds in the three Check methods below.
        /// Hidden properties are never touched.
        /// </summary>
        private void CheckAll(object a)
        {
            foreach (PropertyToSerialize item in VisibleProperties)
            {
                if (item.SubProperties.Count > 0)
                {
                    foreach (PropertyToSerialize subProperty in item.SubProperties)
                    {
                        subProperty.IsSerialized = true;
                    }
                }
                else
                {
                    item.IsSerialized = true;
                }
            }
        }

        private void CheckNone(object a)
        {
            foreach (PropertyToSerialize item in VisibleProperties)
            {
                if (item.SubProperties.Count > 0)
                {
                    foreach (PropertyToSerialize subProperty in item.SubProperties)
                    {
                        subProperty.IsSerialized = false;
                    }
                }
                else
                {
                    item.IsSerialized = false;
                }
            }
        }

        /// <summary>
        /// Selects exactly the properties whose AffectsRender is set and clears the rest.
        /// </summary>
        private void CheckAuto(object a)
        {
            foreach (PropertyToSerialize item in VisibleProperties)
            {
                if (item.SubProperties.Count > 0)
                {
                    foreach (PropertyToSerialize subProperty in item.SubProperties)
                    {
                        subProperty.IsSerialized = subProperty.AffectsRender;
                    }
                }
                else
                {
                    item.IsSerialized = item.AffectsRender;
                }
            }
        }

        /// <summary>
        /// Copies IsStandard into IsSerialized. Ok uses this as the fixed selection for Standard
        /// mode.
        /// </summary>
        private void CheckApp(object a)
        {
            foreach (PropertyToSerialize item in VisibleProperties)
            {
                if (item.SubProperties.Count > 0)
                {
                    foreach (PropertyToSerialize subProperty in item.SubProperties)
                    {
                        subProperty.IsSerialized = subProperty.IsStandard;
                    }
                }
                else
                {
                    item.IsSerialized = item.IsStandard;
                }
            }
        }

        private void CreateNewFolder(object a)
        {
            string name = StringTable.FolderNameDialog_UntitledFolder;
            // The numbering works as for preset names and even reuses the preset numbering format.
            // Here it checks for directories under the user preset group's FileName, starting with
            // the plain name and then trying 2, 3 and so on.
            for (int number = 2; System.IO.Directory.Exists(System.IO.Path.Combine(presetManager.UserPresetGroup.FileName, name)); name = string.Format(StringTable.CreatePresetDialog_UntitledPreset_WithNumbering, StringTable.FolderNameDialog_UntitledFolder, number++))
            {
            }

            FolderNameDialog dialog = new FolderNameDialog(name)
            {
                Owner = this,
            };

            // On cancel, the folder list and the current selection stay unchanged.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            string folderName = dialog.FolderName;
            // The path is computed before CreateFolder runs, so the fallback lookup below can find
            // an existing group by its FileName.
            string path = System.IO.Path.Combine(presetManager.UserPresetGroup.FileName, folderName);
            PresetGroup presetGroup = presetManager.CreateFolder(folderName);
            // A null result leads to a search for an existing group at that path. If none matches,
            // SelectFolder receives null, and CanOk then returns false until another folder is
            // chosen.
            if (presetGroup != null)
            {
                MenuItem newFolder = new MenuItem();
                newFolder.IsCheckable = true;
                newFolder.Command = SelectFolderCommand;
                newFolder.CommandParameter = presetGroup;
                newFolder.Header = presetGroup.Name;
                newFolder.HorizontalAlignment = HorizontalAlignment.Stretch;
                newFolder.VerticalAlignment = VerticalAlignment.Center;
                // Count - 2 puts the new item just before the separator and the create-folder
                // entry.
                Folders.Insert(Folders.Count - 2, newFolder);
            }
            else
            {
                presetGroup = presetManager.Groups.FirstOrDefault((PresetGroup x) => x.FileName == path);
            }

            SelectFolder(presetGroup);
        }

        private void SelectFolder(PresetGroup a)
        {
            SelectedFolder = a;
            foreach (MenuItem item in from x in Folders
                                      where x is MenuItem
                                      select x)
            {
                // CommandParameter is typed object, so == compares references. The create-folder
                // item is not checkable and therefore always ends up unchecked.
                item.IsChecked = item.IsCheckable && item.CommandParameter == a;
            }
        }

        private void Ok(object a)
        {
            char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
            // The first invalid character found shows a message and returns, so the dialog stays
            // open for another try.
            foreach (char c in invalidFileNameChars)
            {
                if (PresetName.AsSpan().Contains(c))
                {
                    SimpleMessageDialog.Show(this, StringTable.InvalidFileNameChars, null, StringTable.MessageDialog_OkDefaultButton, null, null, null, null, null, ButtonsOrder.Normal, null, false);
                    return;
                }
            }

            string path = System.IO.Path.Combine(SelectedFolder.FileName, PresetName + Preset.Extension);
            // The replace prompt appears only when creating a preset. Any answer other than
            // Primary cancels without closing the dialog.
            if (!isUpdate && System.IO.File.Exists(path) && SimpleMessageDialog.Show(this, StringTable.ReplacePreset_Message, StringTable.ReplacePreset_Title, StringTable.ReplacePreset_Replace, StringTable.Cancel, null, null, null, null, ButtonsOrder.Normal, null, false) != MessageDialogResult.Primary)
            {
                return;
            }

            // Complete marks every visible property and Standard marks the IsStandard ones.
            // Partial keeps whatever the user checked.
            if (CreatePresetMode == CreatePresetMode.Complete)
            {
                CheckAll(null);
            }
            else if (CreatePresetMode == CreatePresetMode.Standard)
            {
                CheckApp(null);
            }

            // Setting DialogResult to true closes the window and ends ShowDialog with true.
            base.DialogResult = true;
        }

        private bool CanOk(object a)
        {
            // Partial mode needs at least one visible property from the five standard provider
            // types.
            if (CreatePresetMode == CreatePresetMode.Partial && !HasVisibleStandardProperties(null))
            {
                return false;
            }

            // A folder and a non-empty name are also required; whitespace-only names pass this
            // check.
            return SelectedFolder != null && !string.IsNullOrEmpty(PresetName);
        }

        public List<PropertyToSerialize> PropertiesToSerialize { get; private set; }

        /// <summary>
        /// Each access builds a new list, so a binding that reads it again gets a fresh filter over
        /// PropertiesToSerialize.
        /// </summary>
        public List<PropertyToSerialize> EditorPropertiesToSerialize => (from x in PropertiesToSerialize
                                                                         where x.Editor
                                                                         select x).ToList();

        /// <summary>
        /// Keeps non-editor properties that are neither metadata nor named, plus any basic ones,
        /// even if they are metadata or named.
        /// </summary>
        public List<PropertyToSerialize> BasicPropertiesToSerialize => (from x in PropertiesToSerialize
                                                                        where x.Editor == false && ((!x.IsMetadata && !x.IsNamed) || x.IsBasic)
                                                                        select x).ToList();

        #endregion

        #region Methods

        private void CreateProcessPresetDialog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.HeightChanged)
            {
                return;
            }

            // The window moves up by half the height change, so it grows evenly above and below.
            // For example, growing from 400 to 500 lowers Top by 50; shrinking raises it.
            base.Top -= (e.NewSize.Height - e.PreviousSize.Height) * 0.5;
        }

        public string PresetName
        {
            get => (string)GetValue(PresetNameProperty);
            set => SetValue(PresetNameProperty, value);
        }

        private static void PresetName_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CreateProcessPresetDialog)d).OnPresetNameChanged((string)e.OldValue, (string)e.NewValue);
        }

        protected virtual void OnPresetNameChanged(string oldValue, string newValue)
        {
        }

        public PresetGroup SelectedFolder
        {
            get => (PresetGroup)GetValue(SelectedFolderProperty);
            set => SetValue(SelectedFolderProperty, value);
        }

        private static void SelectedFolder_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CreateProcessPresetDialog)d).OnSelectedFolderChanged((PresetGroup)e.OldValue, (PresetGroup)e.NewValue);
        }

        protected virtual void OnSelectedFolderChanged(PresetGroup oldValue, PresetGroup newValue)
        {
        }

        public ObservableCollection<object> Folders => folders;

        private void AutoButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void CheckAllButton_Click(object sender, RoutedEventArgs e)
        {
        }

        public CreatePresetMode CreatePresetMode
        {
            get => (CreatePresetMode)GetValue(CreatePresetModeProperty);
            set => SetValue(CreatePresetModeProperty, value);
        }

        private static void CreatePresetMode_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CreateProcessPresetDialog)d).OnCreatePresetModeChanged((CreatePresetMode)e.OldValue, (CreatePresetMode)e.NewValue);
        }

        protected virtual void OnCreatePresetModeChanged(CreatePresetMode oldValue, CreatePresetMode newValue)
        {
        }

        /// <summary>
        /// Keeps every metadata property, whether or not it is also an editor property.
        /// </summary>
        public List<PropertyToSerialize> OtherPropertiesToSerialize => (from x in PropertiesToSerialize
                                                                        where x.IsMetadata
                                                                        select x).ToList();

        #endregion
    }
}
