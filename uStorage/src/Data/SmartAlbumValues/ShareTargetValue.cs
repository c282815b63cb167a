/*
 * Share-target criterion storing one ShareTargets value as protobuf field 1. ToString shows it
 * through a table with localized Flickr and Google labels and a fixed SmugMug label, and equality
 * compares the target.
 */
using System;

using ProtoBuf;

using uPhoto;
using uCoreServices;
using System.Collections.Generic;

namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class ShareTargetValue : BaseValue
    {
        [ProtoMember(1)]
        public ShareTargets target;
        /// <summary>
        /// Filled once at type initialization; a target missing from the table makes ToString throw
        /// KeyNotFoundException.
        /// </summary>
        static Dictionary<ShareTargets, string> Codes = InitCodes();
        private static Dictionary<ShareTargets, string> InitCodes() =>
            new Dictionary<ShareTargets, string>()
            {
                {ShareTargets.Flickr, uPhoto.TR.SmartAlbums.Flickr},
                {ShareTargets.Google, uPhoto.TR.SmartAlbums.Google},
                {ShareTargets.SmugMug, "SmugMug"},
            };
        public override string ToString()
        {
            return Codes[target];
        }
        public override bool IsEqual(BaseValue x)
        {
            return (x is ShareTargetValue) && ((x as ShareTargetValue).target == this.target);
        }
    }
}
