namespace Calretec.UI.TopBar
{
    /// <summary>The title of the context bar: a name, or the date range (day and month, year) of what is shown.</summary>
    public class TopbarModel
    {
        public string Title { get; set; } = string.Empty;

        public string Month1 { get; set; } = string.Empty;

        public string Year1 { get; set; } = string.Empty;

        public string Month2 { get; set; } = string.Empty;

        public string Year2 { get; set; } = string.Empty;
    }
}
