/*
 * One progress entry shown by a ProgressIndicatorHelper. Text and ProgressPercentage call the
 * helper only when their value actually changes, so the indicator redraws. A percentage of -1
 * means indeterminate progress. Stop marks the task completed and hands it back through EndTask,
 * either at once or, when an end message is given, after that message has been shown for two
 * seconds.
 */
namespace Calretec.Engine.Models
{
    using System;
    using System.Windows.Threading;

    public class LongTask
    {
        private ProgressIndicatorHelper progressIndicatorsHelper;
        private string text;
        private int progressPercentage;
        private DispatcherTimer timer;
        private bool isCompleted;

        internal LongTask(ProgressIndicatorHelper progressIndicatorsHelper, string text, bool isIndeterminate)
        {
            this.progressIndicatorsHelper = progressIndicatorsHelper;
            this.text = text;
            // -1 is the marker that IsIndeterminate tests, so setting ProgressPercentage to any
            // other value later makes the task determinate.
            progressPercentage = isIndeterminate ? -1 : 0; /* Indeterminate | 0 */
        }

        public bool IsCompleted
        {
            get => isCompleted;
            set => isCompleted = value;
        }

        public string Text
        {
            get => text;
            set
            {
                if (text == value)
                {
                    return;
                }

                text = value;
                progressIndicatorsHelper.UpdateIndicator();
            }
        }

        public int ProgressPercentage
        {
            get => progressPercentage;
            set
            {
                if (progressPercentage == value)
                {
                    return;
                }

                progressPercentage = value;
                progressIndicatorsHelper.UpdateIndicator();
            }
        }

        /// <summary>A blocking task marks the editor busy while it runs.</summary>
        public Calretec.Controls.TaskPriority Priority { get; set; }

        public bool IsIndeterminate =>
            progressPercentage == -1;

        public void Stop(string endText = null)
        {
            IsCompleted = true;
            if (!string.IsNullOrEmpty(endText))
            {
                Text = endText;
                // A DispatcherTimer ticks on the dispatcher of the thread that created it, so the
                // delayed EndTask happens only if that thread runs a dispatcher loop.
                timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(2) };
                timer.Tick += Timer_Tick;
                timer.Start();
            }
            else
            {
                progressIndicatorsHelper.EndTask(this);
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Unhooks and stops the timer on its first tick, so this stop calls EndTask just once.
            timer.Tick -= Timer_Tick;
            timer.Stop();
            timer = null;

            progressIndicatorsHelper.EndTask(this);
        }
    }
}
