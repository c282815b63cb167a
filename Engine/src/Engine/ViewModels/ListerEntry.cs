using System;
using System.ComponentModel;
using System.IO;
using Calretec.Controls;

namespace Engine.ViewModels;

/// <summary>
/// A file-system entry shown by the film strip's lister: a path, or a special folder resolved to
/// its path (the computer node has none, so its <see cref="FullName"/> is empty).
/// </summary>
public abstract class ListerEntry : IListerEntry, INotifyPropertyChanged
{
    private readonly string m_Name;

    protected ListerEntry(string path)
    {
        FullName = path;
        m_Name = NameOf(path);
    }

    protected ListerEntry(Environment.SpecialFolder folder)
    {
        FullName = Environment.GetFolderPath(folder);
        m_Name = string.IsNullOrEmpty(FullName) ? folder.ToString() : NameOf(FullName);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public string FullName { get; }

    public string Name => m_Name;

    public string DisplayName => m_Name;

    public virtual bool IsDirectory => false;

    public object Icon => null;

    public virtual object Thumbnail => null;

    public string Description => FullName;

    public uint Flags => 0;

    public object Tag { get; set; }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// The last part of the path; a drive root such as "C:\" keeps the whole path.
    /// </summary>
    private static string NameOf(string path)
    {
        if (string.IsNullOrEmpty(path))
            return path;
        var name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        return string.IsNullOrEmpty(name) || name.EndsWith(":") ? path : name;
    }
}
