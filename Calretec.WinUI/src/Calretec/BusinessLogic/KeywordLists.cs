using Calretec.UI.Keywords;
using uCoreServices;
using uStorage;
using uStorage.Data;

namespace Calretec.BusinessLogic
{
    /// <summary>The keywords the keywords panel shows: the library's to search by, the selection's to edit.</summary>
    public static class KeywordLists
    {
        /// <summary>Every keyword of the library's pictures.</summary>
        public static List<KeywordInfo> ForSearch() =>
            AllKeywords().Select(k => new KeywordInfo(k, KeywordBadgeType.Read)).ToList();

        /// <summary>
        /// Up: the keywords of the selected pictures (on all of them, or on some); down: the
        /// library's other keywords, to add.
        /// </summary>
        public static (List<KeywordInfo> Up, List<KeywordInfo> Down) ForEdit()
        {
            List<PictureFile> files = DataContext.Instance.Selection.Select(t => t.DBObject).OfType<PictureFile>().ToList();
            List<string> used = files.SelectMany(Of).Distinct().ToList();
            List<KeywordInfo> up = used
                .Select(k => new KeywordInfo(k, files.All(f => Of(f).Contains(k)) ? KeywordBadgeType.Owner : KeywordBadgeType.Review))
                .ToList();
            List<KeywordInfo> down = AllKeywords().Except(used).Select(k => new KeywordInfo(k, KeywordBadgeType.Read)).ToList();
            return (up, down);
        }

        private static IEnumerable<string> AllKeywords() =>
            DB.DBInstance.Executor.GetPictureFiles_NotDeleted().SelectMany(Of).Distinct();

        private static IEnumerable<string> Of(PictureFile file) => file.MetaDataArray.IPTC_Keywords ?? Enumerable.Empty<string>();
    }
}
