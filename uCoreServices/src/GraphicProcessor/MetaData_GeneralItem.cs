using System.Runtime.Serialization;

namespace GraphicProcessor
{
    /// <summary>
    /// The metadata of one picture file as the library keeps it (stored inside PictureFile, tag 7).
    /// Field numbers are the stored tags (protobuf-net reads DataMember.Order as the tag).
    /// </summary>
    [DataContract]
    public class MetaData_GeneralItem
    {
        [DataMember(Order = 1)] public string Description = string.Empty;

        [DataMember(Order = 2)] public string Caption = string.Empty;

        /// <summary>Stars 0..5, as in the XMP rating.</summary>
        [DataMember(Order = 3)] public int Rating;

        [DataMember(Order = 4)] public List<string> IPTC_Keywords = new List<string>();

        /// <summary>Date the picture was taken (EXIF DateTimeOriginal, else DateTimeDigitized).</summary>
        [DataMember(Order = 5)] public DateTime EXIF_TimeDigitized;

        [DataMember(Order = 6)] public string EXIF_CameraModel = string.Empty;

        /// <summary>EXIF orientation 1..8 (1 = as stored, 0 = not given).</summary>
        [DataMember(Order = 7)] public int EXIF_Orientation;

        [DataMember(Order = 8)] public MetaData_EXIF EXIF = new MetaData_EXIF();

        /// <summary>Length of the file in bytes.</summary>
        [DataMember(Order = 9)] public long Length;

        [DataMember(Order = 10)] public List<MetaData_Face> Faces = new List<MetaData_Face>();

        [DataMember(Order = 11)] public MetaData_IPTC IPTC;

        [DataMember(Order = 12)] public MetaData_GPS GPS;

        [DataMember(Order = 13)] public bool Panorama;

        [DataMember(Order = 14)] public int Width;

        [DataMember(Order = 15)] public int Height;

        /// <summary>The item its EXIF block belongs to.</summary>
        public MetaData_GeneralItem BelongExif => this;
    }

    /// <summary>
    /// The EXIF values the library looks at beyond the general item.
    /// </summary>
    [DataContract]
    public class MetaData_EXIF
    {
        /// <summary>EXIF CustomRendered (0xA401); 3 = HDR, 8 = portrait as the camera apps write it.</summary>
        [DataMember(Order = 1)] public int CustomRendered;

        /// <summary>Software that last wrote the file (EXIF Software).</summary>
        [DataMember(Order = 2)] public string SoftwareUsed = string.Empty;

        /// <summary>Software of the device the picture was shot on (first EXIF Software seen).</summary>
        [DataMember(Order = 3)] public string SoftwareShotOn = string.Empty;
    }

    /// <summary>
    /// Video metadata of a video file.
    /// </summary>
    [DataContract]
    public class MetaData_VideoItem
    {
    }
}
