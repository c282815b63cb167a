/*
 * Web album published to Google Photos. It keeps its shared link in the FlickrSetUrl field
 * inherited from WebAlbum.
 */
using System;
using ProtoBuf;
using uCoreServices.Enumerations;
using uCoreServices.TreeView;
using uPhoto;

namespace uStorage.Data
{
    [ProtoContract]
    public sealed class GoogleAlbum : WebAlbum, ITreeNode
    {
        internal GoogleAlbum()
        {
        }

        public override SpecialEffect GetEffectType()
        {
            return SpecialEffect.FlickrAlbum;
        }

        public override string UserFriendlyURL()
        {
            // Unlike FlickrAlbum, an unpublished album gives the Open_Photos text rather than
            // null, and a published one gives its stored URL.
            return PublishedTime == DateTime.MinValue ? TR.SharePhotos.Open_Photos : FlickrSetUrl;
        }

        public override string URLToGo()
        {
            // With no stored link it falls back to the general sharing page.
            return !string.IsNullOrEmpty(FlickrSetUrl) ? FlickrSetUrl : @"https://photos.google.com/share";
        }

        public override string StorageFolderName => "Google Albums";
    }
}
