/*
 * Lays children out in equal-sized cells, left to right and wrapping to the next row. The grid
 * size comes from Rows and Columns, or is computed from the number of children that take up space
 * when either is 0. MeasureOverride calls UpdateComputedValues, which resolves the grid into the
 * rows and columns fields. ArrangeOverride then reuses those fields and moves a cell rectangle
 * along, starting FirstColumn cells into the first row.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class UniformGridEx : Panel
    {
        /// <summary>
        /// All three properties default to 0, and any change invalidates measure so that
        /// UpdateComputedValues resolves the grid again.
        /// </summary>
        public static readonly DependencyProperty FirstColumnProperty =
            DependencyProperty.Register("FirstColumn", typeof(int),
                typeof(UniformGridEx), new PropertyMetadata(0, OnInvalidateMeasureChanged));
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(int),
                typeof(UniformGridEx), new PropertyMetadata(0, OnInvalidateMeasureChanged));
        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows", typeof(int),
                typeof(UniformGridEx), new PropertyMetadata(0, OnInvalidateMeasureChanged));

        private static void OnInvalidateMeasureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UIElement)d).InvalidateMeasure();
        }
        public int FirstColumn
        {
            get { return (int)GetValue(FirstColumnProperty); }
            set { SetValue(FirstColumnProperty, value); }
        }
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        /// <summary>
        /// Resolved grid size written by UpdateComputedValues during measure; ArrangeOverride reads
        /// these fields instead of recomputing, so it relies on a measure pass having run first.
        /// </summary>
        private int rows;
        private int columns;
        protected override Size MeasureOverride(Size constraint)
        {
            UpdateComputedValues();

            // Each child is offered one cell, for example a 300x200 constraint in a 3x2 grid gives
            // 100x100.
            var childConstraint = new Size(constraint.Width / columns, constraint.Height / rows);
            double maxChildDesiredWidth = 0.0;
            double maxChildDesiredHeight = 0.0;
            for (int i = 0, count = Children.Count; i < count; i++)
            {
                var uiElement = Children[i];
                uiElement.Measure(childConstraint);
                var desiredSize = uiElement.DesiredSize;
                if (maxChildDesiredWidth < desiredSize.Width)
                {
                    maxChildDesiredWidth = desiredSize.Width;
                }
                if (maxChildDesiredHeight < desiredSize.Height)
                {
                    maxChildDesiredHeight = desiredSize.Height;
                }
            }
            // The panel asks for the largest child size times the grid size, for example a largest
            // child of 40x20 in a 3x2 grid asks for 120x40.
            return new Size(maxChildDesiredWidth * columns, maxChildDesiredHeight * rows);
        }
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var rect = new Rect(0.0, 0.0, arrangeSize.Width / columns, arrangeSize.Height / rows);
            var xStep = rect.Width;
            // The 1.0 margin below the full width absorbs rounding when the cell width is added up
            // repeatedly.
            var xBound = arrangeSize.Width - 1.0;
            rect.X += rect.Width * FirstColumn;
            foreach (UIElement uiElement in Children)
            {
                uiElement.Arrange(rect);
                // A collapsed or zero-sized child is still arranged into the current cell but does
                // not move the cursor, so the next child lands in the same cell.
                if (uiElement.Visibility == Visibility.Collapsed)
                    continue;
                var desiredSize = uiElement.DesiredSize;
                if (desiredSize.Width <= 0.001)
                    continue;
                desiredSize = uiElement.DesiredSize;
                if (desiredSize.Height <= 0.001)
                    continue;

                rect.X += xStep;
                // With width 300 and 3 columns, X goes 0, 100, 200, then 300 is at least 299, so
                // the cursor wraps to X 0 on the next row; wrapped rows start at column 0, not at
                // FirstColumn.
                if (rect.X >= xBound)
                {
                    rect.Y += rect.Height;
                    rect.X = 0.0;
                }
            }
            return arrangeSize;
        }

        private void UpdateComputedValues()
        {
            columns = Columns;
            rows = Rows;
            // When Columns is 0 this test always holds, so FirstColumn is reset to 0 whenever the
            // column count is computed.
            if (FirstColumn >= columns)
            {
                FirstColumn = 0;
            }
            // Counting children is only needed when at least one dimension is computed.
            if (rows != 0 && columns != 0)
            {
                return;
            }
            int visibleCount = 0;
            int count = Children.Count;
            for (int i = 0; i < count; i++)
            {
                var uiElement = Children[i];
                if (uiElement.Visibility == Visibility.Collapsed)
                    continue;

                // A 1x1 test measure decides whether the child takes any space; children under
                // 0.001 in either dimension are not counted.
                uiElement.Measure(new Size(1.0, 1.0));
                if (uiElement.DesiredSize.Width <= 0.001)
                    continue;
                if (uiElement.DesiredSize.Height <= 0.001)
                    continue;

                visibleCount++;
            }
            // Treating an empty panel as one item keeps the computed grid at least 1x1, so the
            // divisions in measure and arrange stay nonzero.
            if (visibleCount == 0)
            {
                visibleCount = 1;
            }
            if (rows == 0)
            {
                if (columns <= 0)
                {
                    // Smallest square that fits all items, for example 5 items give a floor square
                    // root of 2, and 4 is less than 5, so the grid becomes 3x3.
                    rows = (int)System.Math.Sqrt(visibleCount);
                    if (rows * rows < visibleCount)
                    {
                        rows++;
                    }
                    columns = rows;
                }
                else
                {
                    // Integer ceiling that also counts the FirstColumn offset cells, for example 5
                    // items, FirstColumn 1 and 3 columns give (5+1+2)/3, which is 2 rows.
                    rows = (visibleCount + FirstColumn + (columns - 1)) / columns;
                }
                return;
            }
            if (columns == 0)
            {
                // Integer ceiling of items over rows, for example 5 items in 2 rows give (5+1)/2,
                // which is 3 columns.
                columns = (visibleCount + (rows - 1)) / rows;
            }
        }
    }
}
