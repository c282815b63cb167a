/*
 * Album whose contents follow a list of path conditions. It is serialized with protobuf-net
 * together with a counter from the last update and the paths that failed to import. Callers
 * replace the conditions with SetConditions or append one empty-path condition with the
 * parameterless overload, then read them through Conditions. AfterLoad puts back an empty list
 * when the stream left it null.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using uCoreServices.Enumerations;
using uCoreServices.TreeView;
using uStorage.Data.Interfaces;

namespace uStorage.Data
{
    /// <summary>
    /// Because the constructor is skipped on load, FailedToImport stays null for records that never
    /// stored it, while _Conditions is filled from the stream, or set to an empty list after load.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public sealed partial class LiveAlbum : Album, IDBObjectClonable, ITreeNode
    {
        /// <summary>
        /// Only set by SetLastUpdateIncrease and only read through LastUpdateIncrease().
        /// </summary>
        [ProtoMember(1)]
        private int _LastUpdateIncrease;
        [ProtoMember(2)]
        private List<LiveAlbumCondition> _Conditions = new List<LiveAlbumCondition>();
        [ProtoMember(3)] public List<string> FailedToImport;

        internal LiveAlbum()
        {
            FailedToImport = new List<string>();
        }

        public int LastUpdateIncrease()
        {
            return _LastUpdateIncrease;
        }

        public override SpecialEffect GetEffectType()
        {
            return SpecialEffect.FlickrAlbum;
        }

        public IEnumerable<LiveAlbumCondition> Conditions => _Conditions;


        /// <summary>
        /// Copies the input through ToArray, so later changes to the caller's list do not reach the
        /// album. Clearing and refilling happen under a lock on the list, so two calls of this
        /// method cannot interleave.
        /// </summary>
        internal void SetConditions(List<LiveAlbumCondition> conditions)
        {
            lock (_Conditions)
            {
                _Conditions.Clear();
                _Conditions.AddRange(conditions.ToArray());
            }
        }

        internal void SetConditions()
        {
            // Appends without clearing and takes no lock, so calling it twice leaves two
            // empty-path conditions.
            _Conditions.Add(new LiveAlbumCondition(){Path = String.Empty});
        }

        internal void SetLastUpdateIncrease(int li)
        {
            _LastUpdateIncrease = li;
        }

        protected internal override void AfterLoad()
        {
            if (_Conditions == null)
                _Conditions = new List<LiveAlbumCondition>();
        }
    }
}
