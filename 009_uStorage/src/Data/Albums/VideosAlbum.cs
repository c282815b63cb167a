using ProtoBuf;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class VideosAlbum : QueryAlbum, ITreeNodeItemsCount
    {
        [ProtoMember(1)]
        public AlbumType Type;

        public VideosAlbum()
        {
            // Only this hiding Type field is set. The base AlbumBase.Type stays unset.
            Type = AlbumType.Camera;
        }
    }
}
