/*
 * Converts an enum value into a list of localized display names, one for each member of its type.
 * Each resource key is built from Prefix, the converter parameter and the member name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Calretec.Engine.Properties;

namespace Calretec.Engine.Controls
{
    public class EnumToLocalizedStringConverter : IValueConverter
    {
        #region Properties

        /// <summary>
        /// This string forms the first segment of each resource key.
        /// </summary>
        private string prefix;

        public string Prefix
        {
            get => prefix;
            set => prefix = value;
        }

        #endregion

        #region CTors

        public EnumToLocalizedStringConverter()
        {
        }

        #endregion

        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<string> l = new List<string>();
            foreach (string n in Enum.GetNames(value.GetType()))
            {
                // Looks up the key Prefix_parameter_member with the StringTable culture and falls
                // back to the bare member name. For example, Prefix "Mode", parameter "Size" and
                // member Large give the key "Mode_Size_Large". The list follows Enum.GetNames
                // order and does not mark which member value holds.
                l.Add(StringTable.ResourceManager.GetString($"{prefix}_{(parameter as string)}_{n}", StringTable.Culture) ?? n);
            }

            return l;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back to an enum is not supported; every call throws.
            throw new ArgumentOutOfRangeException();
        }

        #endregion
    }
}
