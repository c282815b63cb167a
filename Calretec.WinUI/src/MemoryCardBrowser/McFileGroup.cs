/*
 * Groups file items under one date, keeping that date and a yyyy-MM-dd title for display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Calretec.WinUI.MemoryCardBrowser
{
    public sealed class McFileGroup : ObservableCollection<McFileItem>
    {
        private readonly DateTime _datetime;
        private readonly string _title;

        public McFileGroup(DateTime date, IEnumerable<McFileItem> items) : base(items)
        {
            _datetime = date;
            // The title keeps only the date, so times of day are dropped.
            _title = date.ToString("yyyy-MM-dd", CultureInfo.CurrentCulture);
        }

        public DateTime Date => _datetime;
        public string Title => _title;
    }
}
