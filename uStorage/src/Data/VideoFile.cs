/*
 * Picture file with an extra video metadata block, persisted as protobuf field 1.
 */
using uCoreServices;
using System.Runtime.Serialization.Formatters.Binary;

using ProtoBuf;

using uCoreServices.Interfaces;

namespace uStorage.Data
{
    [ProtoContract]
    public sealed class VideoFile : PictureFile, IVideoFile
    {
        public VideoFile() : base()
        {
            // The contract does not skip constructors, so this runs on deserialization too. Both
            // new and loaded files start with an empty block before any stored data replaces it.
            this.MetaDataArrayVideo = new();
        }
        GraphicProcessor.MetaData_VideoItem metaData_Video;
        [ProtoMember(1)]
        public GraphicProcessor.MetaData_VideoItem MetaDataArrayVideo { get => metaData_Video; internal set => metaData_Video = value; }
    }
}
