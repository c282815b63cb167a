/*
 * Abstract protobuf base for stored tasks, with WebAlbumUploadTask as its subtype under tag 100.
 */
using ProtoBuf;


namespace uStorage.Data
{
    #region WebAlbumTask

    [ProtoContract(SkipConstructor = true), ProtoInclude(tag: 100, typeof(WebAlbumUploadTask))]
    public abstract class DBTask
    {
        protected DBTask() { }
        
    }
    #endregion
}
