/*
 * Lists the display names of every member of the bound value's enum type, not only the member it
 * holds. Each name is looked up in StringTable under a key built from Prefix, the string parameter
 * and the member name. The raw member name is used when no resource exists for that key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Calretec.Controls.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Calretec.Controls.Properties;

    public class EnumToLocalizedStringConverter : IValueConverter
    {
        public EnumToLocalizedStringConverter()
        {
        }

        #region IValueConverter Members

        public String Prefix
        {
            get; set;
        }

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var list = new List<string>();
            // The value must be a non-null enum, since its type is what supplies the names; null
            // throws here.
            var names = Enum.GetNames(value.GetType());
            foreach (var name in names)
            {
                // Example: Prefix "Enum_", parameter "Mode" and member "Fast" give the key
                // "Enum_Mode_Fast". A null Prefix or a non-string parameter adds nothing to the
                // key.
                list.Add(StringTable.ResourceManager.GetString($"{Prefix}{parameter as string}_{name}", StringTable.Culture) ?? name);
            }
            return list;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new ArgumentOutOfRangeException();
        }

        #endregion IValueConverter Members
    }
}
