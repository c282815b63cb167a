using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
    /// <summary>
    /// The members the partial controls call and their other halves lack.
    /// </summary>
    public partial class Picker
    {
        /// <summary>
        /// The logical parent, else the visual one.
        /// </summary>
        internal static DependencyObject GetParentElement(DependencyObject element)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(element);
            if (parent == null && (element is Visual || element is System.Windows.Media.Media3D.Visual3D))
                parent = VisualTreeHelper.GetParent(element);
            return parent;
        }
    }

    public partial class FlyoutButton
    {
        /// <summary>
        /// The logical parent, else the visual one.
        /// </summary>
        private static DependencyObject GetLogicalParent(DependencyObject element) => Picker.GetParentElement(element);
    }

    public partial class ListBoxEx
    {
        /// <summary>
        /// Selects the container of the item and brings it into view once it exists.
        /// </summary>
        private void EnsureVisualSelection(object item)
        {
            if (item == null)
                return;
            if (this.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem container)
            {
                container.IsSelected = true;
                container.BringIntoView();
            }
            else
            {
                this.ScrollIntoView(item);
            }
        }
    }

    public partial class RangeSlider
    {
        private const string SelectionRangeTemplateName = "PART_SelectionRange";
        private const string MinTrackTemplateName = "PART_MinTrack";
        private const string MaxTrackTemplateName = "PART_MaxTrack";
        private const string MiddleTrackTemplateName = "PART_MiddleTrack";

        private sealed partial class KeyGesture2
        {
            /// <summary>
            /// Reversed when the slider's direction is; a horizontal gesture also flips in a
            /// right-to-left layout.
            /// </summary>
            private bool IsReversed(RangeSlider slider)
            {
                bool reversed = slider.IsDirectionReversed;
                if (this._isHorizontal && slider.FlowDirection == FlowDirection.RightToLeft)
                    reversed = !reversed;
                return reversed;
            }
        }
    }

    public partial class QuadSlider
    {
        private sealed partial class KeyGesture
        {
            /// <summary>
            /// Reversed when the slider's direction is; a horizontal gesture also flips in a
            /// right-to-left layout.
            /// </summary>
            private bool IsReversed(QuadSlider slider)
            {
                bool reversed = slider.IsDirectionReversed;
                if (this._isHorizontal && slider.FlowDirection == FlowDirection.RightToLeft)
                    reversed = !reversed;
                return reversed;
            }
        }
    }
}

namespace Calretec.Controls
{
    public partial class OverflowableStackPanel3
    {
        private partial struct StackHelper
        {
            /// <summary>
            /// The stacking length of a horizontal stack, the cross length of a vertical one.
            /// </summary>
            internal double Width
            {
                get { return _orientation == System.Windows.Controls.Orientation.Horizontal ? StackLength : PixedTypeLength; }
                set
                {
                    if (_orientation == System.Windows.Controls.Orientation.Horizontal)
                        StackLength = value;
                    else
                        PixedTypeLength = value;
                }
            }

            internal double Height
            {
                get { return _orientation == System.Windows.Controls.Orientation.Horizontal ? PixedTypeLength : StackLength; }
                set
                {
                    if (_orientation == System.Windows.Controls.Orientation.Horizontal)
                        PixedTypeLength = value;
                    else
                        StackLength = value;
                }
            }
        }
    }
}

namespace Calretec.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class Palette
    {
        /// <summary>
        /// Attaches a palette container to the items control that made it.
        /// </summary>
        internal static void PrepareContainerForAccordionItemOverride(DependencyObject element, object item, ItemsControl itemsControl)
        {
            OnItemsControlChanged(element, null, itemsControl);
        }
    }

    public partial class PaletteItemsControl
    {
        /// <summary>
        /// An expanded palette counts as the selected one.
        /// </summary>
        internal void PaletteExpanded(Palette palette)
        {
            this.OnItemSelected(palette);
        }
    }
}

namespace Calretec.Controls
{
    public static partial class StyleService
    {
        /// <summary>
        /// The sort order of an editor icon in the property grid. Icons carry no order of their
        /// own, so every icon gives 0 and the editors keep the order of their properties.
        /// </summary>
        public static int GetOrder(string icon)
        {
            return 0;
        }
    }
}

namespace Calretec.Controls
{
    using System.Windows;

    public partial class ColorPicker
    {
        /// <summary>
        /// Whether the drop-down of the picker part is open (its template binds the two).
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = Picker.IsDropDownOpenProperty.AddOwner(typeof(ColorPicker));

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }
    }
}
