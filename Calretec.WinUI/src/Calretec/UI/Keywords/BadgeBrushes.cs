using Microsoft.UI.Xaml.Media;
using Calretec.WinUI;

namespace Calretec.UI.Keywords
{
    /// <summary>
    /// The brushes of the keyword chips by badge: the keywords of the selected photos (Owner) on
    /// the accent colour, the others on the control colours; hovering lightens the chip.
    /// </summary>
    public static class BadgeBrushes
    {
        public static Brush GetBackground(KeywordBadgeType type, bool hovered)
        {
            string key = type == KeywordBadgeType.Owner
                ? (hovered ? "AccentFillColorSecondaryBrush" : "AccentFillColorDefaultBrush")
                : (hovered ? "ControlFillColorSecondaryBrush" : "ControlFillColorDefaultBrush");
            return new SolidColorBrush(FluentThemeColors.GetFluentColor(key));
        }

        public static Brush GetForeground(KeywordBadgeType type, bool hovered)
        {
            string key = type == KeywordBadgeType.Owner ? "TextOnAccentFillColorPrimaryBrush" : "TextFillColorPrimaryBrush";
            return new SolidColorBrush(FluentThemeColors.GetFluentColor(key));
        }

        public static Brush KeywordBadgeToBrushConverter(KeywordBadgeType type, bool hovered) => GetBackground(type, hovered);

        /// <summary>The parameter "Hover" (any case) asks for the hovered brush.</summary>
        public static Brush KeywordBadgeToBrushConverter(KeywordBadgeType type, string parameter) =>
            GetBackground(type, "Hover".Equals(parameter, StringComparison.OrdinalIgnoreCase));

        public static Brush KeywordBadgeToForegroundBrushConverter(KeywordBadgeType type, bool hovered) => GetForeground(type, hovered);
    }
}
