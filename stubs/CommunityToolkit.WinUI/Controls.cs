// Stand-in for CommunityToolkit.WinUI.Controls.Sizers, .Segmented and .Primitives (NuGet, not served here),
// used only when the build does not run on Windows (see WinUI.Stubs.targets). Only the types and members
// part 001 uses: GridSplitter (does not resize), Segmented/SegmentedItem (a plain list), WrapLayout
// (lays items out in one stack).
using Microsoft.UI.Xaml.Controls;

namespace CommunityToolkit.WinUI.Controls
{
    public class GridSplitter : Control
    {
        public enum GridResizeDirection { Auto, Columns, Rows }

        public enum GridResizeBehavior { BasedOnAlignment, PreviousAndCurrent, PreviousAndNext, CurrentAndNext }

        public GridResizeDirection ResizeDirection { get; set; }

        public GridResizeBehavior ResizeBehavior { get; set; }
    }

    public class Segmented : ListViewBase
    {
    }

    public class SegmentedItem : ListViewItem
    {
    }

    public class WrapLayout : StackLayout
    {
        public double HorizontalSpacing { get; set; }

        public double VerticalSpacing { get; set; }
    }
}

namespace CommunityToolkit.WinUI
{
    // Imported by 001 (McBrowserView) with nothing used from it.
}
