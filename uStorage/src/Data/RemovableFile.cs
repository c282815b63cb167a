using ProtoBuf;

namespace uStorage.Data
{
    /// <summary>
    /// A photo imported from a memory card: where it was, its name, time and size, and the picture
    /// it became in the library. Two records of the same card file are equal.
    /// </summary>
    [ProtoContract]
    public class RemovableFile
    {
        [ProtoMember(1)] public string Path;
        [ProtoMember(2)] public string Name;
        [ProtoMember(3)] public DateTime LastWriteTime;
        [ProtoMember(4)] public long Size;
        [ProtoMember(5)] public int PictureFileId;
        /// <summary>The serial of the card's volume; empty or "0" when not known.</summary>
        [ProtoMember(6)] public string VolumeSerialString;

        /// <summary>The id of the library picture made from this file.</summary>
        public int ID => PictureFileId;

        public DateTime Date => LastWriteTime;

        /// <summary>The key of a card file from its date, extension and size (as FileInfoExt.Unid).</summary>
        public static string GetUnid(DateTime date, string extension, long length) =>
            $"{date.Ticks}|{extension.ToLowerInvariant()}|{length}";

        public override bool Equals(object obj) =>
            obj is RemovableFile o && Path == o.Path && Name == o.Name && LastWriteTime == o.LastWriteTime && Size == o.Size;

        public override int GetHashCode() => HashCode.Combine(Path, Name, LastWriteTime, Size);
    }
}
