/*
 * Abstract base for every album. It stores the album type, the cover file id and a sort filter as
 * protobuf members 1–3, and registers QueryAlbum and PictureFileParent as subtypes under tags 300
 * and 301. GetCoverFileId returns the stored id unless a subclass overrides it.
 */
using ProtoBuf;
using System;
using uCoreServices;
using uCoreServices.Enumerations;
using uStorage.Data.Albums;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true),ProtoInclude(300, typeof(QueryAlbum)),ProtoInclude(301, typeof(PictureFileParent))]
    public abstract partial class AlbumBase : DbPhysical
    {
        #region Fields

        [ProtoMember(1)]
        public AlbumType Type;

        [ProtoMember(2)]
        internal int CoverFileId;

        [ProtoMember(3)]
        public SortFilter Filter;

        #endregion
        public AlbumBase() { }

        #region Methods

        public virtual int GetCoverFileId()
        {
            return CoverFileId;
        }

        #endregion
    }
}
