using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    /// <summary>
    /// Provides a collection of extension methods associated with the <see cref="DoubleAnimationUsingKeyFrames"/> class.
    /// </summary>
    public static class DoubleAnimationUsingKeyFramesExtensions
    {
        /// <summary>
        /// A single shared interpolator and its storyboard are reused for every evaluation, so Eval
        /// is not reentrant.
        /// </summary>
        private static Interpolator interpolator = new Interpolator();

        /// <summary>
        /// Gets the first key frame of the animation.
        /// </summary>
        /// <param name="env">The <see cref="DoubleAnimationUsingKeyFrames"/> to read.</param>
        /// <returns>The first key frame.</returns>
        public static DoubleKeyFrame FirstKeyFrame(this DoubleAnimationUsingKeyFrames env)
        {
            // Throws when the collection is empty.
            return env.KeyFrames[0];
        }

        /// <summary>
        /// Gets the last key frame of the animation.
        /// </summary>
        /// <param name="env">The <see cref="DoubleAnimationUsingKeyFrames"/> to read.</param>
        /// <returns>The last key frame.</returns>
        public static DoubleKeyFrame LastKeyFrame(this DoubleAnimationUsingKeyFrames env)
        {
            return env.KeyFrames[env.KeyFrames.Count - 1];
        }
        
        /// <summary>
        /// Removes the key frame at the specified time.
        /// </summary>
        /// <param name="env">The <see cref="DoubleAnimationUsingKeyFrames"/> from which the key frame will be erased.</param>
        /// <param name="time">The time at which the key frame will be removed.</param>
        public static void RemoveAt(this DoubleAnimationUsingKeyFrames env, double time)
        {
            int c = env.KeyFrames.Count;

            // Scans from the end and removes only the last matching key frame.
            while (c-- > 0)
            {
                // Times are compared with exact double equality, so a key frame lies at the given
                // time only when its value matches exactly.
                if (env.KeyFrames[c].Time() == time)
                {
                    env.KeyFrames.RemoveAt(c);
                    return;
                }
            }
        }

        /// <summary>
        /// Determines whether the frame is contained at the specified time.
        /// </summary>
        /// <param name="env">The <see cref="DoubleAnimationUsingKeyFrames"/> to search.</param>
        /// <param name="time">The time at which the key frame is to be located.</param>
        /// <returns><c>true</c> if the key frame is contained at the specified time; otherwise, <c>false</c>.</returns>
        public static bool HasKeyAt(this DoubleAnimationUsingKeyFrames env, double time)
        {
            foreach (DoubleKeyFrame keyframe in env.KeyFrames)
            {
                if (keyframe.Time() == time)
                {
                    return true;
                }
            }

            return false;
        }

        #region Computations

        /// <summary>
        /// Gets the animation value from <see cref="DoubleAnimationUsingKeyFrames.KeyFrames"/> at the specified time interval.
        /// </summary>
        /// <param name="keyFrames">The <see cref="DoubleAnimationUsingKeyFrames.KeyFrames"/> to compute.</param>
        /// <param name="time">The time to compute the animation value.</param>
        /// <returns>The value obtained from the <see cref="DoubleAnimationUsingKeyFrames.KeyFrames"/> at the specific time.</returns>
        public static double Eval(this DoubleKeyFrameCollection keyFrames, TimeSpan time)
        {
            if (keyFrames is null || keyFrames.Count == 0) return 0.0;

            // Outside the key frame range the value is clamped to the first or last frame, so the
            // storyboard is never seeked beyond its span.
            if (time < keyFrames[0].KeyTime.TimeSpan) { return keyFrames[0].Value; }
            if (time > keyFrames[keyFrames.Count - 1].KeyTime.TimeSpan) { return keyFrames[keyFrames.Count - 1].Value; }

            return interpolator.Eval(keyFrames, time);
        }
        
        /// <summary>
        /// Gets the animation value from <see cref="DoubleAnimationUsingKeyFrames.KeyFrames"/> at the specified time interval.
        /// </summary>
        /// <param name="env">The <see cref="DoubleAnimationUsingKeyFrames"/> whose key frames are computed.</param>
        /// <param name="time">The time to compute the animation value.</param>
        /// <returns>The value obtained from the <see cref="DoubleAnimationUsingKeyFrames.KeyFrames"/> at the specific time.</returns>
        public static double Eval(this DoubleAnimationUsingKeyFrames env, TimeSpan time)
        {
            var keyFrames = env.KeyFrames;
            if (keyFrames is null || keyFrames.Count == 0) return 0.0;

            if (time < keyFrames[0].KeyTime.TimeSpan) { return keyFrames[0].Value; }
            if (time > keyFrames[keyFrames.Count - 1].KeyTime.TimeSpan) { return keyFrames[keyFrames.Count - 1].Value; }

            return interpolator.Eval(keyFrames, time);
        }

        #endregion

        /// <summary>
        /// Represents an interpolatable component that supports interpolating a set of keyframes.
        /// </summary>
        public class Interpolator : DependencyObject
        {
            private Storyboard storyboard = new Storyboard();

            /// <summary>
            /// Identifies the <see cref="DoubleValue"/> dependency property.
            /// </summary>
            public static readonly DependencyProperty DoubleValueProperty = DependencyProperty.Register("DoubleValue", typeof(double), typeof(Interpolator), new FrameworkPropertyMetadata(0.0, OnDoubleValueChanged));

            /// <summary>
            /// Gets or sets the value computed by the <see cref="Interpolator"/> instance using a set of <see cref="DoubleAnimationUsingKeyFrames.KeyFrames"/>.
            /// </summary>
            public double DoubleValue
            {
                get { return (double)GetValue(DoubleValueProperty); }
                set { SetValue(DoubleValueProperty, value); }
            }

            private static void OnDoubleValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                (d as Interpolator).OnDoubleValueChanged((double)e.OldValue, (double)e.NewValue);
            }

            /// <summary>
            /// Fires when the <see cref="DoubleValueProperty"/> has been changed.
            /// </summary>
            /// <param name="oldValue">The old value of the <see cref="DoubleValueProperty"/> property.</param>
            /// <param name="newValue">The new value of the <see cref="DoubleValueProperty"/> property.</param>
            protected virtual void OnDoubleValueChanged(double oldValue, double newValue)
            { }

            /// <summary>
            /// Interpolation on a set of double-keyframes.
            /// </summary>
            /// <param name="keyFrames">The keyframes to interpolate.</param>
            /// <param name="time">The time at which to interpolate.</param>
            /// <returns>The computed interpolated value at 'time'.</returns>
            public double Eval(DoubleKeyFrameCollection keyFrames, TimeSpan time)
            {
                // The collection is assigned to a fresh animation on every call, and the
                // storyboard evaluates it through a real animation clock rather than computing the
                // value directly.
                var anim = new DoubleAnimationUsingKeyFrames();
                anim.FillBehavior = FillBehavior.HoldEnd;
                anim.KeyFrames = keyFrames;

                // Set the target of our DoubleAnimationUsingKeyFrames to be us (our properties are computed as a function of time).
                Storyboard.SetTarget(anim, this);
                // The property path must match the name registered for DoubleValueProperty or the
                // animation would have no effect.
                Storyboard.SetTargetProperty(anim, new PropertyPath("DoubleValue"));

                storyboard.Children.Add(anim);

                // Start the storyboard and hold it paused so that the clock can be moved.
                storyboard.Begin();
                // Begin followed by Pause creates the clocks without letting time advance, so the
                // following seek fully sets the sampled time.
                storyboard.Pause();

                // Move the clock to the appropriate time.
                storyboard.SeekAlignedToLastTick(time);

                // Retrieve the DoubleValue which is computed from the storyboard
                double retval = DoubleValue;
                // The value is read before Stop, since stopping removes the animated value and
                // DoubleValue falls back to its base value.
                storyboard.Stop();

                // Remove the animation so the storyboard can be reused.
                storyboard.Children.Clear();

                return retval;
            }
        }
    }
}
