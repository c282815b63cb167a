using uCoreServices.Interfaces;
using uStorage.Data;

namespace uStorage
{
    /// <summary>One search hit: the object found and its weight.</summary>
    internal sealed class SearchHit
    {
        internal readonly object Found;
        internal int Weight;

        internal SearchHit(object found, int weight = 0)
        {
            Found = found;
            Weight = weight;
        }

        /// <summary>The library id of the object found (0 for objects without one).</summary>
        internal int Id => Found is DbBase db ? db.ID : Found is IThumbObject thumb ? thumb.ObjID : 0;
    }

    /// <summary>Hits are the same when they found the same object.</summary>
    internal sealed class SearchHitEqualityComparer : IEqualityComparer<SearchHit>
    {
        public bool Equals(SearchHit x, SearchHit y) => ReferenceEquals(x, y) || (x != null && y != null && Equals(x.Found, y.Found));

        public int GetHashCode(SearchHit obj) => obj.Found?.GetHashCode() ?? 0;
    }

    /// <summary>Orders hits by weight, heaviest first, then by date, newest first.</summary>
    internal sealed class SearchHitWeightComparer : IComparer<SearchHit>
    {
        public int Compare(SearchHit x, SearchHit y)
        {
            int byWeight = y.Weight.CompareTo(x.Weight);
            if (byWeight != 0) return byWeight;
            var dx = (x.Found as IThumbObject)?.SortDate ?? DateTime.MinValue;
            var dy = (y.Found as IThumbObject)?.SortDate ?? DateTime.MinValue;
            return dy.CompareTo(dx);
        }
    }
}
