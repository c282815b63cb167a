/*
 * Returns the file name with its extension from a bound path, so a path ending in "report.txt"
 * gives "report.txt". A null path gives null. The value must be a string, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class PathToFileNameConverter : IValueConverter
{
    public PathToFileNameConverter()
    {
    }

    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        return Path.GetFileName((string)value);
    }

    public object ConvertBack(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
