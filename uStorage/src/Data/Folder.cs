/*
 * Physical folder record that can be cloned, shown in a tree and customized. Through protobuf-net
 * it stores a cover file id and a customizable flag; its name is set by Init after construction.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using uCoreServices.TreeView;
using uStorage.Data.Interfaces;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed partial class Folder : DbPhysical, IDBObjectClonable, ITreeNode, ITreeNodeCustomizable
    {
        /// <summary>
        /// Read through GetCoverFileId; it stays zero when the stream never stored it, since
        /// loading skips constructors.
        /// </summary>
        [ProtoMember(1)] internal int _CoverFileId;

        private bool _Customizable;
        
        internal Folder()
        {
        }

        [ProtoMember(2)]
        public bool Customizable
        {
            get { return _Customizable; }
            set { _Customizable = value; }
        }
   
        /// <summary>
        /// Returns this so creating and naming a folder can be chained in one expression.
        /// </summary>
        internal Folder Init(string dir)
        {
            SetNameInternal(dir);
            return this;
        }

        public override uCoreServices.Enumerations.SpecialEffect GetEffectType()
        {
            return uCoreServices.Enumerations.SpecialEffect.Folder;
        }

        public int GetCoverFileId()
        {
            return _CoverFileId;
        }
    }
}
