using uPhoto.Controls;
using uStorage.Data;

namespace Calretec.BusinessLogic
{
    /// <summary>Descriptions of groups of library objects.</summary>
    public static class BODescription
    {
        /// <summary>
        /// A group of files with its place: the place most of them were taken at ("City,
        /// Country" from their IPTC data), or none.
        /// </summary>
        public static GroupInfo GroupFromFilesList(List<PictureFile> files)
        {
            string location = (files ?? new List<PictureFile>())
                .Where(f => f?.MetaDataArray?.IPTC != null && !f.MetaDataArray.IPTC.IsEmpty())
                .Select(f => string.Join(", ", new[] { f.MetaDataArray.IPTC.City, f.MetaDataArray.IPTC.Country }.Where(p => !string.IsNullOrEmpty(p))))
                .Where(p => p.Length > 0)
                .GroupBy(p => p)
                .OrderByDescending(g => g.Count())
                .Select(g => g.Key)
                .FirstOrDefault() ?? string.Empty;
            return new GroupInfo { Location = location };
        }
    }
}
