/*
 * Flickr upload task that adds resize and privacy choices, as protobuf fields 1 and 2, to
 * WebAlbumUploadTask.
 */
using ProtoBuf;

using uPhoto;
namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class TaskFlickrShare : WebAlbumUploadTask
    {
        [ProtoMember(1)]
        public FlickrUploadResize Resize;
        [ProtoMember(2)]
        public FlickrUploadPrivacy Privacy;
    }
}
