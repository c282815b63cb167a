/*
 * Abstract persisted base registered with protobuf subtypes Album, Event, WebAlbum and
 * SmartAlbumProxy under tags 100 to 103. CachedFileCount and FileSize are runtime-only and are
 * never saved.
 */
using uCoreServices.Enumerations;
using uCoreServices.Interfaces;
using uCoreServices.TreeView;
using uStorage.Data.Albums;
using uStorage.Data.Interfaces;

namespace uStorage.Data
{
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    [ProtoBuf.ProtoInclude(100, typeof(Album))]
    [ProtoBuf.ProtoInclude(101, typeof(Event))]
    [ProtoBuf.ProtoInclude(102, typeof(WebAlbum))]
    [ProtoBuf.ProtoInclude(103, typeof(SmartAlbumProxy))]
    public abstract partial class PictureFileParent : AlbumBase, ITreeNodeItemsCount, IPictureFileParent
    {
        [ProtoBuf.ProtoIgnore] internal int CachedFileCount;
        [ProtoBuf.ProtoIgnore] internal long FileSize;

        public PictureFileParent()
        {
        }
    }
}
