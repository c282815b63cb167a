/*
 * Library trash container; it adds no members and is created through Fabric.ConstructTrash.
 */
using System.Collections.Concurrent;
using ProtoBuf;
using uCoreServices;
using uCoreServices.TreeView;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class Trash : DbBase, ITreeNodeItemsCount
    {
    }
}
