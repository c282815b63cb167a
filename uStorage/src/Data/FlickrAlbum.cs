/*
 * Web album published to Flickr, which supplies the WebAlbum base with its effect type, display
 * link and storage folder name.
 */
using System;
using ProtoBuf;
using uCoreServices.Enumerations;
using uCoreServices.TreeView;
using uPhoto;

namespace uStorage.Data
{
    [ProtoContract]
    public sealed class FlickrAlbum : WebAlbum, ITreeNode
    {
        internal FlickrAlbum()
        {}

        public override SpecialEffect GetEffectType()
        {
            return SpecialEffect.FlickrAlbum;
        }

        public override string UserFriendlyURL()
        {
            // Returns null until PublishedTime is set; once published, an album with NoSet shows
            // the Open_Photostream text instead of its set URL.
            return PublishedTime != DateTime.MinValue ? NoSet ? TR.SharePhotos.Open_Photostream : FlickrSetUrl : null;
        }

        public override string URLToGo()
        {
            // With no stored set URL it falls back to the account's photostream page.
            return !string.IsNullOrEmpty(FlickrSetUrl) ? FlickrSetUrl : @"https://www.flickr.com/photos/me";
        }

        public override string StorageFolderName => "Flickr Albums";
    }
}
