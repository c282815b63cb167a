/*
 * Nested classes hold one set of name constants per source, so listeners can match change
 * notifications against a constant; the same string can sit under several sources, as Masks does
 * under all three.
 */
namespace Calretec.Engine.Adorners
{
    /// <summary>
    /// Property names the mask adorners raise and listen for.
    /// </summary>
    public static class PropertyTokens
    {
        public static class EngineView
        {
            public const string Masks = "Masks";
        }

        public static class ClusterMaskBehavior
        {
            public const string CurrentAction = "CurrentAction";
            public const string HoverItem = "HoverItem";
            public const string IsIdentity = "IsIdentity";
            public const string MaskBitmap = "MaskBitmap";
            public const string Masks = "Masks";
            public const string SelectedItem = "SelectedItem";
            public const string ShowMask = "ShowMask";
        }

        /// <summary>
        /// These are ClusterMaskBehavior's names minus MaskBitmap, with equal strings, so a handler
        /// that compares names alone cannot tell which behaviour raised the change.
        /// </summary>
        public static class ColorRangeFilterBehavior
        {
            public const string CurrentAction = "CurrentAction";
            public const string HoverItem = "HoverItem";
            public const string IsIdentity = "IsIdentity";
            public const string Masks = "Masks";
            public const string SelectedItem = "SelectedItem";
            public const string ShowMask = "ShowMask";
        }
    }
}
