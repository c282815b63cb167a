namespace Calretec.Controls
{
    /// <summary>
    /// Marks a property that the PropertyGrid edits: the editor to build, its label and group
    /// (resource keys looked up on ResourceSource), its range and its place (higher Priority first).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class EditorAttribute : Attribute
    {
        public EditorType EditorType { get; set; }

        public string GroupName { get; set; }

        public string Name { get; set; }

        public string Icon { get; set; }

        public object MinValue { get; set; }

        public object MaxValue { get; set; }

        public int Priority { get; set; }

        public Type ResourceSource { get; set; }

        public SpinnerUnitScope SpinnerInputScope { get; set; }

        public bool SpinnerAlwaysShowSign { get; set; }

        public bool IsWide { get; set; }

        public Type Converter { get; set; }

        public object ConverterParameter { get; set; }
    }
}
