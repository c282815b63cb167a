/*
 * Google upload task that reuses the Flickr resize and privacy enums in fields 1 and 2 and adds a
 * GoogleIncompatibleFormatsPresent flag in field 3.
 */
using ProtoBuf;

using uPhoto;
namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class TaskGoogleShare : WebAlbumUploadTask
    {
        [ProtoMember(1)]
        public FlickrUploadResize Resize;
        [ProtoMember(2)]
        public FlickrUploadPrivacy Privacy;
        [ProtoMember(3)]
        public bool GoogleIncompatibleFormatsPresent;
    }
}
