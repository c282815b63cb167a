using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public partial class DoubleSlider
    {
        /// <summary>
        /// Identifies the DoubleSlider.AutoToolTipPlacement dependency
        /// property.
        /// </summary>
        public static readonly DependencyProperty AutoToolTipPlacementProperty =
                DependencyProperty.Register("AutoToolTipPlacement", typeof(AutoToolTipPlacement),
                typeof(DoubleSlider),
                new FrameworkPropertyMetadata(AutoToolTipPlacement.None),
                    new ValidateValueCallback(DoubleSlider.IsValidAutoToolTipPlacement));


        /// <summary>
        /// Identifies the DoubleSlider.AutoToolTipPrecision dependency
        /// property.
        /// </summary>
        public static readonly DependencyProperty AutoToolTipPrecisionProperty =
            DependencyProperty.Register("AutoToolTipPrecision", typeof(int),
                typeof(DoubleSlider),
                new FrameworkPropertyMetadata(0),
                new ValidateValueCallback(DoubleSlider.IsValidAutoToolTipPrecision));

        /// <summary>
        /// Identifies the DoubleSlider.Delay dependency property.
        /// </summary>
        public static readonly DependencyProperty DelayProperty =
           RepeatButton.DelayProperty.AddOwner(typeof(DoubleSlider),
                new FrameworkPropertyMetadata(DoubleSlider.GetDefaultDelay()));

        /// <summary>
        /// Identifies the DoubleSlider.Interval dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            RepeatButton.IntervalProperty.AddOwner(typeof(DoubleSlider),
                new FrameworkPropertyMetadata(DoubleSlider.GetDefaultInterval()));

        /// <summary>
        /// Identifies the DoubleSlider.IsDirectionReversed dependency
        /// property.
        /// </summary>
        public static readonly DependencyProperty IsDirectionReversedProperty =
            DependencyProperty.Register("IsDirectionReversed", typeof(bool),
                typeof(DoubleSlider),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the DoubleSlider.IsMoveToPointEnabled dependency
        /// property.
        /// </summary>
        public static readonly DependencyProperty IsMoveToPointEnabledProperty =
            DependencyProperty.Register("IsMoveToPointEnabled", typeof(bool),
                typeof(DoubleSlider),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the DoubleSlider.IsSelectionRangeEnabled dependency
        /// property.
        /// </summary>
        public static readonly DependencyProperty IsSelectionRangeEnabledProperty =
            DependencyProperty.Register("IsSelectionRangeEnabled", typeof(bool),
                typeof(DoubleSlider),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the DoubleSlider.IsSnapToTickEnabled dependency
        /// property.
        /// </summary>
        public static readonly DependencyProperty IsSnapToTickEnabledProperty =
            DependencyProperty.Register("IsSnapToTickEnabled", typeof(bool),
                typeof(DoubleSlider),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the DoubleSlider.TickFrequency dependency property.
        /// </summary>
        public static readonly DependencyProperty TickFrequencyProperty =
            DependencyProperty.Register("TickFrequency", typeof(double),
                typeof(DoubleSlider),
                new FrameworkPropertyMetadata((double)1),
                new ValidateValueCallback(DoubleSlider.IsValidTickFrequency));

        /// <summary>
        /// Identifies the DoubleSlider.TickPlacement dependency property.
        /// </summary>
        public static readonly DependencyProperty TickPlacementProperty =
            DependencyProperty.Register("TickPlacement", typeof(TickPlacement),
                typeof(DoubleSlider),
                new FrameworkPropertyMetadata(TickPlacement.None),
                new ValidateValueCallback(DoubleSlider.IsValidTickPlacement));


        /// <summary>
        /// Identifies the IsDragging dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.Register("IsDragging", typeof(bool),
                typeof(DoubleSlider), new PropertyMetadata(false, OnIsDraggingPropertyChanged));




        /// <summary>
        /// Gets or sets a value indicating whether the user is dragging the slider thumb.
        /// </summary>
        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }

        /// <summary>
        /// Sends the change on to the virtual instance method so that derived classes can react.
        /// </summary>
        private static void OnIsDraggingPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((DoubleSlider)d).OnIsDraggingChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Occurs when the IsDragging property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        protected virtual void OnIsDraggingChanged(bool oldValue, bool newValue)
        {
        }
    }
}
