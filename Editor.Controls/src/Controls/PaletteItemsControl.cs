/*
 * Hosts a vertical list of palettes as an accordion-style WPF items control. Palette and Separator
 * items are shown as they are, and any other item is wrapped in a new Palette container. When
 * items are added or removed, the control subscribes to or unsubscribes from each Palette item's
 * visibility event. Each such event, and each item change, recomputes HasVisibleChildren.
 * SelectionMode limits how many palettes may be expanded: OnItemSelected enforces it on each
 * selection, and OnSelectionModeChanged enforces it when the mode switches to ZeroOrOne.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace Calretec.Controls
{
    public partial class PaletteItemsControl : ItemsControl
    {
        static PaletteItemsControl()
        {
            // Points the default style lookup at this type, so a theme style keyed to
            // PaletteItemsControl is applied instead of the plain ItemsControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PaletteItemsControl), new FrameworkPropertyMetadata(typeof(PaletteItemsControl)));
        }

        public PaletteItemsControl()
        {
        }

        #region Overrides of ItemsControl

        /// <summary>
        /// Only Palette items are subscribed here; any other item type added directly is skipped.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Only Palette items are subscribed, so a generated container for a non-Palette item
            // raises nothing here.
            if (e.NewItems != null)
            {
                foreach (object newItem in e.NewItems)
                {
                    Palette palette = newItem as Palette;
                    if (palette != null)
                    {
                        palette.IsPaletteVisibleChanged += PaletteIsExpandedChanged;
                    }
                }
            }
            if (e.OldItems != null)
            {
                foreach (object oldItem in e.OldItems)
                {
                    Palette palette = oldItem as Palette;
                    if (palette != null)
                    {
                        palette.IsPaletteVisibleChanged -= PaletteIsExpandedChanged;
                    }
                }
            }
            // Runs after every collection change, including one where both NewItems and OldItems
            // are null, so HasVisibleChildren always reflects the current Items.
            PaletteIsExpandedChanged();
        }

        object _item;

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A Palette or Separator item is its own container; any other item gets a Palette from
            // GetContainerForItemOverride.
            bool result = item is Palette || item is Separator;
            if (!result)
            {
                _item = item;
            }
            return result;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new Palette();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // After the base preparation, hands the container, its item and this control to
            // Palette's static helper.
            Palette.PrepareContainerForAccordionItemOverride(element, item, this);
        }

        #endregion

        internal void OnItemSelected(Palette item)
        {
            // In ZeroOrMore or any other multi-expand mode, selecting a palette leaves the others
            // untouched.
            if (SelectionMode != AccordionSelectionMode.Single && SelectionMode != AccordionSelectionMode.ZeroOrOne)
            {
                return;
            }

            // Each item is resolved to its Palette container; items without one are skipped.
            foreach (object element in Items)
            {
                Palette otherItem = element as Palette ?? ItemContainerGenerator.ContainerFromItem(element) as Palette;
                if (otherItem == null || otherItem == item)
                {
                    continue;
                }

                // Collapses every other expanded palette, so at most the selected one stays open.
                // For example, with A and C expanded, selecting B collapses both A and C.
                if (otherItem.IsExpanded)
                {
                    otherItem.IsExpanded = false;
                }
            }
        }

        #region HasVisibleChildren

        /// <summary>
        /// True while at least one Palette item reports IsPaletteVisible; it is recomputed rather
        /// than set from outside in the shown code.
        /// </summary>
        public static readonly DependencyProperty HasVisibleChildrenProperty = DependencyProperty.Register(
             "HasVisibleChildren", typeof(bool), typeof(PaletteItemsControl), new PropertyMetadata(default(bool), OnHasVisibleChildrenPropertyChanged));

        public bool HasVisibleChildren
        {
            get { return (bool)GetValue(HasVisibleChildrenProperty); }
            set { SetValue(HasVisibleChildrenProperty, value); }
        }

        private static void OnHasVisibleChildrenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PaletteItemsControl)d).OnHasVisibleChildrenChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Hook for derived controls to react when HasVisibleChildren flips.
        /// </summary>
        protected virtual void OnHasVisibleChildrenChanged(bool oldValue, bool newValue)
        {
        }

        #endregion

        private void PaletteIsExpandedChanged(object sender, RoutedPropertyChangedEventArgs<bool> e) => PaletteIsExpandedChanged();

        /// <summary>
        /// Stops at the first visible Palette item. For example, with [Separator, hidden Palette,
        /// visible Palette] the result is true at the third item, and an empty Items collection
        /// gives false. Only items that are Palette objects themselves are checked, not generated
        /// containers.
        /// </summary>
        private void PaletteIsExpandedChanged()
        {
            foreach (object element in Items)
            {
                Palette palette = element as Palette;
                if (palette != null && palette.IsPaletteVisible)
                {
                    HasVisibleChildren = true;
                    return;
                }
            }
            HasVisibleChildren = false;
        }

        #region SelectionMode

        /// <summary>
        /// Defaults to ZeroOrMore, which lets any number of palettes stay expanded.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(AccordionSelectionMode), typeof(PaletteItemsControl), new PropertyMetadata(AccordionSelectionMode.ZeroOrMore, OnSelectionModePropertyChanged));

        public AccordionSelectionMode SelectionMode
        {
            get { return (AccordionSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        private static void OnSelectionModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PaletteItemsControl)d).OnSelectionModeChanged((AccordionSelectionMode)e.OldValue, (AccordionSelectionMode)e.NewValue);
        }

        protected virtual void OnSelectionModeChanged(AccordionSelectionMode oldValue, AccordionSelectionMode newValue)
        {
            // Only a switch into ZeroOrOne with a non-empty Items collection is acted on; other
            // modes are enforced only when a palette is selected.
            if (newValue == AccordionSelectionMode.ZeroOrOne && Items != null && Items.Count > 0)
            {
                int index = -1;
                int count = 0;
                // Items that are not an Expander here, or not a Palette below, are skipped.
                foreach (object element in Items)
                {
                    Expander item = element as Expander;
                    if (item != null && item.IsExpanded)
                    {
                        index = count;
                        break;
                    }

                    count++;
                }

                // If nothing is expanded, index falls back to 0. The second loop then finds no
                // expanded palette, so nothing changes.
                if (index == -1)
                {
                    index = 0;
                }

                foreach (object element in Items)
                {
                    Palette item = element as Palette;
                    if (item != null && item.IsExpanded)
                    {
                        // Keeps the palette at the found index open and collapses the rest,
                        // comparing by reference. For example, with [A collapsed, B expanded, C
                        // expanded], index is 1, so B stays open and C collapses.
                        item.IsExpanded = Items[index] == item;
                    }
                }
            }
        }
        #endregion
    }
}
