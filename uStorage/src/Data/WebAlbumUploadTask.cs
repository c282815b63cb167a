/*
 * Persisted upload task for one web album, referring to the album by WebAlbumId and keeping the
 * picture id lists used during upload. protobuf-net writes subclass fields in their own
 * sub-message, so subclass numbers never clash with fields 1 through 8 here.
 */
using ProtoBuf;
using System.Collections.Generic;

using uStorage.Data.SmartAlbumValues;
using uStorage.Data;

using uPhoto;
using uCoreServices;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    [ProtoInclude(100, typeof(TaskFlickrShare))]
    [ProtoInclude(101, typeof(TaskGoogleShare))]
    [ProtoInclude(102, typeof(TaskSmugMugShare))]
    public abstract partial class WebAlbumUploadTask : DBTask
    {
        [ProtoMember(1)]
        public int WebAlbumId;
        /// <summary>
        /// Resolved through the global DB executor on every read; the result is null when the
        /// object found is not a WebAlbum.
        /// </summary>
        public WebAlbum Album => DB.DBInstance.Executor.Obj(WebAlbumId) as WebAlbum;
        [ProtoMember(2)]
        public List<int> AllPictures;
        [ProtoMember(3)]
        public List<int> PicturesToUpload;
        [ProtoMember(4)]
        public bool NoSet;
        [ProtoMember(5)]
        public string FlickAlbumName;
        /// <summary>
        /// Because of SkipConstructor, this initializer runs only for tasks created with new, not
        /// for deserialized ones.
        /// </summary>
        [ProtoMember(6)]
        public List<string> PicturesToPutInSet = new List<string>();
        [ProtoMember(7)]
        public bool Running = false;
        [ProtoMember(8)]
        public bool RAWPresent;
    }
}
