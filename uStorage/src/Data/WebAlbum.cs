/*
 * Abstract base of the Flickr, Google and SmugMug albums, holding upload state, link data and the
 * publish settings shared by all three. Subclasses supply the two URLs and the storage folder
 * name. SmugMugAlbum also reads FlickrSetUrl and PublishedTime, so these Flickr-named fields serve
 * every kind of web album.
 */
using uPhoto;
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using System.Dynamic;
using uCoreServices;
using uCoreServices.Interfaces;
using uStorage.Data.Albums;
using GraphicProcessor;
using uCoreServices.TreeView;
using uCoreServices.Logger;


namespace uStorage.Data
{
    [ProtoContract]
    [ProtoInclude(101, typeof(FlickrAlbum))]
    [ProtoInclude(102, typeof(GoogleAlbum))]
    [ProtoInclude(103, typeof(SmugMugAlbum))]
    public abstract class WebAlbum : PictureFileParent
    {
        [ProtoMember(1)]
        public WebAlbumUploadTask Task;
        /// <summary>
        /// Keyed by library picture id. The contract does not skip constructors, so this
        /// initializer also runs before a stored album is loaded.
        /// </summary>
        [ProtoMember(2)]
        public Dictionary<int, FlickrPhotoInfo> MapPictureIdToFlickrPhotoId = new();
        [ProtoMember(3)]
        public bool HaveToRetry;
        [ProtoMember(4)]
        public bool NoSet;
        [ProtoMember(5)]
        public DateTime PublishedTime;
        [ProtoMember(6)]
        public DateTime LastUpdatedTime;
        [ProtoMember(7)]
        public string UserFullname;
        [ProtoMember(8)]
        public string UserScreenname;
        [ProtoMember(9)]
        public string FlickrSetId;
        [ProtoMember(10)]
        public string FlickrSetUrl;
        [ProtoMember(11)]
        public FlickrUploadResize Resize;
        [ProtoMember(12)]
        public FlickrUploadPrivacy Privacy;
        /// <summary>
        /// Not persisted, so it is false after every load.
        /// </summary>
        [ProtoIgnore]
        public bool IsSynchronizing;
        public abstract string UserFriendlyURL();
        public abstract string URLToGo();
        public abstract string StorageFolderName { get; }
    }
}
