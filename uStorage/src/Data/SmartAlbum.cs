using System;
using System.Collections.Generic;
using uCoreServices.Enumerations;
using uCoreServices.TreeView;
using uStorage.Data.Albums;
using uStorage.Data.SmartAlbumValues;

namespace uStorage.Data
{
    /// <summary>
    /// A list of dynamically generated files, files meatched a specified filter
    /// </summary>
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public sealed partial class SmartAlbum : QueryAlbum, uStorage.Data.Interfaces.IDBObjectClonable, ITreeNode
    {
        /// <summary>
        /// The constructor is skipped on load, so these initializers apply only to new albums. The
        /// persisted conditions list is recreated after load for an album that had no conditions.
        /// </summary>
        [ProtoBuf.ProtoMember(1)] internal int cashedFileCount = 0;
        public int CashedFileCount => cashedFileCount;
        /// <summary>
        /// Determines whether the albums show files match all filtering criteria or the albums shows files match any criteria
        /// </summary>
        [ProtoBuf.ProtoMember(2)] internal bool matchall = true;
        /// <summary>
        ///  Determines whether the albums show files match all filtering criteria or the albums shows files match any criteria
        /// </summary>
        public bool MatchAll => matchall;

        internal void SetMatchAll(bool value)
        {
            matchall = value;
        }
        /// <summary>
        /// Contains a set of parameters for file filtering
        /// </summary>
        [ProtoBuf.ProtoMember(3)] internal List<SmartAlbumCondition> conditions = new List<SmartAlbumCondition>();
        /// <summary>
        /// Contains a set of parameters for file filtering
        /// </summary>
        public IEnumerable<SmartAlbumCondition> Conditions => conditions;

        protected internal override void AfterLoad()
        {
            if (conditions == null)
                conditions = new List<SmartAlbumCondition>();
        }

        internal void AddCondition(SmartAlbumCondition condition)
        {
            conditions.Add(condition);
        }

        /// <summary>
        /// The copy via ToArray keeps this correct even when newConditions is the same list that
        /// Clear empties first.
        /// </summary>
        internal void SetConditions(List<SmartAlbumCondition> newConditions)
        {
            conditions.Clear();
            conditions.AddRange(newConditions.ToArray());
        }

        internal void AddDefaultCondition()
        {
            conditions.Add(new SmartAlbumCondition() { attribute = SAAttribute.Album, operation = SAOperation.Is });
        }

        /// <summary>
        /// Identity comes from the list's Contains, which uses reference equality here because
        /// Equals is not overridden. The condition is updated in place, and a condition not in this
        /// album throws.
        /// </summary>
        internal void UpdateCondition(SmartAlbumCondition condition, SAAttribute attribute, SAOperation operation, BaseValue argument)
        {
            if (conditions.Contains(condition))
            {
                condition.argument1 = argument;
                condition.attribute = attribute;
                condition.operation = operation;
                return;
            }

            throw new ArgumentException(nameof(condition));
        }

        public SmartAlbum()
        {
            
        }
        /// <summary>
        /// This sets the name and returns the same instance for chaining. It does not create a new
        /// album.
        /// </summary>
        internal SmartAlbum newQuery(string Name)
        {
            name = Name;
            return this;
        }
        public override SpecialEffect GetEffectType()
        {
            return SpecialEffect.SmartAlbum;
        }
    }
}
