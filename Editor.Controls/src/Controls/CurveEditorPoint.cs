using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    /// <summary>
    /// Represents a control that displays a container of <see cref="CurveEditor"/>.
    /// </summary>
    public class CurveEditorPoint : ContentControl
    {
        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> of the <see cref="X"/> property.
        /// </summary>
        public static readonly DependencyProperty XProperty;

        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> of the <see cref="Y"/> property.
        /// </summary>
        public static readonly DependencyProperty YProperty;
        
        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> of the <see cref="IsDragging"/> property.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty;
        
        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> of the <see cref="Radius"/> property.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty;

        /// <summary>
        /// Set only when the owning CurveEditor prepares this point as a container; until then
        /// changes to X, Y or Radius do not trigger a redraw of the curve.
        /// </summary>
        private CurveEditor _curveEditor;
        
        /// <summary>
        /// Initializes various dependency properties of the <see cref="CurveEditorPoint"/> class.
        /// Applies the themes obtained from the <see cref="FrameworkElement.DefaultStyleKeyProperty"/>
        /// dependency property on the <see cref="FrameworkElement.DefaultStyleKey"/>.
        /// </summary>
        static CurveEditorPoint()
        {
            XProperty = DependencyProperty.Register(nameof(X), typeof(double), typeof(CurveEditorPoint), new PropertyMetadata(0.0, OnXPropertyChanged));
            YProperty = DependencyProperty.Register(nameof(Y), typeof(double), typeof(CurveEditorPoint), new PropertyMetadata(0.0, OnYPropertyChanged));
            IsDraggingProperty = DependencyProperty.Register(nameof(IsDragging), typeof(bool), typeof(CurveEditorPoint), new PropertyMetadata(default(bool), OnIsDraggingChanged));
            RadiusProperty = DependencyProperty.Register(nameof(Radius), typeof(double), typeof(CurveEditorPoint), new PropertyMetadata(4.0, OnRadiusChanged));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CurveEditorPoint), new FrameworkPropertyMetadata(typeof(CurveEditorPoint)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurveEditorPoint"/> class.
        /// </summary>
        public CurveEditorPoint()
        {
            // Offsets are applied in relative units, with Y flipped so that a value of 1 sits at
            // the top.
            RelativeCanvas.SetHorizontalOffset(this, X);
            RelativeCanvas.SetVerticalOffset(this, 1 - Y);
        }

        /// <summary>
        /// Gets or sets the X coordinate of this element in layout coordinate. Default value is 0.0f.
        /// </summary>
        public double X
        {
            get => (double)GetValue(XProperty);
            set => SetValue(XProperty, value);
        }

        /// <summary>
        /// Fires when the <see cref="XProperty"/> has been changed.
        /// </summary>
        /// <param name="d">The <see cref="CurveEditorPoint"/> of which the property has been changed.</param>
        /// <param name="e">The event data.</param>
        private static void OnXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CurveEditorPoint).OnXChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Fires when the X coordinate has been changed.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="XProperty"/>.</param>
        /// <param name="newValue">The new value of the <see cref="XProperty"/>.</param>
        protected virtual void OnXChanged(double oldValue, double newValue)
        {
            RelativeCanvas.SetHorizontalOffset(this, newValue);

            if (_curveEditor is null) return;
            // The owner's curve is sampled from the X and Y of every point, so any coordinate
            // change must mark it dirty before the redraw.
            _curveEditor.dirty = true;
            _curveEditor.InvalidateVisual();
        }

        /// <summary>
        /// Gets or sets the Y coordinate of this element in layout coordinate. Default value is 0.0f.
        /// </summary>
        public double Y
        {
            get => (double)GetValue(YProperty);
            set => SetValue(YProperty, value);
        }

        /// <summary>
        /// Fires when the <see cref="YProperty"/> has been changed.
        /// </summary>
        /// <param name="d">The <see cref="CurveEditorPoint"/> of which the property has been changed.</param>
        /// <param name="e">The event data.</param>
        private static void OnYPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CurveEditorPoint).OnYChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Fires when the Y coordinate has been changed.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="YProperty"/>.</param>
        /// <param name="newValue">The new value of the <see cref="YProperty"/>.</param>
        protected virtual void OnYChanged(double oldValue, double newValue)
        {
            // Vertical offset is measured from the top, so a value Y maps to 1 - Y; for example Y
            // = 0.25 gives an offset of 0.75.
            RelativeCanvas.SetVerticalOffset(this, 1 - newValue);

            if (_curveEditor is null) return;
            _curveEditor.dirty = true;
            _curveEditor.InvalidateVisual();
        }

        /// <summary>
        /// Gets or sets a <see cref="bool"/> value indicating whether this element is currently being dragged.
        /// </summary>
        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }

        /// <summary>
        /// Fires when the <see cref="IsDraggingProperty"/> has been changed.
        /// </summary>
        /// <param name="d">The <see cref="CurveEditorPoint"/> of which the property has been changed.</param>
        /// <param name="e">The event data.</param>
        private static void OnIsDraggingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CurveEditorPoint).OnIsDraggingChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Fires when the <see cref="IsDraggingProperty"/> has been changed.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="IsDraggingProperty"/>.</param>
        /// <param name="newValue">The new value of the <see cref="IsDraggingProperty"/>.</param>
        protected virtual void OnIsDraggingChanged(bool oldValue, bool newValue)
        { }

        /// <summary>
        /// Gets or sets the radius of this instance in layout coordinate. Default value is 4.0f.
        /// </summary>
        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }
        
        /// <summary>
        /// Fires when the <see cref="RadiusProperty"/> has been changed.
        /// </summary>
        /// <param name="d">The <see cref="CurveEditorPoint"/> of which the property has been changed.</param>
        /// <param name="e">The event data.</param>
        private static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CurveEditorPoint).OnRadiusChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Fires when the <see cref="RadiusProperty"/> has been changed.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="RadiusProperty"/>.</param>
        /// <param name="newValue">The new value of the <see cref="RadiusProperty"/>.</param>
        protected virtual void OnRadiusChanged(double oldValue, double newValue)
        {
            // Only a redraw is requested; dirty is left unset because the radius does not affect
            // the sampled curve.
            _curveEditor?.InvalidateVisual();
        }

        /// <summary>
        /// Links the container to its owner <see cref="CurveEditor"/>.
        /// </summary>
        /// <param name="element">The original passed-in control</param>
        /// <param name="item">The corresponding Item instance.</param>
        /// <param name="container">The corresponding <see cref="CurveEditor"/> instance.</param>
        internal static void OnPrepareContainerForItemOverride(DependencyObject element, object item, CurveEditor container)
        {
            if (!(element is CurveEditorPoint point)) { return; }

            // This back-reference lets coordinate changes on the point invalidate the owner's
            // cached geometry.
            point._curveEditor = container;
        }
    }
}
