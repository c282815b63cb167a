/*
 * Turns a KeywordBadgeType binding value into a border brush through BadgeBrushes, letting the
 * binding's ConverterParameter take part in the lookup.
 */
using Microsoft.UI.Xaml.Data;

using Calretec.UI.Keywords;

using Windows.UI;

namespace Calretec.WinUI.Keywords;

/// <summary>
/// Converter for <see cref="KeywordBadgeType"/> to <see cref="Brush"/>.
/// </summary>
public sealed class KeywordBadgeToBorderConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // Unlike the other badge converters, this one passes the ConverterParameter on as a
        // string. A parameter that is not a string makes the cast throw InvalidCastException.
        return BadgeBrushes.KeywordBadgeToBrushConverter((KeywordBadgeType)value, (string)parameter);
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // Only source-to-target conversion exists, so writing back is unsupported.
        throw new NotSupportedException();
    }
}
