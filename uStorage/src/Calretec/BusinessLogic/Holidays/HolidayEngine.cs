using System.Collections;
using uCoreServices;
using uCoreServices.Interfaces;

namespace Calretec.BusinessLogic.Holidays
{
    /// <summary>A holiday of one year: its name and the days it covers.</summary>
    public sealed class Holiday
    {
        public string Name;
        public DateTime Start;
        public DateTime End;

        /// <summary>The holiday filter's choice that shows this holiday (null: always shown).</summary>
        internal Func<HolidayFilter, bool> ShownBy;

        public Holiday(string name, DateTime start, DateTime end)
        {
            Name = name;
            Start = start.Date;
            End = end.Date;
        }

        public override string ToString() => $"{Name} {Start:yyyy}";
    }

    /// <summary>The dated items that fall on one holiday.</summary>
    public sealed class HolidayGroup : IEnumerable<ICalendarObject_2>
    {
        internal readonly List<ICalendarObject_2> Items = new List<ICalendarObject_2>();

        public IEnumerator<ICalendarObject_2> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    /// <summary>The holidays of one year.</summary>
    public sealed class HolidayYear
    {
        public readonly int Year;
        public readonly List<Holiday> Holidays;

        internal HolidayYear(int year, List<Holiday> holidays)
        {
            Year = year;
            Holidays = holidays;
        }

        /// <summary>
        /// Groups the items by the holiday their date falls on; holidays no item falls on are left
        /// out. A search text keeps only holidays whose name contains it (ignoring case); the
        /// filter drops the holidays of the groups it turns off.
        /// </summary>
        public Dictionary<Holiday, HolidayGroup> Map(List<ICalendarObject_2> items, HolidayFilter filter, string search)
        {
            var result = new Dictionary<Holiday, HolidayGroup>();
            foreach (var holiday in Holidays)
            {
                if (!string.IsNullOrEmpty(search) &&
                    holiday.Name.IndexOf(search.Trim(), StringComparison.CurrentCultureIgnoreCase) < 0)
                    continue;
                if (filter != null && holiday.ShownBy != null && !holiday.ShownBy(filter))
                    continue;
                foreach (var item in items)
                {
                    var day = item.CreationTime.Date;
                    if (day < holiday.Start || day > holiday.End) continue;
                    if (!result.TryGetValue(holiday, out var group))
                        result.Add(holiday, group = new HolidayGroup());
                    group.Items.Add(item);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The holiday calendar: fixed-date holidays and the Easter days of each year from 1900 to
    /// 2100.
    /// </summary>
    public static class HolidayEngine
    {
        public static readonly Dictionary<int, HolidayYear> Years = Build();

        private static Dictionary<int, HolidayYear> Build()
        {
            var years = new Dictionary<int, HolidayYear>();
            for (int y = 1900; y <= 2100; y++)
            {
                var easter = EasterSunday(y);
                years.Add(y, new HolidayYear(y, new List<Holiday>
                {
                    new Holiday("New Year's Day", new DateTime(y, 1, 1), new DateTime(y, 1, 1)),
                    new Holiday("Valentine's Day", new DateTime(y, 2, 14), new DateTime(y, 2, 14)) { ShownBy = f => f.Valentyne },
                    new Holiday("Easter", easter.AddDays(-2), easter.AddDays(1)) { ShownBy = f => f.Christian },
                    new Holiday("Halloween", new DateTime(y, 10, 31), new DateTime(y, 10, 31)) { ShownBy = f => f.Halloween },
                    new Holiday("Christmas", new DateTime(y, 12, 24), new DateTime(y, 12, 26)) { ShownBy = f => f.Christian },
                    new Holiday("New Year's Eve", new DateTime(y, 12, 31), new DateTime(y, 12, 31)),
                }));
            }
            return years;
        }

        /// <summary>Easter Sunday of the Gregorian calendar (anonymous Gregorian algorithm).</summary>
        internal static DateTime EasterSunday(int year)
        {
            int a = year % 19, b = year / 100, c = year % 100, d = b / 4, e = b % 4;
            int f = (b + 8) / 25, g = (b - f + 1) / 3, h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4, k = c % 4, l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            int month = (h + l - 7 * m + 114) / 31, day = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(year, month, day);
        }
    }
}
