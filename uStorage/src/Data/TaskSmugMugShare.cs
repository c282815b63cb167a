/*
 * SmugMug upload task with the same resize and privacy fields as the other share tasks and an
 * IncompatibleFormatsPresent flag in field 3.
 */
using ProtoBuf;

using uPhoto;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class TaskSmugMugShare : WebAlbumUploadTask
    {
        [ProtoMember(1)]
        public FlickrUploadResize Resize;
        [ProtoMember(2)]
        public FlickrUploadPrivacy Privacy;
        [ProtoMember(3)]
        public bool IncompatibleFormatsPresent;
    }
}
