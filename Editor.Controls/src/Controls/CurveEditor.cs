using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    /// <summary>
    /// Represents a control for editing curve of cubic Bezier.
    /// </summary>
    public sealed class CurveEditor : Selector
    {
        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> of the <see cref="HorizontalDragMode"/> property.
        /// </summary>
        public static readonly DependencyProperty HorizontalDragModeProperty;

        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> of the <see cref="VerticalDragMode"/> property.
        /// </summary>
        public static readonly DependencyProperty VerticalDragModeProperty;

        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> of the <see cref="EasingFunction"/> property.
        /// </summary>
        public static readonly DependencyProperty EasingFunctionProperty;

        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> of the <see cref="GridBrush"/> property.
        /// </summary>
        public static readonly DependencyProperty GridBrushProperty;
        
        /// <summary>
        /// The fields stores the cached value used to indicate if curve in current editor need to be re-rendered.
        /// </summary>
        internal bool dirty = true;

        /// <summary>
        /// Rebuilt in OnRender only while dirty is set, so the same frozen geometry is redrawn
        /// across renders until a point, the easing function or the arrangement changes.
        /// </summary>
        private StreamGeometry curveGeometry;
        /// <summary>
        /// These four cached resources are rebuilt lazily in OnRender; OnGridBrushInvalidated nulls
        /// them so that the next render picks up a new GridBrush or Foreground.
        /// </summary>
        private Pen curvePen;
        private Brush thinGridBrush;
        private Brush medialGridBrush;
        private Brush bigGridBrush;

        /// <summary>
        /// Number of decimal places kept when a drag converts the cursor into normalized
        /// coordinates, so a drag yields values such as 0.37 rather than 0.3712....
        /// </summary>
        private static readonly int mouseInputFix = 2;

        /// <summary>
        /// Initializes various dependency properties of the <see cref="CurveEditor"/> class.
        /// Applies the themes obtained from the <see cref="FrameworkElement.DefaultStyleKeyProperty"/>
        /// dependency property on the <see cref="FrameworkElement.DefaultStyleKey"/>.
        /// </summary>
        static CurveEditor()
        {
            HorizontalDragModeProperty = DependencyProperty.Register(nameof(HorizontalDragMode), typeof(CurveEditorDragMode), typeof(CurveEditor), new PropertyMetadata(CurveEditorDragMode.Auto, OnHorizontalDragModeChanged));
            VerticalDragModeProperty = DependencyProperty.Register(nameof(VerticalDragMode), typeof(CurveEditorDragMode), typeof(CurveEditor), new PropertyMetadata(CurveEditorDragMode.Auto, OnVerticalDragModeChanged));

            // AffectsRender forces a new render pass and the callback sets dirty, so the curve
            // geometry is resampled with the new easing function.
            EasingFunctionProperty = DependencyProperty.Register(nameof(EasingFunction), typeof(IEasingFunction), typeof(CurveEditor), new FrameworkPropertyMetadata(default(IEasingFunction), FrameworkPropertyMetadataOptions.AffectsRender, OnEasingFunctionInvalidated));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CurveEditor), new FrameworkPropertyMetadata(typeof(CurveEditor)));

            // The pen and the three grid brushes are frozen clones, so a change to GridBrush must
            // drop them through OnGridBrushInvalidated or the old colours would keep being drawn.
            GridBrushProperty = DependencyProperty.Register(nameof(GridBrush), typeof(Brush), typeof(CurveEditor), new FrameworkPropertyMetadata(default(IEasingFunction), FrameworkPropertyMetadataOptions.AffectsRender, OnGridBrushInvalidated));
            // Foreground colours the curve pen, so it shares the grid callback that clears the
            // cached pen.
            Control.ForegroundProperty.AddOwner(typeof(CurveEditor), new FrameworkPropertyMetadata(OnGridBrushInvalidated));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurveEditor"/> class.
        /// </summary>
        public CurveEditor()
        {
            ToolTip = null;
        }

        /// <summary>
        /// Determines if the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns><c>true</c> if the item is (or is eligible to be) its own container; otherwise, <c>false</c>.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CurveEditorPoint;
        }

        /// <summary>
        /// Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>The element that is used to display the given item.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CurveEditorPoint();
        }

        /// <summary>
        /// Applies the necessary links between the container and the owner <see cref="CurveEditor"/>.
        /// </summary>
        /// <param name="element">The container (i.e. <see cref="CurveEditorPoint"/>) for the specified item.</param>
        /// <param name="item">The item to use as the data context for the specified container.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            CurveEditorPoint.OnPrepareContainerForItemOverride(element, item, this);
        }

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> that is used to paint all the gridlines.
        /// </summary>
        public Brush GridBrush
        {
            get { return (Brush)GetValue(GridBrushProperty); }
            set { SetValue(GridBrushProperty, value); }
        }

        /// <summary>
        /// Fires when the <see cref="EasingFunctionProperty"/> has been changed.
        /// </summary>
        /// <param name="d">The <see cref="CurveEditor"/> of which the property has been changed.</param>
        /// <param name="e">The event data.</param>
        private static void OnEasingFunctionInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CurveEditor control)) { return; }

            control.dirty = true;
        }

        /// <summary>
        /// Fires when the <see cref="GridBrushProperty"/> has been changed.
        /// </summary>
        /// <param name="d">The <see cref="CurveEditor"/> of which the property has been changed.</param>
        /// <param name="e">The event data.</param>
        private static void OnGridBrushInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CurveEditor control)) { return; }

            control.curvePen = null;
            control.thinGridBrush = null;
            control.medialGridBrush = null;
            control.bigGridBrush = null;
        }

        /// <summary>
        /// Gets or sets an <see cref="CurveEditorDragMode"/> value that determines if users are able to drag visual elements
        /// in <see cref="Selector.SelectedItem"/> horizontally.
        /// </summary>
        public CurveEditorDragMode HorizontalDragMode
        {
            get { return (CurveEditorDragMode)GetValue(HorizontalDragModeProperty); }
            set { SetValue(HorizontalDragModeProperty, value); }
        }

        /// <summary>
        /// Fires when the <see cref="CurveEditor.HorizontalDragModeProperty"/> dependency property has been changed.
        /// </summary>
        /// <param name="d">The <see cref="CurveEditor"/> of which the dependency property has been changed.</param>
        /// <param name="e">The event data.</param>
        private static void OnHorizontalDragModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CurveEditor).OnHorizontalDragModeChanged((CurveEditorDragMode)e.OldValue, (CurveEditorDragMode)e.NewValue);
        }

        /// <summary>
        /// Fires when the value of the <see cref="HorizontalDragMode"/> property has been changed.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="CurveEditor.HorizontalDragModeProperty"/> dependency property.</param>
        /// <param name="newValue">The new value of the <see cref="CurveEditor.HorizontalDragModeProperty"/> dependency property.</param>
        private void OnHorizontalDragModeChanged(CurveEditorDragMode oldValue, CurveEditorDragMode newValue)
        { }

        /// <summary>
        /// Gets or sets a <see cref="VerticalDragMode"/> value that determines if users are able to drag visual elements
        /// in <see cref="Selector.SelectedItem"/> vertically.
        /// </summary>
        public CurveEditorDragMode VerticalDragMode
        {
            get { return (CurveEditorDragMode)GetValue(VerticalDragModeProperty); }
            set { SetValue(VerticalDragModeProperty, value); }
        }

        /// <summary>
        /// Fires when the <see cref="CurveEditor.VerticalDragModeProperty"/> dependency property has been changed.
        /// </summary>
        /// <param name="d">The <see cref="CurveEditor"/> of which the dependency property has been changed.</param>
        /// <param name="e">The event data.</param>
        private static void OnVerticalDragModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CurveEditor).OnVerticalDragModeChanged((CurveEditorDragMode)e.OldValue, (CurveEditorDragMode)e.NewValue);
        }

        /// <summary>
        /// Fires when the value of the <see cref="VerticalDragMode"/> property has been changed.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="CurveEditor.VerticalDragModeProperty"/> dependency property.</param>
        /// <param name="newValue">The new value of the <see cref="CurveEditor.VerticalDragModeProperty"/> dependency property.</param>
        private void OnVerticalDragModeChanged(CurveEditorDragMode oldValue, CurveEditorDragMode newValue)
        { }

        /// <summary>
        /// Handles the <see cref="UIElement.MouseLeftButtonDown"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            var position = e.MouseDevice.GetPosition(this);
            int hitIndex = -1;
            double xMax = this.ActualWidth;
            double yMax = this.ActualHeight;

            for (int index = 0; index < Items.Count; ++index)
            {
                var item = ItemContainerGenerator.ContainerFromIndex(index) as CurveEditorPoint;
                if (item is null) continue;

                // Points store normalized values in [0, 1]; they are mapped to pixels with Y
                // flipped so that 0 sits at the bottom edge.
                double x = TransformToLayoutXPixel(item.X, xMax);
                double y = TransformToLayoutYPixel(item.Y, yMax);

                // The hit area reaches 1.5 times the point's size on each side of its centre, so a
                // 8x8 point is hit anywhere within 12 pixels horizontally and vertically.
                double tolerancedWidth = item.ActualWidth * 1.5, tolerancedHeight = item.ActualHeight * 1.5;

                if (!(position.X > x - tolerancedWidth && position.X < x + tolerancedWidth) ||
                    !(position.Y > y - tolerancedHeight && position.Y < y + tolerancedHeight)) continue;
                hitIndex = index;
                break;
            }

            if (hitIndex == -1) { return; }

            SelectedIndex = hitIndex;

            // Without capture, moves outside the control would be lost, so the selection is undone
            // when capture fails.
            if (!this.CaptureMouse()) { SelectedIndex = -1; return; }

            var container = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as CurveEditorPoint;
            if (container is null) return;
            container.IsDragging = true;
        }

        /// <summary>
        /// Handles the <see cref="UIElement.MouseMove"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            /* Return if nothing is selected */
            if (SelectedItem is null)
            {
                return;
            }

            var maxWidth = this.ActualWidth;
            var maxHeight = this.ActualHeight;

            /* Gets the position of the mouse cursor in layout coordinate */
            var position = e.MouseDevice.GetPosition(this);

            /* Ensures that the given mouse position lies within the range of X = [0, Width] and Y = [0, Height] */
            double layoutX = Math.Min(Math.Max(position.X, 0), maxWidth);
            // Clamping keeps dragged points inside the [0, 1] value range even while the captured
            // cursor leaves the control.
            double layoutY = Math.Min(Math.Max(position.Y, 0), maxHeight);

            /* Gets the selected CurveEditorPoint */
            var container = ItemContainerGenerator.ContainerFromItem(SelectedItem) as CurveEditorPoint;

            /* Updates the container's X and Y properties only if the user enables the dragging of visual element in that axis */
            if (HorizontalDragMode != CurveEditorDragMode.Disabled)
            {
                // Dividing by ActualWidth yields a normalized value, for example 150 pixels on a
                // 300-pixel-wide editor gives 0.5.
                container.X = Math.Round(TransformToValueXPixel(layoutX, maxWidth), mouseInputFix);
            }

            if (VerticalDragMode == CurveEditorDragMode.Disabled)
            {
                return;
            }

            // With a height of 200, a cursor at y = 50 gives 1 - 0.25 = 0.75, because layout Y
            // grows downwards while values grow upwards.
            container.Y = Math.Round(TransformToValueYPixel(layoutY, maxHeight), mouseInputFix);
        }

        /// <inheritdoc />
        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            /* Release the mouse capture. This will trigger the OnLostMouseCapture method. */
            ReleaseMouseCapture();
        }

        /// <inheritdoc />
        protected override void OnLostMouseCapture(System.Windows.Input.MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);

            var container = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as CurveEditorPoint;

            if (container != null)
            {
                container.IsDragging = false;
            }

            // Clearing the selection here ends the drag, because OnMouseMove returns early
            // whenever nothing is selected.
            SelectedItem = null;
        }

        private double TransformToLayoutXPixel(double value, double maxWidth)
        {
            return value * maxWidth;
        }

        private double TransformToLayoutYPixel(double value, double maxHeight)
        {
            return (1 - value) * maxHeight;
        }

        private double TransformToValueXPixel(double x, double maxWidth)
        {
            return x / maxWidth;
        }

        private double TransformToValueYPixel(double y, double maxHeight)
        {
            return 1 - y / maxHeight;
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The curve is sampled in pixel coordinates, so any new arrangement size requires the
            // geometry to be rebuilt.
            dirty = true;
            return base.ArrangeOverride(finalSize);
        }

        /// <inheritdoc />
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            InvalidateVisual();
        }

        /// <summary>
        /// Renders the background, the grid and the curve of this editor.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for this element.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (curvePen is null)
            {
                curvePen = new Pen(Foreground, 2);
                curvePen.Freeze();
            }

            double maxWidth = this.ActualWidth;
            double maxHeight = this.ActualHeight;

            /* Draws the background */
            if (Background is not null)
            {
                drawingContext.DrawRectangle(Background, null, new Rect(0, 0, maxWidth, maxHeight));
            }

            /* Draws the grid */
            if (GridBrush is not null)
            {
                if (thinGridBrush is null)
                {
                    thinGridBrush = GridBrush.Clone();
                    thinGridBrush.Opacity = 0.1;
                    thinGridBrush.Freeze();
                }

                if (medialGridBrush is null)
                {
                    medialGridBrush = GridBrush.Clone();
                    medialGridBrush.Opacity = 0.25;
                    medialGridBrush.Freeze();
                }

                if (bigGridBrush is null)
                {
                    bigGridBrush = GridBrush.Clone();
                    bigGridBrush.Opacity = 0.5;
                    bigGridBrush.Freeze();
                }

                var layoutSize = new Size(maxWidth, maxHeight);
                var drawSize = layoutSize;
                const double stride = 10d;
                // The grid always splits each axis into 10 equal cells whatever the control size,
                // for example 30-pixel cells on a 300-pixel width.
                double hStride = drawSize.Width / stride;
                double vStride = drawSize.Height / stride;

                /* Offset of a grid line to the edge of the clip rectangle. */
                var drawOffset = new Point(0, 0);

                /* Compute the display index of the first vertical grid line. */
                var firstDisplayIndex = (int)Math.Floor((0 - drawOffset.X) / hStride);

                /* Compute the display index of the last vertical grid line. */
                var lastDisplayIndex = (int)Math.Ceiling((drawSize.Width - drawOffset.X) / hStride);

                // The loop runs from index 0 to 10 inclusive, so it also draws a line on the far
                // edge; indices 0 and 10 use the strongest brush and 5 the middle one.
                for (int displayIndex = firstDisplayIndex; displayIndex <= lastDisplayIndex; ++displayIndex)
                {
                    Brush strokeBrush;

                    if (displayIndex % 10 == 0)
                    {
                        strokeBrush = bigGridBrush;
                    }
                    else if (displayIndex % 5 == 0)
                    {
                        strokeBrush = medialGridBrush;
                    }
                    else
                    {
                        strokeBrush = thinGridBrush;
                    }

                    double position = drawOffset.X + displayIndex * hStride;
                    drawingContext.DrawRectangle(strokeBrush, null, new Rect(position, 0, 1, layoutSize.Height));
                }

                /* Compute the display index of the first horizontal grid line. */
                var firstVerticalIndex = (int)Math.Floor((0 - drawOffset.Y) / vStride);

                /* Compute the display index of the last horizontal grid line. */
                var lastVerticalIndex = (int)Math.Ceiling((drawSize.Height - drawOffset.Y) / vStride);

                for (int displayIndex = firstVerticalIndex; displayIndex <= lastVerticalIndex; ++displayIndex)
                {
                    Brush strokeBrush;

                    if (displayIndex % 10 == 0)
                    {
                        strokeBrush = bigGridBrush;
                    }
                    else if (displayIndex % 5 == 0)
                    {
                        strokeBrush = medialGridBrush;
                    }
                    else
                    {
                        strokeBrush = thinGridBrush;
                    }

                    double position = drawOffset.Y + displayIndex * vStride;
                    drawingContext.DrawRectangle(strokeBrush, null, new Rect(0, position, layoutSize.Width, 1));
                }
            }

            /* Draws the curves */
            if (dirty)
            {
                // A half-pixel shift lines the 2-pixel stroke up with the pixel grid.
                var halfOffset = new System.Windows.Vector(-0.5, -0.5);

                curveGeometry = new StreamGeometry();

                var context = curveGeometry.Open();

                /* Obtains the easing value */
                var easingCurve = new DoubleAnimationUsingKeyFrames();
                // Fixed key frames at (0, 0) and (1, 1) bracket the user's points, so the curve
                // always runs from the bottom-left corner to the top-right one.
                easingCurve.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)), EasingFunction));

                /* The value is relative to the [0.0, 1.0] range */
                for (int index = 0; index < Items.Count; index++)
                {
                    var container = ItemContainerGenerator.ContainerFromIndex(index) as CurveEditorPoint;
                    if (container != null)
                    {
                        // A point's X becomes the key time in seconds and its Y the value, so a
                        // point at (0.4, 0.7) is reached at 0.4 s with the value 0.7.
                        easingCurve.KeyFrames.Add(new EasingDoubleKeyFrame(container.Y, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(container.X)), EasingFunction));
                    }
                }

                easingCurve.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)), EasingFunction));

                // Closed only after the last PolyLineTo; the geometry is frozen afterwards so it
                // cannot be changed once drawing starts.
                double startingOffset = easingCurve.Eval(TimeSpan.FromSeconds(0));

                context.BeginFigure(new Point(TransformToLayoutXPixel(0, maxWidth), TransformToLayoutYPixel(startingOffset, maxHeight)) + halfOffset, false, false);

                /* Render the curve geometry by sampling the easing value within 50 steps */
                var points = new System.Collections.Generic.List<Point>();

                // 50 samples at steps of 0.02 s cover the span from 0.02 to 1.0; the start point
                // at time 0 was already emitted by BeginFigure.
                for (int step = 1; step <= 50; step++)
                {
                    double x = step / 50d;
                    double y = easingCurve.Eval(TimeSpan.FromSeconds(x));
                    points.Add(new Point(TransformToLayoutXPixel(x, maxWidth), TransformToLayoutYPixel(y, maxHeight)) + halfOffset);
                }

                context.PolyLineTo(points, true, false);

                context.Close();
                
                curveGeometry.Freeze();

                dirty = false;
            }

            drawingContext.DrawGeometry(null, curvePen, curveGeometry);
        }

        /// <summary>
        /// Gets or sets the easing function of this curve editor.
        /// </summary>
        public IEasingFunction EasingFunction
        {
            get { return (IEasingFunction)GetValue(EasingFunctionProperty); }
            set { SetValue(EasingFunctionProperty, value); }
        }
    }
}
