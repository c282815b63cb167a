/*
 * Media-type criterion: one MediaTypes value, persisted as protobuf field 1, displayed through a
 * localized table and matched against a PictureFile's metadata.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

using ProtoBuf;

using System.Collections.Generic;

namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class MediaTypeValue : BaseValue
    {
        [ProtoMember(1)]
        public MediaTypes media;
        /// <summary>
        /// Localized labels are read once at type initialization. ToString throws
        /// KeyNotFoundException for a media type absent from this table.
        /// </summary>
        static Dictionary<MediaTypes, string> Codes = InitCodes();
        private static Dictionary<MediaTypes, string> InitCodes() =>
            new Dictionary<MediaTypes, string>()
            {
                {MediaTypes.Video, uPhoto.TR.SmartAlbums.Video},
                {MediaTypes.HDR, uPhoto.TR.SmartAlbums.HDR},
                {MediaTypes.Panorama, uPhoto.TR.SmartAlbums.Panorama},
                {MediaTypes.Portrait, uPhoto.TR.SmartAlbums.Portrait}
            };

        public override string ToString()
        {
            return Codes[media];
        }
        public bool Match(PictureFile file)
        {
            // HDR needs EXIF CustomRendered 3, Portrait needs 8, Panorama needs the Panorama flag
            // and Video needs a Movie file format. A picture may satisfy several of these, but
            // only the stored media type is tested.
            if ((this.media == MediaTypes.HDR && file.MetaDataArray.EXIF.CustomRendered == 3)
                || (this.media == MediaTypes.Panorama && file.MetaDataArray.Panorama == true)
                || (this.media == MediaTypes.Portrait && file.MetaDataArray.EXIF.CustomRendered == 8)
                || (this.media == MediaTypes.Video && file.FileFormat == uCoreServices.Enumerations.BinaryFormat.Movie))
            {
                return true;
            }
            return false;
        }
        public override bool IsEqual(BaseValue x)
        {
            return (x is MediaTypeValue) && ((x as MediaTypeValue).media == this.media);
        }
    }
}
