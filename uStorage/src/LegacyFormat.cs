using System.Collections;
using uStorage.Data;
using uStorage.Data.Albums;

namespace uStorage
{
    /// <summary>
    /// Ids of the face folder and the person root that libraries of the old face format kept as
    /// records; the clean-up of that format looks for them (no newer library has them).
    /// </summary>
    internal static class StaticRes
    {
        internal const int FaceFolder = -1;
        internal const int Person = -2;
    }

    /// <summary>Link kinds of the old face format.</summary>
    internal static class LinksEnum
    {
        internal const LinkType FaceFile = LinkType.Face_To_Picture;
    }

    /// <summary>Album kinds of the old face format (face albums were smart albums).</summary>
    internal static class SmartAlbumType
    {
        internal const AlbumType Face = (AlbumType)(-1);
    }

    /// <summary>The objects of one kind among the library records.</summary>
    internal sealed class RecordTable<T> : IEnumerable<T> where T : DbBase
    {
        private readonly Dictionary<int, DbBase> records;

        internal RecordTable(Dictionary<int, DbBase> records) => this.records = records;

        public IEnumerator<T> GetEnumerator() => records.Values.OfType<T>().ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal int RemoveAll(Predicate<T> match)
        {
            var ids = records.Values.OfType<T>().Where(r => match(r)).Select(r => r.ID).ToList();
            ids.ForEach(id => records.Remove(id));
            return ids.Count;
        }

        internal bool RemoveFromDict(T item) => item != null && records.Remove(item.ID);
    }

    public partial class Instance
    {
        internal RecordTable<T> DictT<T>() where T : DbBase => new RecordTable<T>(Records);

        /// <summary>Marks a picture's faces as changed, so they are compared again.</summary>
        internal void Faces_AddChangeWorkload(int fileId)
        {
            if (Index.PictureFiles.TryGetValue(fileId, out var file))
                file.FaceIdxAssignment = DB.FaceIdxAssign.VersionRequest;
        }
    }

    public partial class DB
    {
        /// <summary>The library object with the id, as T (null when it is not one).</summary>
        public static T Get<T>(int id) where T : DbBase => DBInstance.Executor.ObjectNullable(id) as T;
    }
}

namespace uStorage.Data
{
    public partial class DbBase
    {
        /// <summary>The object that held this one in the old face format (0: none).</summary>
        [ProtoBuf.ProtoIgnore] internal int ParentID;
    }
}
