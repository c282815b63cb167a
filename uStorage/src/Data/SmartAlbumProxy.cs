/*
 * Persisted link to a smart album. It stores only SmartAlbumId and looks the album up through
 * DBInstance.Executor on every access, forwarding name, description, effect type and ObjID.
 */
using uCoreServices.Enumerations;
using uCoreServices.Interfaces;
using uStorage.Data.Interfaces;
using static uStorage.DB;

namespace uStorage.Data
{
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public sealed class SmartAlbumProxy : PictureFileParent, IPictureFileParent, IThumbObject
    {
        [ProtoBuf.ProtoMember(1)] public int SmartAlbumId;

        public SmartAlbum Album => DBInstance.Executor.Obj(SmartAlbumId) as SmartAlbum;

        public string GetName() => Album.GetName();
        public override SpecialEffect GetEffectType() => Album.GetEffectType();
        public string GetDescription() => Album.GetDescription();
        public override int ObjID => Album.ObjID;
    }
}
