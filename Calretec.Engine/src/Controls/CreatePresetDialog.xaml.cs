/*
 * Modal dialog for naming a new preset and choosing the folder to save it in. The folders are the
 * top-level subdirectories of the presets directory, shown as checkable menu items, followed by a
 * separator and a create-new-folder item. SelectFolderCommand keeps SelectedFolder and the single
 * checked item in step. OK validates the name and asks before replacing an existing preset file.
 * When the dialog returns true, the caller reads PresetName and SelectedFolder.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calretec.Controls;
using Calretec.Controls.Commands;
using Calretec.Engine.Models;
using Calretec.Engine.Properties;

namespace Calretec.Engine.Controls {
	/// <summary>
	/// Interaction logic for CreatePresetDialog.xaml
	/// </summary>
	public partial class CreatePresetDialog : Window {
		ObservableCollection<object> folders = new ObservableCollection<object>();
		string presetsDirectory;
		RelayCommandOld createNewFolderCommand;
		RelayCommand<string> selectFolderCommand;
		RelayCommandOld okCommand;

		public CreatePresetDialog(string presetsDirectory) {
			this.presetsDirectory = presetsDirectory;
			InitializeComponent();

			OkCommand = new RelayCommandOld(OnOk, CanOk);
			CreateNewFolderCommand = new RelayCommandOld(OnCreateNewFolder);
			SelectFolderCommand = new RelayCommand<string>(OnSelectFolder);

			string[] directories;
			// Lists only immediate subfolders. Directory.GetDirectories throws if the presets
			// directory does not exist.
			directories = Directory.GetDirectories(this.presetsDirectory, "*", SearchOption.TopDirectoryOnly);
			// With no subfolders, a default user-presets folder is created, so the list always has
			// at least one folder to select.
			if(directories.Length == 0) {
				var userPresets = Path.Combine(this.presetsDirectory, StringTable.CreatePresetDialog_UserPresets);
				Directory.CreateDirectory(userPresets);
				directories = new[] { userPresets };
			}
			foreach(var path in directories) {
				var item = new MenuItem {
					IsCheckable = true,
					Command = SelectFolderCommand,
					CommandParameter = Path.GetFileName(path),
					Header = Path.GetFileName(path),
					HorizontalAlignment = HorizontalAlignment.Stretch,
					VerticalAlignment = VerticalAlignment.Center,
				};
				StyleService.SetIcon(item, "IconFolder");
				Folders.Add(item);
			}
			// The separator is not a MenuItem, so OnSelectFolder's filter skips it.
			Folders.Add(new Separator());
			var createNewFolder = new MenuItem {
				Command = createNewFolderCommand,
				Header = StringTable.CreatePresetDialog_CreateNewFolder,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Center,
			};
			StyleService.SetIcon(createNewFolder, "IconFolderAdd");
			Folders.Add(createNewFolder);

			// Selects the first folder. directories is never empty here because of the fallback
			// above.
			OnSelectFolder(Path.GetFileName(directories.First()));

			var defaultName = StringTable.CreatePresetDialog_UntitledPreset;
			// Numbers the default name until no file with that name exists in the selected folder.
			// For example, if the base name and "base 2" exist, the result is "base 3".
			for(int i = 2; File.Exists(Path.Combine(Path.Combine(this.presetsDirectory, SelectedFolder), defaultName + Preset.Extension)); i++)
				defaultName = String.Format("{0} {1}", StringTable.CreatePresetDialog_UntitledPreset, i);
			PresetName = defaultName;

			this.DataContext = this;
			presetNameTextBox.SelectAllOnInitialized = true;
		}

		public static readonly DependencyProperty PresetNameProperty = DependencyProperty.Register("PresetName", typeof(string), typeof(CreatePresetDialog), new PropertyMetadata(null, OnPresetNameChanged));
		public static readonly DependencyProperty SelectedFolderProperty = DependencyProperty.Register("SelectedFolder", typeof(string), typeof(CreatePresetDialog), new PropertyMetadata(null, OnSelectedFolderChanged));

		public RelayCommandOld CreateNewFolderCommand {
			get { return createNewFolderCommand; }
			set { createNewFolderCommand = value; }
		}
		public RelayCommand<string> SelectFolderCommand {
			get { return selectFolderCommand; }
			set { selectFolderCommand = value; }
		}
		public RelayCommandOld OkCommand {
			get { return okCommand; }
			set { okCommand = value; }
		}
		void OnCreateNewFolder(object parameter) {
			string name;
			var untitled = StringTable.FolderNameDialog_UntitledFolder;
			// Picks a suggested folder name not yet taken in the presets directory, numbered from
			// 2 the same way.
			for(int i = 2; Directory.Exists(Path.Combine(presetsDirectory, untitled)); i++)
				untitled = String.Format("{0} {1}", StringTable.FolderNameDialog_UntitledFolder, i);
			var dlg = new FolderNameDialog(untitled) { Owner = this };
			// A cancelled or closed folder dialog leaves the list unchanged.
			if(!(dlg.ShowDialog() ?? false))
				return;
			name = dlg.FolderName;
			var path = Path.Combine(presetsDirectory, name);
			// An existing folder of that name is reused rather than treated as an error.
			if(!Directory.Exists(path))
				Directory.CreateDirectory(path);
			var item = new MenuItem {
				IsCheckable = true,
				Command = SelectFolderCommand,
				CommandParameter = name,
				Header = name,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Center,
			};
			StyleService.SetIcon(item, "IconFolder");
			// The new folder goes to the top of the list and becomes the selection.
			Folders.Insert(0, item);
			OnSelectFolder(name);
		}
		void OnSelectFolder(string folder) {
			SelectedFolder = folder;
			foreach(var item in Folders.Where(x => x is MenuItem).Cast<MenuItem>()) {
				// Only the item whose parameter matches is checked. The create-new-folder item is
				// not checkable, so it never shows as checked.
				item.IsChecked = item.IsCheckable && (string)item.CommandParameter == folder;
			}
		}
		void OnOk(object parameter) {
			// Any invalid file-name character shows a message and keeps the dialog open.
			foreach(var c in Path.GetInvalidFileNameChars()) {
				if(PresetName.Contains(c)) {
					SimpleMessageDialog.Show(this, StringTable.InvalidFileNameChars, null, "OK");
					return;
				}
			}
			// Confirms overwriting an existing preset file. Only the first button (Replace) lets
			// the dialog close.
			if(File.Exists(Path.Combine(presetsDirectory, Path.Combine(SelectedFolder, PresetName + Preset.Extension))))
				if(SimpleMessageDialog.Show(this, StringTable.ReplacePreset_Message, StringTable.ReplacePreset_Title, StringTable.ReplacePreset_Replace, StringTable.Cancel) != MessageDialogResult.Button1)
					return;
			DialogResult = true;
		}
		bool CanOk(object parameter) {
			// A null or empty name keeps OK disabled.
			return !String.IsNullOrEmpty(PresetName);
		}
		public string PresetName {
			get { return (string)GetValue(PresetNameProperty); }
			set { SetValue(PresetNameProperty, value); }
		}

		private static void OnPresetNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((CreatePresetDialog)d).OnPresetNameChanged((string)e.OldValue, (string)e.NewValue);
		}
		protected virtual void OnPresetNameChanged(string oldValue, string newValue) {
		}
		public string SelectedFolder {
			get { return (string)GetValue(SelectedFolderProperty); }
			set { SetValue(SelectedFolderProperty, value); }
		}

		private static void OnSelectedFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((CreatePresetDialog)d).OnSelectedFolderChanged((string)e.OldValue, (string)e.NewValue);
		}
		protected virtual void OnSelectedFolderChanged(string oldValue, string newValue) {
		}
		public ObservableCollection<object> Folders {
			get { return folders; }
		}
	}
}
