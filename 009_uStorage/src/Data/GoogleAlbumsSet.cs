using ProtoBuf;
using uCoreServices.TreeView;
using uStorage.Data.Albums;

namespace uStorage.Data
{
    [ProtoContract]
    public sealed class GoogleAlbumsSet : QueryAlbum, ITreeNodeItemsCount
    {
        public GoogleAlbumsSet()
        {
            // Shares the enum value with FlickrAlbumsSet, so code that tests Type alone cannot
            // tell the two apart.
            Type = AlbumType.FlickrAlbumsSet;
        }
    }
}
