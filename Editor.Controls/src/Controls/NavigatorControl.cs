/*
 * A WPF navigator that shows the whole image in a view box, marks the part currently visible in a
 * PanAndZoomViewer, and lets the user pan by clicking or dragging in that box and zoom with the
 * mouse wheel or a slider. When CommandTarget is set to a PanAndZoomViewer, its viewport size,
 * scroll offsets, zoom factor and image size are bound into this control's dependency properties.
 * Each change to them calls UpdateViewport, which recomputes the Viewport rectangle and
 * DarkGeometry in view box coordinates and switches the zoom bar visual state. User input flows
 * the other way, through direct calls such as ScrollToPointOfInterest and ZoomAroundFixedPoint on
 * the target. The template parts are looked up in OnApplyTemplate, so input handling and the
 * viewport rectangle only work once a template supplying them has been applied.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Calretec.Controls
{
    public sealed class NavigatorControl : ContentControl
    {
        // CommandTarget: the control to pan and zoom when the navigation control is manipulated 
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget",
                                                       typeof(IInputElement),
                                                       typeof(NavigatorControl),
                                                       new PropertyMetadata(null, OnCommandTargetChanged));

        // Viewport property: Control displays the viewport rectangle in its displayed area
        public static readonly DependencyProperty ViewportProperty = DependencyProperty.Register("Viewport",
                                                        typeof(Rect),
                                                        typeof(NavigatorControl),
                                                        new PropertyMetadata(new Rect(), OnViewportChanged));
        // DarkGeometry property: Contains the reference to the darkened geometry
        public static readonly DependencyProperty DarkGeometryProperty = DependencyProperty.Register("DarkGeometry",
                                                        typeof(Geometry),
                                                        typeof(NavigatorControl),
                                                        new PropertyMetadata(null));

        // ImageWidth property: integral width of the displayed image
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth",
                                                        typeof(int),
                                                        typeof(NavigatorControl),
                                                        new PropertyMetadata(0, OnImageWidthChanged));

        // ImageHeightProperty: integral height of the displayed image
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight",
                                                        typeof(int),
                                                        typeof(NavigatorControl),
                                                        new PropertyMetadata(0, OnImageHeightChanged));

        // ViewportWidth property: integral width of the viewport
        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register("ViewportWidth",
                                                        typeof(int),
                                                        typeof(NavigatorControl),
                                                        new PropertyMetadata(0, OnViewportWidthChanged));

        // ViewportHeight property: integral height of the viewport
        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register("ViewportHeight",
                                                        typeof(int),
                                                        typeof(NavigatorControl),
                                                        new PropertyMetadata(0, OnViewportHeightChanged));

        // ZoomFactor property: scaling factor between the source image and the displayed control. 
        // ZoomFactor = displayed image width / source image width
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register("ZoomFactor",
                                                        typeof(double),
                                                        typeof(NavigatorControl),
                                                        new PropertyMetadata(0.0, OnZoomFactorChanged));

        // HorizontalOffset property: horizontal scroll offset of the command target
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset",
                                                        typeof(double),
                                                        typeof(NavigatorControl),
                                                        new PropertyMetadata(0.0, OnHorizontalOffsetChanged));

        // VerticalOffset property
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset",
                                                        typeof(double),
                                                        typeof(NavigatorControl),
                                                        new PropertyMetadata(0.0, OnVerticalOffsetChanged));

        #region member properties of the control
        /// <summary>
        /// Template part PART_ViewBox, the area that shows the image and takes mouse input; it is
        /// null before OnApplyTemplate or when the template lacks it, in which case no handlers are
        /// attached and UpdateViewport skips computing the rectangle.
        /// </summary>
        private FrameworkElement viewBox;
        /// <summary>
        /// Template part PART_RangeControl, the zoom slider; its value is the square root of the
        /// zoom factor, so a zoom of 4 shows as 2.
        /// </summary>
        private RangeBase rangeControl;
        /// <summary>
        /// Set while OnZoomFactorChanged pushes a new zoom into the slider, so the resulting
        /// ValueChanged event is ignored instead of being sent back to the target as a zoom
        /// request.
        /// </summary>
        private bool internalZoomFactorUpdate;
        /// <summary>
        /// Last view box size seen by OnViewBoxLayoutUpdated; it starts at 0x0, so the first
        /// non-empty layout triggers an update.
        /// </summary>
        private Size oldRenderSize;

        #endregion

        /// <summary>
        /// Points the default style key at this type so the control takes its template from a style
        /// keyed by NavigatorControl rather than from ContentControl's.
        /// </summary>
        static NavigatorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigatorControl),
                                                     new FrameworkPropertyMetadata(typeof(NavigatorControl)));
        }

        #region Methods
        #region Override the OnApplyTemplate() Method to Attach Event Handlers

        /// <summary>
        /// Runs each time a template is applied; handlers are removed from the previous parts
        /// first, so a re-applied template neither leaves handlers on discarded elements nor
        /// doubles them on reused ones.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // detach the event handler
            if (viewBox != null)
            {
                viewBox.LayoutUpdated -= OnViewBoxLayoutUpdated;
                viewBox.MouseLeftButtonDown -= OnViewBoxMouseLeftButtonDown;
                viewBox.MouseLeftButtonUp -= OnViewBoxMouseLeftButtonUpOrMove;
                viewBox.MouseMove -= OnViewBoxMouseLeftButtonUpOrMove;
                viewBox.MouseWheel -= OnViewBoxMouseWheel;
            }

            if (rangeControl != null)
            {
                rangeControl.ValueChanged -= OnRangeControlValueChanged;
            }

            // get the reference from the control template
            viewBox = base.GetTemplateChild("PART_ViewBox") as FrameworkElement;
            // Either part may be missing or of another type, in which case the as cast yields null
            // and that part's wiring below is skipped.
            rangeControl = base.GetTemplateChild("PART_RangeControl") as RangeBase;

            // re-attach the event handler
            if (viewBox != null)
            {
                viewBox.LayoutUpdated += OnViewBoxLayoutUpdated;
                viewBox.MouseLeftButtonDown += OnViewBoxMouseLeftButtonDown;
                viewBox.MouseLeftButtonUp += OnViewBoxMouseLeftButtonUpOrMove;
                viewBox.MouseMove += OnViewBoxMouseLeftButtonUpOrMove;
                viewBox.MouseWheel += OnViewBoxMouseWheel;
            }

            if (rangeControl != null)
            {
                // The slider range is the square roots of the first and last entries of
                // ZoomFactors; the value is set before ValueChanged is subscribed, so initialising
                // it does not issue a zoom.
                rangeControl.Minimum = Math.Sqrt(PanAndZoomContentPresenter.ZoomFactors.First());
                rangeControl.Maximum = Math.Sqrt(PanAndZoomContentPresenter.ZoomFactors.Last());
                rangeControl.Value = Math.Sqrt(this.ZoomFactor);
                rangeControl.ValueChanged += OnRangeControlValueChanged;
            }

            // initialize the viewport parameters
            UpdateViewport();

            // update the state of the visual for ZoomBar
            ChangeVisualState(false);
        }

        /// <summary>
        /// Zooms around the point under the cursor: a wheel event with positive Delta multiplies
        /// the zoom by 1.25 and any other by 0.8, but the step is capped so the result stays within
        /// the first and last ZoomFactors entries. Example: ZoomFactor 2 with a largest factor of
        /// 2.2 gives min(1.1, 1.25) = 1.1, so the new zoom is 2.2.
        /// </summary>
        private void OnViewBoxMouseWheel(object sender, MouseWheelEventArgs e)
        {
            PanAndZoomViewer zoomAndPanControl = CommandTarget as PanAndZoomViewer;

            // Nothing to do without a PanAndZoomViewer target, or when only one zoom factor
            // exists.
            if (zoomAndPanControl == null || PanAndZoomContentPresenter.ZoomFactors.Length == 1)
            {
                return;
            }

            // linear scaling 
            double scale = e.Delta > 0
                         ? Math.Min(PanAndZoomContentPresenter.ZoomFactors.Last() / ZoomFactor, 1.25)
                         : Math.Max(PanAndZoomContentPresenter.ZoomFactors.First() / ZoomFactor, 0.8);

            // scale factor
            Point scaleFactor = e.GetPosition(viewBox);

            // crop the scale factor
            scaleFactor.X = scaleFactor.X < 0 ? 0 : scaleFactor.X > viewBox.ActualWidth ? viewBox.ActualWidth : scaleFactor.X;
            scaleFactor.Y = scaleFactor.Y < 0 ? 0 : scaleFactor.Y > viewBox.ActualHeight ? viewBox.ActualHeight : scaleFactor.Y;

            // normalizing scale factor
            Point zoomCenter = new Point((scaleFactor.X * ImageWidth) / viewBox.ActualWidth, 
                                         (scaleFactor.Y * ImageHeight) / viewBox.ActualHeight);
            
            // The cursor, clamped to the view box, is scaled into image pixels before zooming;
            // with a 200-pixel-wide view box over a 1000-pixel-wide image, x = 50 becomes 250.
            zoomAndPanControl.ZoomAroundFixedPoint(ZoomFactor * scale, zoomCenter, true);
        }

        /// <summary>
        /// Slider values are squared back into a zoom factor (slider 1.5 gives zoom 2.25) and
        /// applied around the center of the target's view; changes caused by OnZoomFactorChanged
        /// are skipped via internalZoomFactorUpdate.
        /// </summary>
        private void OnRangeControlValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.internalZoomFactorUpdate)
                return;

            PanAndZoomViewer zoomAndPanControl = this.CommandTarget as PanAndZoomViewer;

            if (zoomAndPanControl != null)
            {
                zoomAndPanControl.ZoomAroundViewCenter(e.NewValue * e.NewValue);
            }
        }

        /// <summary>
        /// Turns a view box position into the image pixel on which the viewport should be centered,
        /// clamping it first so the viewport would stay inside the image. The viewport size in view
        /// box units is ViewportWidth / ImageWidth * view box width / ZoomFactor, and the allowed
        /// area is the view box shrunk by half that size on each side. Example: view box 200x100,
        /// image 1000x500, viewport 400x200 and zoom 2 give a 40x20 viewport, so x is limited to
        /// 20..180; a click at x = 5 becomes 20, which is image x 100.
        /// </summary>
        private Point MapToRestrictedImageSpaceCoords(Point viewBoxPoint)
        {
            // the size of the original image
            Size imageSize = new Size(this.ImageWidth, this.ImageHeight);

            // get the size of the viewport in view space coordinates
            Size viewportSize = new Size(this.ViewportWidth, this.ViewportHeight);
            Size viewBoxSize = this.viewBox.RenderSize;

            // the viewport size in displayed space coordinates
            double viewportWidthInViewSpace = (viewportSize.Width / imageSize.Width) * viewBoxSize.Width;
            double viewportHeightInViewSpace = (viewportSize.Height / imageSize.Height) * viewBoxSize.Height;

            // the view length of the viewport considering scaling factor
            double viewportWidth = viewportWidthInViewSpace / this.ZoomFactor;
            double viewportHeight = viewportHeightInViewSpace / this.ZoomFactor;

            // Create a rectangle that represents the part of the overall image that can be visible
            Rect viewBoxContentRect = new Rect(0.0, 0.0, this.viewBox.ActualWidth, this.viewBox.ActualHeight);

            // Deflate the content rectangle by one half into x and y dimensions
            if (viewBox.ActualWidth > viewportWidth)
            {
                // The box is only shrunk when the viewport is smaller than it; otherwise the full
                // box is kept and the point is just clamped to its edges.
                viewBoxContentRect.Inflate(-viewportWidth / 2, 0);
            }

            if (viewBox.ActualHeight > viewportHeight)
            {
                viewBoxContentRect.Inflate(0, -viewportHeight / 2);
            }

            var x = viewBoxPoint.X;
            var y = viewBoxPoint.Y;

            // Put a retriction on the look-ahead factor - Clamp to the x and y dimensions contained in the contentRect
            x = x < viewBoxContentRect.X
                ? viewBoxContentRect.X
                : (x > viewBoxContentRect.Right ? viewBoxContentRect.Right : x);
            y = y < viewBoxContentRect.Y
                ? viewBoxContentRect.Y
                : (y > viewBoxContentRect.Bottom ? viewBoxContentRect.Bottom : y);

            // restore the image space coordinates
            return new Point((x * this.ImageWidth) / viewBox.ActualWidth, 
                             (y * this.ImageHeight) / viewBox.ActualHeight);
        }

        /// <summary>
        /// Handles MouseMove only: the MouseLeftButtonUp subscription resolves to the
        /// MouseButtonEventArgs overload below, the more specific match. While the view box holds
        /// the capture taken on button down, every move re-centers the target on the clamped point,
        /// which gives dragging; moves without capture are ignored.
        /// </summary>
        private void OnViewBoxMouseLeftButtonUpOrMove(object sender, MouseEventArgs e)
        {
            if (!this.viewBox.IsMouseCaptured) return;

            Point point = MapToRestrictedImageSpaceCoords(e.GetPosition(viewBox));
            PanAndZoomViewer zoomAndPanControl = this.CommandTarget as PanAndZoomViewer;

            if (zoomAndPanControl != null)
            {
                zoomAndPanControl.ScrollToPointOfInterest(point, true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Button up ends the drag by releasing the capture, which stops the move handler from
        /// panning; the target is not scrolled again here.
        /// </summary>
        private void OnViewBoxMouseLeftButtonUpOrMove(object sender, MouseButtonEventArgs e)
        {
            this.viewBox.ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// Capturing the mouse lets the drag continue when the pointer leaves the view box, with
        /// outside positions clamped by MapToRestrictedImageSpaceCoords; the click itself already
        /// scrolls the target, so a single click re-centers the view.
        /// </summary>
        private void OnViewBoxMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            viewBox.CaptureMouse();

            Point point = MapToRestrictedImageSpaceCoords(e.GetPosition(viewBox));
            PanAndZoomViewer zoomAndPanControl = CommandTarget as PanAndZoomViewer;
            if (zoomAndPanControl != null)
            {
                zoomAndPanControl.ScrollToPointOfInterest(point, true);
            }
            e.Handled = true;
        }

        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Element the navigator drives; only a PanAndZoomViewer is acted on, and with any other
        /// value the input handlers do nothing.
        /// </summary>
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        private static void OnCommandTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorControl)d).OnCommandTargetChanged((IInputElement)e.OldValue, (IInputElement)e.NewValue);
        }

        /// <summary>
        /// Binds the target's viewport size, offsets, zoom and image size into this control; these
        /// properties are registered with plain PropertyMetadata, so the bindings default to one
        /// way and the navigator only reads them, acting on the target through method calls. The
        /// image size comes from CurrentImageWidth and CurrentImageHeight through
        /// DoubleToIntConverter. A value that is not a PanAndZoomViewer returns early, leaving any
        /// earlier bindings in place.
        /// </summary>
        private void OnCommandTargetChanged(IInputElement oldTarget, IInputElement newTarget)
        {
            PanAndZoomViewer zoomAndPanControl = newTarget as PanAndZoomViewer;

            if (zoomAndPanControl == null) return;

            // establish data bindings 
            this.SetBinding(ViewportWidthProperty, new Binding("ViewportWidth") { Source = zoomAndPanControl });
            this.SetBinding(ViewportHeightProperty, new Binding("ViewportHeight") { Source = zoomAndPanControl });
            this.SetBinding(HorizontalOffsetProperty, new Binding("HorizontalOffset") { Source = zoomAndPanControl });
            this.SetBinding(VerticalOffsetProperty, new Binding("VerticalOffset") { Source = zoomAndPanControl });
            this.SetBinding(ZoomFactorProperty, new Binding("ZoomFactor") { Source = zoomAndPanControl });
            this.SetBinding(ImageWidthProperty, new Binding("CurrentImageWidth") { Source = zoomAndPanControl, Converter = new DoubleToIntConverter() });
            this.SetBinding(ImageHeightProperty, new Binding("CurrentImageHeight") { Source = zoomAndPanControl, Converter = new DoubleToIntConverter() });
        }

        /// <summary>
        /// Visible part of the image in view box coordinates, written by UpdateViewport and
        /// compared with the view box size in ChangeVisualState.
        /// </summary>
        public Rect Viewport
        {
            get { return (Rect)GetValue(ViewportProperty); }
            set { SetValue(ViewportProperty, value); }
        }

        private static void OnViewportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorControl)d).OnViewportChanged((Rect)e.OldValue, (Rect)e.NewValue);
        }

        private void OnViewportChanged(Rect oldRect, Rect newRect)
        {
            return;
        }

        /// <summary>
        /// Recomputes Viewport and DarkGeometry only when the view box, image, viewport and zoom
        /// all have positive sizes; otherwise both keep their last values. The viewport center in
        /// image pixels is (offset + half the viewport) / ZoomFactor, so HorizontalOffset 300,
        /// ViewportWidth 400 and zoom 2 give x = 250. The visual state is refreshed in every case.
        /// </summary>
        public void UpdateViewport()
        {
            if (viewBox != null && viewBox.ActualWidth > 0 && viewBox.ActualHeight > 0
             && ImageWidth > 0 && ImageHeight > 0
             && ViewportWidth > 0 && ViewportHeight > 0 && ZoomFactor > 0)
            {
                // assign to the viewport
                Viewport = ClampRectInImageBoundary(
                    new Size(ImageWidth, ImageHeight),
                    new Size(ViewportWidth, ViewportHeight),
                    this.viewBox.RenderSize,
                    new Point((HorizontalOffset + ViewportWidth * 0.5) / ZoomFactor, (VerticalOffset + ViewportHeight * 0.5) / ZoomFactor),
                    ZoomFactor,
                    // Accounting for how rotation affects the calculations that
                    // we do for this
                    0,
                    true);
            }

            ChangeVisualState(true);
        }

        /// <summary>
        /// Shows the zoom bar when the Viewport differs in width or height from the view box (by
        /// AlmostEquals), which means only part of the image is visible. It hides the bar when the
        /// viewport covers the whole box or the sizes are not yet all positive.
        /// </summary>
        private void ChangeVisualState(bool useTransitions)
        {
            // Determine if zooming is enabled
            bool isScaled = false;
            if (viewBox != null && viewBox.ActualWidth > 0 && viewBox.ActualHeight > 0
             && ImageWidth > 0 && ImageHeight > 0
             && ViewportWidth > 0 && ViewportHeight > 0 && ZoomFactor > 0)
            {
                isScaled = !this.Viewport.Width.AlmostEquals(viewBox.ActualWidth)
                            || !this.Viewport.Height.AlmostEquals(viewBox.ActualHeight);
            }

            // Go the the needed visual state
            VisualStateManager.GoToState(this, isScaled ? "ShowZoomBar" : "HideZoomBar", useTransitions);
        }

        #region Layout updating logic

        /// <summary>
        /// A change to the control's own size recomputes the viewport; view box size changes are
        /// caught separately in OnViewBoxLayoutUpdated.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // update the viewport
            UpdateViewport();
        }

        /// <summary>
        /// LayoutUpdated is raised after layout passes that need not involve the view box, so the
        /// work is limited to passes where its size actually changed.
        /// </summary>
        void OnViewBoxLayoutUpdated(object sender, EventArgs e)
        {
            if (oldRenderSize == viewBox.RenderSize)
                return;

            UpdateViewport();
            oldRenderSize = viewBox.RenderSize;
        }

        // prevent the element from moving out of the displayed region
        private Rect ClampRectInImageBoundary(Size sourceSize, Size destinationSize, Size sizeInViewSpace, 
                                              Point currentPositionInImageSpace, double zoomFactor, int rotation, bool flipped)
        {
            // Builds the viewport rectangle in view box coordinates: its size is the viewport's
            // share of the image, scaled to the view box and divided by the zoom, and it is
            // centered on the given image position scaled the same way. Example: image 1000x500,
            // view box 200x100, viewport 400x200, zoom 2 and center (250, 125) give a 40x20
            // rectangle centered at (50, 25), that is (30, 15, 40, 20).
            Size sourceSizeCopy = new Size(sourceSize.Width, sourceSize.Height);
            Size sizeInViewSpaceCopy = new Size(sizeInViewSpace.Width, sizeInViewSpace.Height);

            // apply the rotation
            if (rotation % 180 != 0)
            {
                // For rotations that are not a multiple of 180 degrees, such as 90 or 270, the
                // axes swap, so the sizes and the center point are transposed.
                sourceSizeCopy = new Size(sourceSize.Height, sourceSize.Width);
                sizeInViewSpaceCopy = new Size(sizeInViewSpace.Height, sizeInViewSpace.Width);
                currentPositionInImageSpace = new Point(currentPositionInImageSpace.Y, currentPositionInImageSpace.X);
            }

            double viewBoxToImageFactorWidth = destinationSize.Width / sourceSizeCopy.Width * sizeInViewSpaceCopy.Width; // real displayed size
            double viewBoxToImageFactorHeight = destinationSize.Height / sourceSizeCopy.Height * sizeInViewSpaceCopy.Height;

            double viewportWidthInViewSpace = viewBoxToImageFactorWidth / zoomFactor;
            double viewportHeightInViewSpace = viewBoxToImageFactorHeight / zoomFactor;

            double newXOffset = currentPositionInImageSpace.X / sourceSizeCopy.Width * sizeInViewSpaceCopy.Width;
            double newYOffset = currentPositionInImageSpace.Y / sourceSizeCopy.Height * sizeInViewSpaceCopy.Height;

            // new offset
            Rect clampedRect = new Rect(new Point(newXOffset - viewportWidthInViewSpace / 2, 
                                                  newYOffset - viewportHeightInViewSpace / 2),
                                        new Size(viewportWidthInViewSpace, viewportHeightInViewSpace));

            // restrict the rectangle to the image boundary
            clampedRect.Intersect(new Rect(0, 0, sizeInViewSpaceCopy.Width, sizeInViewSpaceCopy.Height));

            // create a dark geometry
            var darkGeometry = new GeometryGroup();
            // Intersect keeps only the part of the rectangle inside the view box, or Rect.Empty if
            // there is no overlap. The group uses the default EvenOdd fill rule, so the area
            // covered by both rectangles, the visible viewport, stays unfilled and a fill of the
            // group covers only the frame around it.
            darkGeometry.Children.Add(new RectangleGeometry(new Rect(0, 0, sizeInViewSpaceCopy.Width, sizeInViewSpaceCopy.Height)));
            darkGeometry.Children.Add(new RectangleGeometry(clampedRect));
            // DarkGeometry is replaced on every call, so anything bound to it redraws with each
            // viewport update.
            this.DarkGeometry = darkGeometry;

            return clampedRect;
        }

        #endregion

        /// <summary>
        /// Frame shape around the viewport, set by ClampRectInImageBoundary.
        /// </summary>
        public Geometry DarkGeometry
        {
            get { return (Geometry)GetValue(DarkGeometryProperty); }
            set { SetValue(DarkGeometryProperty, value); }
        }

        #endregion

        #region Exposed Dependency Properties

        // ImageWidth property
        public int ImageWidth
        {
            get { return (int)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        // ImageWidth property - event handler
        static void OnImageWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorControl)d).OnImageWidthChanged((int)e.OldValue, (int)e.NewValue);
        }

        // ImageWidth property
        void OnImageWidthChanged(int oldValue, int newValue)
        {
            // Each bound input in this region reacts the same way: any change triggers a full
            // UpdateViewport.
            UpdateViewport();
        }

        // ImageHeight property
        public int ImageHeight
        {
            get { return (int)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        // ImageHeight property - event handler
        static void OnImageHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorControl)d).OnImageHeightChanged((int)e.OldValue, (int)e.NewValue);
        }

        // ImageHeight property
        void OnImageHeightChanged(int oldValue, int newValue)
        {
            UpdateViewport();
        }

        // ViewportWidth property
        public int ViewportWidth
        {
            get { return (int)GetValue(ViewportWidthProperty); }
            set { SetValue(ViewportWidthProperty, value); }
        }

        // ViewportWidth property - event handler
        static void OnViewportWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorControl)d).OnViewportWidthChanged((int)e.OldValue, (int)e.NewValue);
        }

        // ViewportWidth property
        void OnViewportWidthChanged(int oldValue, int newValue)
        {
            UpdateViewport();
        }

        // ViewportHeight property
        public int ViewportHeight
        {
            get { return (int)GetValue(ViewportHeightProperty); }
            set { SetValue(ViewportHeightProperty, value); }
        }

        // ViewportHeight property - event handler
        static void OnViewportHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorControl)d).OnViewportHeightChanged((int)e.OldValue, (int)e.NewValue);
        }

        // ViewportHeight property
        void OnViewportHeightChanged(int oldValue, int newValue)
        {
            UpdateViewport();
        }

        // ZoomFactor property
        public double ZoomFactor
        {
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        // ZoomFactor property - event handler
        static void OnZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorControl)d).OnZoomFactorChanged((double)e.OldValue, (double)e.NewValue);
        }

        // ZoomFactor property
        void OnZoomFactorChanged(double oldValue, double newValue)
        {
            // The flag brackets the slider update so OnRangeControlValueChanged ignores it;
            // without it, a zoom coming from the target would be issued back to it as a
            // ZoomAroundViewCenter call. The slider holds the square root, so a zoom of 0.25 puts
            // it at 0.5.
            this.internalZoomFactorUpdate = true;

            if (rangeControl != null)
            {
                rangeControl.Value = Math.Sqrt(newValue);
            }

            this.internalZoomFactorUpdate = false;
            UpdateViewport();
        }

        // HorizontalOffset property: insetting x
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        // HorizontalOffset property - event handler
        static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorControl)d).OnHorizontalOffsetChanged((double)e.OldValue, (double)e.NewValue);
        }

        // HorizontalOffset property
        void OnHorizontalOffsetChanged(double oldValue, double newValue)
        {
            // Scrolling the target moves the viewport rectangle across the view box.
            UpdateViewport();
        }

        // VerticalOffset property: insetting y
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        // VerticalOffset property - event handler
        static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorControl)d).OnVerticalOffsetChanged((double)e.OldValue, (double)e.NewValue);
        }

        // VerticalOffset property
        void OnVerticalOffsetChanged(double oldValue, double newValue)
        {
            UpdateViewport();
        }
        #endregion
    }
}
