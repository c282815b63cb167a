/*
 * Lets the user pick an angle by dragging around the control. Mouse-down and mouse-move turn the
 * pointer position into an angle about a centre point, and Value holds the accumulated rotation
 * within -360 to 360. Each change to Value or to the size rebuilds a translation that puts the
 * thumb on a circle, and templates read it through the read-only ComputedThumbTransform. IsPressed
 * marks a drag in progress, from mouse capture to release.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Calretec.Controls
{
    public class AngleControl : RangeBase
    {
        static AngleControl()
        {
            // Points the default style key at this type, so the theme style defined for
            // AngleControl is used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AngleControl), new FrameworkPropertyMetadata(typeof(AngleControl)));
        }

        public AngleControl()
        {
            // These are set as local values, and RangeBase coerces Value into this range, so a
            // drag wound past a full turn stops at ±360.
            Minimum = -360;
            Maximum = 360;
            SizeChanged += new SizeChangedEventHandler(AngleSelect_SizeChanged);
        }

        #region IsCCW

        public bool IsCCW
        {
            get { return (bool)GetValue(IsCCWProperty); }
            set { SetValue(IsCCWProperty, value); }
        }

        public static readonly DependencyProperty IsCCWProperty = DependencyProperty.Register("IsCCW", typeof(bool), typeof(AngleControl), new FrameworkPropertyMetadata(false, OnIsCCWPropertyChanged));

        private static void OnIsCCWPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((AngleControl)sender).OnIsCCWChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsCCWChanged(bool oldValue, bool newValue) { }

        #endregion IsCCW

        private void AngleSelect_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateComputedThumbTransform();
        }

        /// <summary>
        /// Places the thumb on a circle around the centre whose radius is a quarter of
        /// ActualHeight. For example, height 100 and Value 90 give the unit point (0, 1), which
        /// scaled by 25 becomes a shift of (0, 25), straight down because WPF's y axis points down.
        /// </summary>
        private void UpdateComputedThumbTransform()
        {
            Point point = AngleToPoint(Value);
            point.X = point.X * 0.5 * (ActualHeight * 0.5);
            point.Y = point.Y * 0.5 * (ActualHeight * 0.5);
            ComputedThumbTransform = new TranslateTransform() { X = point.X, Y = point.Y };
        }


        private Point _center;
        private double _currentAngle;
        private double _rotationAngleDelta;
        private bool _isSnapToAngle;
        private const double SnapToAngle = 15;

        /// <summary>
        /// The centre is recomputed on each press so it follows the current size, and Value jumps
        /// at once to the clicked angle. Capturing the mouse keeps later moves and the release
        /// arriving after the pointer leaves the control.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            _center = new Point(ActualHeight * 0.5, ActualHeight * 0.5);
            _currentAngle = AngleFromMouseEvent(e.GetPosition(this));
            _rotationAngleDelta = _currentAngle;
            Value = (_isSnapToAngle ? SnapAngle(_rotationAngleDelta, SnapToAngle) : _rotationAngleDelta);
            IsPressed = true;
            CaptureMouse();
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsPressed)
            {
                IsPressed = false;
                ReleaseMouseCapture();
                e.Handled = true;
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            if (IsPressed)
            {
                double angle = AngleFromMouseEvent(e.GetPosition(this));
                double angleDelta = angle - _currentAngle;
                _currentAngle = angle;

                // Atan2 jumps between 180 and -180, so a raw step of more than half a turn is
                // folded back. For example, going from 170 to -170 gives -340, which is corrected
                // to +20, so the rotation keeps growing smoothly.
                if (angleDelta > 180)
                    angleDelta -= 360;
                else if (angleDelta < -180)
                    angleDelta += 360;


                _rotationAngleDelta += angleDelta;
                var rotationAngle = _rotationAngleDelta;

                // Within 2 degrees of a multiple of 45 the value sticks to it, so 43.5 becomes 45.
                // _rotationAngleDelta keeps the unsnapped sum, so later moves start from the true
                // position.
                if (Math.Abs(SnapAngle(_rotationAngleDelta, 45) - _rotationAngleDelta) < 2)
                    rotationAngle = SnapAngle(_rotationAngleDelta, 45);

                Value = (_isSnapToAngle ? SnapAngle(_rotationAngleDelta, SnapToAngle) : rotationAngle);
            }
            base.OnMouseMove(e);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            UpdateComputedThumbTransform();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Returns degrees between -180 and 180 from the positive x axis. Because y points down,
        /// positive angles turn clockwise. IsCCW negates the result, matching the negation in
        /// AngleToPoint, so both directions round-trip.
        /// </summary>
        private double AngleFromMouseEvent(Point point)
        {
            double angle = Math.Atan2(point.Y - _center.Y, point.X - _center.X) * 180 / Math.PI;

            if (IsCCW)
                angle = -angle;

            return angle;
        }

        private Point AngleToPoint(double angle)
        {
            angle *= (Math.PI / 180);

            if (IsCCW)
                angle = -angle;

            return new Point(Math.Cos(angle), Math.Sin(angle));
        }
        /// <summary>
        /// Rounds to the nearest multiple of snapAngle; Math.Round rounds halves to even, so 22.5
        /// with a step of 45 gives 0.
        /// </summary>
        private double SnapAngle(double angle, double snapAngle)
        {
            return snapAngle * Math.Round(angle / snapAngle);
        }

        /// <summary>
        /// The setter skips identical references and writes through the private key, so only this
        /// class can change the read-only property that templates bind to.
        /// </summary>
        public Transform ComputedThumbTransform
        {
            get { return _computedThumbTransform; }
            set
            {
                if (_computedThumbTransform == value)
                    return;

                _computedThumbTransform = value;
                SetValue(ComputedThumbTransformPropertyKey, _computedThumbTransform);
            }
        }

        private Transform _computedThumbTransform;

        private static readonly DependencyPropertyKey ComputedThumbTransformPropertyKey = DependencyProperty.RegisterReadOnly("ComputedThumbTransform", typeof(Transform), typeof(AngleControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ComputedThumbTransformProperty = ComputedThumbTransformPropertyKey.DependencyProperty;

        public bool IsPressed
        {
            get { return _isPressed; }
            set
            {
                if (_isPressed == value)
                    return;

                _isPressed = value;
                SetValue(IsPressedPropertyKey, _isPressed);
            }
        }

        private bool _isPressed;

        private static readonly DependencyPropertyKey IsPressedPropertyKey = DependencyProperty.RegisterReadOnly("IsPressed", typeof(bool), typeof(AngleControl), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsPressedProperty = IsPressedPropertyKey.DependencyProperty;
    }
}
