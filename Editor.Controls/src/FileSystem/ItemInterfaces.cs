namespace Calretec.FileSystem
{
    /// <summary>
    /// A file of a file system.
    /// </summary>
    public interface IFileInfo : IFileSystemItemInfo
    {
    }

    /// <summary>
    /// A folder of a file system.
    /// </summary>
    public interface IDirectoryInfo : IFileSystemItemInfo
    {
    }
}
