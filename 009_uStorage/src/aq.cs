using uStorage.Data;
using uStorage.Data.Albums;

namespace uStorage
{
    /// <summary>
    /// Link manager of the library: the links that put albums and folders into folders, events into
    /// event sets and the timeline exclusions (Instance.Links), and the picture-to-parent links of
    /// albums and events (LibraryData.PictureFileLinks, picture id in A, parent id in B).
    /// </summary>
    internal sealed class aq
    {
        internal Instance lo;
        internal InstanceExecutor lp;

        /// <summary>Moves an album into the folder (it leaves every other folder).</summary>
        internal void lq(AlbumBase album, Folder folder)
        {
            lo.Links.RemoveAll(l => l.Type == LinkType.Album_To_Folder && l.A == album.ID);
            Add(album, folder);
        }

        /// <summary>Moves folder a into folder b (it leaves its former parent).</summary>
        internal void lq(Folder a, Folder b)
        {
            lo.Links.RemoveAll(l => l.Type == LinkType.FolderA_Inside_FolderB && l.A == a.ID);
            Add(a, b);
        }

        /// <summary>Creates an album with the name inside the folder.</summary>
        internal Album lq(string name, Folder folder)
        {
            var album = Fabric.ConstructAlbum();
            album.SetNameInternal(name);
            Add(album, folder);
            return album;
        }

        /// <summary>Creates a folder with the name inside the folder.</summary>
        internal Folder bcw(string name, Folder folder)
        {
            var created = Fabric.ConstructFolder(name);
            Add(created, folder);
            return created;
        }

        internal void Add(AlbumBase album, Folder folder)
        {
            lo.Links.Add(new Link_Album_To_Folder(album, folder));
        }

        internal void Add(Folder a, Folder b)
        {
            lo.Links.Add(new Link_FolderA_Inside_FolderB(a, b));
        }

        /// <summary>Takes the event out of the set.</summary>
        internal void lq(Event ev, EventSet set) => Game_Remove(ev, set);

        /// <summary>Puts the events into the set.</summary>
        internal void lq(List<Event> events, EventSet set) => events.ForEach(e => Game_Add(e, set));

        /// <summary>Puts the event into the set.</summary>
        internal void lr(Event ev, EventSet set) => Game_Add(ev, set);

        /// <summary>Links the event to the set, once.</summary>
        internal void Game_Add(Event ev, EventSet set)
        {
            if (ev == null || set == null) return;
            if (!lo.Links.Any(l => l.Type == LinkType.Event_To_EventSet && l.A == ev.ID && l.B == set.ID))
                lo.Links.Add(new Link_Event_To_EventSet(ev, set));
        }

        internal void Game_Remove(Event ev, EventSet set)
        {
            if (ev == null || set == null) return;
            lo.Links.RemoveAll(l => l.Type == LinkType.Event_To_EventSet && l.A == ev.ID && l.B == set.ID);
        }

        /// <summary>The events excluded from the timeline.</summary>
        internal IEnumerable<Event> lq() =>
            lo.Links.Where(l => l.Type == LinkType.Event_Is_ExcludedFromTimeline)
                .Select(l => lp.ObjectNullable(l.A) as Event)
                .Where(e => e != null)
                .ToList();

        /// <summary>Puts the picture into the album or event.</summary>
        internal void lq(PictureFile file, PictureFileParent parent)
        {
            if (file == null || parent == null) return;
            lo.Index.PictureFileLinks.TryAdd(new Link_PictureFile_To_Parent(file.ID, parent.ID), 0);
        }

        internal void lq(List<PictureFile> files, PictureFileParent parent) => files.ForEach(f => lq(f, parent));

        /// <summary>Takes the pictures out of the album or event.</summary>
        internal void lr(List<PictureFile> files, PictureFileParent parent) => PictureFiles_RemoveLinks(files, parent);

        /// <summary>Takes the pictures out of the album or event, or out of all of them when the parent is null.</summary>
        internal void PictureFiles_RemoveLinks(List<PictureFile> files, PictureFileParent parent)
        {
            var ids = new HashSet<int>(files.Select(f => f.ID));
            foreach (var link in lo.Index.PictureFileLinks.Keys.Where(l => ids.Contains(l.A) && (parent == null || l.B == parent.ID)).ToList())
                lo.Index.PictureFileLinks.TryRemove(link, out _);
        }

        /// <summary>The parent links of each of the pictures, by picture id.</summary>
        internal Dictionary<int, IEnumerable<Link_PictureFile_To_Parent>> Parent_Link_All(List<PictureFile> files)
        {
            var ids = new HashSet<int>(files.Select(f => f.ID));
            var result = files.Select(f => f.ID).Distinct()
                .ToDictionary(id => id, id => (IEnumerable<Link_PictureFile_To_Parent>)new List<Link_PictureFile_To_Parent>());
            foreach (var link in lo.Index.PictureFileLinks.Keys)
                if (ids.Contains(link.A))
                    ((List<Link_PictureFile_To_Parent>)result[link.A]).Add(link);
            return result;
        }

        /// <summary>
        /// Takes a deleted object out of the containers that list it: an event out of the set, a
        /// folder out of its parent folder. The trash record keeps where it was.
        /// </summary>
        internal void EntityVessel_Add(Event ev, EventSet set) => Game_Remove(ev, set);

        internal void EntityVessel_Add(Folder folder) =>
            lo.Links.RemoveAll(l => l.Type == LinkType.FolderA_Inside_FolderB && l.A == folder.ID);
    }
}
