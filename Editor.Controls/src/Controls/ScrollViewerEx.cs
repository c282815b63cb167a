/*
 * Scroll viewer that looks up its two template scroll bars as ScrollBarEx, listens to their mouse
 * events and holds its own IndicatorMode property, whose change runs a state hook. Of the
 * handlers, only the horizontal bar's enter and capture ones act: they put that bar into
 * MouseIndicator mode. The timer helpers here take their interval from the system menu show delay
 * rather than from a fixed time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Calretec.Controls
{
    public class ScrollViewerEx : ScrollViewer
    {
        public ScrollViewerEx() : base()
        {
        }

        /// <summary>
        /// Null when the template part is missing or is a plain ScrollBar, since the lookups use
        /// as.
        /// </summary>
        private ScrollBarEx? horizontalScrollBar;

        private ScrollBarEx? verticalScrollBar;

        /// <summary>
        /// Hide and show timers per bar, nullable so OnStopTimer can discard them.
        /// </summary>
        private DispatcherTimer? horizontalHideTimer;

        private DispatcherTimer? horizontalShowTimer;

        private DispatcherTimer? verticalHideTimer;

        private DispatcherTimer? verticalShowTimer;

  public static readonly DependencyProperty IndicatorModeProperty = DependencyProperty.Register("IndicatorMode", typeof(ScrollingIndicatorMode), typeof(ScrollViewerEx), new PropertyMetadata(ScrollingIndicatorMode.None, OnIndicatorModeChangedStatic));

        public ScrollingIndicatorMode IndicatorMode
  {
            get { return (ScrollingIndicatorMode)GetValue(IndicatorModeProperty); }
            set { SetValue(IndicatorModeProperty, value); }
        }

        private static void OnIndicatorModeChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollViewerEx)d).OnIndicatorModeChanged((ScrollingIndicatorMode)e.OldValue, (ScrollingIndicatorMode)e.NewValue);
        }

        protected virtual void OnIndicatorModeChanged(ScrollingIndicatorMode oldValue, ScrollingIndicatorMode newValue)
        {
            OnIndicatorModeChanged(true);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            horizontalScrollBar = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBarEx;
            verticalScrollBar = GetTemplateChild("PART_VerticalScrollBar") as ScrollBarEx;

            // Handlers are attached only to parts that resolved; the vertical bar gets enter and
            // leave hooks but no capture hooks.
            if (horizontalScrollBar != null)
            {
                horizontalScrollBar.MouseEnter += OnHorizontalScrollBarMouseEnter;
    horizontalScrollBar.MouseLeave += OnHorizontalScrollBarMouseLeave;

                horizontalScrollBar.GotMouseCapture += OnHorizontalScrollBarGotMouseCapture;
                horizontalScrollBar.LostMouseCapture += OnHorizontalScrollBarLostMouseCapture;
            }

            if (verticalScrollBar != null)
            {
                verticalScrollBar.MouseEnter += OnVerticalScrollBarMouseEnter;
                verticalScrollBar.MouseLeave += OnVerticalScrollBarMouseLeave;
            }

            // Applies the starting state without transitions once the template is in place.
            OnIndicatorModeChanged(false);
        }

        private void OnHorizontalScrollBarMouseEnter(object sender, MouseEventArgs e)
        {
            // Sets the bar's own property, which switches that bar's visual state; ScrollBarEx
            // also does this itself on mouse enter.
            horizontalScrollBar!.IndicatorMode = ScrollingIndicatorMode.MouseIndicator;
        }

        private void OnHorizontalScrollBarGotMouseCapture(object sender, MouseEventArgs e)
        {
            horizontalScrollBar!.IndicatorMode = ScrollingIndicatorMode.MouseIndicator;
        }

        private void OnHorizontalScrollBarMouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void OnHorizontalScrollBarLostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void OnIndicatorModeChanged(Boolean useTransitions)
        {
        }

        private void OnVerticalScrollBarMouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void OnVerticalScrollBarMouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Stops the timer and clears the caller's field through ref.
        /// </summary>
        private void OnStopTimer(ref DispatcherTimer? timer)
        {
            if (timer == null)
            {
                return;
            }

            timer.Stop();
            timer = null;
        }

        private void OnDispatcherTimer(DispatcherTimer dispatcherTimer)
        {
            // MenuShowDelay is the system hover delay in milliseconds, so the interval follows the
            // user's settings.
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(SystemParameters.MenuShowDelay);
            dispatcherTimer.Start();
        }
    }
}
