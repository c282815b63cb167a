/*
 * A WinUI control that lists drives, folders and importable media files and lets the user browse
 * and select them. Every navigation path (GoComputer, GoDesktop, GoUp, SetPath, NavigateTo and
 * double-tap) ends in SetItems. SetItems replaces the bound collection, updates the empty-state
 * text and raises NavigationChanged. A null current directory means the drive list is shown.
 * Thumbnails are requested one item at a time as the list realizes containers, through a loader
 * built on the control's dispatcher queue.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using uCoreServices.FAL;
using uCoreServices.IO;

namespace Calretec.WinUI.ImportBrowser;

public sealed partial class LocalFileBrowser : UserControl
{
    private readonly ObservableCollection<LocalBrowserItem> items = new ObservableCollection<LocalBrowserItem>();
    private readonly ThumbnailLoader thumbnailProcessor;
    /// <summary>
    /// Null while the drive list is shown, so GoUp has nothing to climb from in that state.
    /// </summary>
    private DirectoryInfoExt? currentDirectory;

    public LocalFileBrowser()
    {
        InitializeComponent();
        // The loader gets this control's dispatcher queue and is started before the list is bound
        // to Items.
        thumbnailProcessor = new ThumbnailLoader(DispatcherQueue);
        thumbnailProcessor.Start();
        FileList.ItemsSource = Items;
    }

    public ObservableCollection<LocalBrowserItem> Items => items;

    /// <summary>
    /// Builds a new list on each call, so callers get a snapshot of the selection at that moment.
    /// </summary>
    public IReadOnlyList<LocalBrowserItem> Selection => FileList.SelectedItems.Cast<LocalBrowserItem>().ToList();

    public DirectoryInfoExt? CurrentDirectory => currentDirectory;

    private void SetCurrentDirectory(DirectoryInfoExt? value)
    {
        currentDirectory = value;
    }

    public event EventHandler NavigationChanged;

    public event EventHandler SelectionChanged;

    public void GoComputer()
    {
        SetCurrentDirectory(null);
        var list = new List<LocalBrowserItem>();
        // Drives are ordered by root path, ignoring case, so "C:\" comes before "D:\".
        foreach (var di in DriveInfoExt.GetDrivesInfo().Values.OrderBy(x => x.RootDirectory, StringComparer.OrdinalIgnoreCase))
        {
            var dx = new DirectoryInfoExt(di);
            // For example, label "Data" on root "D:\" shows as "Data (D:)", and an unlabeled drive
            // shows as "D:\".
            var name = string.IsNullOrEmpty(di.VolumeLabel) ? di.RootDirectory : $"{di.VolumeLabel} ({di.RootDirectory.TrimEnd('\\')})";
            list.Add(new LocalBrowserItem(dx, name));
        }

        SetItems(list);
    }

    public void GoDesktop()
    {
        NavigateTo(new DirectoryInfoExt(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)));
    }

    public void GoUp()
    {
        if (currentDirectory == null)
        {
            return;
        }

        var root = Path.GetPathRoot(currentDirectory.FullName);
        // Trailing backslashes are trimmed on both sides, so a current path of "C:\" matches root
        // "C:\" and leads to the drive list rather than a parent lookup.
        if (string.Equals(currentDirectory.FullName.TrimEnd('\\'), root?.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
        {
            GoComputer();
            return;
        }

        var parent = Directory.GetParent(currentDirectory.FullName);
        // GetParent returns null at a root, which is a second route back to the drive list.
        if (parent == null)
        {
            GoComputer();
            return;
        }

        NavigateTo(new DirectoryInfoExt(parent.FullName));
    }

    public void SetPath(string path)
    {
        // An empty or nonexistent path falls back to the drive list instead of opening a missing
        // folder.
        if (!string.IsNullOrEmpty(path) && FileSystem.IsDirectoryExists(path))
        {
            NavigateTo(new DirectoryInfoExt(path));
            return;
        }

        GoComputer();
    }

    public void NavigateTo(DirectoryInfoExt directory)
    {
        if (directory == null)
        {
            GoComputer();
            return;
        }

        SetCurrentDirectory(directory);
        // Folders come first, then files, and each group is sorted by name ignoring case.
        var dirs = FAL.DirectoryGetSubdirectories(directory)
            .Select(d => new LocalBrowserItem(d))
            .OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase);
        // Only files whose media kind is recognized are listed; all other files are dropped.
        var files = FAL.DirectoryGetFilesByMask(directory, "*.*")
            .Where(x => FileInfoExt.GetMediaKind(x) != MediaKind.Unknown)
            .Select(f => new LocalBrowserItem(f))
            .OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase);
        SetItems(dirs.Concat(files).ToList());
    }

    private void SetItems(List<LocalBrowserItem> value)
    {
        // The thumbnail queue is cleared before the old items go and restarted after the new ones
        // are added, and new items queue as their containers are realized.
        thumbnailProcessor.ClearQueue();
        Items.Clear();
        foreach (var item in value)
        {
            Items.Add(item);
        }

        thumbnailProcessor.Start();
        EmptyText.Text = uPhoto.ResourceStrings.Import.There_are_no_files;
        // The empty message is visible only when nothing was listed, for example a folder holding
        // no subfolders and no media files.
        EmptyText.Visibility = Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        NavigationChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Navigate on double click: directory opened, file ignored.
    /// </summary>
    private void FileList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        if (e.OriginalSource is FrameworkElement fe && fe.DataContext is LocalBrowserItem item && item.IsFolder)
        {
            NavigateTo(item.Directory);
        }
    }

    /// <summary>
    /// Queues the thumbnail of a realized item.
    /// </summary>
    private void FileList_ContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
    {
        // Containers headed for recycling hold no item to show, so no thumbnail is requested for
        // them.
        if (args.InRecycleQueue)
        {
            return;
        }

        if (args.Item is LocalBrowserItem item)
        {
            thumbnailProcessor.ProcessItem(item);
        }
    }

    private void FileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }
}
