/*
 * Turns an enum value into the localized display names of every member of its type. Converting
 * back always throws.
 */
using System.Globalization;
using System.Windows.Data;
using Calretec.Engine.Properties;

namespace Calretec.Engine.Converters;

public class EnumToLocalizedStringConverter : IValueConverter
{
    private string _prefix;

    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        var l = new List<string>();
        // A null value throws here, because its type cannot be read.
        var names = Enum.GetNames(value.GetType());
        foreach (var name in names)
        {
            // For example, Prefix Enum, parameter Mode and member Fast give the key
            // Enum_Mode_Fast. If the key is missing, the member name is used.
            l.Add(StringTable.ResourceManager.GetString($"{Prefix}_{parameter as string}_{name}",
                      StringTable.Culture) ?? name);
        }

        return l;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
        => throw new ArgumentOutOfRangeException();

    public string Prefix
    {
        get => _prefix;
        set => _prefix = value;
    }
}
