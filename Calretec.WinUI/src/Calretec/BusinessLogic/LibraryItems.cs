/*
 * Gives the library items for whatever the navigation shows, as thumbnails, and is installed as
 * the navigation's item loader by LibraryConsumers. For picks one executor query by the target's
 * type and maps each result through ToThumb. A target of no known type gives null, while a known
 * one with no items gives an empty list.
 */
using Calretec.Models;
using uCoreServices.Enumerations;
using uCoreServices.Interfaces;
using uPhoto.Controls;
using uStorage;
using uStorage.Data;
using uStorage.Data.Albums;

namespace Calretec.BusinessLogic
{
    /// <summary>The items the library holds for what the navigation shows (a node, an album, a folder, a person…).</summary>
    public static class LibraryItems
    {
        /// <summary>The items of the object as thumbnails, or null when the library holds none for it.</summary>
        public static IEnumerable<ThumbInfo> For(object target)
        {
            // One executor is read and used for every query below.
            InstanceExecutor executor = DB.DBInstance.Executor;
            // Cases are tried in order, so an object matching two patterns gets the earlier query:
            // a PictureFile is taken before the IEnumerable case, and a PictureFileParent before
            // the month and album cases. A closed safe gives an empty sequence, not null.
            IEnumerable<IThumbObject> items = target switch
            {
                PictureFile file => new[] { file },
                IEnumerable<IThumbObject> found => found,
                PictureFileParent parent => executor.PictureFileParent_FilesWithOutProtected(parent),
                CalendarMonthQueryAlbum month => executor.CalendarMonth_FilesWithOutProtected(month),
                AlbumBase album => executor.AlbumBase_GetContentWithoutProtected(album),
                Folder folder => executor.Folder_FoldersWithOutProtected(folder).Cast<IThumbObject>()
                    .Concat(executor.Folder_AlbumsWithOutProtected(folder)),
                VirtualFolderNode onDisk => executor.VirtualFolder_GetContent(onDisk, uCoreServices.Settings.ProjectSettings.ThumbViewer.Folders_ShowNestedContent),
                FirstPath onDisk => executor.Folders_GetPicturesByFirstPath(new List<FirstPath> { onDisk }).Values.SelectMany(f => f),
                Person person => executor.Faces_Cluster_GetFiles(person).Values.Distinct(),
                Location place => executor.Geo_GetFiles(place),
                Node_Photos => executor.GetPictureFiles_NotDeleted(),
                Node_Years => executor.Calendar_GetYears(),
                Node_Months => executor.Calendar_GetMonths(),
                Node_Events => executor.EventSet_EventsWithOutProtected(executor.EventsSet),
                Node_Places => executor.Geo_GetGPSPhotos(),
                Node_Trash => executor.Trash_GetAllTrashObjects(),
                Node_Faces => executor.Faces_GetPersons(),
                Node_Protected => executor.Safes,
                Safe safe => safe.IsOpened() ? executor.Safe_GetSafedObjects(safe) : Enumerable.Empty<IThumbObject>(),
                _ => null,
            };
            // Null entries are dropped, and ToList runs the query now rather than when the result
            // is enumerated; a null from the default case passes through as null.
            return items?.Where(i => i != null).Select(ToThumb).ToList();
        }

        /// <summary>
        /// A PictureFile gets an item type from its format and is dated by CreationTime; e.g. MP4
        /// gives Video and an unlisted format gives Photo. Any other object is a Folder or Other,
        /// dated by its SortDate.
        /// </summary>
        private static ThumbInfo ToThumb(IThumbObject item)
        {
            if (item is PictureFile file)
            {
                ItemType type = file.PictureFormat switch
                {
                    BinaryFormat.RAW or BinaryFormat.WicRAW => ItemType.RawImage,
                    BinaryFormat.MP4 or BinaryFormat.M4V or BinaryFormat.Avi or BinaryFormat.Movie => ItemType.Video,
                    _ => ItemType.Photo,
                };
                return new ThumbInfo(file, type, file.CreationTime);
            }
            return new ThumbInfo(item, item is Folder ? ItemType.Folder : ItemType.Other, item.SortDate);
        }
    }
}
