using System.Windows.Controls;

namespace Calretec.Controls
{
    /// <summary>How a long task affects the editor while it runs.</summary>
    public enum TaskPriority
    {
        Normal,
        Blocking
    }

    /// <summary>
    /// The editor window's progress display: the running task's text above a progress bar
    /// (0 to 100, or indeterminate).
    /// </summary>
    public class ProgressIndicator : StackPanel
    {
        private readonly TextBlock _text = new TextBlock();
        private readonly ProgressBar _bar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 4 };

        public ProgressIndicator()
        {
            Children.Add(_text);
            Children.Add(_bar);
        }

        public bool IsIndeterminate
        {
            get => _bar.IsIndeterminate;
            set => _bar.IsIndeterminate = value;
        }

        public int Value
        {
            get => (int)_bar.Value;
            set => _bar.Value = value;
        }

        public string Text
        {
            get => _text.Text;
            set => _text.Text = value;
        }

        public IndicatorState State { get; set; }
    }
}
