/*
 * Marks the favorites album: the constructor sets the type to Favorites, and the class adds no
 * fields.
 */
using ProtoBuf;
using uCoreServices.Enumerations;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class FavoritesQueryAlbum : QueryAlbum, ITreeNodeItemsCount
    {

        public FavoritesQueryAlbum()
        {
            Type = AlbumType.Favorites;
        }
    }
}
