using uCoreServices.Interfaces;

namespace Calretec.BusinessLogic
{
    /// <summary>One set of duplicate photos (the same picture in several files).</summary>
    public class DuplicatesItem
    {
        public List<IThumbObject> Files { get; } = new List<IThumbObject>();
    }

    /// <summary>The duplicate sets found in the library, shown by the duplicates page.</summary>
    public class DuplicatesModel
    {
        public List<DuplicatesItem> Items { get; } = new List<DuplicatesItem>();
    }
}
