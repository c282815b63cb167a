/*
 * Contract for a scrollable, zoomable surface that a PanAndZoomViewer drives through ScrollOwner.
 * The surface reports its extent, viewport, offsets and zoom factor, and accepts line, page and
 * mouse-wheel scrolling along with zoom commands. Its scrolling members follow the shape of WPF's
 * IScrollInfo, and it adds a zoom factor, fit, fill and center modes, and a navigator flag.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls
{
    public interface IPanAndZoomInfo
    {
        /// <summary>
        /// The setters let the owning viewer switch scrolling on or off for each axis.
        /// </summary>
        bool CanVerticallyScroll { get; set; }
        bool CanHorizontallyScroll { get; set; }
        bool CenterIfFitting { get; set; }
        double ExtentWidth { get; }
        double ExtentHeight { get; }
        double ViewportWidth { get; }
        double ViewportHeight { get; }
        double HorizontalOffset { get; }
        double VerticalOffset { get; }
        double ZoomFactor { get; }
        bool NeedsNavigator { get; }
        bool Fit { get; }
        bool FitLimited { get; }
        bool Fill { get; }
        bool Center { get; }
        PanAndZoomViewer ScrollOwner { get; set; }

        void LineUp();
        void LineDown();
        void LineLeft();
        void LineRight();
        void PageUp();
        void PageDown();
        void PageLeft();
        void PageRight();
        void MouseWheelUp();
        void MouseWheelDown();
        void MouseWheelLeft();
        void MouseWheelRight();
        void DoMouseWheel(MouseWheelEventArgs e);
        void SetHorizontalOffset(double offset);
        void SetVerticalOffset(double offset);
        Rect MakeVisible(Visual visual, Rect rectangle);
        void SetZoomFactor(double factor);
        void ZoomToFit(bool limited);
        void ZoomToCenter();
        void ZoomToCenter(Size maxSize);
        void ZoomToCenter(Point center, double zoom, RelativeCoordinates relativeTo);
        void ZoomIn(Point center, RelativeCoordinates relativeTo);
        void ZoomOut(Point center, RelativeCoordinates relativeTo);
        void ZoomToFill(Point center, RelativeCoordinates relativeTo);
        void ZoomToRect(Rect rect, bool enlargeToFit);
        /// <summary>
        /// Sets both offsets and the zoom factor in one call, where SetHorizontalOffset,
        /// SetVerticalOffset and SetZoomFactor would each set only one of them.
        /// </summary>
        void SetView(double offsetX, double offsetY, double zoomFactor);
    }
}
