using uStorage.Data;
using uStorage.Data.Albums;

namespace uStorage
{
    /// <summary>
    /// Link manager of the library: the links that put albums and folders into folders, events into
    /// event sets and the timeline exclusions (Instance.Links), and the picture-to-parent links of
    /// albums and events (LibraryData.PictureFileLinks, picture id in A, parent id in B).
    /// </summary>
    internal sealed class LinkManager
    {
        internal Instance library;
        internal InstanceExecutor executor;

        /// <summary>Moves an album into the folder (it leaves every other folder).</summary>
        internal void MoveToFolder(AlbumBase album, Folder folder)
        {
            library.Links.RemoveAll(l => l.Type == LinkType.Album_To_Folder && l.A == album.ID);
            Add(album, folder);
        }

        /// <summary>Moves folder a into folder b (it leaves its former parent).</summary>
        internal void MoveToFolder(Folder a, Folder b)
        {
            library.Links.RemoveAll(l => l.Type == LinkType.FolderA_Inside_FolderB && l.A == a.ID);
            Add(a, b);
        }

        /// <summary>Creates an album with the name inside the folder.</summary>
        internal Album CreateAlbumInFolder(string name, Folder folder)
        {
            var album = Fabric.ConstructAlbum();
            album.SetNameInternal(name);
            Add(album, folder);
            return album;
        }

        /// <summary>Creates a folder with the name inside the folder.</summary>
        internal Folder CreateFolderInFolder(string name, Folder folder)
        {
            var created = Fabric.ConstructFolder(name);
            Add(created, folder);
            return created;
        }

        internal void Add(AlbumBase album, Folder folder)
        {
            library.Links.Add(new Link_Album_To_Folder(album, folder));
        }

        internal void Add(Folder a, Folder b)
        {
            library.Links.Add(new Link_FolderA_Inside_FolderB(a, b));
        }

        /// <summary>Takes the event out of the set.</summary>
        internal void RemoveFromSet(Event ev, EventSet set) => UnlinkEventFromSet(ev, set);

        /// <summary>Puts the events into the set.</summary>
        internal void AddToSet(List<Event> events, EventSet set) => events.ForEach(e => LinkEventToSet(e, set));

        /// <summary>Puts the event into the set.</summary>
        internal void AddToSet(Event ev, EventSet set) => LinkEventToSet(ev, set);

        /// <summary>Links the event to the set, once.</summary>
        internal void LinkEventToSet(Event ev, EventSet set)
        {
            if (ev == null || set == null) return;
            if (!library.Links.Any(l => l.Type == LinkType.Event_To_EventSet && l.A == ev.ID && l.B == set.ID))
                library.Links.Add(new Link_Event_To_EventSet(ev, set));
        }

        internal void UnlinkEventFromSet(Event ev, EventSet set)
        {
            if (ev == null || set == null) return;
            library.Links.RemoveAll(l => l.Type == LinkType.Event_To_EventSet && l.A == ev.ID && l.B == set.ID);
        }

        /// <summary>The events excluded from the timeline.</summary>
        internal IEnumerable<Event> ExcludedFromTimeline() =>
            library.Links.Where(l => l.Type == LinkType.Event_Is_ExcludedFromTimeline)
                .Select(l => executor.ObjectNullable(l.A) as Event)
                .Where(e => e != null)
                .ToList();

        /// <summary>Puts the picture into the album or event.</summary>
        internal void AddToParent(PictureFile file, PictureFileParent parent)
        {
            if (file == null || parent == null) return;
            library.Index.PictureFileLinks.TryAdd(new Link_PictureFile_To_Parent(file.ID, parent.ID), 0);
        }

        internal void AddToParent(List<PictureFile> files, PictureFileParent parent) => files.ForEach(f => AddToParent(f, parent));

        /// <summary>Takes the pictures out of the album or event.</summary>
        internal void RemoveFromParent(List<PictureFile> files, PictureFileParent parent) => PictureFiles_RemoveLinks(files, parent);

        /// <summary>Takes the pictures out of the album or event, or out of all of them when the parent is null.</summary>
        internal void PictureFiles_RemoveLinks(List<PictureFile> files, PictureFileParent parent)
        {
            var ids = new HashSet<int>(files.Select(f => f.ID));
            foreach (var link in library.Index.PictureFileLinks.Keys.Where(l => ids.Contains(l.A) && (parent == null || l.B == parent.ID)).ToList())
                library.Index.PictureFileLinks.TryRemove(link, out _);
        }

        /// <summary>The parent links of each of the pictures, by picture id.</summary>
        internal Dictionary<int, IEnumerable<Link_PictureFile_To_Parent>> Parent_Link_All(List<PictureFile> files)
        {
            var ids = new HashSet<int>(files.Select(f => f.ID));
            var result = files.Select(f => f.ID).Distinct()
                .ToDictionary(id => id, id => (IEnumerable<Link_PictureFile_To_Parent>)new List<Link_PictureFile_To_Parent>());
            foreach (var link in library.Index.PictureFileLinks.Keys)
                if (ids.Contains(link.A))
                    ((List<Link_PictureFile_To_Parent>)result[link.A]).Add(link);
            return result;
        }

        /// <summary>
        /// Takes a deleted object out of the containers that list it: an event out of the set, a
        /// folder out of its parent folder. The trash record keeps where it was.
        /// </summary>
        internal void RemoveFromContainers(Event ev, EventSet set) => UnlinkEventFromSet(ev, set);

        internal void RemoveFromContainers(Folder folder) =>
            library.Links.RemoveAll(l => l.Type == LinkType.FolderA_Inside_FolderB && l.A == folder.ID);
    }
}
