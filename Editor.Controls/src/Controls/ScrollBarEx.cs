/*
 * Scroll bar that switches between three visual states through IndicatorMode: MouseIndicator while
 * the pointer is over it or it holds capture, TouchIndicator as a middle look, and None (the
 * "Normal" state) when idle. Two DispatcherTimers drive the fade: leaving starts the hide timer,
 * whose tick moves to TouchIndicator and starts the show timer, whose tick moves to None, each
 * after three seconds. Mouse movement over the enclosing viewer wakes an idle bar into
 * TouchIndicator and restarts the show timer. Timers are created on demand and discarded after
 * firing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
namespace Calretec.Controls
{
    public class ScrollBarEx : ScrollBar
    {
        public ScrollBarEx() : base()
        {
        }

        private DispatcherTimer hideTimer;
        private DispatcherTimer showTimer;

  /// <summary>
  /// Each change sends the control to the visual state named after the new value, with transitions.
  /// </summary>
  public static readonly DependencyProperty IndicatorModeProperty = DependencyProperty.Register("IndicatorMode", typeof(ScrollingIndicatorMode), typeof(ScrollBarEx), new PropertyMetadata(ScrollingIndicatorMode.None, OnIndicatorModeChangedStatic));

        public ScrollingIndicatorMode IndicatorMode
  {
            get { return (ScrollingIndicatorMode)GetValue(IndicatorModeProperty); }
            set { SetValue(IndicatorModeProperty, value); }
        }

        private static void OnIndicatorModeChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollBarEx)d).OnIndicatorModeChanged((ScrollingIndicatorMode)e.OldValue, (ScrollingIndicatorMode)e.NewValue);
        }

        protected virtual void OnIndicatorModeChanged(ScrollingIndicatorMode oldValue, ScrollingIndicatorMode newValue)
        {
            OnIndicatorModeChanged(true);
        }

        protected override void OnGotMouseCapture(MouseEventArgs e)
        {
            base.OnGotMouseCapture(e);

            // Cancels any pending fade so its tick cannot override the mouse state.
            hideTimer?.Stop();
            showTimer?.Stop();

            IndicatorMode = ScrollingIndicatorMode.MouseIndicator;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            hideTimer?.Stop();
            showTimer?.Stop();

            IndicatorMode = ScrollingIndicatorMode.MouseIndicator;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);

            // Still hovered: keep MouseIndicator; OnMouseLeave starts the fade later.
            if (IsMouseOver)
            {
                return;
            }

            OnLostMouseCapture();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Still captured: OnLostMouseCapture starts the fade when capture ends.
            if (IsMouseCaptured)
            {
                return;
            }

            OnLostMouseCapture();
        }

        /// <summary>
        /// Shared by capture loss and mouse leave; creates or stops the hide timer, then restarts
        /// its three-second countdown.
        /// </summary>
        private void OnLostMouseCapture()
        {
            if (hideTimer == null)
            {
                hideTimer = new DispatcherTimer(DispatcherPriority.Normal);
                hideTimer.Tick += OnHideTimerTick;
            }
            else
            {
                hideTimer.Stop();
            }

            OnDispatcherTimer(hideTimer);
        }

        private void OnRestartShowTimer()
        {
            if (showTimer == null)
            {
                showTimer = new DispatcherTimer(DispatcherPriority.Normal);
                showTimer.Tick += OnShowTimerTick;
            }
            else
            {
                showTimer.Stop();
            }

            OnDispatcherTimer(showTimer);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Movement anywhere over the viewer found by GetAncestorByType, or failing that a
            // PanAndZoomViewer, can wake the indicator, not only movement over the bar.
            var sv = this.GetAncestorByType<ScrollViewer>();
  if (sv != null)
    {
                sv.PreviewMouseMove += OnScrollViewerPreviewMouseMove;  
            }
            else
            {
                var pv = this.GetAncestorByType<PanAndZoomViewer>();
                if (pv != null)
                {
                    pv.PreviewMouseMove += OnScrollViewerPreviewMouseMove;
                }
            }

            // Picks the starting mode for the current mouse situation; the call below then snaps
            // to that state without animation.
            if (IsMouseOver || IsMouseCaptured)
            {
                IndicatorMode = ScrollingIndicatorMode.MouseIndicator;
            }
            else
            {
                IndicatorMode = ScrollingIndicatorMode.TouchIndicator;
                OnRestartShowTimer();
            }

            OnIndicatorModeChanged(false);
        }

        private void OnScrollViewerPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Mouse mode has priority; movement elsewhere must not downgrade it.
            if (IndicatorMode == ScrollingIndicatorMode.MouseIndicator)
            {
                return;
            }

            IndicatorMode = ScrollingIndicatorMode.TouchIndicator;
            OnRestartShowTimer();
        }

        /// <summary>
        /// Stops the timer and nulls the referenced field, so the next use builds a fresh timer.
        /// </summary>
        private void OnStopTimer(ref DispatcherTimer timer)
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
            dispatcherTimer.Interval = TimeSpan.FromSeconds(3);
            dispatcherTimer.Start();
        }

        private void OnIndicatorModeChanged(Boolean useTransitions)
        {
            VisualStateManager.GoToState(this, IndicatorMode == ScrollingIndicatorMode.None ? "Normal" : IndicatorMode.ToString(), useTransitions);
        }

        /// <summary>
        /// Example: pointer leaves at t=0; at 3 s this tick shows TouchIndicator, and at 6 s the
        /// show timer's tick returns to None.
        /// </summary>
        private void OnHideTimerTick(object? sender, EventArgs e)
        {
            IndicatorMode = ScrollingIndicatorMode.TouchIndicator;

            OnStopTimer(ref hideTimer);

            OnRestartShowTimer();
        }

        private void OnShowTimerTick(object? sender, EventArgs e)
        {
            IndicatorMode = ScrollingIndicatorMode.None;

            OnStopTimer(ref showTimer);
        }
    }
}
