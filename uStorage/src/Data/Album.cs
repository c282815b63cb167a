/*
 * Holds a user album: a picture parent stored by protobuf with LiveAlbum as its subtype under tag
 * 100. SetAlbumName returns the album itself so calls can be chained, and the effect type is
 * Normal.
 */
using ProtoBuf;
using uCoreServices.Enumerations;
using uCoreServices.TreeView;
using uStorage.Data.Interfaces;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true),ProtoInclude(tag: 100, typeof(LiveAlbum))]
    public partial class Album : PictureFileParent, IDBObjectClonable, ITreeNode
    {
        public Album() { }

        internal Album SetAlbumName(string albumName)
        {
            name = albumName;

            return this;
        }

        public override SpecialEffect GetEffectType()
        {
            return SpecialEffect.Normal;
        }
    }
}
