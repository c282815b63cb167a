#nullable enable
using Microsoft.UI.Xaml.Media.Imaging;
using uCoreServices.FAL;

namespace Calretec.WinUI.MemoryCardBrowser;

/// <summary>
/// Interface implemented by items that receive a thumbnail.
/// </summary>
public interface IThumbnailTarget {
    FileInfoExt Info { get; }
    /// <summary>
    /// May be null, so callers must check before reading the file.
    /// </summary>
    string? FullPath { get; }
    /// <summary>
    /// Settable so the loader can assign the bitmap once decoding finishes; null until then.
    /// </summary>
    WriteableBitmap? Thumbnail { get; set; }
}
