/*
 * Maps a KeywordBadgeType binding value to the badge foreground brush through BadgeBrushes'
 * separate foreground lookup, for one-way bindings only.
 */
using Microsoft.UI.Xaml.Data;

using Calretec.UI.Keywords;

using Windows.UI;

namespace Calretec.WinUI.Keywords;

/// <summary>
/// Converter for <see cref="KeywordBadgeType"/> to <see cref="Brush"/>.
/// </summary>
public sealed class KeywordBadgeToForegroundConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // This follows the background converter: the value is cast to KeywordBadgeType and false
        // is passed as the second argument.
        return BadgeBrushes.KeywordBadgeToForegroundBrushConverter((KeywordBadgeType)value, false);
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // A two-way binding would hit this exception on write-back, so these bindings must be
        // one-way.
        throw new NotSupportedException();
    }
}
