namespace Calretec.UI.Keywords
{
    /// <summary>One metadata line of the info panel: a tag name and its value.</summary>
    public class MetadataUI
    {
        public MetadataUI(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
