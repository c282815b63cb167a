using uStorage;
using uStorage.Data;

/// <summary>
/// The first paths (folders on disk that hold library pictures) kept in the private FirstPaths
/// table: found by id, found or added by folder, or listed.
/// </summary>
internal sealed partial class LibraryData
{
    /// <summary>The first path with the id, or null.</summary>
    internal FirstPath GetFirstPath(int id)
    {
        lock (syncRoot)
            return FirstPaths.TryGetValue(id, out var path) ? path : null;
    }

    /// <summary>
    /// The first path of the folder (compared without case and trailing separators); a new one is
    /// made and kept when the folder has none.
    /// </summary>
    internal FirstPath EnsureFirstPath(string directory)
    {
        string key = Key(directory);
        lock (syncRoot)
        {
            var found = FirstPaths.Values.FirstOrDefault(p => Key(p.Path) == key);
            if (found != null) return found;
            var created = new FirstPath(directory, directory);
            Fabric.InitNoAdd(created);
            FirstPaths.Add(created.ID, created);
            IdsByName[NameKey(created.Path)] = created.ID;
            return created;
        }
    }

    /// <summary>Every first path of the library.</summary>
    internal IEnumerable<FirstPath> GetFirstPaths()
    {
        lock (syncRoot)
            return FirstPaths.Values.ToList();
    }

    private static string Key(string directory) =>
        (directory ?? string.Empty).Replace('/', '\\').TrimEnd('\\').ToLowerInvariant();

    /// <summary>The key of a first path in IdsByName: its path lowercased, without surrounding backslashes.</summary>
    private static string NameKey(string path) => path.ToLowerInvariant().Trim('\\');
}

/// <summary>
/// Indexes the place and render-check code keeps beside the tables above (tags 17 and 18 are new).
/// </summary>
internal sealed partial class LibraryData
{
    /// <summary>Pictures whose rendering was checked.</summary>
    [ProtoBuf.ProtoMember(17)] internal HashSet<int> RenderChecked = new HashSet<int>();

    /// <summary>Words of place names → ids of the places.</summary>
    [ProtoBuf.ProtoMember(18)]
    internal System.Collections.Concurrent.ConcurrentDictionary<string, System.Collections.Concurrent.ConcurrentDictionary<int, uint>> LocationKeywords =
        new System.Collections.Concurrent.ConcurrentDictionary<string, System.Collections.Concurrent.ConcurrentDictionary<int, uint>>();
}

/// <summary>
/// Tables the integrity check keeps beside the ones above (tags 19 to 21 are new): pictures by
/// dominant colour, and the ids that take part in albums and in faces.
/// </summary>
internal sealed partial class LibraryData
{
    [ProtoBuf.ProtoMember(19)]
    internal System.Collections.Concurrent.ConcurrentDictionary<string, System.Collections.Concurrent.ConcurrentDictionary<int, uint>> ColorIndex =
        new System.Collections.Concurrent.ConcurrentDictionary<string, System.Collections.Concurrent.ConcurrentDictionary<int, uint>>();

    [ProtoBuf.ProtoMember(20)] internal HashSet<int> AlbumPictureIds = new HashSet<int>();

    [ProtoBuf.ProtoMember(21)] internal HashSet<int> FacePictureIds = new HashSet<int>();

    /// <summary>The pictures filed under the keyword (empty when none).</summary>
    internal ICollection<int> AllEqual(string word) =>
        KeywordIndex.TryGetValue(word ?? string.Empty, out var ids) ? ids.Keys : new List<int>();

    internal IEnumerable<int> GetAllEquals(string word) => AllEqual(word).ToList();

    /// <summary>The video pictures of the library.</summary>
    internal HashSet<int> is_Videos => new HashSet<int>(PictureFiles.Values.OfType<VideoFile>().Select(v => v.ID));
}

internal sealed partial class LibraryData
{
    /// <summary>
    /// Ids of the pictures filed under a keyword that contains the text (or, when not partial,
    /// equals it), ignoring case.
    /// </summary>
    internal IEnumerable<int> KeywordPictureIds(string text, bool partial) =>
        KeywordIndex.Where(k => partial
                ? k.Key.Contains(text, StringComparison.CurrentCultureIgnoreCase)
                : string.Equals(k.Key, text, StringComparison.CurrentCultureIgnoreCase))
            .SelectMany(k => k.Value.Keys).Distinct().ToList();

    /// <summary>The pictures taken with a camera whose model contains the text.</summary>
    internal IEnumerable<PictureFile> CameraModelPictures(string text) =>
        TextIndex.Where(k => k.Key.Contains(text, StringComparison.CurrentCultureIgnoreCase))
            .SelectMany(k => k.Value.Keys).Distinct()
            .Where(PictureFiles.ContainsKey).Select(id => PictureFiles[id]).ToList();
}

internal sealed partial class LibraryData
{
    /// <summary>Forgets the first path.</summary>
    internal void RemoveFirstPath(FirstPath path)
    {
        lock (syncRoot)
        {
            FirstPaths.Remove(path.ID);
            IdsByName.Remove(NameKey(path.Path));
        }
    }
}

internal sealed partial class LibraryData
{
    /// <summary>Gives the first path a new folder path.</summary>
    internal void SetPath(FirstPath path, string newPath)
    {
        lock (syncRoot)
        {
            IdsByName.Remove(NameKey(path.Path));
            path.RenameTo(newPath);
            IdsByName[NameKey(newPath)] = path.ID;
        }
    }
}
