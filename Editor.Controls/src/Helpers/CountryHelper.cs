using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace Calretec.Helpers
{
    /// <summary>
    /// List and methods to assist with dealing countries, formatting addresses etc.
    /// </summary>
    public static class CountryHelper
    {
        /// <summary>
        /// There is one shared list for the whole process, filled once by the static constructor.
        /// </summary>
        private static List<Country> list = new List<Country>();

        static CountryHelper()
        {
            // The first embedded resource whose name contains "Countries" is used, ignoring case.
            string[] resourceNames = typeof(CountryHelper).Assembly.GetManifestResourceNames();
            string resourceName = resourceNames.FirstOrDefault(e => e.IndexOf("Countries", StringComparison.OrdinalIgnoreCase) != -1);
            // Throwing here makes the type initializer fail, so every later use of CountryHelper
            // throws TypeInitializationException.
            if (resourceName == null)
                throw new FileNotFoundException("The countries resource was not found.");

            string text = string.Empty;
            using (Stream stream = typeof(CountryHelper).Assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream, true))
            {
                text = reader.ReadToEnd();
            }

            // The language comes from the UI culture at the time the type is first used.
            LoadFromSemiColonString(text, null);
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        public static Version Version
        {
            get { return new Version("1.6"); }
        }

        /// <summary>
        /// Parses semicolon-separated text. The first line is the header row, and each later line
        /// is one country.
        /// </summary>
        private static void LoadFromSemiColonString(string text, string homeCountryCode)
        {
            if (homeCountryCode == null)
                homeCountryCode = System.Globalization.CultureInfo.CurrentUICulture.Name;

            // Only the language part of a culture name is kept. For example, "de-AT" becomes "de",
            // which is then looked up as the column "Name-de".
            if (homeCountryCode.Contains("-")) // for compatibliity: take just the "en" part.
                homeCountryCode = homeCountryCode.Substring(0, homeCountryCode.IndexOf('-'));

            list.Clear();

            StringReader reader = new StringReader(text);
            List<string> headers = reader.ReadLine().Split(';').ToList<string>();

            int iCode = headers.IndexOf("Code");
            int iFormat = headers.IndexOf("Format");
            int iWeight = headers.IndexOf("Weight");
            int iNameHomeCode;
            int iNameEnglishDefaultCode;
            iNameHomeCode = headers.IndexOf("Name-" + homeCountryCode);
            // The alternate name comes from the Name-GBR column, as in the fallback below.
            iNameEnglishDefaultCode = headers.IndexOf("Name-GBR");
            int iIsDistributionChannel = headers.IndexOf("IsDistributionChannel");
            int iNameTwoCode = headers.IndexOf("Name-GB");
            int iNameThreeCode = headers.IndexOf("Name-GBR");

            // If there is no column for the home language, the Name-GB column is used for the name
            // and Name-GBR for the alternate name.
            if(iNameHomeCode == -1)
            {
                iNameHomeCode = iNameTwoCode;
                iNameEnglishDefaultCode = iNameThreeCode;
            }

            string line;
            // Reading stops at the first empty line, so rows after a blank line are ignored.
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                string[] part = line.Split(';');
                Country item = new Country()
                {
                    Code = part[iCode],
                    Weight = double.Parse(part[iWeight], CultureInfo.InvariantCulture),
                    Format = part[iFormat],
                    Name = part[iNameHomeCode]
                };

                // For example, a name "Norway" with code "NOR" and English name "Norway" gives
                // "Norway[NOR];NOR;Norway".
                item.AltNames = string.Format("{0}[{1}];{1};{2}", item.Name, item.Code, part[iNameEnglishDefaultCode]);
                item.NameNoDiacritics = item.Name.RemoveDiacritics();
                item.AltNamesNoDiacritics = item.AltNames.RemoveDiacritics();
                // bool.Parse accepts only "True" or "False", in any case. Any other value throws.
                item.IsDistributionChannel = bool.Parse(part[iIsDistributionChannel]);

                list.Add(item);
            }
        }

        /// <summary>
        /// Gets the list of countries.
        /// </summary>
        public static IList<Country> Countries
        {
            // The live list is returned, so callers can change the shared data.
            get { return list; }
        }

        /// <summary>
        /// Gets the default country for this system. Uses the thread's CurrentUICulture.
        /// </summary>
        public static Country GetHomeCountry()
        {
            // Returns the first country marked as a distribution channel, in file order. The
            // culture is not used here.
            return list.FirstOrDefault(e => e.IsDistributionChannel);
        }

        /// <summary>
        /// Gets the country object for the supplied country code.
        /// </summary>
        /// <param name="code">The ISO 3-letter country code.</param>
        public static Country GetCountry(string code)
        {
            // The match is exact and case-sensitive. Null is returned if no code matches.
            return list.FirstOrDefault(e => e.Code == code);
        }

        /// <summary>
        /// Finds a country by name by searching the country object equal to the search term or containing the term as part of its name or code, e.g. United Kingdom (UNK).
        /// </summary>
        /// <param name="name">The search term.</param>
        public static Country FindCountry(string name)
        {
            // An exact name match is tried first. If none is found, the first country whose
            // alternate names or code contain the term is returned. The list order decides ties.
            name = name.RemoveDiacritics();

            return list.FirstOrDefault(e => e.NameNoDiacritics.Equals(name, StringComparison.OrdinalIgnoreCase)) ??
                   list.FirstOrDefault(e => e.AltNamesNoDiacritics.IndexOf(name, StringComparison.OrdinalIgnoreCase) != -1);
        }
    }

}
