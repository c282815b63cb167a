using ProtoBuf;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class LongExposure : QueryAlbum, ITreeNodeItemsCount
    {
        [ProtoMember(1)]
        public AlbumType Type;

        public LongExposure()
        {
            // This hides the base Type field, so the base AlbumBase.Type is set here as well.
            Type = AlbumType.Camera;
            base.Type = AlbumType.Camera;
        }
    }
}
