using uCoreServices.Interfaces;
using uStorage.Data;

namespace uStorage
{
    /// <summary>One search hit: the object found (og) and its weight (ko).</summary>
    internal sealed class ag
    {
        internal readonly object og;
        internal int ko;

        internal ag(object found, int weight = 0)
        {
            og = found;
            ko = weight;
        }

        /// <summary>The library id of the object found (0 for objects without one).</summary>
        internal int Id => og is DbBase db ? db.ID : og is IThumbObject thumb ? thumb.ObjID : 0;
    }

    /// <summary>Hits are the same when they found the same object.</summary>
    internal sealed class l : IEqualityComparer<ag>
    {
        public bool Equals(ag x, ag y) => ReferenceEquals(x, y) || (x != null && y != null && Equals(x.og, y.og));

        public int GetHashCode(ag obj) => obj.og?.GetHashCode() ?? 0;
    }

    /// <summary>Orders hits by weight, heaviest first, then by date, newest first.</summary>
    internal sealed class ai : IComparer<ag>
    {
        public int Compare(ag x, ag y)
        {
            int byWeight = y.ko.CompareTo(x.ko);
            if (byWeight != 0) return byWeight;
            var dx = (x.og as IThumbObject)?.SortDate ?? DateTime.MinValue;
            var dy = (y.og as IThumbObject)?.SortDate ?? DateTime.MinValue;
            return dy.CompareTo(dx);
        }
    }
}
