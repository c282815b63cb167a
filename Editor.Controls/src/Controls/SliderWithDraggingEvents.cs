/*
 * Extends Slider so that thumb drag start, delta and completion, plus a thumb double-click, are
 * raised as public events. The overridden OnThumbDrag methods raise these events before calling
 * the base. The constructor subscribes the control's own handlers first, so IsDragging and the
 * brush adorner are updated before outside subscribers run. With HasBrushAdorner set, a drag shows
 * a BrushSizeAdorner in the main window's adorner layer, sized from ScaledBrushSize, and removes
 * it when the drag completes. Double-clicking the thumb restores DefaultValue, and HasThumb tracks
 * whether the range is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls
{
    /// <summary>
    /// A drop-in replacement for the Slider that exposes thumb dragging events.
    /// </summary>
    public class SliderWithDraggingEvents : Slider
    {
        /// <summary>
        /// Nullable, with null as the default, so a double-click resets the value only when a
        /// default has been assigned.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register(
        name: nameof(DefaultValue),
        propertyType: typeof(double?),
        ownerType: typeof(SliderWithDraggingEvents),
        typeMetadata: new PropertyMetadata(null, static (d, k) => ((SliderWithDraggingEvents)d).OnDefaultValueChanged((double?)k.OldValue, (double?)k.NewValue))
        );

        public static readonly DependencyProperty ScaledBrushSizeProperty = DependencyProperty.Register(
          name: nameof(ScaledBrushSize),
          propertyType: typeof(double),
          ownerType: typeof(SliderWithDraggingEvents),
          typeMetadata: new PropertyMetadata(0.0, static (d, k) => ((SliderWithDraggingEvents)d).OnScaledBrushSizeChanged((double)k.OldValue, (double)k.NewValue))
          );

        public static readonly DependencyProperty HasBrushAdornerProperty = DependencyProperty.Register(
        name: nameof(HasBrushAdorner),
        propertyType: typeof(bool),
        ownerType: typeof(SliderWithDraggingEvents),
        typeMetadata: new PropertyMetadata(false)
        );

        public static readonly DependencyProperty IsDraggingProperty = DependencyProperty.Register(
        name: nameof(IsDragging),
        propertyType: typeof(bool),
        ownerType: typeof(SliderWithDraggingEvents),
        typeMetadata: new PropertyMetadata(false, static (d, k) => ((SliderWithDraggingEvents)d).OnIsDraggingChanged((bool)k.OldValue, (bool)k.NewValue))
        );

        /// <summary>
        /// Created on each drag start when HasBrushAdorner is true; the completion handler removes
        /// it from the same adorner layer.
        /// </summary>
        private BrushSizeAdorner brushSizeAdorner;

        public SliderWithDraggingEvents()
        {
            // Makes a click on the track jump the thumb straight to that point instead of paging
            // toward it.
            this.IsMoveToPointEnabled = true;
            ThumbDragStarted += OnThumbDragStarted;
            ThumbDragCompleted += OnThumbDragCompleted;
            ThumbDragDelta += OnThumbDragDelta;
            ThumbDoubleClick += OnThumbDoubleClick;
        }

        public event ThumbDragStartedHandler ThumbDragStarted;

        public event ThumbDragCompletedHandler ThumbDragCompleted;

        public event ThumbDragDeltaHandler ThumbDragDelta;

        public event EventHandler ThumbDoubleClick;

        public delegate void ThumbDragCompletedHandler(object sender, DragCompletedEventArgs e);

        public delegate void ThumbDragDeltaHandler(object sender, DragDeltaEventArgs e);

        public delegate void ThumbDragStartedHandler(object sender, DragStartedEventArgs e);
        public double? DefaultValue
        {
            get => (double?)GetValue(DefaultValueProperty);
            set => SetValue(DefaultValueProperty, value);
        }
        protected virtual void OnDefaultValueChanged(double? oldValue, double? newValue)
        {
        }
        public double ScaledBrushSize
        {
            get => (double)GetValue(ScaledBrushSizeProperty);
            set => SetValue(ScaledBrushSizeProperty, value);
        }
        protected virtual void OnScaledBrushSizeChanged(double oldValue, double newValue)
        {
        }
        public bool HasBrushAdorner
        {
            get => (bool)GetValue(HasBrushAdornerProperty);
            set => SetValue(HasBrushAdornerProperty, value);
        }
        private void OnThumbDoubleClick(object sender, EventArgs e)
        {
            // When no DefaultValue is set, the double-click does nothing.
            if (GetValue(DefaultValueProperty) == DependencyProperty.UnsetValue || !DefaultValue.HasValue)
                return;

            Value = DefaultValue.Value;
        }
        private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            IsDragging = false;
            if (brushSizeAdorner == null)
                return;
            // Finds the first AdornerDecorator in the main window and uses its child's adorner
            // layer. The drag-start handler uses the same lookup, so the adorner is removed from
            // the layer it was added to.
            var mainWindow = GetDescendantByType(System.Windows.Application.Current.MainWindow, typeof(AdornerDecorator)) as AdornerDecorator;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(mainWindow.Child);
            layer.Remove(brushSizeAdorner);
        }

        /// <summary>
        /// Searches depth-first, parent before children, and returns the first element whose type
        /// is the given type or derives from it. Returns null when nothing matches or the element
        /// is null. For example, for Window, Border and AdornerDecorator it returns the
        /// AdornerDecorator.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }
            if (element.GetType() == type || element.GetType().IsSubclassOf(type))
            {
                return element;
            }
            Visual foundElement = null;
            if (element is FrameworkElement frameworkElement)
            {
                // Forces the template to be applied, so templated children exist before they are
                // counted below.
                frameworkElement.ApplyTemplate();
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }
            return foundElement;
        }
        private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            IsDragging = true;

            if (!HasBrushAdorner) return;

            // Starts at the current ScaledBrushSize; OnThumbDragDelta keeps it updated during the
            // drag.
            brushSizeAdorner = new BrushSizeAdorner(this); brushSizeAdorner.BrushSize = ScaledBrushSize;

            var mainWindow = GetDescendantByType(System.Windows.Application.Current.MainWindow, typeof(AdornerDecorator)) as AdornerDecorator;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(mainWindow.Child);
            layer.Add(brushSizeAdorner);
        }
        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Ignores deltas outside a drag, and drags that were started without an adorner.
            if (!IsDragging)
                return;
            if (brushSizeAdorner == null)
                return;
            brushSizeAdorner.BrushSize = ScaledBrushSize;
        }
        public bool IsDragging
        {
            get => (bool)GetValue(IsDraggingProperty);
            set => SetValue(IsDraggingProperty, value);
        }
        protected virtual void OnIsDraggingChanged(bool oldValue, bool newValue)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the previous template's thumb before looking up the new one, so
            // re-templating neither leaves handlers on the old thumb nor subscribes twice.
            if (thumb != null)
            {
                thumb.MouseDoubleClick -= OnThumb_MouseDoubleClick;
                thumb.MouseEnter -= OnThumb_MouseEnter;
            }

            thumb = (GetTemplateChild("PART_Track") as Track)?.Thumb;

            if (thumb != null)
            {
                thumb.MouseDoubleClick += OnThumb_MouseDoubleClick;
                thumb.MouseEnter += OnThumb_MouseEnter;
            }
        }

        // This method is to resolve drag: pass information to the thumb, so it can initiate the drag
        private void OnThumb_MouseEnter(object sender, MouseEventArgs e)
        {
            // Acts only when the left button is already down and nothing holds mouse capture. This
            // is the case when a press started on the track and then moved onto the thumb. During
            // a drag the thumb holds capture, so no second press is sent.
            if (e.LeftButton != MouseButtonState.Pressed || e.MouseDevice.Captured != null)
                return;

            // Issue a left-button-down
            MouseButtonEventArgs newEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
            newEvent.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
            (sender as Thumb).RaiseEvent(newEvent);
        }
        private Thumb thumb;

        private void OnThumb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ThumbDoubleClick?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Raises the public event before the base Slider handling of the delta.
        /// </summary>
        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            ThumbDragDelta?.Invoke(this, e);
            base.OnThumbDragDelta(e);
        }
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            ThumbDragStarted?.Invoke(this, e);
            base.OnThumbDragStarted(e);
        }
        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            ThumbDragCompleted?.Invoke(this, e);
            base.OnThumbDragCompleted(e);
        }
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            // A zero-length range has no thumb; for example, Minimum 5 and Maximum 5 give false,
            // and Maximum 10 gives true again.
            HasThumb = Maximum != Minimum;
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            HasThumb = Maximum != Minimum;
        }

        public bool HasThumb
        {
            get => (bool)GetValue(HasThumbProperty);
            set => SetValue(HasThumbProperty, value);
        }

        /// <summary>
        /// Defaults to true and is recomputed only when Minimum or Maximum changes.
        /// </summary>
        public static readonly DependencyProperty HasThumbProperty = DependencyProperty.Register(
            name: nameof(HasThumb),
            propertyType: typeof(bool),
            ownerType: typeof(SliderWithDraggingEvents),
            typeMetadata: new PropertyMetadata(true)
            );
    }
}
