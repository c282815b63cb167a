/*
 * A bindable model for one day cell of a calendar view, holding the day's date and two flags,
 * whether it lies out of scope and whether it is blacked out. Each setter stores the value and
 * raises PropertyChanged only when the value really differs, so assigning the same value again
 * notifies no binding.
 */
using System;
using System.ComponentModel;

namespace Calretec.Controls
{
    public class CalendarViewDayItem : INotifyPropertyChanged
    {
        private DateTimeOffset date;
        private bool isOutOfScope;
        private bool isBlackout;


        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Returns early when nothing is subscribed, since invoking a null event would throw.
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }



        public DateTimeOffset Date { get => date; set { if (date != value) { date = value; RaisePropertyChanged("Date"); } } }
        public bool IsOutOfScope { get => isOutOfScope; set { if (isOutOfScope != value) { isOutOfScope = value; RaisePropertyChanged("IsOutOfScope"); } } }
        public bool IsBlackout { get => isBlackout; set { if (isBlackout != value) { isBlackout = value; RaisePropertyChanged("IsBlackout"); } } }
    }
}
