/*
 * Starts and cancels a frozen DoubleAnimation on one dependency property of an element, animating
 * from the property's current value to a target over a given number of seconds.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    public static class AnimationHelper
    {
        public static void StartAnimation(UIElement animatableElement, DependencyProperty dependencyProperty, double toValue, double animationDurationSeconds)
        {
            StartAnimation(animatableElement, dependencyProperty, toValue, animationDurationSeconds ,null);
        }

        public static void StartAnimation(UIElement animatableElement, DependencyProperty dependencyProperty, double toValue, double animationDurationSeconds, EventHandler completedEvent)
        {
            // The start is the current effective value, so a new animation continues from wherever
            // a running one has reached; the property must hold a double or the cast fails.
            var doubleAnimation = (double)animatableElement.GetValue(dependencyProperty);

            var animation = new DoubleAnimation
            {
                From = doubleAnimation,
                To = toValue,
                Duration = TimeSpan.FromSeconds(animationDurationSeconds)
            };

            if (completedEvent != null)
                animation.Completed += completedEvent;

            // The Completed handler is attached before Freeze because a frozen animation can no
            // longer be modified.
            animation.Freeze();
            animatableElement.BeginAnimation(dependencyProperty, animation);
        }

        public static void CancelAnimation(UIElement animatableElement, DependencyProperty dependencyProperty)
        {
            // Passing null removes the animations, so the property returns to its base value.
            animatableElement.BeginAnimation(dependencyProperty, null);
        }
    }
}
