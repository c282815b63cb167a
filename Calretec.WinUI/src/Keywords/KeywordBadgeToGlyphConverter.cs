/*
 * Maps each KeywordBadgeType to a one-character glyph string from the symbol font referenced in
 * Convert. Write and Review share a single glyph, and any value without its own case yields an
 * empty string, so no icon shows.
 */
using Microsoft.UI.Xaml.Data;

using Calretec.UI.Keywords;

namespace Calretec.WinUI.Keywords;

/// <summary>
/// Converter for <see cref="KeywordBadgeType"/> to glyphs.
/// </summary>
public sealed class KeywordBadgeToGlyphConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // see https://learn.microsoft.com/en-us/windows/apps/design/style/segoe-ui-symbol-font
        return (KeywordBadgeType)value switch
        {
            KeywordBadgeType.Read => "\xef39",
            KeywordBadgeType.Write or KeywordBadgeType.Review => "\xe104",
            KeywordBadgeType.Owner => "\xecc2",
            _ => string.Empty,
        };
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // A glyph cannot be mapped back to a badge, so only one-way conversion works.
        throw new NotSupportedException();
    }
}
