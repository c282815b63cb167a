using uCoreServices.FAL;
using uCoreServices.TreeView;

namespace Calretec.UI
{
    /// <summary>A memory card or camera in the library tree: the drive to import from.</summary>
    public class DriveNode : TreeNodeBase
    {
        public DriveNode(DriveInfoExt drive)
        {
            Drive = drive;
            Name = string.IsNullOrEmpty(drive?.VolumeLabel) ? drive?.RootDirectory : drive.VolumeLabel;
        }

        public DriveInfoExt Drive { get; }

        /// <summary>The root of the drive ("E:\").</summary>
        public string DriveLetter => Drive?.RootDirectory;
    }
}
