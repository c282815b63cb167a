/*
 * A bindable model for one day-name header cell, holding a DayOfWeek and raising PropertyChanged
 * with the name "DayOfWeek" only when an assignment changes the stored value.
 */
using System;
using System.ComponentModel;

namespace Calretec.Controls
{
    public class CalendarViewDayNameItem : INotifyPropertyChanged
    {
        #region Instance Members

        private DayOfWeek dayOfWeek;

        #endregion

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected APIs

        protected void RaisePropertyChanged(string propertyName)
        {
            // Returns early when nothing is subscribed, since invoking a null event would throw.
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        #region Public APIs

        public DayOfWeek DayOfWeek { get => dayOfWeek; set { if (dayOfWeek != value) { dayOfWeek = value; RaisePropertyChanged("DayOfWeek"); } } }

        #endregion


    }
}
