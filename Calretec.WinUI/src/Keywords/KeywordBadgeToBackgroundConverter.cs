/*
 * Turns a KeywordBadgeType binding value into a badge background brush by handing it to
 * BadgeBrushes, and it supports only the source-to-target direction.
 */
using Microsoft.UI.Xaml.Data;

using Calretec.UI.Keywords;

using Windows.UI;

namespace Calretec.WinUI.Keywords;

/// <summary>
/// Converter for <see cref="KeywordBadgeType"/> to <see cref="Brush"/>.
/// </summary>
public sealed class KeywordBadgeToBackgroundConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // The value must be a boxed KeywordBadgeType. The second argument is a fixed false here,
        // whereas the border converter passes its binding parameter.
        return BadgeBrushes.KeywordBadgeToBrushConverter((KeywordBadgeType)value, false);
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // Any binding that tries to write a brush back to its source fails here.
        throw new NotSupportedException();
    }
}
