using uStorage.Data.SmartAlbumValues;

namespace uStorage.Data 
{
    /// <summary>
    /// Contains a set of parameters for file filtering
    /// </summary>
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public sealed partial class SmartAlbumCondition
    {
        public SmartAlbumCondition()
        {
            
        }
        [ProtoBuf.ProtoMember(1)]   
        public SAAttribute attribute;
    /// <summary>
        /// Logical operstion
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public SAOperation operation;
    /// <summary>
        /// values fro filtering
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public BaseValue argument1;

        /// <summary>
        /// The id is the default reference hash code, so it is neither persisted nor stable across
        /// runs.
        /// </summary>
        public int ID => GetHashCode();

        /// <summary>
        /// The clone is shallow. argument1 is shared with the original, so editing its fields
        /// affects both conditions.
        /// </summary>
        public SmartAlbumCondition Clone()
        {
            return new SmartAlbumCondition()
            {
                argument1 = argument1,
                attribute = attribute,
                operation = operation
            };
        }
    }
}
