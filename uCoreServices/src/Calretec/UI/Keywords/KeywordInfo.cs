namespace Calretec.UI.Keywords
{
    /// <summary>
    /// How a keyword stands to the selection: Read (in the library), Write (to be added),
    /// Review (suggested), Owner (on the selected photos).
    /// </summary>
    public enum KeywordBadgeType
    {
        Read,
        Write,
        Review,
        Owner,
    }

    /// <summary>A keyword chip: the keyword and its badge; chips sort by keyword.</summary>
    public class KeywordInfo : IComparable<KeywordInfo>, IComparable
    {
        public KeywordInfo(string keyword, KeywordBadgeType badge)
        {
            Keyword = keyword;
            Badge = badge;
        }

        public string Keyword { get; }

        /// <summary>The text shown (the keyword).</summary>
        public string Text => Keyword;

        public KeywordBadgeType Badge { get; set; }

        public KeywordBadgeType BadgeType => Badge;

        public int CompareTo(KeywordInfo other)
        {
            return other == null ? 1 : string.Compare(Keyword, other.Keyword, StringComparison.CurrentCultureIgnoreCase);
        }

        public int CompareTo(object obj) => CompareTo(obj as KeywordInfo);

        public override string ToString() => Keyword;
    }
}
