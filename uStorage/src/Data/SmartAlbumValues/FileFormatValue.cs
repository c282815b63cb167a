/*
 * Holds one file-format choice for a smart-album criterion and tests pictures against it. The
 * stored FileFormats value is persisted as protobuf field 1. ToString shows it through the Codes
 * table. Match compares it with a picture's BinaryFormat by pairing each of the seven formats with
 * its one counterpart.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

using ProtoBuf;

using uCoreServices;
using System.Collections.Generic;
namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class FileFormatValue : BaseValue
    {
        [ProtoMember(1)]
        public FileFormats format;
        /// <summary>
        /// Built once when the type is initialized, so the localized Movie label is read at that
        /// moment. ToString on a format missing from this table throws KeyNotFoundException.
        /// </summary>
        static Dictionary<FileFormats, string> Codes = InitCodes();
        private static Dictionary<FileFormats, string> InitCodes()
        {
            return new Dictionary<FileFormats, string>()
            {
                {FileFormats.Jpeg, "JPEG"},
                {FileFormats.Bmp, "BMP"},
                {FileFormats.Gif, "GIF"},
                {FileFormats.Png, "PNG"},
                {FileFormats.RAW, "RAW"},
                {FileFormats.Movie, uPhoto.TR.SmartAlbums.Movie},
                {FileFormats.Affinity, "Affinity"}
            };
        }
        public override string ToString()
        {
            return Codes[format];
        }
        public bool Match(uCoreServices.Enumerations.BinaryFormat binary)
        {
            // Each clause pairs one stored format with exactly one binary format; for example, Bmp
            // matches only Bitmap. Any other combination, including a format with no clause, falls
            // through to false.
            if ((this.format == FileFormats.Bmp && binary == uCoreServices.Enumerations.BinaryFormat.Bitmap)
                || (this.format == FileFormats.Gif && binary == uCoreServices.Enumerations.BinaryFormat.Gif)
                || (this.format == FileFormats.Jpeg && binary == uCoreServices.Enumerations.BinaryFormat.Jpeg)
                || (this.format == FileFormats.Png && binary == uCoreServices.Enumerations.BinaryFormat.Png)
                || (this.format == FileFormats.RAW && binary == uCoreServices.Enumerations.BinaryFormat.RAW)
                || (this.format == FileFormats.Movie && binary == uCoreServices.Enumerations.BinaryFormat.Movie)
                || (this.format == FileFormats.Affinity && binary == uCoreServices.Enumerations.BinaryFormat.Affinity)
                )
            {
                return true;
            }
            return false;
        }
        public override bool IsEqual(BaseValue x)
        {
            // Equal only when x is also a FileFormatValue with the same format; null or any other
            // value type gives false.
            return (x is FileFormatValue) && ((x as FileFormatValue).format == this.format);
        }
    }
}
