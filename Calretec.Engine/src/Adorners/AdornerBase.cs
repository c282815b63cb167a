/*
 * Hosts a WPF adorner that draws outline feedback over an element, keeps its stroke widths matched
 * to the view's zoom, and can carry child visuals. The constructor builds pens whose widths are
 * multiples of the inverse zoom factor. It then listens weakly to the view's ZoomFactor changes
 * and strongly to the tool manager's ActiveToolChanged event. On a zoom change the pens are
 * rescaled in place and subclasses are notified. OnRender builds Feedback through OnBuildFeedback
 * only while it is null, so InvalidateFeedback is the way to force a rebuild. Disposal removes
 * both subscriptions and clears the view reference, after which View, ViewModel, ToolManager and
 * the zoom properties throw.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.ViewModels;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners {
    /// <summary>
    /// Hit testing is switched off in the constructor, so mouse input passes through to the
    /// elements beneath; subclasses override OnBuildFeedback and the tool and zoom hooks.
    /// </summary>
    public class AdornerBase : Adorner, INotifyPropertyChanged, IDisposable, IWeakEventListener {
        #region Private Members

        /// <summary>
        /// Source of the zoom factor and of the view model that leads to the tool manager; set to
        /// null by DisposeManagedResources.
        /// </summary>
        EngineView _view;
        /// <summary>
        /// Cached feedback geometry; null means OnRender must call OnBuildFeedback again.
        /// </summary>
        Geometry _geometry;

        /// <summary>
        /// Stays null until Children is read, in which case VisualChildrenCount reports 0.
        /// </summary>
        protected ObservableCollection<Visual> _children;
        /// <summary>
        /// Copy of the children taken after every collection change; the Reset branch detaches from
        /// this copy.
        /// </summary>
        private List<Visual> _attachedChildren = new List<Visual>();

        /// <summary>
        /// Set by subclasses; when true, a zoom change also calls InvalidateVisual.
        /// </summary>
        private bool _invalidateVisualOnZoomFactorChanged;
        private PropertyChangedEventHandler _propertyChanged;
        private EventHandler _disposed;
        private bool _isDisposing;
        private bool _isDisposed;
        /// <summary>
        /// Widths of these pens are in the adorned element's units; most are multiples of
        /// InvZoomFactor, so at zoom 2 WhitePen is 0.5 wide and WhitePenShadow 1.5, while both
        /// yellow pens stay at 1.0.
        /// </summary>
        private Pen _whitePen;
        private Pen _yellowPen;
        private Pen _snappingPen;
        private Pen _whitePenShadow;
        private Brush _shadowBrush;
        private Pen _boldWhitePen;
        private Pen _boldWhiteDashedPen;
        private Pen _whiteDashedPen;
        private Pen _yellowDashedPen;
        private Pen _whiteDashedPenShadow;
        #endregion

        #region Constructor

        /// <summary>
        /// The view must be non-null with a view model, since InvZoomFactor and ToolManager are
        /// read here; a DpiAwareZoomFactor of 0 makes InvZoomFactor positive infinity.
        /// </summary>
        public AdornerBase(EngineView view, UIElement adornedElement) : base(adornedElement) {
            _view = view;

            // Keeps the adorner out of hit testing so it never takes mouse input from what it
            // covers.
            IsHitTestVisible = false;
            SnapsToDevicePixels = true;

            BoldWhitePen = new Pen(Brushes.White, 2.0 * InvZoomFactor);
            WhitePen = new Pen(Brushes.White, InvZoomFactor);
            YellowPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 255, 201, 14)), 1.0);
            SnappingPen = new Pen(Brushes.Yellow, InvZoomFactor);
            WhitePenShadow = new Pen(new SolidColorBrush(Color.FromArgb(192, 0, 0, 0)), 3.0 * InvZoomFactor);
            // DashStyle lengths are multiples of the pen thickness, so a dash of 6 on a pen 0.5
            // wide spans 3 units and shrinks further as zoom grows.
            WhiteDashedPen = new Pen(Brushes.White, InvZoomFactor) { DashStyle = new DashStyle(new double[] { 6.0 }, 0.0) };
            YellowDashedPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 255, 201, 14)), 1.0) { DashStyle = new DashStyle(new double[] { 6.0 }, 0.0) };
            BoldWhiteDashedPen = new Pen(Brushes.White, 2.0 * InvZoomFactor) { DashStyle = new DashStyle(new double[] { 3.0 }, 0.0) };
            WhiteDashedPenShadow = new Pen(new SolidColorBrush(Color.FromArgb(192, 0, 0, 0)), 3.0 * InvZoomFactor) { DashStyle = new DashStyle(new double[] { 2.0 }, 0.0) };
            ShadowBrush = new SolidColorBrush(Color.FromArgb(128, 255, 201, 14));

            // The weak listener keeps the view from holding this adorner alive; notifications
            // arrive through ReceiveWeakEvent, filtered to ZoomFactor.
            PropertyChangedEventManager.AddListener(View, this, nameof(EngineView.ZoomFactor));
            // Strong subscription, removed in DisposeManagedResources.
            ToolManager.ActiveToolChanged += OnToolManagerActiveToolChanged;
        }

        /// <summary>
        /// A tool that is not a Tool reaches both hooks as null; the behavior is taken from the
        /// tool's DataContext.
        /// </summary>
        private void OnToolManagerActiveToolChanged(object sender, ToolEventArgs e) {
            var tool = e.Tool as Tool;
            OnActiveToolChanged(tool);
            OnActiveToolBehaviorChanged(tool?.DataContext as ToolBehavior);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Null when the active tool is not a Tool, and ActiveToolBehavior is then null too.
        /// </summary>
        public Tool ActiveTool => ToolManager.ActiveTool as Tool;
        public ToolBehavior ActiveToolBehavior => ActiveTool?.DataContext as ToolBehavior;

        /// <summary>
        /// Called only when the active tool changes; the tool active at construction is not
        /// reported, so a subclass needing it reads ActiveTool.
        /// </summary>
        protected virtual void OnActiveToolChanged(Tool tool) {
        }
        protected virtual void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior) {
        }

        public bool InvalidateVisualOnZoomFactorChanged {
            get => _invalidateVisualOnZoomFactorChanged;
            protected set => _invalidateVisualOnZoomFactorChanged = value;
        }

        /// <summary>
        /// The first read creates the collection and hooks its change handler, so children join the
        /// visual tree as they are added.
        /// </summary>
        public ObservableCollection<Visual> Children {
            get {
                if (_children == null) {
                    _children = new ObservableCollection<Visual>();
                    _children.CollectionChanged += OnChildrenCollectionChanged;
                }

                return _children;
            }
        }

        /// <summary>
        /// Children are attached to the visual tree as they enter the collection and detached as
        /// they leave; a Reset from Clear carries no OldItems, so the children attached before it
        /// are detached from the copy kept of them.
        /// </summary>
        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Reset) {
                foreach (Visual item in _attachedChildren) {
                    RemoveVisualChild(item);
                }
            }
            if (e.NewItems != null) {
                foreach (Visual item in e.NewItems) {
                    AddVisualChild(item);
                }
            }
            if (e.OldItems != null) {
                foreach (Visual item in e.OldItems) {
                    RemoveVisualChild(item);
                }
            }
            _attachedChildren = new List<Visual>(_children);

            // Requests a new measure pass so MeasureOverride measures the new set of children.
            InvalidateMeasure();
        }

        /// <summary>
        /// WPF enumerates visual children through this count and GetVisualChild, which index
        /// straight into _children.
        /// </summary>
        protected override int VisualChildrenCount => _children != null ? _children.Count : 0;

        protected override Visual GetVisualChild(int index) {
            return _children[index];
        }

        /// <summary>
        /// Each child must be a UIElement or the cast throws; the base result is returned, so
        /// children's desired sizes do not change the adorner's size.
        /// </summary>
        protected override Size MeasureOverride(Size constraint) {
            if (_children != null) {
                _children.ForEach(child => {
                    ((UIElement)child).Measure(constraint);
                });
            }

            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Every child is placed at the origin with its desired size, so a child wanting 20x10 gets
        /// Rect(0,0,20,10); any other position must come from the child itself.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize) {
            if (_children != null) {
                _children.ForEach(child => {
                    ((UIElement)child).Arrange(new Rect(((UIElement)child).DesiredSize));
                });
            }

            return base.ArrangeOverride(finalSize);
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Explicit accessors over _propertyChanged; in this class the event is raised only for
        /// ZoomFactor by OnReceivePropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add => _propertyChanged += value;
            remove => _propertyChanged -= value;
        }

        protected void RaisePropertyChanged(string propertyName) {
            if (_propertyChanged != null) {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region IDisposable interface

        /// <summary>
        /// Raised from a finally block at the end of managed disposal, so it fires even when
        /// DisposeManagedResources throws.
        /// </summary>
        public event EventHandler Disposed {
            add => _disposed += value;
            remove => _disposed -= value;
        }

        #region Object finalizer

        /// <summary>
        /// The finalizer path runs only DisposeUnmanagedResources; managed cleanup and the Disposed
        /// event are skipped.
        /// </summary>
        ~AdornerBase() {
            Dispose(false);
        }

        #endregion

        #region Dispose method

        /// <summary>
        /// SuppressFinalize sits in finally so the finalizer does not run later even when disposal
        /// throws.
        /// </summary>
        public void Dispose() {
            try {
                Dispose(true);
            } finally {
                GC.SuppressFinalize(this);
            }
        }
        
        /// <summary>
        /// Dispose pattern similar to that described in Framework Design Guidelines.
        /// </summary>
        private void Dispose(bool disposing) {
            // Unmanaged cleanup runs on both paths; the IsDisposing check stops a reentrant
            // Dispose from running managed cleanup a second time.
            if (IsDisposed)
                return;

            DisposeUnmanagedResources();

            if (!disposing || IsDisposing)
                return;

            IsDisposing = true;
            
            try {
                DisposeManagedResources();
            } finally {
                IsDisposing = false;
                // Set in finally, so a throwing DisposeManagedResources still leaves the object
                // marked disposed and later Dispose calls return at once.
                IsDisposed = true;

                if (_disposed != null)
                    _disposed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Release unmanaged resources.
        /// </summary>
        protected virtual void DisposeUnmanagedResources() {

        }

        /// <summary>
        /// An override that skips the base call leaves the ActiveToolChanged subscription and the
        /// weak zoom listener in place.
        /// </summary>
        protected virtual void DisposeManagedResources() {

            // 監視解除
            if (_view != null) {
                // Done inside the null check because the ToolManager getter goes through _view.
                ToolManager.ActiveToolChanged -= OnToolManagerActiveToolChanged;

                PropertyChangedEventManager.RemoveListener(_view, this, nameof(EngineView.ZoomFactor));
                _view = null;
            }

            if (_children != null) {
                _children.CollectionChanged -= OnChildrenCollectionChanged;
                _children.Clear();
                _children = null;
            }

            _geometry = null;
        }

        /// <summary>
        /// Checks IsDisposed only, so calls made while disposal is running do not throw.
        /// </summary>
        protected void ThrowIfDisposed() {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        protected void ThrowIfDisposed(string message) {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name, message);
        }

        public bool IsDisposing {
            get => _isDisposing;
            private set => _isDisposing = value;
        }

        public bool IsDisposed {
            get => _isDisposed;
            private set => _isDisposed = value;
        }

        #endregion

        #endregion

        #region IWeakEventListener interface

        /// <summary>
        /// Returns true only when OnReceivePropertyChanged handles the event; events from any other
        /// manager return false.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, System.EventArgs e) {
            if (managerType == typeof (PropertyChangedEventManager)) {

                // The cast holds because PropertyChangedEventManager delivers
                // PropertyChangedEventArgs.
                if (OnReceivePropertyChanged(sender, ((PropertyChangedEventArgs) e).PropertyName))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The existing pens are changed in place rather than replaced, so code holding a pen sees
        /// the new width; at zoom 4 WhitePen becomes 0.25, BoldWhitePen 0.5 and both shadow pens
        /// 0.75.
        /// </summary>
        protected virtual bool OnReceivePropertyChanged(object sender, string propertyName) {
            if (propertyName != nameof(EngineView.ZoomFactor))
                return false;

            WhitePen.Thickness = InvZoomFactor;
            YellowPen.Thickness = 1.0;
            SnappingPen.Thickness = InvZoomFactor;
            BoldWhitePen.Thickness = 2.0 * InvZoomFactor;
            WhitePenShadow.Thickness = 3.0 * InvZoomFactor;
            WhiteDashedPen.Thickness = InvZoomFactor;
            YellowDashedPen.Thickness = 1.0;
            BoldWhiteDashedPen.Thickness = 2.0 * InvZoomFactor;
            WhiteDashedPenShadow.Thickness = 3.0 * InvZoomFactor;

            if (InvalidateVisualOnZoomFactorChanged)
                InvalidateVisual();

            // Listeners and OnZoomChanged run after the pens are rescaled, so they already see the
            // new widths.
            RaisePropertyChanged(propertyName);
            OnZoomChanged();

            return true;
        }

        #endregion

        #region Properties

        public Pen WhitePen {
            get => _whitePen;
            private set => _whitePen = value;
        }

        public Pen YellowPen {
            get => _yellowPen;
            private set => _yellowPen = value;
        }

        public Pen SnappingPen {
            get => _snappingPen;
            private set => _snappingPen = value;
        }

        public Pen WhitePenShadow {
            get => _whitePenShadow;
            private set => _whitePenShadow = value;
        }

        public Brush ShadowBrush {
            get => _shadowBrush;
            private set => _shadowBrush = value;
        }

        public Pen BoldWhitePen {
            get => _boldWhitePen;
            private set => _boldWhitePen = value;
        }

        public Pen BoldWhiteDashedPen {
            get => _boldWhiteDashedPen;
            private set => _boldWhiteDashedPen = value;
        }

        public Pen WhiteDashedPen {
            get => _whiteDashedPen;
            private set => _whiteDashedPen = value;
        }

        public Pen YellowDashedPen {
            get => _yellowDashedPen;
            private set => _yellowDashedPen = value;
        }

        public Pen WhiteDashedPenShadow {
            get => _whiteDashedPenShadow;
            private set => _whiteDashedPenShadow = value;
        }

        /// <summary>
        /// Resolved through the view's view model each time; after disposal _view is null and this
        /// throws NullReferenceException.
        /// </summary>
        protected ToolManager ToolManager => ViewModel.DesignerContext.ToolManager;

        protected double ZoomFactor => _view.DpiAwareZoomFactor;
        protected virtual void OnZoomChanged() {
        }
        /// <summary>
        /// Reciprocal of the DPI-aware zoom, so a factor of 1.25 gives 0.8.
        /// </summary>
        protected double InvZoomFactor => 1.0 / ZoomFactor;

        protected EngineView View => _view;
        protected EngineViewModel ViewModel => _view.ViewModel;


        #endregion

        #region Rendering

        /// <summary>
        /// Feedback is rebuilt only while it is null; a null result or Geometry.Empty draws
        /// nothing, so the default OnBuildFeedback never draws.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext) {
            if (Feedback == null)
                Feedback = OnBuildFeedback();
            if (Feedback == null || Feedback == Geometry.Empty)
                return;

            // Draw feedback
            drawingContext.DrawGeometry(null, WhitePenShadow, Feedback);
            // The white stroke goes over the shadow stroke, which is three times as wide, leaving
            // a dark border on each side of the line.
            drawingContext.DrawGeometry(null, WhitePen, Feedback);
        }

        #endregion

        #region Feedback

        /// <summary>
        /// Assigning the same reference does nothing; any other value requests a new render.
        /// </summary>
        protected Geometry Feedback {
            get => _geometry;
            set {
                if (_geometry == value)
                    return;

                _geometry = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Clearing the cache triggers InvalidateVisual, and the next OnRender calls
        /// OnBuildFeedback; when Feedback is already null nothing happens.
        /// </summary>
        protected void InvalidateFeedback() {
            Feedback = null;
        }

        protected virtual Geometry OnBuildFeedback() {
            return Geometry.Empty;
        }

        /// <summary>
        /// Draws a straight segment perpendicular to the line from center to point, centered at
        /// point moved offset units outward; its ends lie angleDelta units to either side. When
        /// point equals center, Normalize yields NaN coordinates.
        /// </summary>
        protected void DrawArc(DrawingContext context, Point center, Point point, Pen pen, double angleDelta, double offset = 0.0) {
            var vector = point - center;
            vector.Normalize();
            var perpendicularVector = vector.Perpendicular();

            var startPoint = point + vector * offset + perpendicularVector * angleDelta;
            var endPoint = point + vector * offset - perpendicularVector * angleDelta;

            var geometry = new StreamGeometry();
            using (var c = geometry.Open()) {
                c.BeginFigure(startPoint, false, false);
                c.LineTo(endPoint, true, false);
                c.Close();
            }
            geometry.Freeze();

            context.DrawGeometry(null, pen, geometry);
        }

        /// <summary>
        /// Both points are mapped through matrix, then the triangle is built pointing along +X and
        /// rotated about endPoint by the line's angle in degrees, as RotateAt expects. With size 8
        /// and Center, offset grows by 4, so the tip lies 4 past endPoint and the base 4 before it,
        /// centering the head; Left adds nothing, so the tip sits on endPoint.
        /// </summary>
        protected void DrawArrowHead(DrawingContext context, Matrix matrix, Point startPoint, Point endPoint, Brush brush, Pen pen, double size = 8.0, HorizontalAlignment alignment = HorizontalAlignment.Center, double offset = 0.0) {
            startPoint = startPoint * matrix;
            endPoint = endPoint * matrix;
            Matrix endMatrix = Matrix.Identity;
            endMatrix.RotateAt((Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X) * 180.0 / Math.PI), endPoint.X, endPoint.Y);

            switch (alignment) {
                case HorizontalAlignment.Center:
                    offset += size * 0.5;
                    break;
                case HorizontalAlignment.Right:
                    offset += size * 0.5;
                    break;
            }

            var e1 = new Point(endPoint.X + offset -  size, endPoint.Y + size * 0.5) * endMatrix;
            var e2 = new Point(endPoint.X + offset - size, endPoint.Y - size * 0.5) * endMatrix;
            var e3 = new Point(endPoint.X + offset, endPoint.Y) * endMatrix;

            var geometry = new StreamGeometry();
            using (var c = geometry.Open()) {
                c.BeginFigure(e1, true, true);
                c.LineTo(e2, true, false);
                c.LineTo(e3, true, false);
                c.Close();
            }

            geometry.Freeze();

            context.DrawGeometry(brush, pen, geometry);
        }

        /// <summary>
        /// Draws only the shaft, from startPoint moved offset along the line to endPoint moved
        /// offset minus size, which is where the head's base lies. With size 8 and Center, the
        /// shaft runs from 4 past the start to 4 before the end.
        /// </summary>
        protected void DrawArrowBody(DrawingContext context, Matrix matrix, Point startPoint, Point endPoint, Pen pen, double size = 8.0, HorizontalAlignment alignment = HorizontalAlignment.Center, double offset = 0.0) {
            startPoint = startPoint * matrix;
            endPoint = endPoint * matrix;
            Matrix startMatrix = Matrix.Identity;
            startMatrix.RotateAt((Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X) * 180.0 / Math.PI), startPoint.X, startPoint.Y);
            Matrix endMatrix = Matrix.Identity;
            endMatrix.RotateAt((Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X) * 180.0 / Math.PI), endPoint.X, endPoint.Y);

            switch (alignment) {
                case HorizontalAlignment.Center:
                    offset += size * 0.5;
                    break;
                case HorizontalAlignment.Right:
                    offset += size * 0.5;
                    break;
            }
            
            var s1 = new Point(startPoint.X + offset, startPoint.Y) * startMatrix;

            var geometry = new StreamGeometry();
            using (var c = geometry.Open()) {
                var e1 = new Point(endPoint.X + offset - size, endPoint.Y) * endMatrix;

                c.BeginFigure(s1, true, false);
                c.LineTo(e1, true, false);
                c.Close();
            }

            geometry.Freeze();

            context.DrawGeometry(null, pen, geometry);
        }
        /// <summary>
        /// Puts the tail chevron, the head triangle and the shaft into one geometry, so one brush
        /// fills both ends and one pen strokes everything. With size 8 and Center, offset becomes
        /// 4: the chevron's tip s4 lies 4 past startPoint, its notch s1 4 before it, and its back
        /// corners 8 before it at 4 to either side. The shaft runs from s4 to 4 before endPoint,
        /// the base of the head.
        /// </summary>
        protected void DrawArrow(DrawingContext context, Matrix matrix, Point startPoint, Point endPoint, Brush brush, Pen pen, double size = 8.0, HorizontalAlignment alignment = HorizontalAlignment.Center, double offset = 0.0) {
            startPoint = startPoint * matrix;
            endPoint = endPoint * matrix;
            Matrix startMatrix = Matrix.Identity;
            startMatrix.RotateAt((Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X) * 180.0 / Math.PI), startPoint.X, startPoint.Y);
            Matrix endMatrix = Matrix.Identity;
            endMatrix.RotateAt((Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X) * 180.0 / Math.PI), endPoint.X, endPoint.Y);

            switch (alignment) {
                case HorizontalAlignment.Center:
                    offset += size * 0.5;
                    break;
                case HorizontalAlignment.Right:
                    offset += size * 0.5;
                    break;
            }
            
            var s1 = new Point(startPoint.X - size + offset, startPoint.Y) * startMatrix;
            var s2 = new Point(startPoint.X - size * 1.5 + offset, startPoint.Y - size * 0.5) * startMatrix;
            var s3 = new Point(startPoint.X - size * 0.5 + offset, startPoint.Y - size * 0.5) * startMatrix;
            var s4 = new Point(startPoint.X + offset, startPoint.Y) * startMatrix;
            var s5 = new Point(startPoint.X - size * 0.5 + offset, startPoint.Y + size * 0.5) * startMatrix;
            var s6 = new Point(startPoint.X - size * 1.5 + offset, startPoint.Y + size * 0.5) * startMatrix;

            var geometry = new StreamGeometry();
            using (var c = geometry.Open()) {
                c.BeginFigure(s1, true, true);
                c.PolyLineTo(new[] { s2, s3, s4, s5, s6 }, true, false);

                var e1 = new Point(endPoint.X + offset - size, endPoint.Y + size * 0.5) * endMatrix;
                var e2 = new Point(endPoint.X + offset - size, endPoint.Y - size * 0.5) * endMatrix;
                var e3 = new Point(endPoint.X + offset, endPoint.Y) * endMatrix;

                c.BeginFigure(e1, true, true);
                c.LineTo(e2, true, false);
                c.LineTo(e3, true, false);

                var e4 = new Point(endPoint.X + offset - size, endPoint.Y) * endMatrix;

                c.BeginFigure(s4, true, false);
                c.LineTo(e4, true, false);
                c.Close();
            }

            geometry.Freeze();

            context.DrawGeometry(brush, pen, geometry);
        }
        /// <summary>
        /// Draws the same six-point chevron as DrawArrow's tail, rotated about startPoint, with no
        /// shaft or head.
        /// </summary>
        protected void DrawArrowTail(DrawingContext context, Matrix matrix, Point startPoint, Point endPoint, Brush brush, Pen pen, double size = 8.0, HorizontalAlignment alignment = HorizontalAlignment.Center, double offset = 0.0) {
            startPoint = startPoint * matrix;
            endPoint = endPoint * matrix;
            Matrix rotation = Matrix.Identity;
            rotation.RotateAt((Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X) * 180.0 / Math.PI), startPoint.X, startPoint.Y);
            
            switch (alignment) {
                case HorizontalAlignment.Center:
                    offset += size * 0.5;
                    break;
                case HorizontalAlignment.Right:
                    offset += size * 0.5;
                    break;
            }

            var p1 = new Point(startPoint.X - size + offset, startPoint.Y) * rotation;
            var p2 = new Point(startPoint.X - size * 1.5 + offset, startPoint.Y - size * 0.5) * rotation;
            var p3 = new Point(startPoint.X - size * 0.5 + offset, startPoint.Y - size * 0.5) * rotation;
            var p4 = new Point(startPoint.X + offset, startPoint.Y) * rotation;
            var p5 = new Point(startPoint.X - size * 0.5 + offset, startPoint.Y + size * 0.5) * rotation;
            var p6 = new Point(startPoint.X - size * 1.5 + offset, startPoint.Y + size * 0.5) * rotation;

            var geometry = new StreamGeometry();
            using (var c = geometry.Open()) {
                c.BeginFigure(p1, true, true);
                c.PolyLineTo(new[] { p2, p3, p4, p5, p6 }, true, false);
                c.Close();
            }

            geometry.Freeze();

            context.DrawGeometry(brush, pen, geometry);
        }

        #endregion
    }
}
