using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Calretec.Common.Helpers;

namespace Calretec.Common.Helpers
{
    /// <summary>
    /// Static lookup tables mapping ISO 4217 codes to culture names, plus the formatting helpers
    /// that use them. All tables are filled once in the static constructor and only read
    /// afterwards.
    /// </summary>
    public static class CurrencyHelper
    {
        /// <summary>
        /// ISO 4217 currency code to a list of regional IDs; the first element is used for the culture lookup.
        /// </summary>
        private static Dictionary<string, List<string>> currencyRegions;
        /// <summary>
        /// Regional ID and list of cultures.
        /// </summary>
        private static Dictionary<string, List<string>> regionCultures;
        /// <summary>
        /// ISO 4217 currency code and the entries sharing it; a count above one means the currency is shared.
        /// </summary>
        private static Dictionary<string, List<string>> currencyShares;

        /// <summary>
        /// Each code may be passed to Add only once. A second Add with the same key throws
        /// ArgumentException, which makes the type initializer fail and leaves every member of this
        /// class unusable. Extra names for a code that already exists are appended through the
        /// indexer with AddRange.
        /// </summary>
        static CurrencyHelper()
        {
            // The three maps are created before any entry is added, because the indexer calls
            // further down expect their keys to exist already.
            currencyRegions = new Dictionary<string, List<string>>();
            regionCultures = new Dictionary<string, List<string>>();
            currencyShares = new Dictionary<string, List<string>>();

            //Symbol	ISO 4217	Country or region name (SO).
            //$			BSD		Bahamas
            currencyRegions.Add("BSD", new List<string> { "en-BS" });
            //€			EUR		Andorra
            currencyRegions.Add("EUR", new List<string> { "ca-AD" });
            //$			ARS		Argentina
            currencyRegions.Add("ARS", new List<string> { "es-AR", "it-IT", "nl-NL", "nl-BE", "en-FM", "en-PW", "en-US", "en-US", "en-VI", "es-PR", "es-US", "en-EC", "en-GU", "en-IO", "en-MH", "en-MP", "en-TC", "en-UM" });
            //Af		AFN		Afghanistan
            currencyRegions.Add("AFN", new List<string> { "fa-AF", "prs-AF", "ps-AF" });
            //L			ALL		Albania
            currencyRegions.Add("ALL", new List<string> { "sq-AL" });
            //Դ			AMD		Armenia
            currencyRegions.Add("AMD", new List<string> { "hy-AM" });
            //Afl		ANG		Bonaire, Curaçao, Saba, Sint Eustatius, Sint Maarten
            currencyRegions.Add("ANG", new List<string> { "en-BQ", "en-CW", "en-SX" });
            //kz			AOA		Angola
            currencyRegions.Add("AOA", new List<string> { "en-AO" });
            //$			XCD		Antigua & Barbuda
            currencyRegions.Add("XCD", new List<string> { "en-AG", "EastCaribbean", "en-AI", "en-DM", "en-GD", "en-MS", "es-MS", "en-KN", "en-LC", "en-VC" });
            //AFl13		AWG		Aruba
            currencyRegions.Add("AWG", new List<string> { "nl-AW", "en-AW" });
            //₼			AZN		Azerbaijan
            currencyRegions.Add("AZN", new List<string> { "az-AZ" });
            //KM			BAM		Bosnia & Herzegovina
            currencyRegions.Add("BAM", new List<string> { "bs-BA" });
            //$			BBD		Barbados
            currencyRegions.Add("BBD", new List<string> { "en-BB" });
            //৳			BDT		Bangladesh
            currencyRegions.Add("BDT", new List<string> { "bn-BD" });
            //			BIF		Burundi
            currencyRegions.Add("BIF", new List<string> { "fr-BI" });
            //fr			XOF		Benin
            currencyRegions.Add("XOF", new List<string> { "fr-WestAfrican", "fr-BF", "EF", "fr-CI", "fr-ML", "EK", "fr-NE", "EL", "bm-Latn", "fr-TG" });
            //$			BMD		Bermuda
            currencyRegions.Add("BMD", new List<string> { "en-BM" });
            //B$			BND		Brunei
            currencyRegions.Add("BND", new List<string> { "bh-MY", "bn-BN" });
            //Bs.			BOB		Bolivia
            currencyRegions.Add("BOB", new List<string> { "qu-BO", "es-BO" });
            //R$			BRL		Brazil
            currencyRegions.Add("BRL", new List<string> { "pt-BR" });
            //Nu.			BTN		Bhutan
            currencyRegions.Add("BTN", new List<string> { "dz-BT" });
            //P			BWP		Botswana
            currencyRegions.Add("BWP", new List<string> { "en-BW" });
            //br			BYN		Belarus
            currencyRegions.Add("BYN", new List<string> { "be-BY" });
            //BZ$			BZD		Belize
            currencyRegions.Add("BZD", new List<string> { "en-BZ" });
            //$			CAD		Canada
            currencyRegions.Add("CAD", new List<string> { "en-CA", "fr-CA", "iu-Cans-CA", "iu-Latn-CA" });
            //FC			CDF		Congo (Kinshasa)
            currencyRegions.Add("CDF", new List<string> { "fr-CD" });
            //			CHE		Switzerland
            currencyRegions.Add("CHE", new List<string> { "de-CH" });
            //fr			CHF		Switzerland
            currencyRegions.Add("CHF", new List<string> { "fr-CH" });

            //CFA		XAF		Cameroon
            currencyRegions.Add("XAF", new List<string> { "fr-CF", "sg", "fr-CM", "fr-TD", "ne", "fr-CG", "fr-GA", "fr-GQ" });

            //$			CLP		Chile
            currencyRegions.Add("CLP", new List<string> { "es-CL" });
            //¥			CNY		China
            currencyRegions.Add("CNY", new List<string> { "ii-CN", "bo-CN", "zh-CN" });
            //$			COP		Colombia
            currencyRegions.Add("COP", new List<string> { "es-CO" });
            //₡			CRC		Costa Rica
            currencyRegions.Add("CRC", new List<string> { "es-CR" });
            //$			CUP		Cuba
            currencyRegions.Add("CUP", new List<string> { "es-CU" });
            //			CVE		Cabo Verde
            currencyRegions.Add("CVE", new List<string> { "pt-CV" });
            //kr			CZK		Czechia
            currencyRegions.Add("CZK", new List<string> { "cs-CZ" });
            //			DJF		Djibouti
            currencyRegions.Add("DJF", new List<string> { "fr-DJ" });
            //kr			DKK		Denmark
            currencyRegions.Add("DKK", new List<string> { "da-DK" });
            //RD$			DOP		Dominican Republic
            currencyRegions.Add("DOP", new List<string> { "es-DO" });
            //DA			DZD		Algeria
            currencyRegions.Add("DZD", new List<string> { "ar-DZ" });
            //kr			EEK		Estonia
            currencyRegions.Add("EEK", new List<string> { "et-EE" });
            //₤			EGP		Egypt
            currencyRegions.Add("EGP", new List<string> { "ar-EG" });
            //ናቕፋ			ERN		Eritrea
            currencyRegions.Add("ERN", new List<string> { "ti-ER" });
            //Br			ETB		Ethiopia
            currencyRegions.Add("ETB", new List<string> { "am-ET" });
            
            //€			EUR		Belgium
            currencyRegions["EUR"].AddRange(new List<string> { "fr-BE" });
            //mk			EUR		Cyprus
            currencyRegions["EUR"].AddRange(new List<string> { "el-CY" });
            //€			EUR		Finland
            currencyRegions["EUR"].AddRange(new List<string> { "fi-FI" });
            //€			EUR		France
            currencyRegions["EUR"].AddRange(new List<string> { "fr-FR" });
            //€			EUR		
            
            //Germany
            currencyRegions["EUR"].AddRange(new List<string> { "de-DE" });
            //€			EUR		
            
            //Greece
            currencyRegions["EUR"].AddRange(new List<string> { "el-GR" });
            //s			EUR		
            
            //Holy See
            currencyRegions["EUR"].AddRange(new List<string> { "la" });
            //€			EUR		
            
            //Ireland
            currencyRegions["EUR"].AddRange(new List<string> { "ga-IE", "en-IE" });
            //€			EUR		
            
            //Italy
            currencyRegions["EUR"].AddRange(new List<string> { "it" });
            //€			EUR		
            
            //Luxembourg
            currencyRegions["EUR"].AddRange(new List<string> { "fr-LU", "de-LU", "l-Latn-LU" });
            //€			EUR		
            
            //Malta
            currencyRegions["EUR"].AddRange(new List<string> { "mt-MT", "en-MT" });
            //€			EUR		
            
            //Monaco
            currencyRegions["EUR"].AddRange(new List<string> { "fr-MC" });
            //€			EUR		
            
            //Portugal
            currencyRegions["EUR"].AddRange(new List<string> { "pt-PT" });
            //€			EUR		
            
            //San Marino
            currencyRegions["EUR"].AddRange(new List<string> { "it-SM" });
            //€			EUR		Spain
            currencyRegions["EUR"].AddRange(new List<string> { "es-ES", "ca-ES" });
            //[Meaning unknown]			FJD		Fiji
            currencyRegions.Add("FJD", new List<string> { "fj-Latn-FJ", "en-FJ", "hi-IN" });
            //£			FKP		Falkland Islands (Islas Malvinas)
            currencyRegions.Add("FKP", new List<string> { "en-FK" });
            //K			PGK		Papua New Guinea
            currencyRegions.Add("PGK", new List<string> { "en-PG" });
            //RUB			RUB		Russia
            currencyRegions.Add("RUB", new List<string> { "ru-RU", "sah-RU", "ady-RU", "ba-RU", "bua-RU", "ce-RU", "cu-Cyrl-RU", "cv-RU", "kjh-RU", "kpy-RU", "sjd-RU", "sme-RU", "myv-RU", "os-RU", "ttt-RU", "ude-RU", "tyv-RU", "jbo-001", "sr-Latn-RS" });
            //KSH			KES		Kenya
            currencyRegions.Add("KES", new List<string> { "sw-KE", "en-KE" });
            //¥			JPY		Japan
            currencyRegions.Add("JPY", new List<string> { "ja-JP" });
            // These names go to the end of the existing EUR list. Only the first element of a list
            // is used for lookup, so appending here never changes which entry the EUR lookup uses,
            // and that entry stays "ca-AD".
            currencyRegions["EUR"].AddRange(
                new List<string> { "lt-LT", "sk-SK", "sl-SI", "sq-AL", "be-BY", "ro-MD", "mk-MK", "ro-RO", "ru-RU", "uk-UA", "de-AT", "sr-Latn-ME", "nl-SX", "nl-CW", "nl-NL", "fa-IR", "fa-AF", "sv-SV" });
            //L			LSL		Lesotho
            currencyRegions.Add("LSL", new List<string> { "bas-CM", "en-LS" });
            //$			LRD		Liberia
            currencyRegions.Add("LRD", new List<string> { "bkm-CM", "en-LR" });
            //Lt			LYD		Libya
            currencyRegions.Add("LYD", new List<string> { "hnj-Hmnp-CM", "ar-LY" });
            //kr			NOK		Norway
            //			NOK		Bouvet Island
            //kr			SEK		Sweden
            //kr			SEK		Åland Islands
            //$			USD		United States
            //$			USD		Virgin Islands, U.S.
            //$			USD		Puerto Rico
            //$			USD		United States Minor Outlying Islands
            //$			USD		British Indian Ocean Territory
            //$			USD		Guam
            //$			USD		Northern Mariana Islands
            //$			USD		American Samoa
            currencyRegions.Add("NOK", new List<string> { "nb-SJ", "nn-NO", "nb-NO", "sv-AX", "en-US", "es-US", "en-IO", "en-GU", "en-MP", "en-AS" });
            //£			GBP		United Kingdom
            currencyRegions.Add("GBP", new List<string> { "gd-GB", "en-GB", "cy-GB" });
            //$			UYI		Uruguay Peso en Unidades Indexadas
            currencyRegions.Add("UYI", new List<string> { "en-UM" });
            //UM			MRU		Mauritania
            currencyRegions.Add("MRU", new List<string> { "ar-MR" });
            //Db			MKD		North Macedonia
            currencyRegions.Add("MKD", new List<string> { "mk-MK" });
            //UM			MRO		Mauritania
            currencyRegions.Add("MRO", new List<string> { "ar-Arab-MR" });
            //₨			MUR		Mauritius
            currencyRegions.Add("MUR", new List<string> { "en-MU", "fr-MU", "mfe-MU" ,  "hns-IN"});
            //$			UYU		Uruguay
            currencyRegions.Add("UYU", new List<string> { "es-UY" });
            //$			INR		India
            currencyRegions.Add("INR", new List<string> { "bn-IN", "bn-Beng-IN", "as-IN", "kok-IN", "mai-IN", "ml-IN", "or-IN", "or-Orya-IN", "pa-Guru-IN", "pa-IN", "ta-MY", "ta-IN", "te-IN", "kn-IN", "hi-IN", "gu-IN", "ks-Arab-IN", "ks-IN", "ur-IN", "sd-Arab-IN", "ne-IN", "sa-IN", "doi-IN", "dsb-IN", "brx-IN", "sat-OLCK-IN", "mni-IN", "mni-Mtei-IN", "lep-IN", "raj-IN", "mr-IN", "pt-GW" });
            //$			USD		East Timor
            currencyRegions.Add("USD", new List<string> { "pt-TL" });
            //UF			UGX		Uganda
            currencyRegions.Add("UGX", new List<string> { "sw-UG", "lg-UG", "en-UG" });
            //₴			UAH		Ukraine
            currencyRegions.Add("UAH", new List<string> { "uk-UA" });
            //KSh			TZS		Tanzania
            currencyRegions.Add("TZS", new List<string> { "lag-TZ", "en-TZ" });
            //$			TVD		Australia
            currencyRegions.Add("TVD", new List<string> { "en-AU" });
            //$			TVD		Tuvalu
            currencyRegions["TVD"].AddRange(new List<string> { "tvl-TV", "en-TV" });
            //รวมทุกสกุล			TTD		Trinidad & Tobago
            currencyRegions.Add("TTD", new List<string> { "en-TT" });
            //.ت			TND		Tunisia
            currencyRegions.Add("TND", new List<string> { "ar-EH", "ar-TN" });
            //TMT		Turkmenistan
            currencyRegions.Add("TMT", new List<string> { "tk-TM" });
            //R			ZAR		South Africa
            currencyRegions.Add("ZAR", new List<string> { "st-LS", "en-ZA", "zu-ZA", "ts-ZA", "zgh-Tfng-MA" });
            //UD 1970–200			ZWD		Zimbabwe
            currencyRegions.Add("ZWD", new List<string> { "en-ZW" });
            //kr			EEK		Estonia
            currencyRegions["EEK"].AddRange(new List<string> { "en-ZW" } );
            //ل.س			YER		Yemen
            currencyRegions.Add("YER", new List<string> { "jbn-YE" });
            //¥			CNY		China
            currencyRegions["CNY"].AddRange(new List<string> { "zh-Hans-CN" });
            //ل.س			YER		Yemen
            currencyRegions["YER"].AddRange(new List<string> { "ars-YE" });
            //£ Sy			SYP		Syria
            currencyRegions.Add("SYP", new List<string> { "ar-SY" });
            //$			SRD		Suriname
            currencyRegions.Add("SRD", new List<string> { "srn-SR" });
            //$			NAD		Namibia
            currencyRegions.Add("NAD", new List<string> { "kj-NA" });
            //WST			WST		Samoa
            currencyRegions.Add("WST", new List<string> { "en-WS", "sm" });
            //kr			SEK		Sweden
            currencyRegions.Add("SEK", new List<string> { "sv-SE" });
            //£			SHP		Saint Helena,Ascension,& Tristan da Cunha
            currencyRegions.Add("SHP", new List<string> { "en-SH" });
            //$			SGD		Singapore
            currencyRegions.Add("SGD", new List<string> { "en-IN" });
            //$			SBD		Solomon Islands
            currencyRegions.Add("SBD", new List<string> { "en-SB" });
            //Sh			SOS		Somalia
            currencyRegions.Add("SOS", new List<string> { "so-SOM" });
            //Db			MKD		North Macedonia
            currencyRegions["MKD"].AddRange(new List<string> { "sl-KORAE-SO" });
            //₸			KZT		Kazakhstan
            currencyRegions.Add("KZT", new List<string> { "kk-KZ" });
            //SSP			SSP		South Sudan
            currencyRegions.Add("SSP", new List<string> { "ar-SO", "ar-SS"} );
            //SR			SLL		Sierra Leone
            currencyRegions.Add("SLL", new List<string> { "en-SL" });

            // The culture lookup keys on the first name of a code's list and then tries that
            // list's names in order, so each list is filed under its first name. The same list
            // gives the cultures sharing the code, which the Auto strategies count.
            foreach (var currency in currencyRegions)
            {
                regionCultures[currency.Value.First()] = currency.Value;
                currencyShares[currency.Key] = currency.Value;
            }
        }

        /// <summary>
        /// Retrieve first culture of many (due to the use of ISO 4217 regional code)
        /// that uses the currency specified.
        /// </summary>
        /// <param name="isoCurrencySymbol">ISO 4217 currency code to retrieve culture with.</param>
        /// <returns>Culture that uses the currency.</returns>
        public static CultureInfo GetAnyCultureInfoForCurrency(string isoCurrencySymbol)
        {
            // Rejects a null or empty code before any dictionary lookup, since
            // Dictionary.TryGetValue throws on a null key.
            Guard.CheckStringForNullOrEmpty(isoCurrencySymbol);

            // Both are out variables. Their values are only read inside the branch where both
            // lookups succeeded.
            List<string> regionIds, cultureNames;

            // Both lookups must succeed. The first element of the code's list becomes the key into
            // regionCultures. If either map lacks the key, the method falls through and returns
            // null. Because of the short-circuit, regionIds.First() runs only when the code was
            // found. Lists are always built with at least one element here, so First() does not
            // throw.
            if (currencyRegions.TryGetValue(isoCurrencySymbol, out regionIds) &&
                regionCultures.TryGetValue(regionIds.First(), out cultureNames))
            {
                // Culture names are tried in list order, and the first one the runtime can
                // construct wins. A name the runtime does not recognise is skipped rather than
                // ending the search.
                foreach (var cultureName in cultureNames)
                {
                    // The CultureInfo constructor throws CultureNotFoundException for names it
                    // does not know. That exception is swallowed so the next candidate can be
                    // tried.
                    try
                    {
                        // A constructor never yields null, so the check below always passes once
                        // construction succeeds.
                        var culture = new CultureInfo(cultureName);
                        if (culture != null)
                            return culture;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Null means no usable culture was found. Callers must handle it, as
            // GetFormattedAmount does by falling back to the invariant culture.
            return null;
        }

        /// <summary>
        /// Controls whether the ISO code is added to the formatted text, and on which side. The
        /// Auto variants add it only when currencyShares lists more than one entry for the code.
        /// </summary>
        public enum AppendISOCurrencySymbolStrategy
        {
            /// <summary>
            /// Never.
            /// </summary>
            Never = 0,
            /// <summary>
            /// Always.
            /// </summary>
            AppendAlways = 1,
            /// <summary>
            /// Automatically (if more than one culture uses the currency).
            /// </summary>
            AppendAuto = 2,
            /// <summary>
            /// Always.
            /// </summary>
            PrependAlways = 3,
            /// <summary>
            /// Automatically (if more than one culture uses the currency).
            /// </summary>
            PrependAuto = 4,
        };

        /// <summary>
        /// Retrieve formatted amount for the supplied amount and ISO 4217 currency code.
        /// </summary>
        /// <param name="amount">Numerical portion of currency amount.</param>
        /// <param name="isoCurrencySymbol">ISO 4217 currency code.</param>
        /// <param name="appendISOCurrencySymbol">Whether and where to add the ISO 4217 currency code to the amount.</param>
        /// <returns>Currency amount.</returns>
        public static string GetFormattedAmount(double amount, string isoCurrencySymbol, AppendISOCurrencySymbolStrategy appendISOCurrencySymbol = AppendISOCurrencySymbolStrategy.AppendAuto)
        {
            // With no culture found, the amount is formatted in the invariant culture. Its
            // currency symbol is the generic sign "¤", not one tied to the requested code. For
            // example, 12.5 becomes "¤12.50".
            string result = string.Format(GetAnyCultureInfoForCurrency(isoCurrencySymbol) ?? CultureInfo.InvariantCulture, "{0:C}", amount);

            // AppendAuto first checks ContainsKey, so a code that is absent from currencyShares
            // simply means the code is not appended.
            bool append =
                ((appendISOCurrencySymbol == AppendISOCurrencySymbolStrategy.AppendAlways) ||
                 ((appendISOCurrencySymbol == AppendISOCurrencySymbolStrategy.AppendAuto) && currencyShares.ContainsKey(isoCurrencySymbol) && (currencyShares[isoCurrencySymbol].Count > 1)));
            // PrependAuto also checks ContainsKey, so an absent code simply means it is not prepended.
            bool prepend =
                ((appendISOCurrencySymbol == AppendISOCurrencySymbolStrategy.PrependAlways) ||
                 ((appendISOCurrencySymbol == AppendISOCurrencySymbolStrategy.PrependAuto) && currencyShares.ContainsKey(isoCurrencySymbol) && (currencyShares[isoCurrencySymbol].Count > 1)));

            // Append and prepend come from different enum values, so at most one of them is true.
            // The code is never added on both sides.
            if (append)
                result += " " + isoCurrencySymbol;
            // Adds a single space between the code and the formatted amount. For example, "USD"
            // and "$5.00" become "USD $5.00".
            if (prepend)
                result = isoCurrencySymbol + " " + result;

            return result;
        }
    }
}
