/*
 * Query album that groups Flickr albums, tagged through its constructor with
 * AlbumType.FlickrAlbumsSet.
 */
using ProtoBuf;
using uCoreServices.TreeView;
using uStorage.Data.Albums;

namespace uStorage.Data
{
    [ProtoContract]
    public sealed class FlickrAlbumsSet : QueryAlbum, ITreeNodeItemsCount
    {
        public FlickrAlbumsSet()
        {
            Type = AlbumType.FlickrAlbumsSet;
        }
    }
}
