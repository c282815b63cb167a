/*
 * Serializable record pairing a Flickr photo id with its local publish date and whether it was
 * ever downloaded from Flickr.
 */
using System;
using System.Collections.Concurrent;
using ProtoBuf;

namespace uStorage.Data
{
    [ProtoContract]
    public sealed class FlickrPhotoInfo
    {
        [ProtoMember(1)]
        public string PhotoId;

        [ProtoMember(2)]
        public DateTime LocalPublishedDate;

        [ProtoMember(3)] 
        public bool WasDownloadedFromFlickrAtLeastOnce;
    }
}
