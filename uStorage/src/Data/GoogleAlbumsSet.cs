/*
 * A query album kept with protobuf-net whose constructor tags it as a Google albums set.
 */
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
            // The contract does not skip constructors, so this also runs when records are loaded.
            Type = AlbumType.GoogleAlbumsSet;
        }
    }
}
