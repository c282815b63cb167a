/*
 * Turns a string into a T by running a value converter backwards with the invariant culture and no
 * parameter.
 */
using System.Windows;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Calretec.Controls
{
    public static class IValueConverterExtensions
    {
        public static T ConvertFromInvariantString<T> ( this IValueConverter converter, string value )
        {
            // If ConvertBack returns something other than T, this cast throws.
            return ( T ) converter.ConvertBack ( value, typeof ( T ), null, CultureInfo.InvariantCulture );
        }
    }
}
