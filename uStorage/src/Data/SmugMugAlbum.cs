/*
 * SmugMug web album: it keeps its link in WebAlbum's FlickrSetUrl, shows an orange effect and uses
 * the "SmugMug" storage folder.
 */
using System;
using ProtoBuf;

using uCoreServices.TreeView;
using uCoreServices;
namespace uStorage.Data
{
    [ProtoContract]
    public sealed class SmugMugAlbum : WebAlbum, ITreeNode
    {
        internal SmugMugAlbum()
        {
        }

        public override uCoreServices.Enumerations.SpecialEffect GetEffectType()
        {
            return uCoreServices.Enumerations.SpecialEffect.Orange;
        }
        public override string UserFriendlyURL()
        {
            // Until a publish time is set, PublishedTime stays at DateTime.MinValue and the
            // localized Open_Photos text is shown instead of a URL.
            return PublishedTime == DateTime.MinValue ? uPhoto.TR.SharePhotos.Open_Photos : FlickrSetUrl;
        }
        public override string URLToGo()
        {
            // Falls back to the SmugMug home page when no album URL is stored.
            return string.IsNullOrEmpty(FlickrSetUrl) ? "https://www.smugmug.com" : FlickrSetUrl;
        }
        public override string StorageFolderName => "SmugMug";

    }
}
