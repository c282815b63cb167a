using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace Calretec.Helpers
{
    /// <summary>
    /// General class to represent country object, containing a country formats and ISO code.
    /// </summary>
    public class Country
    {
        /// <summary>
        /// Fields are filled through property setters by CountryHelper. The internal constructor
        /// stops other assemblies from creating instances.
        /// </summary>
        private string _code;
        private string _name;
        private double _weight;
        private string _format;
        private string _altnames;
        private bool _IsDistributionChannel;

        // For performance reasons - cache these strings excluding diacritics... 
        private string _nameNoDiacritics;
        private string _altNamesNoDiacritics;

        /// <summary>
        /// Only this assembly can create countries, so the list stays under CountryHelper's
        /// control.
        /// </summary>
        internal Country() { }

        /// <summary>
        /// Gets or sets the unique code of the country.
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        /// <summary>
        /// Gets or sets the name of the country.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the weight. Heavier weight implies greater likelyhood of being a shipping destination (i.e. Canada/US versus Palau).
        /// </summary>
        public double Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        /// <summary>
        /// Gets or sets the format of the address. Placeholders are: [#Name#], [#Street#], [#City#], [#PostalCode#], [#Country#], [#State#]
        /// </summary>
        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        /// <summary>
        /// Gets or sets the names and codes of the country shortened and joined by a semi-colon. Used for searching.
        /// </summary>
        public string AltNames
        {
            get { return _altnames; }
            set { _altnames = value; }
        }

        /// <summary>
        /// Gets or sets a value indicates whether this country is a common shipping destination.
        /// </summary>
        public bool IsDistributionChannel
        {
            get { return _IsDistributionChannel; }
            set { _IsDistributionChannel = value; }
        }

        /// <summary>
        /// Gets or sets the name of the country shortened - without a diacritics.
        /// </summary>
        public string NameNoDiacritics
        {
            get { return _nameNoDiacritics; }
            set { _nameNoDiacritics = value; }
        }

        /// <summary>
        /// Gets or sets the names and codes of the country shortened and joined by a semi-colon - without a diacritics.
        /// </summary>
        public string AltNamesNoDiacritics
        {
            get { return _altNamesNoDiacritics; }
            set { _altNamesNoDiacritics = value; }
        }

         /// <summary>
         /// Name, Street and Country are always required. Other fields are required only if the
         /// format mentions them and they are not marked with a star. With no format, City is also
         /// required.
         /// </summary>
         public bool IsAddressFieldRequired(AddressField field)
        {
            if(field == AddressField.Name || field == AddressField.Street || field == AddressField.Country)
                return true;

            if (!string.IsNullOrEmpty(this.Format))
            {
                // The enum name is the placeholder text. For example, AddressField.PostalCode is
                // searched for as "PostalCode".
                string placeholder = Enum.GetName(typeof(AddressField), field);
                string requiredPlaceholder = string.Format("*{0}", placeholder);

                // Both searches ignore case and match substrings, so a placeholder whose name
                // contains another name can match as well.
                return this.Format.IndexOf(placeholder, StringComparison.OrdinalIgnoreCase) != -1 && this.Format.IndexOf(requiredPlaceholder, StringComparison.OrdinalIgnoreCase) == -1;
            }
            else
            {
                if (field == AddressField.Name || field == AddressField.Street || field == AddressField.City || field == AddressField.Country)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Like IsAddressFieldRequired, but a starred field also counts. With no format, PostalCode
        /// and Region are accepted too.
        /// </summary>
        public bool IsAddressFieldRequiredOrOptional(AddressField field)
        {
            if (field == AddressField.Name || field == AddressField.Street || field == AddressField.Country)
                return true;

            if (!string.IsNullOrEmpty(this.Format))
            {
                string placeholder = Enum.GetName(typeof(AddressField), field);
                string requiredPlaceholder = string.Format("*{0}", placeholder);

                // Any mention counts here, starred or not, so requiredPlaceholder plays no part in
                // the result.
                return this.Format.IndexOf(placeholder, StringComparison.OrdinalIgnoreCase) != -1;
            }
            else
            {
                if (field == AddressField.Name || field == AddressField.Street || field == AddressField.City || field == AddressField.PostalCode || field == AddressField.Country || field == AddressField.Region)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false as soon as a required field is null, empty or only whitespace. A field
        /// that is not required may be left blank.
        /// </summary>
        public bool CheckAddress(string name, string street, string city, string region, string postalCode, string country, string unstructuredAddress = null)
        {
            if (IsAddressFieldRequired(AddressField.Name) && string.IsNullOrWhiteSpace(name))
                return false;
            if (IsAddressFieldRequired(AddressField.Street) && string.IsNullOrWhiteSpace(street))
                return false;
            if (IsAddressFieldRequired(AddressField.City) && string.IsNullOrWhiteSpace(city))
                return false;
            if (IsAddressFieldRequired(AddressField.Region) && string.IsNullOrWhiteSpace(region))
                return false;
            if (IsAddressFieldRequired(AddressField.PostalCode) && string.IsNullOrWhiteSpace(postalCode))
                return false;
            if (IsAddressFieldRequired(AddressField.Country) && string.IsNullOrWhiteSpace(country))
                return false;
            if (IsAddressFieldRequired(AddressField.UnstructuredAddress) && string.IsNullOrWhiteSpace(unstructuredAddress))
                return false;

            return true;
        }

        /// <summary>
        /// Lists the fields in the order they appear in the prepared format. A field that appears
        /// more than once is listed more than once.
        /// </summary>
        public AddressField[] GetFields()
        {
            List<AddressField> items = new List<AddressField>();

            var format = this.Format;
            if (string.IsNullOrEmpty(format))
                format = "[Name]\r\n[Street]\r\n[City] [PostalCode]\r\n[Country]";

            if (!format.EndsWith("\r\n", StringComparison.OrdinalIgnoreCase))
                format = string.Format("{0}\r\n", format);

            // The format is prepared the same way as in GetFormattedAddress, so both methods see
            // the same lines.


            // Chunks are split on '|' and tokens on '#'. Brackets are then trimmed and the names
            // parsed without regard to case.
            string[] lines = format.Split('|');
            foreach (string line in lines)
            {
                string[] values = line.Split('#');
                foreach (string value in values)
                {
                    AddressField addressField;
                    // Tokens that do not parse as a field name are skipped.
                    if (Enum.TryParse<AddressField>(value.Trim(new char[] { '[', ']' }), true, out addressField))
                        items.Add(addressField);
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Gets the formatted address (split into lines separated by "\r\n") using the supplied name and address. If no country is specified, uses the current one.
        /// </summary>
        /// <param name="name">The name of a person or company.</param>
        /// <param name="street">The line 1.</param>
        /// <param name="city">The city.</param>
        /// <param name="postalCode">The zip or postal code.</param>
        /// <param name="regionOrState">The locality, region, etc.</param>
        /// <param name="unstructuredAddress">The unstructured address.</param>
        /// <param name="countryOverrides">The name of the country - a formatting optin</param>
        /// <returns>The formatted address.</returns>
        public string GetFormattedAddress(string name, string street, string city, string postalCode, string regionOrState, string unstructuredAddress, string countryOverrides = null)
        {
            // A null override falls back to this country's name. An empty string does not fall
            // back.
            string countryName = countryOverrides ?? this.Name; // choose between the passed country and the one attached to the system.

            // Format the address
            string format = this.Format;
            if (string.IsNullOrEmpty(format))
                format = "[Name]\r\n[Street]\r\n[City] [PostalCode]\r\n[Country]";

            // Ensure that every line ends with \r\n so that it is easier to parse 
            if (!format.EndsWith("\r\n", StringComparison.OrdinalIgnoreCase))
                format = string.Format("{0}\r\n", format);

            StringBuilder address = new StringBuilder();
            string[] lines = format.Split('|');

            foreach (string line in lines) // Go through each chunk of text - replacing any placeholders with actual values.
            {
                StringBuilder lineHolder = new StringBuilder();
                string[] items = line.Split('#');

                foreach (string item in items)
                {
                    string str = item.Trim(new char[] { '[', ']' });
                    // An all-uppercase placeholder such as "CITY" makes the value uppercase too.
                    // Literal text without letters also counts as uppercase, but it is never a
                    // field.
                    bool uppercase = str == str.ToUpperInvariant();

                    AddressField field;
                    bool isValid = Enum.TryParse<AddressField>(str, true, out field);

                    if (isValid)
                    {
                        switch (field)
                        {
                            case AddressField.Name:
                                string s1 = name == null ? string.Empty : name.Trim();
                                if (string.IsNullOrEmpty(s1))
                                    continue;
                                // Every value is followed by a space, so a filled line ends with a
                                // trailing space.
                                lineHolder.AppendFormat("{0} ", uppercase ? s1.ToUpperInvariant() : s1);
                                break;
                            case AddressField.Street:
                                string s2 = street == null ? string.Empty : street.Trim();
                                if (string.IsNullOrEmpty(s2))
                                    continue;
                                lineHolder.AppendFormat("{0} ", uppercase ? s2.ToUpperInvariant() : s2);
                                break;
                            case AddressField.City:
                                string s3 = city == null ? string.Empty : city.Trim();
                                if (string.IsNullOrEmpty(s3))
                                    continue;
                                lineHolder.AppendFormat("{0} ", uppercase ? s3.ToUpperInvariant() : s3);
                                break;
                            case AddressField.PostalCode:
                                string s4 = postalCode == null ? string.Empty : postalCode.Trim();
                                if (string.IsNullOrEmpty(s4))
                                    continue;
                                lineHolder.AppendFormat("{0} ", uppercase ? s4.ToUpperInvariant() : s4);
                                break;
                            case AddressField.Country:
                                string s5 = countryName == null ? string.Empty : countryName.Trim(); // override.
                                if (string.IsNullOrEmpty(s5))
                                    continue;
                                lineHolder.AppendFormat("{0} ", uppercase ? s5.ToUpperInvariant() : s5);
                                break;
                            case AddressField.Region:
                                string s6 = regionOrState == null ? string.Empty : regionOrState.Trim();
                                if (string.IsNullOrEmpty(s6))
                                    continue;
                                lineHolder.AppendFormat("{0} ", uppercase ? s6.ToUpperInvariant() : s6);
                                break;
                            case AddressField.UnstructuredAddress:
                                string s7 = unstructuredAddress == null ? string.Empty : unstructuredAddress.Trim();
                                if (string.IsNullOrEmpty(s7))
                                    continue;
                                lineHolder.AppendFormat("{0} ", uppercase ? s7.ToUpperInvariant() : s7);
                                break;
                            default:
                                // This case is reached only for enum values that have no case
                                // above.
                                lineHolder.Append(str);
                                break;
                        }
                    }
                    else
                        lineHolder.Append(str);
                }

                // Chunks whose fields are all empty produce no line at all. Each line that is kept
                // ends with Environment.NewLine.
                if (lineHolder.Length > 0)
                    address.AppendLine(lineHolder.ToString());
            }

            return address.ToString();
        }
    }
}
