/*
 * A panel that stacks its children along one axis and hides the leading children that do not fit.
 * Measuring walks the children from the last index back toward index 0, adding up their lengths
 * along the stack until the next one would pass the available length, and stores the number left
 * over in OverflowItemCount. Arranging reads that count, so it relies on the measure pass having
 * run first. It gives each overflow child an empty rectangle and lays out the rest in index order
 * from the start of the panel. Orientation is cached in a field that its change callback keeps in
 * sync, and the two attached flags are stored with empty change callbacks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public partial class OverflowableStackPanel3 : Panel
    {
        public OverflowableStackPanel3()
        {
            // Change callbacks do not fire for the default value, so the cache is seeded here to
            // match the Horizontal default in the metadata.
            _orientation = Orientation.Horizontal;
        }

        /// <summary>
        /// Reuses the StackPanel property. AffectsMeasure makes a change re-run measuring, and with
        /// it the overflow count.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = StackPanel.OrientationProperty
            .AddOwner(typeof(OverflowableStackPanel3), new FrameworkPropertyMetadata(Orientation.Horizontal,
                FrameworkPropertyMetadataOptions.AffectsMeasure,
                OnOrientationChanged));

        /// <summary>
        /// Plain PropertyMetadata carries no layout flags, so setting this from MeasureOverride
        /// does not itself invalidate layout.
        /// </summary>
        public static readonly DependencyProperty OverflowItemCountProperty = DependencyProperty.Register(
            "OverflowItemCount", typeof(int), typeof(OverflowableStackPanel3),
            new PropertyMetadata(0, OnOverflowItemCountChanged));

        public static readonly DependencyProperty CanOverflowProperty = DependencyProperty
            .RegisterAttached("CanOverflow", typeof(bool), typeof(OverflowableStackPanel3),
                new UIPropertyMetadata(false, OnCanOverflowChanged));

        public static readonly DependencyProperty IsOverflowProperty = DependencyProperty
            .RegisterAttached("IsOverflow", typeof(bool), typeof(OverflowableStackPanel3),
                new UIPropertyMetadata(false, OnIsOverflowChanged));

        public Orientation Orientation
        {
            // Reads the cached field instead of GetValue; the change callback keeps the two equal.
            get { return _orientation; }
            set { SetValue(OrientationProperty, value); }
        }

        private Orientation _orientation;

        /// <summary>
        /// Returns true for NaN or for a finite value at or above zero, and false for negative
        /// values or positive infinity.
        /// </summary>
        private static bool ValidateOrientation(Object value)
        {
            Double d = (Double)value;

            if (Double.IsNaN(d))
                return true;

            return ((d >= 0.0) && !Double.IsPositiveInfinity(d));
        }

        private static void OnOrientationChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            OverflowableStackPanel3 panel = (OverflowableStackPanel3)o;
            panel._orientation = (Orientation)args.NewValue;
        }

        /// <summary>
        /// Children are measured against the whole constraint and added up from the highest index
        /// downward. The loop stops at the first child that would overflow. Example: horizontal,
        /// width 100, child widths at indices 0..3 of 30, 40, 50 and 20. Index 3 gives 20 and index
        /// 2 gives 70; index 1 would make 110, so the loop stops at step 2. The overflow count is
        /// then 4 - 2 = 2 and the desired width is 70.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            UIElement child;

            int childrenCount;
            int visibleChildrenCount;

            StackHelper stackHelper = new StackHelper(Orientation);
            StackHelper desiredSize = new StackHelper(Orientation);
            StackHelper constraintSize = new StackHelper(Orientation, constraint.Width, constraint.Height);

            // Both are always NaN, so the fixed-size flags below are false and every child uses
            // its own desired size.
            Double layoutWidth = Double.NaN;
            Double layoutHeight = Double.NaN;

            bool layoutFixSize = !Double.IsNaN(layoutWidth);
            bool layoutFixHeight = !Double.IsNaN(layoutHeight);

            Size availableSize = new Size(layoutFixSize ? layoutWidth : constraint.Width,
                layoutFixHeight ? layoutHeight : constraint.Height);

            var internalChildren = this.InternalChildren;
            childrenCount = 0;
            visibleChildrenCount = internalChildren.Count;
            int overflowItemCount = 0;

            for (childrenCount = 0; childrenCount < visibleChildrenCount; childrenCount++)
            {
                // Reverse indexing keeps the highest-index children visible and pushes overflow
                // toward index 0.
                child = internalChildren[visibleChildrenCount - 1 - childrenCount];

                if (child == null)
                {
                    continue;
                }
                child.Measure(availableSize);

                StackHelper childSize = new StackHelper(Orientation,
                    layoutFixSize ? layoutWidth : child.DesiredSize.Width,
                    layoutFixHeight ? layoutHeight : child.DesiredSize.Height);

                if (DoubleUtil.GreaterThan(stackHelper.StackLength + childSize.StackLength, constraintSize.StackLength))
                {
                    // Everything from index 0 up to and including this child is reported as
                    // overflow. With 5 children, stopping at loop step 3 (index 1) gives
                    // 5 - 3 = 2, so indices 0 and 1 overflow.
                    overflowItemCount = visibleChildrenCount - childrenCount;
                    break;
                }

                stackHelper.StackLength += childSize.StackLength;
                // The cross-axis size is the largest among the children that fit.
                stackHelper.PixedTypeLength = Math.Max(childSize.PixedTypeLength, stackHelper.PixedTypeLength);
            }

            // desiredSize starts at zero, so this yields the fitted length and the largest cross
            // size.
            desiredSize.StackLength = Math.Max(stackHelper.StackLength, desiredSize.StackLength);
            desiredSize.PixedTypeLength += stackHelper.PixedTypeLength;

            // If every child fits, the loop never breaks and the count is reset to 0.
            OverflowItemCount = overflowItemCount;

            return new Size(desiredSize.Width, desiredSize.Height);
        }

        /// <summary>
        /// Uses the OverflowItemCount from the last measure pass instead of recounting.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            int childCount, i, visibleChildrenCount, arrangedChildrenCount;
            int firstVisibleIndex = 0;
            var layoutWidth = double.NaN;
            var layoutHeight = double.NaN;

            StackHelper stackHelper = new StackHelper(Orientation);
            UIElement child;

            var offset = 0.0;
            var layoutFarSide = (Orientation == Orientation.Horizontal) ? layoutWidth : layoutHeight;

            StackHelper finalStackSize = new StackHelper(Orientation, finalSize.Width, finalSize.Height);
            bool layoutFixSize = !double.IsNaN(layoutWidth);
            bool layoutFixHeight = !double.IsNaN(layoutHeight);

            bool arrangeFixSize = (Orientation == Orientation.Horizontal) ? layoutFixSize : layoutFixHeight;

            var internalChildren = this.InternalChildren;
            childCount = 0;

            visibleChildrenCount = this.InternalChildren.Count;
            var overflowItemCount = this.OverflowItemCount;

            // 只安排在现实区内的元素
            for (arrangedChildrenCount = visibleChildrenCount - overflowItemCount; childCount < arrangedChildrenCount; childCount++)
            {
                child = internalChildren[visibleChildrenCount - 1 - childCount];

                if (child == null)
                {
                    continue;
                }

                StackHelper childStack = new StackHelper(Orientation,
                    layoutFixSize ? layoutWidth : child.DesiredSize.Width,
                    layoutFixHeight ? layoutHeight : child.DesiredSize.Height);

                if (DoubleUtil.GreaterThan(stackHelper.StackLength + childStack.StackLength, finalStackSize.StackLength))
                {
                    // firstVisibleIndex is still 0 at this point, so the range passed runs from
                    // index 0 and includes the leading overflow children.
                    Arrange(offset, stackHelper.PixedTypeLength, firstVisibleIndex, childCount,
                            arrangeFixSize, layoutFarSide);
                    break;
                }

                stackHelper.StackLength += childStack.StackLength;
                stackHelper.PixedTypeLength = Math.Max(childStack.PixedTypeLength, stackHelper.PixedTypeLength);
            }

            // Arrange the overflowItem
            for (i = 0; i < overflowItemCount; i++)
            {
                // Each overflow child still gets an Arrange call, but with a zero-size rectangle,
                // so it takes no space on screen.
                internalChildren[i].Arrange(new Rect(0, 0, 0, 0));
            }

            // Children from this index to the end are the ones measuring found room for.
            firstVisibleIndex = overflowItemCount;

            // if there are still items left at the end, arrange them now
            if (firstVisibleIndex < visibleChildrenCount)
            {
                // Example continued: indices 2 and 3 are placed at x 0 and 50, both as tall as the
                // taller of the two.
                Arrange(offset, stackHelper.PixedTypeLength, firstVisibleIndex, visibleChildrenCount,
                        arrangeFixSize, layoutFarSide);
            }

            return finalSize;
        }

        /// <summary>
        /// x is the position across the stack and y is the cross-axis size given to every child.
        /// The position along the stack restarts at 0 on each call. Children from index from up to,
        /// but not including, to are placed end to end in index order.
        /// </summary>
        private void Arrange(double x, double y, int from, int to, bool arrangeFixSize, double sizeOfAvailableSize)
        {
            double offset = 0.0;
            bool isX = (Orientation == Orientation.Horizontal);
            UIElement child;
            double arrangedSize;

            var internalChildren = this.InternalChildren;

            for (int i = from; i < to; i++)
            {
                child = internalChildren[i];

                if (child != null)
                {
                    StackHelper stackHelper = new StackHelper(Orientation, child.DesiredSize.Width, child.DesiredSize.Height);

                    // arrangeFixSize is false from ArrangeOverride, so each child gets its desired
                    // length along the stack.
                    arrangedSize = arrangeFixSize ? sizeOfAvailableSize : stackHelper.StackLength;

                    // The orientation chooses which rectangle coordinate takes the running offset
                    // and which takes the fixed cross-axis values.
                    child.Arrange(new Rect(
                                    isX ? offset : x,
                                    isX ? x : offset,
                                    isX ? arrangedSize : y,
                                    isX ? y : arrangedSize));

                    offset += arrangedSize;
                }
            }
        }

        public int OverflowItemCount
        {
            get
            {
                return (int)GetValue(OverflowItemCountProperty);
            }

            set
            {
                SetValue(OverflowItemCountProperty, value);
            }
        }

        /// <summary>
        /// Dependency property callbacks run only when the stored value actually changes, so the
        /// hook receives distinct old and new counts.
        /// </summary>
        private static void OnOverflowItemCountChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((OverflowableStackPanel3)o).OnOverflowItemCountChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Empty hook that derived panels can override to react to a new overflow count.
        /// </summary>
        protected virtual void OnOverflowItemCountChanged(int oldValue, int newValue)
        { }

        public static bool GetCanOverflow(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanOverflowProperty);
        }

        public static void SetCanOverflow(DependencyObject obj, bool value)
        {
            obj.SetValue(CanOverflowProperty, value);
        }

        private static void OnCanOverflowChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {

        }

        public static bool GetIsOverflow(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsOverflowProperty);
        }

        public static void SetIsOverflow(DependencyObject obj, bool value)
        {
            obj.SetValue(IsOverflowProperty, value);
        }

        private static void OnIsOverflowChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {

        }

        private partial struct StackHelper
        {
            /// <summary>
            /// StackLength is the extent along the orientation; PixedTypeLength is the extent
            /// across it.
            /// </summary>
            internal double StackLength;
            internal double PixedTypeLength;
            private Orientation _orientation;

            internal StackHelper(Orientation orientation, double width, double height)
            {
                // Both lengths are zeroed before Width and Height are assigned, so every field
                // holds a value when those setters run.
                StackLength = PixedTypeLength = 0d;
                _orientation = orientation;
                Width = width;
                Height = height;
            }

            internal StackHelper(Orientation orientation)
            {
                // Both lengths start at zero and serve as running totals.
                StackLength = PixedTypeLength = 0d;
                _orientation = orientation;
            }
        }
    }
}
