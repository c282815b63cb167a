/*
 * Lays its children out in a line like StackPanel, but adds Spacing once between each pair of
 * visible children, both when measuring and when arranging. Collapsed children take no room and
 * get no spacing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    /// <summary>
    /// A StackPanel that leaves Spacing between its visible children.
    /// </summary>
    public class StackPanelEx : StackPanel
    {
        /// <summary>
        /// AffectsMeasure makes a new Spacing trigger a fresh measure and arrange.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(nameof(Spacing), typeof(double), typeof(StackPanelEx), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            bool horizontal = this.Orientation == Orientation.Horizontal;
            // Children get unlimited room along the stacking direction, so each one reports its
            // natural length there.
            Size available = horizontal ? new Size(double.PositiveInfinity, constraint.Height) : new Size(constraint.Width, double.PositiveInfinity);
            double along = 0, across = 0;
            int visible = 0;
            foreach (UIElement child in this.InternalChildren)
            {
                if (child == null)
                    continue;
                child.Measure(available);
                if (child.Visibility == Visibility.Collapsed)
                    continue;
                visible++;
                Size size = child.DesiredSize;
                along += horizontal ? size.Width : size.Height;
                across = Math.Max(across, horizontal ? size.Height : size.Width);
            }
            // Spacing counts gaps, not children. Three visible children with Spacing 4 add 8, and
            // zero or one visible child adds nothing.
            if (visible > 1)
                along += this.Spacing * (visible - 1);
            return horizontal ? new Size(along, across) : new Size(across, along);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            bool horizontal = this.Orientation == Orientation.Horizontal;
            double offset = 0;
            foreach (UIElement child in this.InternalChildren)
            {
                if (child == null || child.Visibility == Visibility.Collapsed)
                    continue;
                Size size = child.DesiredSize;
                if (horizontal)
                {
                    // Each child is stretched across to the larger of the panel's cross size and
                    // its own.
                    child.Arrange(new Rect(offset, 0, size.Width, Math.Max(arrangeSize.Height, size.Height)));
                    // Spacing is also added after the last child, but the offset is not used after
                    // the loop, so nothing trails it.
                    offset += size.Width + this.Spacing;
                }
                else
                {
                    child.Arrange(new Rect(0, offset, Math.Max(arrangeSize.Width, size.Width), size.Height));
                    offset += size.Height + this.Spacing;
                }
            }
            // Returns the size it was given, not the summed size of the children.
            return arrangeSize;
        }
    }
}
