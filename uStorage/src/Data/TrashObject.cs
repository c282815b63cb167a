/*
 * Trash entry that points at a deleted object by id; its name, description, effect and thumbnail
 * all come from that object.
 */
using System;
using System.IO;
using ProtoBuf;
using uCoreServices;
using uCoreServices.Interfaces;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed partial class TrashObject : DbBase, IThumbObject
    {
        /// <summary>
        /// Not serialized, so it is null after loading and the lookups below fall back to
        /// DB.DBInstance.Executor.
        /// </summary>
        [ProtoIgnore]
        public InstanceExecutor Executor;
        [ProtoMember(1)]
        public int Parent;
        [ProtoMember(2)]
        public int DeletedObjectID;
        public string ThumbnailUrl => Path.Combine(ThumbnailsEngine.PathGeneric, $"{DeletedObjectID}.jpg");

        /// <summary>
        /// Fabric.Init sets ObjectDate to the moment the entry is constructed, so entries sort by
        /// creation time.
        /// </summary>
        public DateTime SortDate => ObjectDate;
        public string GetName()
        {
            // Only GetName handles a missing object, by returning an empty string. GetDescription
            // and GetEffectType use Obj and cast straight to DbPhysical.
            DbBase deletedObject = (this.Executor ?? DB.DBInstance.Executor).ObjectNullable(DeletedObjectID);
            if (deletedObject == null)
                return string.Empty;
            return ((DbPhysical)deletedObject).GetName();
        }
        public string GetDescription()
        {
            return ((DbPhysical)(this.Executor ?? DB.DBInstance.Executor).Obj(DeletedObjectID)).GetDescription();
        }
        public uCoreServices.Enumerations.SpecialEffect GetEffectType()
        {
            return ((DbPhysical)(this.Executor ?? DB.DBInstance.Executor).Obj(DeletedObjectID)).GetEffectType();
        }
    }
}
