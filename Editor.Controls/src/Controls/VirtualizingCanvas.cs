/*
 * Items panel that places realized item containers at their Canvas.Left, Top, Right and Bottom
 * positions and creates containers only for the item indices passed to SetVisibleItems.
 * SetVisibleItems stores the wanted indices and invalidates layout. MeasureOverride then removes
 * containers for indices that are no longer wanted, realizes the new ones through the item
 * container generator and measures every child at infinite size. ArrangeOverride gives each child
 * its desired size at its canvas position. The Canvas attached properties are hooked for every
 * UIElement so that a position change on a child of this panel triggers a new arrange.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Calretec.Controls
{
    /// <summary>
    /// Represents a virtualizing canvas panel.
    /// </summary>
    public class VirtualizingCanvas : VirtualizingPanel
    {
        #region Statics

        /// <summary>
        /// Initialization of the <see cref="VirtualizingCanvas"/> class.
        /// </summary>
        static VirtualizingCanvas()
        {
            // All four overrides share one try block, so if an earlier one throws, the later
            // properties are not hooked.
            try
            {

                // Override the FrameworkPropertyMetadata of the attached properties,
                // so that a change repositions the element.
                Canvas.TopProperty.OverrideMetadata(
typeof(UIElement), new FrameworkPropertyMetadata(OnCanvasDimensionChanged));
                Canvas.LeftProperty.OverrideMetadata(
typeof(UIElement), new FrameworkPropertyMetadata(OnCanvasDimensionChanged));
                Canvas.BottomProperty.OverrideMetadata(
typeof(UIElement), new FrameworkPropertyMetadata(OnCanvasDimensionChanged));
                Canvas.RightProperty.OverrideMetadata(
typeof(UIElement), new FrameworkPropertyMetadata(OnCanvasDimensionChanged));
            }
            catch (ArgumentException)
            {
                // The metadata can only be overridden once; the error can be ignored.
            }
        }

        #endregion

        #region Member Variables

        private bool refreshing;
        private bool itemsChanged;
        /// <summary>
        /// Item indices the caller wants realized, replaced as a whole by SetVisibleItems.
        /// </summary>
        private List<int> generatedItems = new List<int>();
        /// <summary>
        /// Item indices that currently have a realized container; measure compares this list
        /// against generatedItems to decide what to realize or remove.
        /// </summary>
        private List<int> groupedItems = new List<int>();

        #endregion

        public VirtualizingCanvas()
        {
        }

        #region Methods

        private void Refresh()
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            var itemsOwner = ItemsControl.GetItemsOwner(this);
            for (int i = 0; i < itemsOwner.Items.Count; i++)
            {
                GeneratorPosition pos = generator.GeneratorPositionFromIndex(i);
            }
        }


        /// <summary>
        /// Handles changes of the item collection.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event data.</param>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            if (refreshing)
            {
                itemsChanged = true;
            }

            base.OnItemsChanged(sender, args);

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // Removes the children for the affected containers, then rebuilds groupedItems
                    // from the generator, because the remaining items' indices may have shifted.
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    SyncGroupedItems();
                    break;
                case NotifyCollectionChangedAction.Add:
                    // Inserting items shifts the indices of later realized items, so the list is
                    // rebuilt from the generator's current mapping.
                    SyncGroupedItems();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // After a reset nothing is recorded as realized, so the next measure realizes
                    // every index in generatedItems again.
                    groupedItems.Clear();
                    break;
            }
        }

        private void SyncGroupedItems()
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            groupedItems.Clear();
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                // Child i has generator position (i, 0), so the list ends up in child order with
                // each child's current item index.
                groupedItems.Add(generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0)));
            }
        }

        /// <summary>
        /// Sets the items to be realized.
        /// </summary>
        /// <param name="visibleItems">The visible items.</param>
        public void SetVisibleItems(IEnumerable<int> visibleItems)
        {
            // The input is copied into a new list, and duplicates do no harm, because measure
            // skips an index already in groupedItems after its first realization.
            generatedItems = new List<int>(visibleItems);
            InvalidateMeasure();
            InvalidateArrange();
        }

        private void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
        {
            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;

            for (int i = children.Count - 1; i >= 0; i--)
            {
                var childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
                {
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        /// <summary>
        /// Creates the container of the item with the given index.
        /// </summary>
        /// <param name="itemIndex">The item index.</param>
        /// <returns>The container of the item.</returns>
        protected UIElement RealizeItem(int itemIndex)
        {
            // Reading InternalChildren first makes the panel set up its generator before
            // ItemContainerGenerator is used.
            _ = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;
            // Offset 0 means the item is already realized as child Index; otherwise it lies Offset
            // items past realized child Index, with Index -1 meaning before all children.
            GeneratorPosition position = generator.GeneratorPositionFromIndex(itemIndex);

            using (generator.StartAt(position, GeneratorDirection.Forward, true))
            {
                bool newlyRealized;
                var element = generator.GenerateNext(out newlyRealized) as UIElement;
                // Only a newly created container is inserted; an already realized item is returned
                // as it is, without being inserted or prepared again.
                if (position.Offset != 0 && element != null && newlyRealized)
                {
                    // For example, with children for items 2 and 7, item 5 has position (0, 3) and
                    // is inserted as child 1, keeping children in item order.
                    InsertInternalChild(position.Index + 1, element);
                    generator.PrepareItemContainer(element);
                }
                return element;
            }
        }

        /// <summary>
        /// Removes the container of the item with the given index.
        /// </summary>
        /// <param name="itemIndex">The item index.</param>
        protected void VirtualizeItem(int itemIndex)
        {
            _ = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;
            if (generator == null)
                return;

            GeneratorPosition position = generator.GeneratorPositionFromIndex(itemIndex);
            // A nonzero offset means the item has no container, so there is nothing to remove.
            if (position.Offset != 0)
                return;

            // The generator entry and the child at the same index are removed together so that
            // child positions keep matching generator positions.
            generator.Remove(position, 1);
            RemoveInternalChildRange(position.Index, 1);
        }

        #endregion

        /// <summary>
        /// Content measurement.
        /// </summary>
        /// <param name="constraint">Constraints.</param>
        /// <returns>Measured size.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            itemsChanged = false;

            // Walking backwards lets RemoveAt drop entries without shifting the ones not yet
            // visited.
            for (int i = groupedItems.Count; i-- > 0;)
            {
                if (!generatedItems.Contains(groupedItems[i]))
                {
                    VirtualizeItem(groupedItems[i]);
                    groupedItems.RemoveAt(i);
                }
            }

            foreach (int visibleItem in generatedItems)
            {
                // Indices already realized are skipped, so each index gets one container even if
                // generatedItems repeats it.
                if (!groupedItems.Contains(visibleItem))
                {
                    UIElement element = RealizeItem(visibleItem);
                    groupedItems.Add(visibleItem);
                }
            }

            // desired size need not be calculated
            // the canvas will stretch to fit the items
            var infinity = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement element in InternalChildren)
            {
                if (element == null) continue;
                // An infinite constraint lets each child report its natural size, which Arrange
                // then uses unchanged.
                element.Measure(infinity);
            }

            return new Size();
        }

        private void Arrange(int itemIndex, UIElement element, Size range)
        {
            if (element == null)
                return;

            double x = 0;
            double y = 0;

            // Left takes precedence over Right and Top over Bottom; with neither set, the child
            // sits at 0 on that axis.
            var dx = Canvas.GetLeft(element);
            if (!double.IsNaN(dx))
            {
                x = dx;
            }
            else
            {
                double right = Canvas.GetRight(element);
                if (!double.IsNaN(right))
                {
                    // Right is measured from the far edge, for example width 500, desired width
                    // 100 and Right 20 give x = 380.
                    x = range.Width - element.DesiredSize.Width - right;
                }
            }

            var top = Canvas.GetTop(element);
            if (!double.IsNaN(top))
            {
                y = top;
            }
            else
            {
                double bottom = Canvas.GetBottom(element);
                if (!double.IsNaN(bottom))
                {
                    y = range.Height - element.DesiredSize.Height - bottom;
                }
            }
            element.Arrange(new Rect(new Point(x, y), element.DesiredSize));
        }

        /// <summary>
        /// Content arrangement.
        /// </summary>
        /// <param name="arrangeSize">Arrange size.</param>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;

            for (int i = 0; i < Children.Count; i++)
            {
                UIElement child = Children[i];
                // Child i's item index comes from generator position (i, 0).
                Arrange(generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0)), child, arrangeSize);
            }
            // The panel claims the whole arrange size, whatever the children's extent.
            return arrangeSize;
        }

        /// <summary>
        /// Returns the layout clip region for the panel.
        /// </summary>
        /// <param name="layoutSlotSize">Available space.</param>
        /// <returns>Clipping geometry.</returns>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // The clip uses RenderSize, not layoutSlotSize, and returning null when ClipToBounds
            // is off lets children draw outside the panel.
            if (ClipToBounds)
            {
                return new RectangleGeometry(new Rect(RenderSize));
            }
            return null;
        }

        private static void OnCanvasDimensionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element))
            {
                return;
            }
            // The callback fires for any UIElement because the metadata is overridden at UIElement
            // level; only elements whose direct visual parent is a VirtualizingCanvas cause a new
            // arrange.
            var canvas = VisualTreeHelper.GetParent(element) as VirtualizingCanvas;
            // force canvas to updape element position
            canvas?.InvalidateArrange();
        }
    }
}
