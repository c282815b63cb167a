/*
 * Models one folder in a file-browser tree and builds its contents lazily from the file system.
 * Each constructor sets the filter and a parent link; the parent chain climbs to a drive root,
 * whose parent is one shared "My Computer" node listing special folders and ready drives.
 * Directories, Files and Entries are each built on first read and cached until Refresh clears them
 * and raises change notifications. Thumbnail starts a background task that loads up to four of the
 * folder's files and hands them to the UI dispatcher, which tiles them into a 2x2 preview.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Controls;
using Calretec.Imaging;
using Calretec.Threading;

namespace Engine.ViewModels;

/// <summary>
/// A directory node whose child lists are read from disk only when a binding asks for them.
/// </summary>
public class ListerDirectory : ListerEntry, IListerDirectory
{
    private IListerDirectory m_Parent;
    private ListerDirectoryCollection m_Directories;
    private ListerEntryCollection m_Files;
    private ListerEntryCollection m_Entries;
    private Regex m_Filter;
    private ImageSource m_Thumbnail;
    /// <summary>
    /// Shared by every instance; background thumbnail tasks check its token before they read any
    /// files.
    /// </summary>
    private static CancellationTokenSource s_Cancelation = new CancellationTokenSource();
    public static ListerDirectory s_MyComputerDirectory;
    private static readonly object s_Lock = new object();
    /// <summary>
    /// One scheduler, shared by every instance, runs all thumbnail loads.
    /// </summary>
    private static TaskScheduler s_Scheduler = new OrderedTaskScheduler();

    /// <summary>
    /// Root node with no path: it lists Desktop, the user profile, Pictures and ready drives.
    /// Drives get no explicit parent, so the path constructor links each one to My Computer.
    /// </summary>
    public ListerDirectory(Regex filter)
        : base(null)
    {
        this.m_Filter = filter;
        this.m_Directories = new ListerDirectoryCollection();
        this.m_Directories.Add(new ListerDirectory(Environment.SpecialFolder.Desktop, filter));
        this.m_Directories.Add(new ListerDirectory(Environment.SpecialFolder.UserProfile, filter));
        this.m_Directories.Add(new ListerDirectory(Environment.SpecialFolder.MyPictures, filter));
        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            if (drive.IsReady)
                this.m_Directories.Add(new ListerDirectory(drive.Name, this.m_Filter, null));
        }
    }

    public ListerDirectory(Environment.SpecialFolder folder, Regex filter)
        : base(folder)
    {
        this.m_Filter = filter;
        // Only My Computer gets children here; other special folders leave m_Directories null, so
        // Directories fills it on first read.
        if (folder != Environment.SpecialFolder.MyComputer)
            return;
        this.m_Directories = new ListerDirectoryCollection();
        this.m_Directories.Add(new ListerDirectory(Environment.SpecialFolder.Desktop, this.m_Filter));
        this.m_Directories.Add(new ListerDirectory(Environment.SpecialFolder.MyDocuments, this.m_Filter));
        this.m_Directories.Add(new ListerDirectory(Environment.SpecialFolder.MyPictures, this.m_Filter));
        this.m_Directories.Add(new ListerDirectory(Environment.SpecialFolder.MyMusic, this.m_Filter));
        this.m_Directories.Add(new ListerDirectory(Environment.SpecialFolder.MyVideos, this.m_Filter));
        foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
        {
            if (driveInfo.IsReady)
                this.m_Directories.Add(new ListerDirectory(driveInfo.Name, this.m_Filter, this));
        }
    }

    public ListerDirectory(string path, Regex filter, ListerDirectory parent = null)
        : base(path)
    {
        this.m_Filter = filter;
        DirectoryInfo directoryInfo = new DirectoryInfo(path);
        // Without a given parent, each constructed parent builds its own parent in turn. For
        // "C:\A\B" that gives "C:\A", then "C:\", whose DirectoryInfo.Parent is null.
        if (parent != null)
            this.m_Parent = parent;
        else if (directoryInfo.Parent != null)
            this.m_Parent = new ListerDirectory(directoryInfo.Parent.FullName, this.m_Filter, null);
        // A path such as "C:\" (length 3, ':' at index 1, '\' at index 2) with no parent yet is a
        // drive root, so it hangs under My Computer. UNC or short paths keep a null parent.
        if (this.m_Parent != null || path.Length < 3 || (path[1] != ':' || path[2] != '\\'))
            return;
        this.m_Parent = this.MyComputerDirectory;
    }

    public ListerDirectory MyComputerDirectory
    {
        get
        {
            // Created once on first use and shared; it keeps the filter of whichever instance
            // first read it.
            if (ListerDirectory.s_MyComputerDirectory == null)
                ListerDirectory.s_MyComputerDirectory = new ListerDirectory(Environment.SpecialFolder.MyComputer, this.m_Filter);
            return ListerDirectory.s_MyComputerDirectory;
        }
    }

    public IListerDirectory Parent => this.m_Parent;

    public ListerEntryCollection Entries
    {
        get
        {
            if (this.m_Entries == null)
            {
                this.m_Entries = new ListerEntryCollection();
                // An empty FullName yields an empty, cached list.
                if (!string.IsNullOrEmpty(this.FullName))
                {
                    foreach (FileSystemInfo fileSystemInfo in new DirectoryInfo(this.FullName).GetFileSystemInfos())
                    {
                        // Items with the System attribute are skipped. Folders become directory
                        // nodes; every other file becomes a photo entry whether or not it matches
                        // the filter.
                        if ((fileSystemInfo.Attributes & FileAttributes.System) == 0)
                        {
                            if ((fileSystemInfo.Attributes & FileAttributes.Directory) != 0)
                                this.m_Entries.Add(new ListerDirectory(fileSystemInfo.FullName, this.m_Filter, null));
                            else
                                this.m_Entries.Add(new ListerPhoto(fileSystemInfo.FullName));
                        }
                    }
                }
            }
            return this.m_Entries;
        }
    }

    /// <summary>
    /// Drops the cached lists so that the next read rebuilds them from disk. The notifications make
    /// bindings re-read.
    /// </summary>
    public void Refresh()
    {
        this.m_Directories = null;
        this.m_Files = null;
        this.m_Entries = null;
        this.RaisePropertyChanged(nameof(Directories));
        this.RaisePropertyChanged(nameof(Files));
        this.RaisePropertyChanged(nameof(Entries));
    }

    public ListerDirectoryCollection Directories
    {
        get
        {
            if (this.m_Directories == null)
            {
                this.m_Directories = new ListerDirectoryCollection();
                // A node with a path lists its non-system subfolders. A pathless node lists ready
                // drives instead, with itself as parent.
                if (!string.IsNullOrEmpty(this.FullName))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(this.FullName);
                    try
                    {
                        foreach (DirectoryInfo directory in directoryInfo.GetDirectories())
                        {
                            if ((directory.Attributes & FileAttributes.System) == 0)
                                this.m_Directories.Add(new ListerDirectory(directory.FullName, this.m_Filter, null));
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                    }
                }
                else
                {
                    try
                    {
                        foreach (DriveInfo drive in DriveInfo.GetDrives())
                        {
                            if (drive.IsReady)
                                this.m_Directories.Add(new ListerDirectory(drive.Name, this.m_Filter, this));
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                    }
                }
            }
            return this.m_Directories;
        }
    }

    public ListerEntryCollection Files
    {
        get
        {
            if (this.m_Files == null)
            {
                this.m_Files = new ListerEntryCollection();
                // Only file names matching the filter are kept, so m_Filter must be non-null here.
                if (!string.IsNullOrEmpty(this.FullName))
                {
                    DirectoryInfo di = new DirectoryInfo(this.FullName);
                    try
                    {
                        foreach (FileInfo f in di.GetFiles())
                        {
                            if (this.m_Filter.IsMatch(f.Name))
                                this.m_Files.Add(new ListerPhoto(f.FullName));
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                    }
                }
            }
            return this.m_Files;
        }
    }

    public override bool IsDirectory => true;

    public override string ToString() => this.FullName;

    private void ReadFiles()
    {
        // At most four files go into the preview.
        int count = IntHelper.Min(this.Files.Count, 4);
        List<BitmapSource> bitmapSourceList = new List<BitmapSource>();
        for (int index = 0; index < count; ++index)
        {
            // The file's embedded thumbnail is taken when it has one.
            BitmapSource bitmapSource = ThumbnailHelper.LoadThumbnail(this.Files[index].FullName, 64, BitmapCreateOptions.None, true);
            // Freezing lets the bitmaps made on this worker thread be used by the dispatcher
            // thread below.
            bitmapSource.Freeze();
            bitmapSourceList.Add(bitmapSource);
        }
        // The drawing objects are built on the UI thread, which owns the bound image.
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            DrawingGroup drawingGroup = new DrawingGroup();
            for (int index = 0; index < count; ++index)
                drawingGroup.Children.Add(new ImageDrawing(bitmapSourceList[index], new Rect(index % 2 * 64, index / 2 * 64, 64, 64)));
            this.m_Thumbnail = new DrawingImage(drawingGroup);
            // Raised once the preview is set, so a listener reading Thumbnail finds it and does
            // not start another background load.
            this.RaisePropertyChanged(nameof(Thumbnail));
        }, Array.Empty<object>());
    }

    public object Thumbnail
    {
        get
        {
            // Once built, the cached preview is returned with no further work.
            if (this.m_Thumbnail != null)
                return this.m_Thumbnail;
            CancellationToken cancelationToken = ListerDirectory.s_Cancelation.Token;
            // The caller's culture is captured so the worker thread runs under the same culture.
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
                if (!cancelationToken.IsCancellationRequested)
                    this.ReadFiles();
            }, cancelationToken, TaskCreationOptions.None, ListerDirectory.s_Scheduler);
            // The first reads return null. The preview arrives later through the Thumbnail change
            // notification, and each read made before then queues another load.
            return null;
        }
    }
}
