/*
 * Lays out a horizontal range slider with a thumb at each end of a selected span and a thumb for
 * the span itself. ArrangeComponents turns Minimum, Maximum, MinValue and MaxValue into five pixel
 * widths. ArrangeOverride places them left to right as header, min thumb, range thumb, max thumb
 * and footer, and caches each thumb's center and the value per pixel. ValueFromPoint reads those
 * cached numbers to turn a pointer position into a value, so it depends on an arrange pass having
 * run. Header, footer and thumbs are hosted as visual children through a small packed array.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class DoubleTrack : FrameworkElement
    {
        /// <summary>
        /// Only the horizontal offset counts here; it is scaled by the value per pixel cached in
        /// the last arrange, so before any arrange the result is NaN.
        /// </summary>
        public virtual double ValueFromDistance(double horizontal, double vertical)
        {
            return horizontal * _valuePerPixel;
        }

    /// <summary>
    /// Adds the pointer's offset from the thumb's cached center to the thumb's current value and
    /// clamps the sum to Minimum..Maximum. Example: MinValue 0.2, min thumb centered at 41 px,
    /// 1/180 value per pixel, pointer at X 59 gives 0.2 + 18/180 = 0.3. The vertical offset is
    /// taken from mid-height. thumbIndex must be 0 or 2.
    /// </summary>
    public virtual double ValueFromPoint(int thumbIndex, Point pt)
        {
            return Math.Max(Minimum,
                Math.Min(Maximum, this.GetMarkerValue(thumbIndex) +
                                 this.ValueFromDistance(
                                     pt.X - this.GetMarkerPosition(thumbIndex),
                                     pt.Y - this.RenderSize.Height * 0.5)));
        }
        /// <summary>
        /// Every range property affects arrange, so a change reruns ArrangeOverride and refreshes
        /// the cached offsets and scale.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(DoubleTrack), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));
    public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(DoubleTrack), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange));
    /// <summary>
    /// MinValue and MaxValue bind two-way by default, so a binding such as the ones made in
    /// OnApplyTemplate writes changes back to its source.
    /// </summary>
    public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(DoubleTrack), new FrameworkPropertyMetadata(0.2, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(DoubleTrack), new FrameworkPropertyMetadata(0.4, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    /// <summary>
    /// NaN is the default and passes validation; a negative value fails IsValidAllowingNaN, which
    /// makes WPF throw on the set.
    /// </summary>
    public static readonly DependencyProperty ViewportSizeProperty =
            DependencyProperty.Register(nameof(ViewportSize), typeof(double), typeof(DoubleTrack), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsArrange), IsValidAllowingNaN);
    static DoubleTrack()
        {
            // Hooks IsEnabled changes for this type so OnThumbsEnabled runs whenever the track is
            // enabled or disabled.
            IsEnabledProperty.OverrideMetadata(typeof(DoubleTrack), new UIPropertyMetadata(OnThumbsEnabled));
        }

    /// <summary>
    /// Layout caches written during arrange; they stay NaN until the first arrange pass.
    /// </summary>
    double _valuePerPixel = double.NaN;
        double _minValueOffset = double.NaN;
        double _maxValueOffset = double.NaN;
        double _centerValueOffset = double.NaN;
    public double Minimum
        {
            get => (double)this.GetValue(MinimumProperty);
            set => this.SetValue(MinimumProperty, value);
        }
        public double Maximum
        {
            get => (double)this.GetValue(MaximumProperty);
            set => this.SetValue(MaximumProperty, value);
        }
        public double MinValue
        {
            get => (double)this.GetValue(MinValueProperty);
            set => this.SetValue(MinValueProperty, value);
        }

    public double MaxValue
        {
            get => (double)this.GetValue(MaxValueProperty);
            set => this.SetValue(MaxValueProperty, value);
        }
        public double ViewportSize
        {
            get => (double)this.GetValue(ViewportSizeProperty);
            set => this.SetValue(ViewportSizeProperty, value);
        }

    static bool IsValidAllowingNaN(object o)
        {
            double value = (double)o;
            return (value >= 0) || double.IsNaN(value);
        }
    FrameworkElement _header;
        FrameworkElement _footer;

    public FrameworkElement Header
        {
            get { return this._header; }
            set
            {
                // The old element is passed so SetVisualChildren can take it out of the visual
                // tree and the array before the new one is added.
                this.SetVisualChildren(this._header, value);
                this._header = value;
            }
        }
    public FrameworkElement Footer
        {
            get { return this._footer; }
            set
            {
                this.SetVisualChildren(this._footer, value);
                this._footer = value;
            }
        }
        Thumb _minValueThumb;
        Thumb _rangeThumb;
        Thumb _maxValueThumb;
    public Thumb MinValueThumb
        {
            get { return this._minValueThumb; }
            set
            {
                this.SetVisualChildren(this._minValueThumb, value);
                this._minValueThumb = value;
            }
        }
        public Thumb RangeThumb
    {
            get { return this._rangeThumb; }
            set
            {
                this.SetVisualChildren(this._rangeThumb, value);
                this._rangeThumb = value;
            }
        }
        public Thumb MaxValueThumb
        {
            get { return this._maxValueThumb; }
            set
            {
                this.SetVisualChildren(this._maxValueThumb, value);
                this._maxValueThumb = value;
            }
        }

    /// <summary>
    /// Holds the hosted elements packed at the front with nulls after them, which lets
    /// VisualChildrenCount count non-null entries and GetVisualChild index directly.
    /// </summary>
    Visual[] _children;
    protected override int VisualChildrenCount
    {
        get
        {
            if (this._children == null) return 0;
                return this._children.Count(v => v != null);
        }
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException for an empty slot or before any child was set; an index
    /// of 9 or more fails on the array access itself.
    /// </summary>
    protected override Visual GetVisualChild(int index)
        {
            if (this._children == null || this._children[index] == null)
            {
                throw new ArgumentOutOfRangeException(nameof(index), index, $"VisualCollection sollection contains no such element.");
            }
            return this._children[index];
        }

    /// <summary>
    /// Pixel x-coordinates of the centers of the min, range and max thumbs, set during
    /// ArrangeOverride.
    /// </summary>
    double targetMinValueOffset
        {
            get => this._minValueOffset;
            set => this._minValueOffset = value;
        }
        double targetMaxValueOffset
        {
            get => this._maxValueOffset;
            set => this._maxValueOffset = value;
        }
    double targetCenterOffset
        {
            get => this._centerValueOffset;
            set => this._centerValueOffset = value;
        }

        double ValuePerPixel
        {
            get => this._valuePerPixel;
            set => this._valuePerPixel = value;
        }
        /// <summary>
        /// Maps 0 to MinValue and 2 to MaxValue; any other index, including 1 for the range thumb,
        /// throws.
        /// </summary>
        double GetMarkerValue(int thumbIndex)
        {
            if (thumbIndex == 0)
            {
                return this.MinValue;
            }
            else if (thumbIndex == 2)
            {
                return this.MaxValue;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }
    double GetMarkerPosition(int thumbIndex)
        {
            if (thumbIndex == 0)
            {
                return targetMinValueOffset;
            }
            else if (thumbIndex == 2)
            {
                return targetMaxValueOffset;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }
    /// <summary>
    /// This replaces oldChild with newChild. The entries after oldChild are shifted left, then
    /// newChild goes in the first free slot. If newChild is null it still gets written, which leaves
    /// the slot empty. The array is fixed at 9 slots, so a tenth distinct child would overflow it.
    /// </summary>
    void SetVisualChildren(FrameworkElement oldChild, FrameworkElement newChild)
        {
            // Setting the same element again does nothing, so it is not removed and re-added.
            if (oldChild == newChild)
                return;
            if (this._children == null)
            {
                this._children = new Visual[9];
            }
            if (oldChild != null)
            {
                this.RemoveVisualChild(oldChild);
            }
            // Example: with [A, B, C] and B replaced by D, the scan finds B at 1, shifts C into
            // it, clears slot 2, stops there and writes D, giving [A, C, D].
            int i = 0;
            while (i < 9 && this._children[i] != null)
            {
                if (this._children[i] == oldChild)
                {
                    for (; i < 8 && this._children[i + 1] != null; i++)
                    {
                        this._children[i] = this._children[i + 1];
                    }
                    this._children[i] = null;
                }
                else
                {
                    i++;
                }
            }
            this._children[i] = newChild;
            this.AddVisualChild(newChild);
            // A new or removed element changes both the desired size and the positions, so both
            // passes are requested.
            this.InvalidateMeasure();
            this.InvalidateArrange();
        }
    protected override Size MeasureOverride(Size availableSize)
        {
            // Desired width is the sum of the two end thumbs' widths and height the taller of
            // them; header, footer and range thumb are not measured here. ArrangeComponents later
            // reads the DesiredSize these Measure calls set.
            var r = new Size(0, 0);

        if (this.MinValueThumb != null)
            {
                this.MinValueThumb.Measure(availableSize);
                r.Width += this.MinValueThumb.DesiredSize.Width;
                r.Height = Math.Max(this.MinValueThumb.DesiredSize.Height, r.Height);
            }

        if (this.MaxValueThumb != null)
            {
                this.MaxValueThumb.Measure(availableSize);
                r.Width += this.MaxValueThumb.DesiredSize.Width;
                r.Height = Math.Max(this.MaxValueThumb.DesiredSize.Height, r.Height);
            }

        return r;
    }
        /// <summary>
        /// Clamps value to 0..range. NaN becomes range because every comparison with NaN is false, so
        /// only the IsNaN check catches it.
        /// </summary>
        static void EnsureRange(ref double value, double range)
        {
            if (value < 0)
            {
                value = 0;
            }
            else if ((value > range) || double.IsNaN(value))
            {
                value = range;
            }
        }
    protected override Size ArrangeOverride(Size arrangeSize)
        {
            ArrangeComponents(arrangeSize
                , out double lengthOfHeader
                , out double lengthOfMin
                , out double lengthOfCenter
                , out double lengthOfMax
                , out double lengthOfFooter);

        Point posArrange = new Point();
        Size sizeArrange = arrangeSize;

        // Each length is clamped to the arranged width again before it is used as a slot width.
        EnsureRange(ref lengthOfMin, arrangeSize.Width);
        EnsureRange(ref lengthOfCenter, arrangeSize.Width);
        EnsureRange(ref lengthOfMax, arrangeSize.Width);
        EnsureRange(ref lengthOfHeader, arrangeSize.Width);
        EnsureRange(ref lengthOfFooter, arrangeSize.Width);

        // Elements are placed left to right at y 0 with the full arranged height; each thumb's
        // center is recorded before posArrange moves past it. Example at 200 px with 10 px end
        // thumbs and 0.2..0.4 of 0..1: header 0–36, min thumb 36–46 (center 41), range 46–82
        // (center 64), max thumb 82–92 (center 87), footer 92–200.
        posArrange.X = 0;
            sizeArrange.Width = lengthOfHeader;

        if (this.Header != null)
            {
                this.Header.Arrange(new Rect(posArrange, sizeArrange));
            }

        posArrange.X += lengthOfHeader;

        this.targetMinValueOffset = posArrange.X + lengthOfMin * 0.5;
            sizeArrange.Width = lengthOfMin;

        if (this.MinValueThumb != null)
            {
                this.MinValueThumb.Arrange(new Rect(posArrange, sizeArrange));
            }

        posArrange.X += lengthOfMin;
            
            this.targetCenterOffset = posArrange.X + lengthOfCenter * 0.5;
            sizeArrange.Width = lengthOfCenter;

        if (this.RangeThumb != null)
            {
                this.RangeThumb.Arrange(new Rect(posArrange, sizeArrange));
            }

        posArrange.X += lengthOfCenter;

        this.targetMaxValueOffset = posArrange.X + lengthOfMax * 0.5;
            sizeArrange.Width = lengthOfMax;

        if (this.MaxValueThumb != null)
            {
                this.MaxValueThumb.Arrange(new Rect(posArrange, sizeArrange));
            }

        posArrange.X += lengthOfMax;
            sizeArrange.Width = lengthOfFooter;

        if (this.Footer != null)
            {
                this.Footer.Arrange(new Rect(posArrange, sizeArrange));
            }

        return arrangeSize;
    }
        void ArrangeComponents(Size arrangeSize, out double header, out double minThumb, out double center, out double maxThumb, out double footer)
        {
            double min = this.Minimum;
            // A Maximum below Minimum gives a range of 0. A value below Minimum stays negative
            // after the shift, and its length is clamped to 0 below.
            double range = Math.Max(0, this.Maximum - min);

        //limit min and max values to the range
        double minValVirtual = Math.Min(range, this.MinValue - min);
            double maxValVirtual = Math.Min(range, this.MaxValue - min);

            double totalLength = arrangeSize.Width;

            //space taken by the thumbs at both ends
            double lengthOfMinThumb = 0;
            double lengthOfMaxThumb = 0;

            if (this.MinValueThumb != null)
                lengthOfMinThumb = this.MinValueThumb.DesiredSize.Width;

            if (this.MaxValueThumb != null)
                lengthOfMaxThumb = this.MaxValueThumb.DesiredSize.Width;

            EnsureRange(ref lengthOfMinThumb, totalLength);
            EnsureRange(ref lengthOfMaxThumb, totalLength);

            // Only the space left after both end thumbs represents values; with 200 px and two 10
            // px thumbs it is 180 px.
            double scrollerLength = totalLength - lengthOfMinThumb - lengthOfMaxThumb;

            //length before the min thumb
            double lengthBeforeMin = scrollerLength * minValVirtual / range;
            // With range 1 and MinValue 0.2 this is 36 px. If range is 0 the division gives NaN or
            // an infinity, which EnsureRange maps to scrollerLength, or to 0 for negative
            // infinity.
            EnsureRange(ref lengthBeforeMin, scrollerLength);

            //length between the thumbs
            double lengthOfRange = (scrollerLength * (maxValVirtual - minValVirtual)) / range;
            EnsureRange(ref lengthOfRange, scrollerLength);

            //get remaining space
            double remainingSpace = scrollerLength - lengthBeforeMin - lengthOfRange;
            // The footer takes what is left, 108 px in the example.
            EnsureRange(ref remainingSpace, scrollerLength);

            //cache results
            this.ValuePerPixel = range / scrollerLength;
            // ValuePerPixel above is range / scrollerLength, 1/180 in the example, and is the
            // factor ValueFromDistance multiplies by.
            header = lengthBeforeMin;
            minThumb = lengthOfMinThumb;
            center = lengthOfRange;
            maxThumb = lengthOfMaxThumb;
            footer = remainingSpace;
        }

    private void BindLocalPropertyToParentProperty(DependencyProperty localProperty, DependencyProperty parentProperty)
        {
            // RelativeSource TemplatedParent resolves only when this track is part of a control
            // template; the binding mode follows each property's metadata.
            this.SetBinding(localProperty, new Binding() { RelativeSource = RelativeSource.TemplatedParent, Path = new PropertyPath(parentProperty) });
        }

    public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //if we're in a doublerangebase, bind values
            if (this.TemplatedParent is DoubleRangeBase)
            {
                // Minimum and Maximum follow the parent one-way by default, while MinValue and
                // MaxValue bind two-way so thumb-driven changes reach the parent.
                this.BindLocalPropertyToParentProperty(MinimumProperty, DoubleRangeBase.MinimumProperty);
                this.BindLocalPropertyToParentProperty(MaximumProperty, DoubleRangeBase.MaximumProperty);
                this.BindLocalPropertyToParentProperty(MinValueProperty, DoubleRangeBase.MinValueProperty);
                this.BindLocalPropertyToParentProperty(MaxValueProperty, DoubleRangeBase.MaxValueProperty);
            }
        }

    private static void OnThumbsEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Mouse.Synchronize makes WPF recompute which element is under the pointer, so
                // hover state is refreshed when the track becomes enabled.
                Mouse.Synchronize();
            }
        }
    }
}
