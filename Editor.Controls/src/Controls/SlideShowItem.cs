/*
 * Container for one slide of a SlideShow, carrying an optional per-slide Interval.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class SlideShowItem : ContentControl
    {
        /// <summary>
        /// A zero value, the default, makes the SlideShow use its own Interval for this slide.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
    name: nameof(Interval),
    propertyType: typeof(TimeSpan),
    ownerType: typeof(SlideShowItem),
    typeMetadata: new PropertyMetadata(TimeSpan.Zero)
    );

        static SlideShowItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SlideShowItem),
                new FrameworkPropertyMetadata(typeof(SlideShowItem)));
        }
        public SlideShowItem()
        {
        }

        /// <summary>
        /// Returns the owning SlideShow, or null when no SlideShow generated this container.
        /// </summary>
        internal SlideShow GetSlideShow() => ItemsControl.ItemsControlFromItemContainer(this) as SlideShow;

        internal static void PrepareContainerForItem(Control control)
        {
        }
        public TimeSpan Interval
        {
            get => (TimeSpan)GetValue(IntervalProperty);
            set => SetValue(IntervalProperty, value);
        }
    }
}
