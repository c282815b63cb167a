/*
 * Places each child so that its centre lands at a point given by its attached HorizontalOffset and
 * VerticalOffset. Those values are mapped linearly from the range between the panel's Minimum and
 * Maximum values onto the panel's final width and height. Measure gives children unlimited room,
 * so their desired sizes are their natural sizes, and arrange reads those sizes to centre each
 * child on its point. Changing a child's offset, or the panel's size, calls InvalidateArrange. The
 * four range properties only call protected virtual hooks, which are empty here, so a new range
 * shows up at the next arrange pass.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Calretec.Controls;

/// <summary>
/// Positions are fractions of the range, not pixels: with Minimum 0 and Maximum 1, an offset of 0.5
/// centres a child in the middle of the panel at any panel size.
/// </summary>
public class RelativeCanvas : Panel
{
    public RelativeCanvas() {
        // Positions scale with the final size, so each size change asks for a new arrange pass
        // that recomputes them.
        SizeChanged += OnSizeChanged;
    }

    /// <summary>
    /// Lower end of the horizontal range: a child whose HorizontalOffset equals it has its centre
    /// on the panel's left edge. The default range is 0 to 1.
    /// </summary>
    public static readonly DependencyProperty MinimumHorizontalOffsetProperty = DependencyProperty.Register(
        nameof(MinimumHorizontalOffset),
        typeof(double), typeof(RelativeCanvas), new PropertyMetadata(0.0,OnMinHorizontalOffsetChanged));

    public static readonly DependencyProperty MaximumHorizontalOffsetProperty = DependencyProperty.Register(
        nameof(MaximumHorizontalOffset),
        typeof(double), typeof(RelativeCanvas), new PropertyMetadata(1.0,OnMaxHorizontalOffsetChanged));

    

    public static readonly DependencyProperty MinimumVerticalOffsetProperty = DependencyProperty.Register(
        nameof(MinimumVerticalOffset),
        typeof(double), typeof(RelativeCanvas), new PropertyMetadata(0.0, OnMinVerticalOffsetChanged));

    public static readonly DependencyProperty MaximumVerticalOffsetProperty = DependencyProperty.Register(
        nameof(MaximumVerticalOffset),
        typeof(double), typeof(RelativeCanvas), new PropertyMetadata(1.0, OnMaxVerticalOffsetChanged));

    /// <summary>
    /// Attached to children, and read as a value inside the panel's horizontal range. Values
    /// outside the range are not clamped: 1.5 in a 0 to 1 range on a 400-wide panel puts the
    /// child's centre at x 600.
    /// </summary>
    public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.RegisterAttached(
        "HorizontalOffset",
        typeof(double), typeof(RelativeCanvas), new PropertyMetadata(0.0, OnItemHorizontalOffsetChanged));

    public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached(
        "VerticalOffset",
        typeof(double), typeof(RelativeCanvas), new PropertyMetadata(0.0, OnItemVerticalOffsetChanged));
    
    private void OnSizeChanged(object? sender, SizeChangedEventArgs e) {
        InvalidateArrange();
    }

    public double MinimumHorizontalOffset {
        get => (double)GetValue(MinimumHorizontalOffsetProperty);
        set => SetValue(MinimumHorizontalOffsetProperty, value);
    }
    
    private static void OnMinHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        var relativeCanvas = (RelativeCanvas)d;
        relativeCanvas.OnMinimumHorizontalOffsetChanged((double)e.OldValue, (double)e.NewValue);
    }
    
    /// <summary>
    /// Reached through the static callback, which casts the sender. Override it to react to a new
    /// lower bound; nothing here re-arranges the children.
    /// </summary>
    protected virtual void OnMinimumHorizontalOffsetChanged(double oldValue, double newValue) {
        
    }

    public double MaximumHorizontalOffset {
        get => (double)GetValue(MaximumHorizontalOffsetProperty);
        set => SetValue(MaximumHorizontalOffsetProperty, value);
    } 
    
    private static void OnMaxHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        var relativeCanvas = (RelativeCanvas)d;
        relativeCanvas.OnMaximumHorizontalOffsetChanged((double)e.OldValue, (double)e.NewValue);
    }

    protected virtual void OnMaximumHorizontalOffsetChanged(double oldValue, double newValue) {
        
    }

    public double MinimumVerticalOffset {
        get => (double)GetValue(MinimumVerticalOffsetProperty);
        set => SetValue(MinimumVerticalOffsetProperty, value);
    }

    private static void OnMinVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        var relativeCanvas = (RelativeCanvas)d;
        relativeCanvas.OnMinimumVerticalOffsetChanged((double)e.OldValue, (double)e.NewValue);
    }
    
    protected virtual void OnMinimumVerticalOffsetChanged(double oldValue, double newValue) {
        
    }

    public double MaximumVerticalOffset {
        get => (double)GetValue(MaximumVerticalOffsetProperty);
        set => SetValue(MaximumVerticalOffsetProperty, value);
    }

    private static void OnMaxVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        var relativeCanvas = (RelativeCanvas)d;
        relativeCanvas.OnMaximumVerticalOffsetChanged((double)e.OldValue, (double)e.NewValue);
    }

    protected virtual void OnMaximumVerticalOffsetChanged(double oldValue, double newValue) {
        
    }

    public static double GetHorizontalOffset(DependencyObject obj) {
        return (double)obj.GetValue(HorizontalOffsetProperty);
    }

    public static void SetHorizontalOffset(DependencyObject obj, double value) {
        obj.SetValue(HorizontalOffsetProperty, value);
    }
    
    /// <summary>
    /// Only a child whose visual parent is a RelativeCanvas triggers a re-arrange. With no such
    /// parent nothing happens, and the value is read at the next arrange.
    /// </summary>
    private static void OnItemHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (VisualTreeHelper.GetParent(d) is RelativeCanvas relativeCanvas)
            relativeCanvas.InvalidateArrange();
    }

    public static double GetVerticalOffset(DependencyObject obj) {
        return (double)obj.GetValue(VerticalOffsetProperty);
    }

    public static void SetVerticalOffset(DependencyObject obj, double value) {
        obj.SetValue(VerticalOffsetProperty, value);
    }

    private static void OnItemVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (VisualTreeHelper.GetParent(d) is RelativeCanvas relativeCanvas)
            relativeCanvas.InvalidateArrange();
    }

    protected override Size MeasureOverride(Size availableSize) {
        // Infinite room lets each child report its natural size, which ArrangeOverride uses as the
        // child's arranged size.
        var childrenMeasureSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
        foreach (UIElement child in Children)
            child.Measure(childrenMeasureSize);
        // Returns a zero size, so the canvas asks its parent for no space and its final size comes
        // from the parent's layout.
        return default;
    }

    protected override Size ArrangeOverride(Size finalSize) {
        foreach (UIElement child in Children) {
            double childHorizontalOffset = GetHorizontalOffset(child);
            double childVerticalOffset = GetVerticalOffset(child);

            double minHorizontalOffset = MinimumHorizontalOffset;

            // Maps the offset to its fraction of the range. Example: Minimum 0, Maximum 1, offset
            // 0.25, panel width 400 and child width 20 give 0.25, then x = 400 × 0.25 − 10 = 90,
            // so the child's centre sits at 100.
            double horizontalOffset = (childHorizontalOffset - minHorizontalOffset) /
                                      (MaximumHorizontalOffset - MinimumHorizontalOffset);

            double verticalOffset = (childVerticalOffset - MinimumVerticalOffset) /
                                    (MaximumVerticalOffset - MinimumVerticalOffset);

            // Subtracting half the desired size centres the child on the computed point instead of
            // putting its top-left corner there.
            Point position = new Point(finalSize.Width * horizontalOffset - child.DesiredSize.Width * 0.5,
                finalSize.Height * verticalOffset - child.DesiredSize.Height * 0.5);
            child.Arrange(new Rect(position, child.DesiredSize));
        }
        // Returns the size offered, whatever area the children cover.
        return finalSize;
    }
}
