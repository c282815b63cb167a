/*
 * Shows progress for the long tasks under way on one ProgressIndicator and on the main window's
 * taskbar button. `StartLongTask` records a task and `EndTask` removes it, and each calls
 * `UpdateIndicator`, which shows the last task started and sets the busy and blocked state from
 * every open task. LongTask also calls the internal members, so the display can be updated while a
 * task runs.
 */
using Calretec.Controls;
using Calretec.Core.MVVM;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shell;

namespace Calretec.Engine.Models
{
    public class ProgressIndicatorHelper : NotificationObject
    {
        /// <summary>
        /// Open tasks in start order; the last one is the one shown.
        /// </summary>
        private List<LongTask> _tasks = new List<LongTask>();
        private ProgressIndicator _indicator;
        private bool _isBusy;

        public ProgressIndicatorHelper()
        {
            // Hidden at first; `UpdateIndicator` shows it only while a task is open.
            this._indicator = new ProgressIndicator() { Visibility = System.Windows.Visibility.Collapsed };
        }

        public ProgressIndicator ProgressIndicator { get { return this._indicator; } }

        public LongTask StartLongTask(string text, bool isIndeterminate)
        {
            LongTask task = new LongTask(this, text, isIndeterminate);
            this._tasks.Add(task);
            this.UpdateIndicator();

            return task;
        }

        internal void EndTask(LongTask task)
        {
            this._tasks.Remove(task);
            this.UpdateIndicator();
        }

        /// <summary>
        /// Requires the main window to have a TaskbarItemInfo, since each branch writes to it.
        /// </summary>
        internal void UpdateIndicator()
        {
            if (this._tasks.Count > 0)
            {
                var item = this._tasks.Last();

                if (item.IsIndeterminate)
                {
                    Application.Current.MainWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                    _indicator.IsIndeterminate = true;
                }
                else
                {
                    Application.Current.MainWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
                    // The task reports 0 to 100 while the taskbar takes 0 to 1: 40 percent becomes
                    // 0.4.
                    Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = item.ProgressPercentage * 0.01;
                    _indicator.IsIndeterminate = false;
                    _indicator.Value = item.ProgressPercentage;
                }

                _indicator.Text = item.Text;
            }
            else
            {
                Application.Current.MainWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
                _indicator.IsIndeterminate = false;
                _indicator.Value = 0;
                _indicator.Text = string.Empty;
            }

            // Blocked if any open task is Blocking, Default when tasks are open but none blocks,
            // Idle when none is open; the indicator is visible in every state except Idle.
            this._indicator.State = this._tasks.Count > 0 ? (this._tasks.Any(n => n.Priority == TaskPriority.Blocking) ? IndicatorState.Blocked : IndicatorState.Default) : IndicatorState.Idle;
            this.IsBusy = this._tasks.Any(n => n.Priority == TaskPriority.Blocking);
            this._indicator.Visibility = this._indicator.State != IndicatorState.Idle ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsBusy
        {
            get { return this._isBusy; }
            set
            {
                if (this._isBusy == value) return;
                this._isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }
    }
}
