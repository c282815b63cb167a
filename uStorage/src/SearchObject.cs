/*
 * Plain field holder for an object's id, match type, name and path.
 */
using uStorage.Data;

namespace uStorage
{
    public partial class SearchObject
    {
        public int Id;
        public MatchedObject Type;
        public string Name;
        public FirstPath Path;
    }
}
