/*
 * Builds sidecar paths for an image inside a .PhotoFix folder beside it; thumbnails and settings
 * share that folder.
 */
using System.IO;

namespace Calretec.Engine.Models;

public class PhotoFixHelper
{
    /// <summary>
    /// Public and mutable; changing it moves every path built afterwards.
    /// </summary>
    public static string SidecarFolderName = ".PhotoFix";
    public static string GetRootFolder(string path, bool createFolder = false)
    {
        var thumbnailRootFolder = Path.Combine(Path.GetDirectoryName(path)!, SidecarFolderName);
        // The folder is created only when asked for and missing; otherwise the path is returned
        // even if the folder does not exist.
        if (createFolder && !Directory.Exists(thumbnailRootFolder))
        {
            Directory.CreateDirectory(thumbnailRootFolder);
        }

        return thumbnailRootFolder;
    }

    public static string GetThumbnailFolder(string path, bool createFolder = false)
    {
        return GetRootFolder(path, createFolder);
    }

    public static string GetSettingFolder(string path, bool createFolder = false)
    {
        return GetRootFolder(path, createFolder);
    }

    /// <summary>
    /// For photos\a.jpg this gives photos\.PhotoFix\a.jpg.thumbnail, and GetSettingFileName gives
    /// photos\.PhotoFix\a.jpg.PhotoFix.xml.
    /// </summary>
    public static string GetThumbnailFileName(string path, bool createFolder = false)
    {
        return Path.Combine(GetThumbnailFolder(path, createFolder), Path.GetFileName(path) + ".thumbnail");
    }

    public static string GetSettingFileName(string path, bool createFolder = false)
    {
        return Path.Combine(GetSettingFolder(path, createFolder), Path.GetFileName(path) + ".PhotoFix.xml");
    }
}
