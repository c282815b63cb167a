using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml.Media.Imaging;
using Calretec.WinUI.MemoryCardBrowser;
using uCoreServices.FAL;

namespace Calretec.WinUI.ImportBrowser;

/// <summary>
/// An entry in the local (operating-system) file browser:
/// either a directory or a file with a lazily populated thumbnail.
/// </summary>
public sealed partial class LocalBrowserItem : ObservableObject, IThumbnailTarget
{
    /// <summary>True for directory entries.</summary>
    public bool IsFolder { get; }

    /// <summary>Display name; for folders it may be overridden.</summary>
    public string Name { get; }

    /// <inheritdoc />
    public string FullPath { get; }

    /// <summary>Backing directory handle for folders; otherwise <c>null</c>.</summary>
    public DirectoryInfoExt? Directory { get; }

    /// <summary>Backing file handle for files; otherwise <c>null</c>.</summary>
    public FileInfoExt? File { get; }

    /// <inheritdoc />
    public FileInfoExt? Info => File;

    /// <summary>Thumbnail bitmap, populated lazily by the browser.</summary>
    [ObservableProperty]
    private WriteableBitmap? thumbnail;

    /// <param name="directory">The directory entry.</param>
    /// <param name="displayName">Optional display name override.</param>
    public LocalBrowserItem(DirectoryInfoExt directory, string? displayName = null)
    {
        // Folder items leave File null, so Info is null for them.
        IsFolder = true;
        Directory = directory;
        // The override lets roots such as drives or the desktop show a friendlier label than the
        // directory name.
        Name = displayName ?? directory.Name;
        FullPath = directory.FullName;
    }

    /// <param name="file">The file entry.</param>
    public LocalBrowserItem(FileInfoExt file)
    {
        // File items leave Directory null; exactly one of Directory or File is set, matching
        // IsFolder.
        IsFolder = false;
        File = file;
        Name = file.Name;
        // FullPath is fixed at construction and does not follow later renames of the file.
        FullPath = file.FullName;
    }
}
