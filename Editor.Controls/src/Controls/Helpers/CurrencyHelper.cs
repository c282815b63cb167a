/*
 * Formats money amounts in a culture suited to the currency, using three static string tables
 * filled once by the static constructor: currency code to regions, region to culture names, and
 * display symbol to currency codes. GetFormattedAmount asks GetAnyCultureInfoForCurrency for a
 * culture, which walks the first two tables, takes the currency's first region and returns the
 * first culture name the runtime accepts. It then searches the third table to decide whether to
 * add the currency code. Under the Auto strategies it adds the code only when a symbol is shared
 * by several codes. BuildMappingTablesSource merges the running system's cultures into the same
 * tables and prints them as initializer lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;

// ReSharper disable UseStringInterpolation

namespace Calretec.Controls.Helpers
{
    /// <summary>
    /// Being static, the class holds one copy of the tables for the whole application domain, so
    /// every caller and every thread reads the same data. The runtime runs the static constructor
    /// once, before the first access to any member, and other threads that touch the class
    /// meanwhile wait until it finishes. Dictionary and List allow many concurrent readers only
    /// while nothing writes to them.
    /// </summary>
    public static class CurrencyHelper
    {
        #region Fields

        /// <summary>
        /// Three lookup tables share one type. Lists keep insertion order, and the lookup methods
        /// depend on that order. The tables are filled once in the static constructor and are
        /// otherwise changed only by BuildMappingTablesSource.
        /// </summary>
        private static Dictionary<string, List<string>>
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames = new Dictionary<string, List<string>>(),
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames = new Dictionary<string, List<string>>(),
            m_dictionaryCurrencySymbolToIsoCurrencySymbols = new Dictionary<string, List<string>>();

        #endregion

        /// <summary>
        /// Fills the three lookup tables once, before any member of the class is first used.
        /// Dictionary.Add throws on a duplicate key. A repeated key in any of these lists would
        /// make the type initializer fail, and every later use of CurrencyHelper would then throw
        /// TypeInitializationException. Keys must therefore stay unique within each table, while
        /// values may repeat across entries.
        /// </summary>
        static CurrencyHelper()
        {
            #region IsoCurrencySymbol to TwoLetterIsoRegionName

            // Each entry in this block maps one currency code to the regions that use it. For
            // GetAnyCultureInfoForCurrency to end in a culture, the first region of a list here
            // must also be a key in the second block. When adding or reordering an entry, check
            // that its first region has a culture list below. Otherwise amounts in that currency
            // are formatted with the invariant culture.
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411668359), new List<string>(new[] { ap.mb(411668409) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411668402), new List<string>(new[] { ap.mb(411668388) }));
            // With eighteen regions, this is the longest list in the block. Formatting reads only
            // the first region, so moving another region to the front changes the decimal
            // separator, grouping and symbol position of every amount in this currency. Reordering
            // the other seventeen changes only the text printed by BuildMappingTablesSource.
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411668445), new List<string>(new[]
                                                                                                           {
                                                                                                               ap.mb(411668439),
                                                                                                               ap.mb(411668424),
                                                                                                               ap.mb(411668417),
                                                                                                               ap.mb(411668474),
                                                                                                               ap.mb(411668467),
                                                                                                               ap.mb(411668452),
                                                                                                               ap.mb(411667997),
                                                                                                               ap.mb(411667990),
                                                                                                               ap.mb(411667983),
                                                                                                               ap.mb(411667968),
                                                                                                               ap.mb(411668025),
                                                                                                               ap.mb(411668018),
                                                                                                               ap.mb(411668011),
                                                                                                               ap.mb(411668060),
                                                                                                               ap.mb(411668053),
                                                                                                               ap.mb(411668046),
                                                                                                               ap.mb(411668039),
                                                                                                               ap.mb(411668088)
                                                                                                           }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411668081), new List<string>(new[] { ap.mb(411668075) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411668124), new List<string>(new[] { ap.mb(411668118) }));
            // Beyond its first element, a list like this three-region one is read by no method
            // except BuildMappingTablesSource, which keeps and prints it. These regions keep the
            // table complete for regeneration but do not affect how amounts look.
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411668111), new List<string>(new[] { ap.mb(411668097), ap.mb(411668154), ap.mb(411668147) }));
            // Five regions share this currency. A merge by BuildMappingTablesSource only appends,
            // so a region added later never displaces the first one listed here.
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411668132), new List<string>(new[] { ap.mb(411668190), ap.mb(411668183), ap.mb(411668168), ap.mb(411668161), ap.mb(411668218) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411668211), new List<string>(new[] { ap.mb(411668197) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666718), new List<string>(new[] { ap.mb(411666704) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666697), new List<string>(new[] { ap.mb(411666691) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666740), new List<string>(new[] { ap.mb(411666734) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666727), new List<string>(new[] { ap.mb(411666777) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666770), new List<string>(new[] { ap.mb(411666756) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666813), new List<string>(new[] { ap.mb(411666807) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666792), new List<string>(new[] { ap.mb(411666786) }));
            // A two-region entry. Its second region comes from the same call and argument as the
            // key of a later entry in the second block. That region therefore has its own culture
            // list, even though this currency never reaches it through
            // GetAnyCultureInfoForCurrency.
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666843), new List<string>(new[] { ap.mb(411666829), ap.mb(411666822) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666879), new List<string>(new[] { ap.mb(411666865) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666858), new List<string>(new[] { ap.mb(411666908) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666901), new List<string>(new[] { ap.mb(411666895) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666880), new List<string>(new[] { ap.mb(411666938) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666931), new List<string>(new[] { ap.mb(411666917) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666462), new List<string>(new[] { ap.mb(411666448) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666441), new List<string>(new[] { ap.mb(411666435) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666484), new List<string>(new[] { ap.mb(411666478) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666471), new List<string>(new[] { ap.mb(411666521) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666514), new List<string>(new[] { ap.mb(411666500) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666557), new List<string>(new[] { ap.mb(411666551) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666536), new List<string>(new[] { ap.mb(411666530) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666587), new List<string>(new[] { ap.mb(411666573) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666566), new List<string>(new[] { ap.mb(411666616) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666609), new List<string>(new[] { ap.mb(411666603) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666652), new List<string>(new[] { ap.mb(411666646) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666639), new List<string>(new[] { ap.mb(411666625) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666682), new List<string>(new[] { ap.mb(411666668) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666661), new List<string>(new[] { ap.mb(411667231) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667216), new List<string>(new[] { ap.mb(411667210) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667203), new List<string>(new[] { ap.mb(411667253) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667246), new List<string>(new[] { ap.mb(411667232) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667289), new List<string>(new[] { ap.mb(411667283) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667268), new List<string>(new[] { ap.mb(411667326) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667319), new List<string>(new[] { ap.mb(411667305) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667298), new List<string>(new[] { ap.mb(411667348) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667341), new List<string>(new[] { ap.mb(411667335) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667384), new List<string>(new[] { ap.mb(411667378) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667371), new List<string>(new[] { ap.mb(411667421) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667414), new List<string>(new[] { ap.mb(411667400) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667393), new List<string>(new[] { ap.mb(411667451) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667436), new List<string>(new[] { ap.mb(411667430) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666975), new List<string>(new[] { ap.mb(411666961) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666954), new List<string>(new[] { ap.mb(411667004) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666997), new List<string>(new[] { ap.mb(411666991) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411666976), new List<string>(new[] { ap.mb(411667034) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667027), new List<string>(new[] { ap.mb(411667013) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667070), new List<string>(new[] { ap.mb(411667056) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667049), new List<string>(new[] { ap.mb(411667043) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667092), new List<string>(new[] { ap.mb(411667086) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667079), new List<string>(new[] { ap.mb(411667129) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667122), new List<string>(new[] { ap.mb(411667108) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667165), new List<string>(new[] { ap.mb(411667159) }));
            // Regions are not unique across entries. The first region of this two-region list
            // comes from the same call and argument as the only region of an earlier entry, so
            // both currencies resolve through one culture list and format alike. Only keys must be
            // unique, so repeated values do not trip the duplicate-key check in Dictionary.Add.
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667144), new List<string>(new[] { ap.mb(411667013), ap.mb(411667138) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667195), new List<string>(new[] { ap.mb(411667181) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411667174), new List<string>(new[] { ap.mb(411669784) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669777), new List<string>(new[] { ap.mb(411669771) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669820), new List<string>(new[] { ap.mb(411669814) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669807), new List<string>(new[] { ap.mb(411669793) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669850), new List<string>(new[] { ap.mb(411669836) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669829), new List<string>(new[] { ap.mb(411669887) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669872), new List<string>(new[] { ap.mb(411669866), ap.mb(411669859) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669908), new List<string>(new[] { ap.mb(411669902) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669895), new List<string>(new[] { ap.mb(411669945) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669938), new List<string>(new[] { ap.mb(411669924) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669981), new List<string>(new[] { ap.mb(411669975) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669960), new List<string>(new[] { ap.mb(411669954) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670011), new List<string>(new[] { ap.mb(411669997) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669990), new List<string>(new[] { ap.mb(411669528) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669521), new List<string>(new[] { ap.mb(411669515) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669564), new List<string>(new[] { ap.mb(411669558) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669551), new List<string>(new[] { ap.mb(411669537) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669594), new List<string>(new[] { ap.mb(411669580) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669573), new List<string>(new[] { ap.mb(411669631) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669616), new List<string>(new[] { ap.mb(411669610) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669603), new List<string>(new[] { ap.mb(411669653) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669646), new List<string>(new[] { ap.mb(411669632) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669689), new List<string>(new[] { ap.mb(411669683) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669668), new List<string>(new[] { ap.mb(411669726) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669719), new List<string>(new[] { ap.mb(411669705) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669698), new List<string>(new[] { ap.mb(411669748) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411669741), new List<string>(new[] { ap.mb(411669735) }));
            // Lookups go by key, so where an entry sits within this block does not change any
            // result of GetAnyCultureInfoForCurrency or GetFormattedAmount.
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670296), new List<string>(new[] { ap.mb(411670290) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670283), new List<string>(new[] { ap.mb(411670333) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670327), new List<string>(new[] { ap.mb(411670313) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670306), new List<string>(new[] { ap.mb(411670356) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670349), new List<string>(new[] { ap.mb(411670343) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670392), new List<string>(new[] { ap.mb(411670386) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670379), new List<string>(new[] { ap.mb(411670429) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670422), new List<string>(new[] { ap.mb(411670408) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670401), new List<string>(new[] { ap.mb(411670459) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670444), new List<string>(new[] { ap.mb(411670438) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670495), new List<string>(new[] { ap.mb(411670481) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670474), new List<string>(new[] { ap.mb(411670524) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670517), new List<string>(new[] { ap.mb(411670511) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670496), new List<string>(new[] { ap.mb(411670042) }));
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670035), new List<string>(new[] { ap.mb(411670021) }));
            // This is the last entry of the first table. A currency code missing from this block
            // can still be formatted: it gets the invariant culture, and the Auto strategies still
            // search the third table for it without reference to this block.
            m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(ap.mb(411670078), new List<string>(new[] { ap.mb(411670064) }));

            #endregion
            #region TwoLetterIsoRegionName to CultureInfo.Name

            // Each entry in this block maps a region to the culture names tried for it. A key here
            // is reached only when the same string is the first region of some currency in the
            // block above. Its list is then walked front to back, and the first name the runtime
            // can construct shapes the formatted amount.
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668409), new List<string>(new[] { ap.mb(411670057) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668388), new List<string>(new[] { ap.mb(411670109) }));
            // This region has five culture names. Its key comes from the same call and argument as
            // the first region of the eighteen-region currency above, so that currency is
            // formatted with the first of these five names the running system accepts. If the
            // first name is unknown on some machine, the second is tried, and so on.
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668439), new List<string>(new[] { ap.mb(411670097), ap.mb(411670085), ap.mb(411670137), ap.mb(411670125), ap.mb(411670170) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668075), new List<string>(new[] { ap.mb(411670158) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668118), new List<string>(new[] { ap.mb(411670146) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668097), new List<string>(new[] { ap.mb(411670198) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668424), new List<string>(new[] { ap.mb(411670186), ap.mb(411670238), ap.mb(411670227) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668417), new List<string>(new[] { ap.mb(411670208) }));
            // There are four names here. In the worst case a lookup pays for three caught
            // exceptions before the fourth name succeeds, and if no name is accepted the result is
            // null. Putting the name most likely to exist first keeps the common path free of
            // exceptions.
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668190), new List<string>(new[] { ap.mb(411670260), ap.mb(411670248), ap.mb(411668762), ap.mb(411668751) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668474), new List<string>(new[] { ap.mb(411668739), ap.mb(411668791), ap.mb(411668779), ap.mb(411668831), ap.mb(411668812) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668467), new List<string>(new[] { ap.mb(411668801), ap.mb(411668853), ap.mb(411668841), ap.mb(411668893), ap.mb(411668881) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668197), new List<string>(new[] { ap.mb(411668870) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666704), new List<string>(new[] { ap.mb(411668922) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666691), new List<string>(new[] { ap.mb(411668910) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668452), new List<string>(new[] { ap.mb(411668898) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666734), new List<string>(new[] { ap.mb(411668950) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666777), new List<string>(new[] { ap.mb(411668938) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667997), new List<string>(new[] { ap.mb(411668990), ap.mb(411668978) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666756), new List<string>(new[] { ap.mb(411668966), ap.mb(411668506), ap.mb(411668494), ap.mb(411668482), ap.mb(411668535) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666807), new List<string>(new[] { ap.mb(411668516) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666786), new List<string>(new[] { ap.mb(411668568) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666829), new List<string>(new[] { ap.mb(411668556), ap.mb(411668544), ap.mb(411668596), ap.mb(411668584) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666865), new List<string>(new[] { ap.mb(411668636) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666908), new List<string>(new[] { ap.mb(411668624), ap.mb(411668612), ap.mb(411668664), ap.mb(411668652) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666895), new List<string>(new[] { ap.mb(411668641) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667990), new List<string>(new[] { ap.mb(411668693) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666938), new List<string>(new[] { ap.mb(411668681) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666917), new List<string>(new[] { ap.mb(411668733), ap.mb(411668721), ap.mb(411668709), ap.mb(411669274) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666448), new List<string>(new[] { ap.mb(411669263) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666435), new List<string>(new[] { ap.mb(411669251) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666478), new List<string>(new[] { ap.mb(411669303), ap.mb(411669291), ap.mb(411669332) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666521), new List<string>(new[] { ap.mb(411669317) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666500), new List<string>(new[] { ap.mb(411669369) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666551), new List<string>(new[] { ap.mb(411669357) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667983), new List<string>(new[] { ap.mb(411669345) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667968), new List<string>(new[] { ap.mb(411669397) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666530), new List<string>(new[] { ap.mb(411669385) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666573), new List<string>(new[] { ap.mb(411669437) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666616), new List<string>(new[] { ap.mb(411669425) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666603), new List<string>(new[] { ap.mb(411669410) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666646), new List<string>(new[] { ap.mb(411669462) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666625), new List<string>(new[] { ap.mb(411669450) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666668), new List<string>(new[] { ap.mb(411669502), ap.mb(411669487) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667231), new List<string>(new[] { ap.mb(411669016) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667210), new List<string>(new[] { ap.mb(411669004), ap.mb(411668992), ap.mb(411669044), ap.mb(411669032), ap.mb(411669084), ap.mb(411669073) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667253), new List<string>(new[] { ap.mb(411669061) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668154), new List<string>(new[] { ap.mb(411669113) }));
            // This is the longest culture list, with fourteen names. Its region key comes from the
            // same call and argument as the only region of one currency in the first block. On
            // every call for that currency, these names are tried in this order, creating a
            // CultureInfo for each until one succeeds.
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667232),
                                                                     new List<string>(new[]
                                                                                      {
                                                                                          ap.mb(411669101), ap.mb(411669089), ap.mb(411669141), ap.mb(411669129),
                                                                                          ap.mb(411669181), ap.mb(411669169), ap.mb(411669157), ap.mb(411669209),
                                                                                          ap.mb(411669197), ap.mb(411669185), ap.mb(411669237), ap.mb(411669225),
                                                                                          ap.mb(411671837), ap.mb(411671826)
                                                                                      }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668025), new List<string>(new[] { ap.mb(411671814) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667283), new List<string>(new[] { ap.mb(411671866), ap.mb(411671854) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667326), new List<string>(new[] { ap.mb(411671842) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667305), new List<string>(new[] { ap.mb(411671894) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667348), new List<string>(new[] { ap.mb(411671882) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667335), new List<string>(new[] { ap.mb(411671934) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667378), new List<string>(new[] { ap.mb(411671922), ap.mb(411671907) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667421), new List<string>(new[] { ap.mb(411671948) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667400), new List<string>(new[] { ap.mb(411671936), ap.mb(411671988), ap.mb(411671976), ap.mb(411672028), ap.mb(411672016) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667451), new List<string>(new[] { ap.mb(411672001), ap.mb(411672053), ap.mb(411672041) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667430), new List<string>(new[] { ap.mb(411671581) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666961), new List<string>(new[] { ap.mb(411671569) }));
            // An entry with two names gives one fallback: if the first name throws, the second is
            // the last chance before the lookup returns null.
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667004), new List<string>(new[] { ap.mb(411671557), ap.mb(411671610) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666991), new List<string>(new[] { ap.mb(411671598), ap.mb(411671586) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667034), new List<string>(new[] { ap.mb(411671638), ap.mb(411671623), ap.mb(411671668), ap.mb(411671653), ap.mb(411671705) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667013), new List<string>(new[] { ap.mb(411671693), ap.mb(411671681) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667056), new List<string>(new[] { ap.mb(411671733) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667043), new List<string>(new[] { ap.mb(411671721), ap.mb(411671773) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667086), new List<string>(new[] { ap.mb(411671762), ap.mb(411671751) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667129), new List<string>(new[] { ap.mb(411671803) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667108), new List<string>(new[] { ap.mb(411671791), ap.mb(411672344), ap.mb(411672332) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667159), new List<string>(new[] { ap.mb(411672320), ap.mb(411672373) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668018), new List<string>(new[] { ap.mb(411672361), ap.mb(411672413), ap.mb(411672401) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668147), new List<string>(new[] { ap.mb(411672389) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667181), new List<string>(new[] { ap.mb(411672441), ap.mb(411672430) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669784), new List<string>(new[] { ap.mb(411672418), ap.mb(411672470) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669771), new List<string>(new[] { ap.mb(411672458), ap.mb(411672511) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669814), new List<string>(new[] { ap.mb(411672499) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669793), new List<string>(new[] { ap.mb(411672487), ap.mb(411672539) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669836), new List<string>(new[] { ap.mb(411672516), ap.mb(411672565) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669887), new List<string>(new[] { ap.mb(411672553) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668011), new List<string>(new[] { ap.mb(411672093), ap.mb(411672081) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668060), new List<string>(new[] { ap.mb(411672069) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669866), new List<string>(new[] { ap.mb(411672121), ap.mb(411672106) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669902), new List<string>(new[] { ap.mb(411672155) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668053), new List<string>(new[] { ap.mb(411672143), ap.mb(411672131) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669945), new List<string>(new[] { ap.mb(411672183) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669924), new List<string>(new[] { ap.mb(411672171) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669975), new List<string>(new[] { ap.mb(411672223), ap.mb(411672201) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668183), new List<string>(new[] { ap.mb(411672253), ap.mb(411672242) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411667138), new List<string>(new[] { ap.mb(411672230) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669954), new List<string>(new[] { ap.mb(411672282) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669997), new List<string>(new[] { ap.mb(411672270) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668046), new List<string>(new[] { ap.mb(411672258) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669528), new List<string>(new[] { ap.mb(411672310) }));
            // Keys in this block need not follow the order of the first block, because TryGetValue
            // finds a region wherever its entry was added. A region that is the first region of no
            // currency is still kept here and printed by BuildMappingTablesSource.
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669515), new List<string>(new[] { ap.mb(411672298), ap.mb(411670815) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669558), new List<string>(new[] { ap.mb(411670803) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669537), new List<string>(new[] { ap.mb(411670791), ap.mb(411670843) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669580), new List<string>(new[] { ap.mb(411670831), ap.mb(411670819), ap.mb(411670860), ap.mb(411670909), ap.mb(411670894) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669631), new List<string>(new[] { ap.mb(411670943), ap.mb(411670921) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669610), new List<string>(new[] { ap.mb(411670973) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411666822), new List<string>(new[] { ap.mb(411670961) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669653), new List<string>(new[] { ap.mb(411670949) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669632), new List<string>(new[] { ap.mb(411671001) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668039), new List<string>(new[] { ap.mb(411670989) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669683), new List<string>(new[] { ap.mb(411670977) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669726), new List<string>(new[] { ap.mb(411671029) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669705), new List<string>(new[] { ap.mb(411671017) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669748), new List<string>(new[] { ap.mb(411670557) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669735), new List<string>(new[] { ap.mb(411670545) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670290), new List<string>(new[] { ap.mb(411670533) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670333), new List<string>(new[] { ap.mb(411670585) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670313), new List<string>(new[] { ap.mb(411670574) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411669859), new List<string>(new[] { ap.mb(411670562), ap.mb(411670611) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670356), new List<string>(new[] { ap.mb(411670652) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670343), new List<string>(new[] { ap.mb(411670640) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670386), new List<string>(new[] { ap.mb(411670628) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670429), new List<string>(new[] { ap.mb(411670680) }));
            // Keys here are regions, so a second entry for the same region would collide in Add,
            // even with a different culture list. To give a region more cultures, extend its
            // existing list.
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668088), new List<string>(new[] { ap.mb(411670668), ap.mb(411670717) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670408), new List<string>(new[] { ap.mb(411670702) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668168), new List<string>(new[] { ap.mb(411670690) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670459), new List<string>(new[] { ap.mb(411670742) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670438), new List<string>(new[] { ap.mb(411670730) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670481), new List<string>(new[] { ap.mb(411670782) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670524), new List<string>(new[] { ap.mb(411670770) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670511), new List<string>(new[] { ap.mb(411670758) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670042), new List<string>(new[] { ap.mb(411671322) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668161), new List<string>(new[] { ap.mb(411671310) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670021), new List<string>(new[] { ap.mb(411671298) }));
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411670064), new List<string>(new[] { ap.mb(411671350) }));
            // This is the last region entry. If a list held a name the runtime can never
            // construct, GetAnyCultureInfoForCurrency would skip it on every call through the
            // caught exception and carry on with the next name.
            m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(ap.mb(411668218), new List<string>(new[] { ap.mb(411671338) }));

            #endregion
            #region CurrencySymbol to IsoCurrencySymbol

            // Each entry in this block maps a display symbol to the currency codes that use it.
            // GetAnyCultureInfoForCurrency never reads this block. It is read only by the Auto
            // strategies of GetFormattedAmount and by the printout. For formatting, all that
            // counts is whether any list holding the requested code has more than one element.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671390), new List<string>(new[] { ap.mb(411668359) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671375), new List<string>(new[] { ap.mb(411668402) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671420), new List<string>(new[] { ap.mb(411668445) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671413), new List<string>(new[] { ap.mb(411668081) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671407), new List<string>(new[] { ap.mb(411668124) }));
            // This list has two codes, so under AppendAuto either code is appended. For example,
            // GetFormattedAmount(12.5, code, AppendAuto), with code equal to one of these two,
            // finds Count 2 > 1 and Contains true. It returns the culture-formatted amount
            // followed by the separator and the code. With PrependAuto, the code and separator go
            // in front instead.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671394), new List<string>(new[] { ap.mb(411668111), ap.mb(411666697) }));
            // Ten codes share this symbol, the largest group in the block. Each of the ten gets
            // its code added under either Auto strategy. Removing a code from this list drops the
            // code from its formatted amounts, unless another list with more than one element
            // still contains it.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671444), new List<string>(new[]
                                                                                                   {
                                                                                                       ap.mb(411668132),
                                                                                                       ap.mb(411666976),
                                                                                                       ap.mb(411667195),
                                                                                                       ap.mb(411667174),
                                                                                                       ap.mb(411669829),
                                                                                                       ap.mb(411669895),
                                                                                                       ap.mb(411669990),
                                                                                                       ap.mb(411669551),
                                                                                                       ap.mb(411670327),
                                                                                                       ap.mb(411670379)
                                                                                                   }));
            // A single-code list like this one never triggers the Auto strategies by itself,
            // because the test needs Count > 1. Its code is still appended if it appears in some
            // longer list in the block.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671436), new List<string>(new[] { ap.mb(411668211) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671429), new List<string>(new[] { ap.mb(411666718) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671486), new List<string>(new[] { ap.mb(411666740), ap.mb(411667414) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671478), new List<string>(new[] { ap.mb(411666727) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671471), new List<string>(new[] { ap.mb(411666770), ap.mb(411666931) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671456), new List<string>(new[] { ap.mb(411666813) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671515), new List<string>(new[] { ap.mb(411666792) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671500), new List<string>(new[] { ap.mb(411666843) }));
            // Here the key and its only code come from the same call and argument, so the symbol
            // and the code are the same string. Keys and values are compared as ordinary strings,
            // so this entry behaves like any other single-code entry.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411666879), new List<string>(new[] { ap.mb(411666879) }));
            // The first code of this two-element list appears again, alone, under two later
            // symbols. Any in GetFormattedAmount stops at the first list that passes its test, so
            // this list alone is enough for that code to be appended under AppendAuto, whatever
            // the single-code entries hold.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671494), new List<string>(new[] { ap.mb(411666858), ap.mb(411666557) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671545), new List<string>(new[] { ap.mb(411666901) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411668445), new List<string>(new[] { ap.mb(411668445) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671538), new List<string>(new[] { ap.mb(411666880) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671524), new List<string>(new[] { ap.mb(411666462) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671069), new List<string>(new[] { ap.mb(411666441) }));
            // The second code here also appears alone under a later symbol. Membership in this
            // two-code list alone decides that the code is added under the Auto strategies.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671062), new List<string>(new[] { ap.mb(411666484), ap.mb(411666997) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671055), new List<string>(new[] { ap.mb(411666471) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671040), new List<string>(new[] { ap.mb(411666514) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671097), new List<string>(new[] { ap.mb(411666536) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671090), new List<string>(new[] { ap.mb(411666587) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671083), new List<string>(new[] { ap.mb(411666566) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671128), new List<string>(new[] { ap.mb(411666609) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671119), new List<string>(new[] { ap.mb(411666652) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671104), new List<string>(new[] { ap.mb(411666639) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671161), new List<string>(new[] { ap.mb(411666682) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671149), new List<string>(new[] { ap.mb(411666661) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671196), new List<string>(new[] { ap.mb(411667216) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671188), new List<string>(new[] { ap.mb(411667203) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671183), new List<string>(new[] { ap.mb(411667246) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671168), new List<string>(new[] { ap.mb(411667289) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671225), new List<string>(new[] { ap.mb(411667268) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671218), new List<string>(new[] { ap.mb(411667319) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671207), new List<string>(new[] { ap.mb(411667298) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671263), new List<string>(new[] { ap.mb(411667341) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671248), new List<string>(new[] { ap.mb(411667384) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671243), new List<string>(new[] { ap.mb(411667371) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671292), new List<string>(new[] { ap.mb(411667393) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671284), new List<string>(new[] { ap.mb(411667436) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671277), new List<string>(new[] { ap.mb(411666975) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411671270), new List<string>(new[] { ap.mb(411666954) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673879), new List<string>(new[] { ap.mb(411666997) }));
            // The key comes from the same call and argument as the first code, and the list holds
            // two codes. The second code is also its own key in a later single-code entry, so a
            // code may sit in several lists under different symbols.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411667027), new List<string>(new[] { ap.mb(411667027), ap.mb(411667144) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673860), new List<string>(new[] { ap.mb(411667070) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673919), new List<string>(new[] { ap.mb(411667049) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673904), new List<string>(new[] { ap.mb(411667092) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673898), new List<string>(new[] { ap.mb(411667079) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673949), new List<string>(new[] { ap.mb(411667122) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673942), new List<string>(new[] { ap.mb(411667165) }));
            // This entry and the next map two different symbols to one code. That does not count
            // as a shared symbol, because the Auto test looks at the length of each symbol's list,
            // not at how many symbols point to a code.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673935), new List<string>(new[] { ap.mb(411666858) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673922), new List<string>(new[] { ap.mb(411666858) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673973), new List<string>(new[] { ap.mb(411669777) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411669820), new List<string>(new[] { ap.mb(411669820) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411669807), new List<string>(new[] { ap.mb(411669807) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673965), new List<string>(new[] { ap.mb(411669850) }));
            // This code also appears alone under other symbols and in no longer list. A call with
            // this code and AppendAuto therefore returns just the culture-formatted amount, and
            // PrependAuto does the same.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674014), new List<string>(new[] { ap.mb(411666843) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674000), new List<string>(new[] { ap.mb(411669872) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673995), new List<string>(new[] { ap.mb(411666682) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674042), new List<string>(new[] { ap.mb(411669908) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674034), new List<string>(new[] { ap.mb(411667384) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674023), new List<string>(new[] { ap.mb(411669938) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411669981), new List<string>(new[] { ap.mb(411669981) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411667144), new List<string>(new[] { ap.mb(411667144) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674072), new List<string>(new[] { ap.mb(411669960) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674057), new List<string>(new[] { ap.mb(411670011) }));
            // This code also sits alone under an earlier symbol and in no list of two or more. For
            // this code, both Auto strategies leave the formatted amount unchanged.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674051), new List<string>(new[] { ap.mb(411669872) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674098), new List<string>(new[] { ap.mb(411669521) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674084), new List<string>(new[] { ap.mb(411669564) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673621), new List<string>(new[] { ap.mb(411669594) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673614), new List<string>(new[] { ap.mb(411669573) }));
            // This is another repeated single code; it first appears in a self-keyed entry a few
            // lines up. Repeats of a code across single-code lists add nothing to the Auto
            // decision. Only a list with two or more codes does.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673601), new List<string>(new[] { ap.mb(411669981) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411669616), new List<string>(new[] { ap.mb(411669616) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411666843), new List<string>(new[] { ap.mb(411666843) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673650), new List<string>(new[] { ap.mb(411669603) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673643), new List<string>(new[] { ap.mb(411669573) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673684), new List<string>(new[] { ap.mb(411669646) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673678), new List<string>(new[] { ap.mb(411669689) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673727), new List<string>(new[] { ap.mb(411669668) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673713), new List<string>(new[] { ap.mb(411669594) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673700), new List<string>(new[] { ap.mb(411669719) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673749), new List<string>(new[] { ap.mb(411669698) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673742), new List<string>(new[] { ap.mb(411669741) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673730), new List<string>(new[] { ap.mb(411670296) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673779), new List<string>(new[] { ap.mb(411670283) }));
            // This single code also appears alone under an earlier symbol. Each list is tested on
            // its own, so two single-code lists never add up to a shared symbol.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673765), new List<string>(new[] { ap.mb(411666954) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673814), new List<string>(new[] { ap.mb(411670306) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673800), new List<string>(new[] { ap.mb(411670349) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673849), new List<string>(new[] { ap.mb(411670392) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411673843), new List<string>(new[] { ap.mb(411670422) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674396), new List<string>(new[] { ap.mb(411670401) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674381), new List<string>(new[] { ap.mb(411667092) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674375), new List<string>(new[] { ap.mb(411670444) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674416), new List<string>(new[] { ap.mb(411670495) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674409), new List<string>(new[] { ap.mb(411670474) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674458), new List<string>(new[] { ap.mb(411670517) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674451), new List<string>(new[] { ap.mb(411670496) }));
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674492), new List<string>(new[] { ap.mb(411670035) }));
            // This is the last symbol entry. Adding a symbol with a one-code list changes nothing
            // in formatting. Adding a code to an existing list so that it holds two or more makes
            // every code in that list get its code appended under the Auto strategies.
            m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(ap.mb(411674485), new List<string>(new[] { ap.mb(411670078) }));

            #endregion
        }

        /// <summary>
        /// Returns a culture whose formatting conventions fit the currency, or null when the
        /// currency code has no entry, its first region has no entry, or none of that region's
        /// culture names can be constructed. Callers must handle null. GetFormattedAmount does so
        /// by falling back to the invariant culture.
        /// </summary>
        public static CultureInfo GetAnyCultureInfoForCurrency(string isoCurrencySymbol)
        {
            bg.px(isoCurrencySymbol, ap.mb(411674478), false);

            // TryGetValue fills this variable. When the key is missing, it is set to null and not
            // read.
            List<string> twoLetterIsoRegionNames;
            // TryGetValue on a Dictionary throws ArgumentNullException for a null key. A currency
            // code absent from the table simply falls through to the null return.
            if (m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.TryGetValue(isoCurrencySymbol, out twoLetterIsoRegionNames))
            {
                // Only the first region listed for the currency is consulted, so the order of
                // regions in each list of the first table decides which local style is used. The
                // other regions are never tried here, even if the first one yields no usable
                // culture. First() would throw on an empty list. Every list in the static tables
                // has at least one entry, and BuildMappingTablesSource adds an item right after
                // creating a list, so lists stay non-empty.
                var firstTwoLetterIsoRegionName = twoLetterIsoRegionNames.First();

                // This variable receives the culture names for the chosen region. It is read only
                // after TryGetValue reports a hit.
                List<string> cultureInfoNames;
                // A region missing from the second block skips the loop and leads straight to the
                // null return. No other table is consulted at this point.
                if (m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.TryGetValue(firstTwoLetterIsoRegionName, out cultureInfoNames))
                {
                    // Culture names are tried in list order, and the first one the runtime can
                    // construct wins. A name the current system does not know makes the
                    // constructor throw. The empty catch swallows that and moves on to the next
                    // name, so one unsupported name does not stop the lookup.
                    foreach (var name in cultureInfoNames)
                    {
                        // Nothing is cached between calls. Each call repeats both dictionary
                        // lookups and creates a new CultureInfo, and a name that throws on this
                        // system throws again on every call.
                        try
                        {
                            // The one-argument constructor applies the user's own regional
                            // overrides when the name equals the user's current culture. The same
                            // amount can therefore be formatted differently on machines with
                            // customized settings.
                            CultureInfo cultureInfo = new CultureInfo(name);
                            if (cultureInfo != null)
                                return cultureInfo;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // An empty culture list also ends here, since the foreach body never runs. The result
            // is the same null whether a name list was empty or every name in it failed.
            return null;
        }

        /// <summary>
        /// Formats the amount with the culture chosen for the currency, or with the invariant
        /// culture when none is found. The strategy then decides whether the currency code is added
        /// at the end, at the start, or not at all. Each strategy value selects at most one of the
        /// two positions, so the code is never added twice.
        /// </summary>
        public static String GetFormattedAmount(double amount, string isoCurrencySymbol, AppendISOCurrencySymbolStrategy appendISOCurrencySymbol = AppendISOCurrencySymbolStrategy.AppendAuto)
        {
            // The format string and the culture together decide the symbol, decimal places and
            // sign placement. For example, a culture that puts its symbol after the number
            // produces a result where the symbol ends the string before any code is appended.
            var result = string.Format(GetAnyCultureInfoForCurrency(isoCurrencySymbol) ?? CultureInfo.InvariantCulture, ap.mb(411674518), amount);

            // For the Auto variants, the values of the symbol table are searched for a list that
            // contains the given currency code, since that table is keyed by display symbol.
            bool appendIsoCurrenctSymbolOnTheEnd = appendISOCurrencySymbol == AppendISOCurrencySymbolStrategy.AppendAlways || (appendISOCurrencySymbol == AppendISOCurrencySymbolStrategy.AppendAuto && m_dictionaryCurrencySymbolToIsoCurrencySymbols.Values.Any(codes => codes.Count > 1 && codes.Contains(isoCurrencySymbol)));
            // A list count above one in the third table means several currency codes share one
            // display symbol. That is the case in which the code is added so the reader can tell
            // those currencies apart.
            bool prependIsoCurrencySymbolAtTheBeginning = appendISOCurrencySymbol == AppendISOCurrencySymbolStrategy.PrependAlways || (appendISOCurrencySymbol == AppendISOCurrencySymbolStrategy.PrependAuto && m_dictionaryCurrencySymbolToIsoCurrencySymbols.Values.Any(codes => codes.Count > 1 && codes.Contains(isoCurrencySymbol)));

            // The separator string between the formatted amount and the code is the same one used
            // for prepending below. Changing it affects both positions.
            if (appendIsoCurrenctSymbolOnTheEnd)
                result = result + ap.mb(411674506) + isoCurrencySymbol;

            // The two flags cannot both be true, because each needs a different strategy value.
            // With PrependAlways the result is the code, the separator, then the formatted amount.
            // For a negative amount, that gives the code followed by the culture's negative form.
            if (prependIsoCurrencySymbolAtTheBeginning)
                result = isoCurrencySymbol + ap.mb(411674506) + result;

            // With Never, or when the strategy's condition fails, this is exactly the string
            // produced by string.Format above. No rounding happens here beyond what the format
            // string and the chosen culture apply.
            return result;
        }

        /// <summary>
        /// Never (0) is the default numeric value of the enum, so an uninitialized field of this
        /// type adds no code. The Always values add the code unconditionally. The Auto values add
        /// it only when the symbol is shared, as decided in GetFormattedAmount.
        /// </summary>
        public enum AppendISOCurrencySymbolStrategy
        {
            /// <summary>
            /// Both flags in GetFormattedAmount stay false. A value outside 0 to 4, produced by a
            /// cast, matches none of the comparisons there and so also acts like Never.
            /// </summary>
            Never = 0,
            /// <summary>
            /// Adds the code after the amount for every currency, including codes found in no
            /// table.
            /// </summary>
            AppendAlways = 1,
            /// <summary>
            /// This is the default argument of GetFormattedAmount. A call that passes only amount
            /// and code appends the code exactly when some symbol list with two or more codes
            /// contains it.
            /// </summary>
            AppendAuto = 2,

            /// <summary>
            /// The mirror of AppendAlways: the code and separator are placed before the formatted
            /// amount for every currency.
            /// </summary>
            PrependAlways = 3,
            /// <summary>
            /// The mirror of AppendAuto: the same shared-symbol test decides, but the code goes in
            /// front.
            /// </summary>
            PrependAuto = 4
        }

        /// <summary>
        /// Merges data from every specific culture on the running system into the three static
        /// tables in place, then prints all three tables as text lines. It is additive: existing
        /// entries and their order are kept, and new regions, cultures and codes are appended only
        /// if not already present. Running it twice gives the same tables as running it once.
        /// Because it changes shared static state without locking, it should not run while other
        /// threads format amounts.
        /// </summary>
        private static String BuildMappingTablesSource()
        {
            // Both lists are declared once, and each TryGetValue call rebinds them. After a hit
            // they refer to the list stored in the dictionary, so adding to them changes the table
            // directly.
            List<String> tempTwoLetterIsoRegionNames, tempCultureInfoNames;
            // Only specific cultures are enumerated, because neutral cultures carry no region and
            // so no currency.
            foreach (var cultureInfo in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                // The region is derived from the culture's LCID. Several specific cultures can
                // belong to one region, and they then yield the same region name and currency
                // code, so later iterations find existing keys and add only their culture name.
                // Nothing in the loop catches exceptions, so a failure on any culture stops the
                // merge with earlier additions already in the tables.
                var regionInfo = new RegionInfo(cultureInfo.LCID);
                // The first table is keyed by the region's currency code. A currency not seen so
                // far gets a fresh empty list, which the next steps fill.
                if (!m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.TryGetValue(regionInfo.ISOCurrencySymbol, out tempTwoLetterIsoRegionNames))
                {
                    tempTwoLetterIsoRegionNames = new List<String>();
                    // The new list is stored before anything is added to it. The dictionary holds
                    // a reference to it, so the Add below fills the stored list without a second
                    // dictionary write.
                    m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames.Add(regionInfo.ISOCurrencySymbol, tempTwoLetterIsoRegionNames);
                }
                // The Contains checks keep every list free of duplicates while preserving
                // first-seen order. That makes the lists safe to paste back into the static
                // constructor. Contains is a linear scan, which is acceptable for lists of a few
                // dozen items.
                if (!tempTwoLetterIsoRegionNames.Contains(regionInfo.TwoLetterISORegionName))
                {
                    // New regions go to the end, behind the regions from the static constructor.
                    // Formatting uses only the first region, so a merge never changes which region
                    // an existing currency resolves through. It affects only currencies that had
                    // no entry before, whose first region becomes the first one met during
                    // enumeration.
                    tempTwoLetterIsoRegionNames.Add(regionInfo.TwoLetterISORegionName);
                }

                // The region name is the key of the second table. Several cultures that reach the
                // same region all extend one list here.
                if (!m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.TryGetValue(regionInfo.TwoLetterISORegionName, out tempCultureInfoNames))
                {
                    tempCultureInfoNames = new List<String>();
                    // This follows the same store-then-fill pattern as the first table.
                    m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames.Add(regionInfo.TwoLetterISORegionName, tempCultureInfoNames);
                }
                if (!tempCultureInfoNames.Contains(cultureInfo.Name))
                {
                    // A culture name new to its region is appended after the existing names, so
                    // GetAnyCultureInfoForCurrency tries it only after every name already listed
                    // has failed. For a region created in this run, the order is the order in
                    // which GetCultures returned its cultures.
                    tempCultureInfoNames.Add(cultureInfo.Name);
                }

                // The tempCultureInfoNames variable is reused here, but in this table it holds ISO
                // currency codes keyed by display symbol, not culture names.
                if (!m_dictionaryCurrencySymbolToIsoCurrencySymbols.TryGetValue(regionInfo.CurrencySymbol, out tempCultureInfoNames))
                {
                    tempCultureInfoNames = new List<String>();
                    // A display symbol seen for the first time gets its own list. A symbol seen
                    // before, even from an unrelated region, gets the code appended to its
                    // existing list.
                    m_dictionaryCurrencySymbolToIsoCurrencySymbols.Add(regionInfo.CurrencySymbol, tempCultureInfoNames);
                }
                if (!tempCultureInfoNames.Contains(regionInfo.ISOCurrencySymbol))
                {
                    // This Add is what can switch the Auto strategies on. For example, if a
                    // symbol's list held one code and this run finds a second currency using the
                    // same symbol, the list grows to two. From then on, GetFormattedAmount with
                    // AppendAuto appends the code for both currencies, including the one shown
                    // without it before.
                    tempCultureInfoNames.Add(regionInfo.ISOCurrencySymbol);
                }
            }


            // The output has one line per dictionary entry, in three blocks that follow the same
            // table order as the static constructor: currency to regions, region to cultures,
            // symbol to codes. Each line wraps the key and a joined list of values in fixed text,
            // so it can be used as source for the initializer.
            var result = new StringBuilder();
            // The text is built only after all merging is done. It therefore shows the tables as
            // they stand after the loop above, including the entries from the static constructor.
            foreach (var item in m_dictionaryIsoCurrencySymbolToTwoLetterIsoRegionNames)
            {
                // Each line puts the key, then the values joined by one fixed separator, between a
                // fixed opening and closing piece. Only the opening piece differs between the
                // three blocks. The middle, separator and closing pieces are the same calls in all
                // three, so changing one changes every printed line.
                result.AppendLine(ap.mb(411679096) + item.Key + ap.mb(411679130) + string.Join(ap.mb(411679149), item.Value) + ap.mb(411679136));
            }

            // The second block has one line per region, with its culture names in stored order.
            // After a merge, that is the static order followed by the names appended in this run.
            foreach (var item in m_dictionaryTwoLetterIsoRegionNameToCultureInfoNames)
            {
                result.AppendLine(ap.mb(411679189) + item.Key + ap.mb(411679130) + string.Join(ap.mb(411679149), item.Value) + ap.mb(411679136));
            }

            // The third block has one line per display symbol with its currency codes. A line
            // whose list holds two or more codes marks a symbol for which the Auto strategies add
            // the code.
            foreach (var item in m_dictionaryCurrencySymbolToIsoCurrencySymbols)
            {
                // AppendLine ends each line with Environment.NewLine, so the line break in the
                // output depends on the platform.
                result.AppendLine(ap.mb(411679222) + item.Key + ap.mb(411679130) + string.Join(ap.mb(411679149), item.Value) + ap.mb(411679136));
            }

            // Only text is returned, and nothing is written anywhere else. The merged tables stay
            // in effect after the return, so later formatting calls use them for the rest of the
            // process.
            return result.ToString();
        }
    }
}
