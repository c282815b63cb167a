/*
 * Carries the state of a pan-and-zoom change through WPF routed-event handling. It holds the
 * current offset, zoom, extent and viewport, each with its change since the previous state. The
 * internal constructor fixes these values, and read-only properties expose them split into X/Y or
 * Width/Height parts. The zoom settings at the end can be changed by handlers after the event is
 * raised.
 */
using System.Collections.Generic;
using System.Windows;

namespace Calretec.Controls
{
    public class PanAndZoomChangedEventArgs : RoutedEventArgs
    {
        private Vector _offset;
        private Vector _offsetChange;
        private double _zoom;
        private double _zoomChange;
        private Size _extent;
        private Vector _extentChange;
        private Size _viewport;
        private Vector _viewportChange;

        /// <summary>
        /// Only code in the same assembly can create these arguments. The four change values are
        /// given by the caller, not computed here.
        /// </summary>
        internal PanAndZoomChangedEventArgs(Vector offset, Vector offsetChange, double zoom, double zoomChange, Size extent, Vector extentChange, Size viewport, Vector viewportChange)
        {
            _offset = offset;
            _offsetChange = offsetChange;
            _zoom = zoom;
            _zoomChange = zoomChange;
            _extent = extent;
            _extentChange = extentChange;
            _viewport = viewport;
            _viewportChange = viewportChange;
        }

        public double HorizontalOffset => _offset.X;

        public double VerticalOffset => _offset.Y;

        public double HorizontalChange => _offsetChange.X;

        public double VerticalChange => _offsetChange.Y;

        public double ViewportWidth => _viewport.Width;

        public double ViewportHeight => _viewport.Height;

        /// <summary>
        /// The viewport change is stored as a Vector whose X part is the width change and whose Y
        /// part is the height change; extent changes follow the same layout.
        /// </summary>
        public double ViewportWidthChange => _viewportChange.X;

        public double ViewportHeightChange => _viewportChange.Y;

        public double ExtentWidth => _extent.Width;

        public double ExtentHeight => _extent.Height;

        public double ExtentWidthChange => _extentChange.X;

        public double ExtentHeightChange => _extentChange.Y;

        public double Zoom => _zoom;

        public double ZoomChange => _zoomChange;

        /// <summary>
        /// Casts to the typed handler and calls it directly, so handlers receive this object as
        /// PanAndZoomChangedEventArgs. The cast throws if a handler of another delegate type is
        /// registered.
        /// </summary>
        protected override void InvokeEventHandler(System.Delegate generic, object target)
        {
            PanAndZoomChangedEventHandler handler = (PanAndZoomChangedEventHandler)generic;
            handler(target, this);
        }

        private bool _isZoomChainingEnabled = false;
        public bool IsZoomChainingEnabled
        {
            get { return _isZoomChainingEnabled; }
            set { _isZoomChainingEnabled = value; }
        }

        private bool _isZoomInertiaEnabled = false;
        public bool IsZoomInertiaEnabled
        {
            get { return _isZoomInertiaEnabled; }
            set { _isZoomInertiaEnabled = value; }
        }

        private double _maxZoomFactor = 10.0;
        public double MaxZoomFactor
        {
            get { return _maxZoomFactor; }
            set { _maxZoomFactor = value; }
        }

        /// <summary>
        /// The literal is a float widened to double, so the stored value is about 0.100000001
        /// rather than exactly 0.1.
        /// </summary>
        private double _minZoomFactor = 0.1f;
        public double MinZoomFactor
        {
            get { return _minZoomFactor; }
            set { _minZoomFactor = value; }
        }

        private ZoomMode _zoomMode = Calretec.Controls.ZoomMode.Enabled;
        public ZoomMode ZoomMode
        {
            get { return _zoomMode; }
            set { _zoomMode = value; }
        }

        /// <summary>
        /// Each instance starts with its own list of doubling zoom steps from 0.125 to 16. The
        /// property has no setter, but callers can still add to or remove from this list.
        /// </summary>
        private IList<double> _zoomSnapPoints = new List<double>(new double[] { 0.125, 0.25, 0.5, 1.0, 2.0, 4.0, 8.0, 16.0 });

        public IList<double> ZoomSnapPoints
        {
            get { return _zoomSnapPoints; }
        }

        private SnapPointsType _zoomSnapPointsType = SnapPointsType.Optional;
        public SnapPointsType ZoomSnapPointsType
        {
            get { return _zoomSnapPointsType; }
            set { _zoomSnapPointsType = value; }
        }
    }
}
