/*
 * Protobuf schema for project settings. ProjectSettings2 is the root and holds tracked folders,
 * library backup events, shared events and GPX tracks, each in its own contract.
 */
using uStorage.Data;
using ProtoBuf;

namespace uStorage
{

    [ProtoContract]
    public class ProjectSettings2
    {
        /// <summary>
        /// Field initializers also run on deserialization, because these contracts do not skip the
        /// constructor, so sections missing from the stream are still non-null.
        /// </summary>
        [ProtoMember(1)]
        public Settings_Tracking TrackingFolders = new Settings_Tracking();

        [ProtoMember(2)]
        public Settings_LibraryBackup LibraryBackup = new Settings_LibraryBackup();

        [ProtoMember(3)]
        public Settings_ShareEvents ShareEvents = new Settings_ShareEvents();

        [ProtoMember(4)]
        public Settings_GpxTracks GpxTracks = new Settings_GpxTracks();
    }

    [ProtoContract]
    public class Settings_LibraryBackup
    {
        [ProtoMember(1)]
        public List<Settings_LibraryBackup_Event> BackupEvents = new List<Settings_LibraryBackup_Event>();
    }
    [ProtoContract]
    public class Settings_LibraryBackup_Event
    {
        [ProtoMember(1)]
        public string Path;

        [ProtoMember(2)]
        public DateTime Time;
    }
    [ProtoContract]
    public class Settings_ShareEvents
    {
        [ProtoMember(1)]
        public List<Settings_ShareEvents_Event> Events = new List<Settings_ShareEvents_Event>();
    }
    [ProtoContract]
    public class Settings_ShareEvents_Event
    {
        [ProtoMember(1)]
        public SharedEvent_Type Type;

        [ProtoMember(2)]
        public DateTime Time;

        [ProtoMember(3)]
        public string Data;

        [ProtoMember(4)]
        public string Tag;

        /// <summary>
        /// protobuf-net writes nothing for an empty list, so on reading it back the list stays the
        /// initialized empty list rather than null.
        /// </summary>
        [ProtoMember(5)]
        public List<int> Objects = new List<int>();
    }

    [ProtoContract]
    public class Settings_GpxTracks
    {
        [ProtoMember( 1 )]
        public List<GpxTrackItem> Tracks = new List<GpxTrackItem>();
    }
}
