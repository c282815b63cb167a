/*
 * An attached boolean ToBounds that clips a FrameworkElement to its own rectangle. When the value
 * changes, the clip is applied at once, and Loaded and SizeChanged handlers are hooked to
 * recompute it. Those handlers read the current ToBounds value each time, so turning it off sets
 * Clip to null on the next call.
 */
using System.Windows;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class Clip
    {
        public static bool GetToBounds(DependencyObject depObj)
        {
            return (bool)depObj.GetValue(ToBoundsProperty);
        }

        public static void SetToBounds(DependencyObject depObj, bool clipToBounds)
        {
            depObj.SetValue(ToBoundsProperty, clipToBounds);
        }

        public static readonly DependencyProperty ToBoundsProperty =
            DependencyProperty.RegisterAttached("ToBounds", typeof(bool), typeof(Clip), new PropertyMetadata(false, OnDoClipToBoundsChanged));

        private static void OnDoClipToBoundsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            // Only FrameworkElements have ActualWidth and ActualHeight to clip to, so other
            // objects are ignored.
            if (element == null)
            {
                return;
            }

            Clip.SetClipToBounds(element);
            element.Loaded += SetClipToBounds;
            element.SizeChanged += SetClipToBounds;
        }

        private static void SetClipToBounds(FrameworkElement element)
        {
            if (Clip.GetToBounds(element))
            {
                // The rectangle starts at the element's own origin and spans its current actual
                // size. For a 200 by 50 element this is Rect(0, 0, 200, 50). It is rebuilt on each
                // resize, because the geometry does not follow the element's size by itself.
                element.Clip = new RectangleGeometry { Rect = new Rect(0, 0, element.ActualWidth, element.ActualHeight) };
            }
            else
            {
                element.Clip = null;
            }
        }

        /// <summary>
        /// Event adapters that forward the sender to the element overload for resize and load
        /// events.
        /// </summary>
        private static void SetClipToBounds(object sender, SizeChangedEventArgs e)
        {
            Clip.SetClipToBounds(sender as FrameworkElement);
        }

        private static void SetClipToBounds(object sender, RoutedEventArgs e)
        {
            Clip.SetClipToBounds(sender as FrameworkElement);
        }
    }
}
