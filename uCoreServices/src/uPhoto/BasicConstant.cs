using uCoreServices.Enumerations;

namespace uPhoto
{
    /// <summary>Fixed values of the program: sizes of thumbnails and tiles, the image formats it decodes.</summary>
    public static class BasicConstant
    {
        /// <summary>Side in pixels of the square thumbnails kept in the library.</summary>
        public const int ThumbnailSize = 256;

        /// <summary>Side in pixels of one tile of the single-photo view.</summary>
        public const int OrthoQuadSize = 512;

        /// <summary>Name of the default photo store folder, where imports are copied.</summary>
        public const string Path_LocalStoreDefault = "Photolife Local Store";

        /// <summary>The file formats the graphic processor takes (images, and the videos and audio of its metadata commands), with their usual extensions.</summary>
        public static readonly Dictionary<BinaryFormat, string> SupportedFormats = new Dictionary<BinaryFormat, string>
        {
            { BinaryFormat.JPEG, ".jpg;.jpeg;.jpe" },
            { BinaryFormat.TIFF, ".tif;.tiff" },
            { BinaryFormat.PNG, ".png" },
            { BinaryFormat.BMP, ".bmp" },
            { BinaryFormat.GIF, ".gif" },
            { BinaryFormat.JPEG2000, ".jp2;.j2k" },
            { BinaryFormat.RAW, ".cr2;.cr3;.nef;.arw;.dng;.orf;.rw2;.raf;.pef;.srw" },
            { BinaryFormat.WicRAW, "" },
            { BinaryFormat.M4V, ".m4v" },
            { BinaryFormat.MP4, ".mp4" },
            { BinaryFormat.Mp3, ".mp3" },
        };
    }
}
