/*
 * Code-behind for a photo file strip. It keeps favorite folders in user settings and refreshes its
 * listing when WMI reports a volume change. Under a FreeEditorShellViewModel, it opens the file
 * picked in the strip and picks the file opened in the editor. Watcher events are queued to the UI
 * thread, and the watcher stops when the main window closes.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Engine.ViewModels;
using Calretec.Boost;
using Calretec.Controls;
using Calretec.Controls.Commands;

namespace Shared.Views;

public partial class FilmStrip : UserControl
{
	private readonly ManagementEventWatcher _driveEventWatcher = new();

	public FilmStrip()
	{
		InitializeComponent();

		var insertQuery = new WqlEventQuery(@"SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2");

		_driveEventWatcher.EventArrived += DriveEventWatcher_EventArrived;
		_driveEventWatcher.Query        =  insertQuery;
		try
		{
			// A failure to start is swallowed, so the strip still loads but gets no automatic
			// refresh on volume changes.
			_driveEventWatcher.Start();
		}
		catch (Exception e)
		{
		}

		// Needs Application.Current.MainWindow to exist when this control is built.
		Application.Current.MainWindow.Closed += OnWindowsClosed;

		DataContextChanged += DataContextChangedHandler;
	}

	void DataContextChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
	{
		// Restaure saved favorites
		var Shell = DataContext as EngineShellViewModel;
		var fs = Engine.Properties.Settings.Default.FavoritesFolders;
		if (fs != null)
		{
			foreach (var s in fs)
			{
				Lister.Favorites.Add(new ListerDirectory(s, Shell.ImageExtensionRegex, null));
			}
		}

		// Subscribed after the saved folders are added, so restoring them does not write the
		// settings back.
		Lister.Favorites.CollectionChanged += new NotifyCollectionChangedEventHandler(FavoritesCollectionChanged);

		// Picking a photo in the strip opens it (after the save prompt); the strip follows the
		// open photo.
		var editor = DataContext as FreeEditorShellViewModel;
		if (editor == null)
		{
			return;
		}
		Lister.SelectFileCommand = new RelayCommandOld(path =>
		{
			// The case-insensitive check stops a loop: ShowFile picks the open file, the command
			// fires, finds the same path and does nothing.
			if (!string.Equals((string)path, editor.CurrentFile, StringComparison.OrdinalIgnoreCase))
			{
				editor.CurrentFile = (string)path;
			}
		});
		editor.PropertyChanged += (s, a) =>
		{
			if (a.PropertyName == nameof(FreeEditorShellViewModel.CurrentFile))
			{
				ShowFile(editor);
			}
		};
	}

	/// <summary>
	/// Shows the open photo's folder with that photo picked. Picking it runs SelectFileCommand,
	/// which finds the photo already open.
	/// </summary>
	private void ShowFile(FreeEditorShellViewModel editor)
	{
		var file = editor.CurrentFile;
		if (string.IsNullOrEmpty(file))
		{
			return;
		}
		var folder = Path.GetDirectoryName(file);
		// The listing is rebuilt only when the folder differs; for example, opening C:\a\2.jpg
		// after C:\a\1.jpg reuses the current directory.
		if (Lister.CurrentDirectory == null || !string.Equals(Lister.CurrentDirectory.FullName, folder, StringComparison.OrdinalIgnoreCase))
		{
			Lister.CurrentDirectory = new ListerDirectory(folder, editor.ImageExtensionRegex);
		}
		// This is null when the file is not in the listing, for example when its extension fails
		// the image regex, and then nothing is picked.
		Lister.CurrentFile = Lister.Files.FirstOrDefault(f => string.Equals(f.FullName, file, StringComparison.OrdinalIgnoreCase));
	}

	private void ListerRefresh(object sender, EventArgs e)
	{
		if (!Lister.RefreshCommand.CanExecute(null, Lister))
		{
			return;
		}

		Lister.RefreshCommand.Execute(null, Lister);
	}

	private void FavoritesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		var fs = new StringCollection();

		foreach (ListerDirectory f in Lister.Favorites)
		{
			fs.Add(f.FullName);
		}

		Engine.Properties.Settings.Default.FavoritesFolders = fs;
		Engine.Properties.Settings.Default.Save();
	}

	private void OnWindowsClosed(object sender, EventArgs e)
	{
		// Arrêt de la surveillance de la périphérique 
		try
		{
			// Unsubscribing first stops further refreshes from being queued, and any error from
			// Stop is swallowed.
			_driveEventWatcher.EventArrived -= DriveEventWatcher_EventArrived;
			_driveEventWatcher.Stop();
		}
		catch (Exception ex)
		{
		}
	}

	private void DriveEventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
	{
		// The event arrives off the UI thread, so the refresh is queued on the dispatcher; the
		// Action binds to the parameterless ListerRefresh overload, which also has the shell check
		// recent items.
		Application.Current.Dispatcher.BeginInvoke(new Action(ListerRefresh));
	}

	private void OnKeyDown(object sender, KeyEventArgs e)
	{
		
	}

	private void OnMouseRightDown(object sender, MouseButtonEventArgs e)
	{
		// Marks right clicks as handled so they travel no further in routing.
		e.Handled = true;
	}

	private void OnExportCommandExecuted(object sender, RoutedEventArgs e)
	{

	}

	private void OnExecuted_Lister_RotateRight(object sender, RoutedEventArgs e)
	{
	}

	private void OnExecuted_Lister_RotateLeft(object sender, RoutedEventArgs e)
	{
	}

	private void ListerRefresh()
	{
		if (Lister.RefreshCommand.CanExecute(null, Lister))
		{
			Lister.RefreshCommand.Execute(null, Lister);
		}

		(DataContext as Calretec.Boost.ViewModels.ShellViewModel).CheckRecentItems();
	}
}
