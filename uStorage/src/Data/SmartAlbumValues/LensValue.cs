/*
 * Lens criterion value with no members of its own beyond BaseValue.
 */
using System;

using ProtoBuf;

using uCoreServices;

namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class LensValue : BaseValue
    {
    }
}
