using System;
using System.Collections.Generic;
using System.IO;

namespace uCoreServices.FAL
{
    /// <summary>Kind of storage a drive is.</summary>
    public enum FALStorage
    {
        Fixed,
        Removable,
        Network,
        Optical,
        /// <summary>A portable device (camera, phone) reached through its own protocol.</summary>
        Device
    }

    /// <summary>A drive of the file access layer: its root, label and kind.</summary>
    public class DriveInfoExt
    {
        public string RootDirectory { get; }
        public string VolumeLabel { get; }
        public string DiskName { get; }
        public string VolumeSerial { get; }
        public FALStorage StorageType { get; }

        public DriveInfoExt(string rootDirectory, string volumeLabel, FALStorage storageType, string diskName = null, string volumeSerial = null)
        {
            RootDirectory = rootDirectory;
            VolumeLabel = volumeLabel;
            StorageType = storageType;
            DiskName = diskName ?? volumeLabel;
            VolumeSerial = volumeSerial ?? string.Empty;
        }

        /// <summary>The ready drives of the machine, by root directory.</summary>
        public static Dictionary<string, DriveInfoExt> GetDrivesInfo()
        {
            var result = new Dictionary<string, DriveInfoExt>(StringComparer.OrdinalIgnoreCase);
            foreach (var drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (!drive.IsReady) continue;
                    var kind = drive.DriveType switch
                    {
                        DriveType.Removable => FALStorage.Removable,
                        DriveType.Network => FALStorage.Network,
                        DriveType.CDRom => FALStorage.Optical,
                        _ => FALStorage.Fixed
                    };
                    result[drive.RootDirectory.FullName] = new DriveInfoExt(drive.RootDirectory.FullName, drive.VolumeLabel, kind, drive.Name);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            return result;
        }

        public override string ToString() => RootDirectory;
    }

    public partial class DirectoryInfoExt
    {
        /// <summary>The root folder of the drive.</summary>
        public DirectoryInfoExt(DriveInfoExt drive) : this(drive.RootDirectory)
        {
        }
    }
}
