using ProtoBuf;

namespace uStorage
{

    /// <summary>
    /// Marks whether a folder is watched or explicitly left out of tracking.
    /// </summary>
    public enum TrackingFolder_Option
    {
        Track,
        Excluded
    }

    [ProtoContract]
    public class Settings_Tracking
    {
        /// <summary>
        /// Defaults to true for new settings.
        /// </summary>
        [ProtoMember(1)]
        public bool UserConfirmed = true;

        [ProtoMember(2)]
        public bool DoTracking;

        /// <summary>
        /// Starts as an empty list so callers can add folders without a null check.
        /// </summary>
        [ProtoMember(3)]
        public List<Settings_Tracking_Folder> TrackedFolders = new List<Settings_Tracking_Folder>();
    }
}
