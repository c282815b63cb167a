/*
 * Provides a horizontal slider with any number of thumbs, built as a ListBox whose item containers
 * are MultiSliderThumb objects. Each thumb's Value is bound two-way to the item property named by
 * ValueMemberPath. Pressing a thumb selects it and captures the mouse, and pressing the track
 * raises Click with the value under the pointer. While the mouse is captured, moves drag the
 * selected thumb and raise ValueChanged. Dragging well below the control raises DragOff, and
 * coming back raises DragOn. Releasing the button ends the capture. CheckPosition does all of the
 * mapping from position to value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Calretec.Controls;

public class MultiSlider : ListBox
{
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof (Minimum), typeof (double), typeof (MultiSlider), new PropertyMetadata(0.0));
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof (Maximum), typeof (double), typeof (MultiSlider), new PropertyMetadata(1.0));
    public static readonly DependencyProperty MinimumItemCountProperty = DependencyProperty.Register(nameof (MinimumItemCount), typeof (int), typeof (MultiSlider), new PropertyMetadata(2));
    public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register(nameof (ValueMemberPath), typeof (string), typeof (MultiSlider), new PropertyMetadata((object) null));
    /// <summary>
    /// True only between a press that this control captured and the matching release; OnMouseMove
    /// acts only while it is set.
    /// </summary>
    private bool isInternalMouseCapture;
    /// <summary>
    /// Set after DragOff and cleared when the pointer returns, so each excursion below the control
    /// raises one DragOff and one DragOn.
    /// </summary>
    private bool dragOffEventRaised;
    /// <summary>
    /// The last pointer position; moves to the same point are skipped.
    /// </summary>
    private Point previousPoint;
    private EventHandler dragOffEventHandler;
    private EventHandler dragOnEventHandler;
    private ClickEventHandler clickEventHandler;
    private EventHandler valueChangedHandler;

    static MultiSlider()
    {
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (MultiSlider), new FrameworkPropertyMetadata(typeof (MultiSlider)));
    }

    public MultiSlider()
    {
    }

    /// <summary>
    /// Like the other three events, it uses a CompareExchange retry loop so concurrent add and
    /// remove calls never lose a handler.
    /// </summary>
    public event EventHandler DragOff
    {
        add
        {
            EventHandler prior = this.dragOffEventHandler;
            EventHandler curr;
            do
            {
                curr = prior;
                EventHandler updated = (EventHandler) System.Delegate.Combine(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dragOffEventHandler, updated, curr);
            }
            while (prior != curr);
        }
        remove
        {
            EventHandler prior = this.dragOffEventHandler;
            EventHandler curr;
            do
            {
                curr = prior;
                EventHandler updated = (EventHandler) System.Delegate.Remove(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dragOffEventHandler, updated, curr);
            }
            while (prior != curr);
        }
    }

    public event EventHandler DragOn
    {
        add
        {
            EventHandler prior = this.dragOnEventHandler;
            EventHandler curr;
            do
            {
                curr = prior;
                EventHandler updated = (EventHandler) System.Delegate.Combine(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dragOnEventHandler, updated, curr);
            }
            while (prior != curr);
        }
        remove
        {
            EventHandler prior = this.dragOnEventHandler;
            EventHandler curr;
            do
            {
                curr = prior;
                EventHandler updated = (EventHandler) System.Delegate.Remove(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dragOnEventHandler, updated, curr);
            }
            while (prior != curr);
        }
    }

    public event ClickEventHandler Click
    {
        add
        {
            ClickEventHandler prior = this.clickEventHandler;
            ClickEventHandler curr;
            do
            {
                curr = prior;
                ClickEventHandler updated = (ClickEventHandler) System.Delegate.Combine(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<ClickEventHandler>(ref this.clickEventHandler, updated, curr);
            }
            while (prior != curr);
        }
        remove
        {
            ClickEventHandler prior = this.clickEventHandler;
            ClickEventHandler curr;
            do
            {
                curr = prior;
                ClickEventHandler updated = (ClickEventHandler) System.Delegate.Remove(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<ClickEventHandler>(ref this.clickEventHandler, updated, curr);
            }
            while (prior != curr);
        }
    }

    public event EventHandler ValueChanged
    {
        add
        {
            EventHandler prior = this.valueChangedHandler;
            EventHandler curr;
            do
            {
                curr = prior;
                EventHandler updated = (EventHandler) System.Delegate.Combine(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.valueChangedHandler, updated, curr);
            }
            while (prior != curr);
        }
        remove
        {
            EventHandler prior = this.valueChangedHandler;
            EventHandler curr;
            do
            {
                curr = prior;
                EventHandler updated = (EventHandler) System.Delegate.Remove(curr, value);
                prior = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.valueChangedHandler, updated, curr);
            }
            while (prior != curr);
        }
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
    }

    /// <summary>
    /// Items that already are thumbs are shown directly, without wrapping them.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride(object item) => item is MultiSliderThumb;

    protected override DependencyObject GetContainerForItemOverride()
    {
        return new MultiSliderThumb();
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        if (!(element is MultiSliderThumb thumb))
            return;
        if (string.IsNullOrEmpty(nameof (ValueMemberPath)))
            throw new InvalidOperationException("MultiSliderは初期化時にValueMemberPathが必ず設定されていなければなりません。");
        // Two-way, so dragging a thumb writes the new value back to the data item's property.
        thumb.SetBinding(MultiSliderThumb.ValueProperty, new Binding(this.ValueMemberPath)
        {
            Source = item,
            Mode = BindingMode.TwoWay
        });
        // The thumb's own mouse-down override does nothing, so selection and capture happen in the
        // slider's handler.
        thumb.MouseLeftButtonDown += new MouseButtonEventHandler(this.OnThumbMouseLeftButtonDown);
    }

    /// <summary>
    /// Marking the event handled keeps the press from reaching the slider's OnMouseLeftButtonDown,
    /// so pressing a thumb selects it without raising Click.
    /// </summary>
    private void OnThumbMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        MultiSliderThumb multiSliderThumb = (MultiSliderThumb) sender;
        multiSliderThumb.Focus();
        this.previousPoint = e.GetPosition(this);
        this.dragOffEventRaised = false;
        this.SelectedIndex = this.ItemContainerGenerator.IndexFromContainer(multiSliderThumb);
        this.isInternalMouseCapture = true;
        this.CaptureMouse();
        e.Handled = true;
    }

    /// <summary>
    /// A press within 2 px of the bounds raises Click and starts a capture; a press outside that
    /// margin only reaches the base ListBox handling.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        this.previousPoint = e.GetPosition(this);
        if (this.CheckPosition(this.previousPoint, true))
        {
            this.isInternalMouseCapture = true;
            this.dragOffEventRaised = false;
            this.CaptureMouse();
            e.Handled = true;
        }
        base.OnMouseLeftButtonDown(e);
    }

    /// <summary>
    /// While captured, each new position is passed to CheckPosition in drag mode.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (this.isInternalMouseCapture)
        {
            Point position = e.GetPosition(this);
            if (position != this.previousPoint)
            {
                this.previousPoint = position;
                this.CheckPosition(position, false);
            }
        }
        base.OnMouseMove(e);
    }

    /// <summary>
    /// Only a release that ends this control's own capture is marked handled.
    /// </summary>
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        if (this.isInternalMouseCapture)
        {
            this.isInternalMouseCapture = false;
            this.ReleaseMouseCapture();
            e.Handled = true;
        }
        base.OnMouseLeftButtonUp(e);
    }

    /// <summary>
    /// In click mode a point more than 2 px outside the control returns false and does nothing. In
    /// drag mode a point more than 16 px below the control raises DragOff once, but only if
    /// Items.Count exceeds MinimumItemCount. While off, the thumb is left where it is. When the
    /// count is at the minimum, the thumb keeps following the pointer.
    /// </summary>
    private bool CheckPosition(Point point, bool raiseClick)
    {
        if (raiseClick)
        {
            if (point.X < -2.0 || point.X > this.ActualWidth + 2.0 || point.Y < -2.0 || point.Y > this.ActualHeight + 2.0)
                return false;
        }
        else if (point.Y > this.ActualHeight + 16.0)
        {
            if (!this.dragOffEventRaised && this.Items.Count > this.MinimumItemCount)
            {
                this.OnDragOffEvent();
                this.dragOffEventRaised = true;
            }
            if (this.dragOffEventRaised)
                return true;
        }
        double minimum = this.Minimum;
        double maximum = this.Maximum;
        // X is mapped linearly across ActualWidth and clamped. With width 200, Minimum 0 and
        // Maximum 1, X 50 gives 0.25, and X -10 gives -0.05, which is clamped to 0.
        double a = point.X / this.ActualWidth;
        double clampedValue = Math.Min(maximum, Math.Max(minimum, minimum + a * (maximum - minimum)));
        // Rounding to three decimals, e.g. 0.123456 becomes 0.123, makes small moves that round to
        // the same value change nothing.
        double roundedValue = Math.Round(clampedValue, 3);
        if (raiseClick)
            this.OnClickEvent(roundedValue);
        else if (this.dragOffEventRaised)
        {
            // Reached in drag mode once the pointer is back within 16 px after a DragOff.
            this.OnDragOnEvent();
            this.dragOffEventRaised = false;
        }
        // Only drags move the selected thumb. ValueChanged fires only when the rounded value
        // differs, and nothing happens when no item is selected.
        if (!raiseClick && this.ItemContainerGenerator.ContainerFromItem(this.SelectedItem) is MultiSliderThumb multiSliderThumb && multiSliderThumb.Value != roundedValue)
        {
            multiSliderThumb.Value = roundedValue;
            if (this.valueChangedHandler != null)
                this.valueChangedHandler(this, EventArgs.Empty);
        }
        return true;
    }

    private void OnDragOffEvent()
    {
        if (this.dragOffEventHandler == null)
            return;
        this.dragOffEventHandler(this, EventArgs.Empty);
    }

    private void OnDragOnEvent()
    {
        if (this.dragOnEventHandler == null)
            return;
        this.dragOnEventHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Click carries the rounded, clamped value under the pointer, not a thumb's value.
    /// </summary>
    private void OnClickEvent(double value)
    {
        if (this.clickEventHandler == null)
            return;
        this.clickEventHandler(this, new ClickEventArgs(value));
    }

    /// <summary>
    /// Defaults to 0. Together with Maximum it sets the value range that is spread across
    /// ActualWidth.
    /// </summary>
    public double Minimum
    {
        get => (double) this.GetValue(MultiSlider.MinimumProperty);
        set => this.SetValue(MultiSlider.MinimumProperty, value);
    }

    public double Maximum
    {
        get => (double) this.GetValue(MultiSlider.MaximumProperty);
        set => this.SetValue(MultiSlider.MaximumProperty, value);
    }

    /// <summary>
    /// DragOff is offered only while the item count is above this value; with the default of 2, a
    /// third thumb is needed before one can be dragged off.
    /// </summary>
    public int MinimumItemCount
    {
        get => (int) this.GetValue(MultiSlider.MinimumItemCountProperty);
        set => this.SetValue(MultiSlider.MinimumItemCountProperty, value);
    }

    /// <summary>
    /// Must name the item property each thumb binds to; containers are prepared with this path.
    /// </summary>
    public string ValueMemberPath
    {
        get => (string) this.GetValue(MultiSlider.ValueMemberPathProperty);
        set => this.SetValue(MultiSlider.ValueMemberPathProperty, value);
    }
}
