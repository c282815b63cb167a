/*
 * Walks the folder tree, which is stored as library links: folder-in-folder links and
 * album-to-folder links, each with the child in A and the parent in B. Sizes, nested albums and
 * covers leave out closed (protected) folders and albums via Safe_GetClosedObjectByType, and a
 * closed folder hides its whole subtree. Folder_GetFolderTree and Folder_FoldersAll do not filter
 * closed folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;
using uStorage.Data.Albums;

namespace uStorage
{
    public partial class InstanceExecutor
    {
        /// <summary>
        /// Adds the file sizes of the non-protected Albums directly inside the folder, then
        /// recurses into the non-protected subfolders. Other AlbumBase kinds add nothing.
        /// </summary>
        public long Folder_GetFilesSize(Folder obj)
        {
            long size = 0;
            foreach (var item in Folder_AlbumsWithOutProtected(obj))
            {
                if (item is Album)
                {
                    size += PictureFileParent_GetFilesSize(item as Album);
                }
            }

            foreach (var item in Folder_FoldersWithOutProtected(obj))
            {
                size += Folder_GetFilesSize(item);
            }

            return size;
        }

        // folders

        public IEnumerable<Folder> Folder_GetFolderTree(Folder obj)
        {
            // The folder itself plus every descendant folder, closed ones included. Union drops
            // repeats.
            return new List<Folder>() { obj }.AsEnumerable()
                .Union(GetFoldersRecusive(Folder_FoldersAll(obj)));
        }

        private IEnumerable<Folder> GetFoldersRecusive(IEnumerable<Folder> input)
        {
            // Each level unions its children with all of their descendants, depth-first.
            return input.Union(input.SelectMany(f => GetFoldersRecusive(Folder_FoldersAll(f))));
        }
        public IEnumerable<Folder> Folder_FoldersAll(Folder obj)
        {
            // Folder-in-folder links have the parent in B and the child in A.
            return _library.Links.Where(l => l.Type == LinkType.FolderA_Inside_FolderB && l.B == obj.ID)
                .Select(l => l.GetA).Cast<Folder>().ToList();
        }

        public IEnumerable<Folder> Folder_FoldersWithOutProtected(Folder obj)
        {
            return this.Folder_FoldersAll(obj).Except(Safe_GetClosedObjectByType<Folder>());
        }


        public IEnumerable<AlbumBase> Folder_AlbumsAll(Folder obj)
        {
            // Album-to-folder links have the folder in B and the album in A.
            return _library.Links.Where(l => l.Type == LinkType.Album_To_Folder && l.B == obj.ID)
                .Select(l => l.GetA).Cast<AlbumBase>().ToList();
        }

        public IEnumerable<AlbumBase> Folder_AlbumsWithOutProtected(Folder obj)
        {
            return this.Folder_AlbumsAll(obj).Except(Safe_GetClosedObjectByType<AlbumBase>());
        }

        /// <summary>
        /// First throws for a folder with no parent link, such as a top-level folder.
        /// </summary>
        public Folder Folder_GetParent(Folder folder)
        {
            return (Folder)_library.Links.First(l => l.Type == LinkType.FolderA_Inside_FolderB && l.A == folder.ID).GetB;
        }

        public Folder Folder_GetParentFolderOfAlbum(AlbumBase a)
        {
            // Null when the album has no folder link or its B side is not a Folder.
            var link = _library.Links.FirstOrDefault(l => l.Type == LinkType.Album_To_Folder && l.A == a.ID);
            return link?.GetB as Folder;
        }

        public IEnumerable<AlbumBase> Folder_GetAlbumsAllNested(Folder obj)
        {
            List<AlbumBase> res = new List<AlbumBase>();
            res.AddRange(this.Folder_AlbumsWithOutProtected(obj));
            // The same filtering as Folder_FoldersWithOutProtected, so closed subtrees contribute
            // no albums.
            foreach (var folder in this.Folder_FoldersAll(obj).Except(Safe_GetClosedObjectByType<Folder>()))
            {
                res.AddRange(this.Folder_GetAlbumsAllNested(folder));
            }

            // Except also removes duplicates, so an album reached twice is listed once.
            return res.Except(Safe_GetClosedObjectByType<AlbumBase>());
        }

        /// <summary>
        /// Keeps the cover if that file is still among the files of the non-protected nested
        /// Albums. Otherwise the cover becomes the first such file id, or 0 when there are none.
        /// </summary>
        public void Folder_EnsureCover(Folder f)
        {
            var filesContained = Folder_GetAlbumsAllNested(f)
                                    .Where(i => i is Album)
                                    .SelectMany(b => PictureFiles_OnlyByID((b as Album).Files))
                                    .Select(d => d.ID);

            if (!filesContained.Contains(f._CoverFileId))
            {
                f._CoverFileId = filesContained.Count() > 0 ? filesContained.First() : 0;
            }
        }
    }
}
