/*
 * Cycles an ItemsControl's items as slides on a DispatcherTimer and exposes the one currently
 * shown as CurrentSlide. Each item is either already a SlideShowItem or is wrapped in one. Turning
 * IsTimerEnabled on restarts from the first item and starts the timer. Every tick advances one
 * item, wrapping around, and re-times the timer from the new slide's own Interval, or from the
 * show's Interval when the slide's is zero. Turning it off stops the timer without clearing
 * CurrentSlide.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Calretec.Controls
{
    public class SlideShow : ItemsControl
    {
        public static readonly DependencyProperty IsTimerEnabledProperty = DependencyProperty.Register(
            name: nameof(IsTimerEnabled),
            propertyType: typeof(bool),
            ownerType: typeof(SlideShow),
            typeMetadata: new PropertyMetadata(false, static (d, k) => ((SlideShow)d).OnIsTimerEnabledChanged((bool)k.OldValue, (bool)k.NewValue))
            );
        public static readonly DependencyProperty CurrentSlideProperty = DependencyProperty.Register(
            name: nameof(CurrentSlide),
            propertyType: typeof(SlideShowItem),
            ownerType: typeof(SlideShow),
            typeMetadata: new PropertyMetadata(null)
            );

        /// <summary>
        /// Default duration of a slide (1.5 seconds), used whenever the current slide's own
        /// Interval is zero or there is no current slide.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
            name: nameof(Interval),
            propertyType: typeof(TimeSpan),
            ownerType: typeof(SlideShow),
            typeMetadata: new PropertyMetadata(TimeSpan.FromSeconds(1.5), static (d, k) => ((SlideShow)d).OnIntervalChanged((TimeSpan)k.OldValue, (TimeSpan)k.NewValue))
            );

        static SlideShow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SlideShow),
                new FrameworkPropertyMetadata(typeof(SlideShow)));
        }

        /// <summary>
        /// Created with the control but wired to OnRebuildTimerTick only in OnInitialized; it runs
        /// only while IsTimerEnabled is true.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Position of CurrentSlide among Items; reset to 0 whenever the timer is enabled.
        /// </summary>
        private int index;
        public SlideShow()
        {
        }

        /// <summary>
        /// Items that are already SlideShowItem are used directly as their own containers;
        /// everything else gets a new SlideShowItem from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item) => item is SlideShowItem;

        protected override DependencyObject GetContainerForItemOverride() => new SlideShowItem();

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (!(item is SlideShowItem))
                return;

            SlideShowItem.PrepareContainerForItem(element as Control);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            timer.Tick += OnRebuildTimerTick;
        }

        private void OnRebuildTimerTick(object sender, EventArgs e)
        {
            // Returns early with no items, so the modulo below never divides by zero.
            if (Items.Count == 0)
                return;

            // Wraps around: with 3 items, index 2 becomes (2 + 1) % 3 = 0, back to the first
            // slide.
            index = (index + 1) % Items.Count;
            CurrentSlide = this.SafeContainerFromIndex(index) as SlideShowItem;
            // The new slide's Interval decides how long that slide stays; for example, a slide
            // with 3 seconds sets the next tick 3 seconds away. A zero slide Interval or a null
            // CurrentSlide falls back to the show's Interval.
            timer.Interval = CurrentSlide != null && CurrentSlide.Interval != TimeSpan.Zero ? CurrentSlide.Interval : Interval;
        }

        public bool IsTimerEnabled
        {
            get => (bool)GetValue(IsTimerEnabledProperty);
            set => SetValue(IsTimerEnabledProperty, value);
        }
        protected virtual void OnIsTimerEnabledChanged(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                index = 0;

                // An existing CurrentSlide is kept; the first container is picked only when
                // nothing is shown yet.
                if (Items.Count > 0 && CurrentSlide == null)
                {
                    CurrentSlide = this.SafeContainerFromIndex(index) as SlideShowItem;
                }

                timer.Interval = CurrentSlide != null && CurrentSlide.Interval != TimeSpan.Zero ? CurrentSlide.Interval : Interval;

                timer.Start();
            }
            else
            {
                timer.Stop();
            }
        }

        public SlideShowItem CurrentSlide
        {
            get => (SlideShowItem)GetValue(CurrentSlideProperty);
            set => SetValue(CurrentSlideProperty, value);
        }

        public TimeSpan Interval
        {
            get => (TimeSpan)GetValue(IntervalProperty);
            set => SetValue(IntervalProperty, value);
        }
        /// <summary>
        /// Does nothing, so a new Interval reaches the running timer only when the next tick or
        /// re-enable recomputes timer.Interval.
        /// </summary>
        protected virtual void OnIntervalChanged(TimeSpan oldValue, TimeSpan newValue)
        {
        }

    }
}
