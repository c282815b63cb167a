/*
 * Holds one GPS track entry in protobuf-serialisable form: its file, when it was added, its header
 * values and whether it shows on the map. The member numbers fix the stored layout, so changing
 * them breaks the reading of saved items.
 */
using System;

namespace uStorage
{
    [ProtoBuf.ProtoContract]
    public class GpxTrackItem
    {
        [ProtoBuf.ProtoMember(1)]
        public string FilePath;
        [ProtoBuf.ProtoMember(2)]
        public DateTime DateAdded;

        [ProtoBuf.ProtoMember(3)]
        public string Type { get; set; }
        [ProtoBuf.ProtoMember(4)]
        public string Creator { get; set; }
        [ProtoBuf.ProtoMember(5)]
        public DateTime Date { get; set; }
        [ProtoBuf.ProtoMember(6)]
        public string Name { get; set; }
        [ProtoBuf.ProtoMember(7)]
        public decimal Distance { get; set; }
        [ProtoBuf.ProtoMember(8)]
        public decimal Elevation { get; set; }
        [ProtoBuf.ProtoMember(9)]
        public string FileName { get; set; }
        [ProtoBuf.ProtoMember(10)]
        public bool ShowOnMap { get; set; }
    }
}
