/*
 * Protobuf contract for one tracked folder, holding its path, tracking option and date added under
 * tags 1 to 3.
 */
using ProtoBuf;

namespace uStorage
{
    [ProtoContract]
    public class Settings_Tracking_Folder
    {
        public override string ToString()
        {
            return this.Path;
        }

        [ProtoMember( 1 )]
        public string Path;

        [ProtoMember(2)]
        public TrackingFolder_Option TrackOption;

        [ProtoMember(3)]
        public DateTime DateAdded;
    }
}
