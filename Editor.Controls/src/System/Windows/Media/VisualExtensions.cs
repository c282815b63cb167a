/*
 * Walks up the visual tree, counting the start element itself, and returns the first Visual whose
 * type is T or a subclass of T. It returns null once it passes the root or reaches a parent that
 * is not a Visual.
 */
using System.Windows;
using System.Windows.Media;

namespace System.Windows.Media
{
    public static class VisualExtensions
    {
        public static T GetAncestorByType<T>(this Visual element) where T : Visual
        {
            if (element == null) return default(T);
            if (element.GetType() == typeof(T) || element.GetType().IsSubclassOf(typeof(T))) return element as T;
            // ApplyTemplate runs on each FrameworkElement visited before its parent is read.
            if (element is FrameworkElement) (element as FrameworkElement).ApplyTemplate();

            var parent = VisualTreeHelper.GetParent(element) as Visual;
            return GetAncestorByType<T>(parent);
        }
    }
}
