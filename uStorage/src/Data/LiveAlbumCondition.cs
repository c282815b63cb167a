/*
 * One path condition of a live album, serialized by protobuf-net.
 */
using ProtoBuf;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class LiveAlbumCondition
    {
        [ProtoMember(1)]
        public string Path;
    }
}
