using Calretec.Documents;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;
using Calretec.Engine.ViewModels;
using Calretec.Engine.Views;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Calretec.Engine;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// Adapts the base tool callbacks, which pass positions as two-element double arrays, into
    /// Point-based virtual hooks that return false unless a subclass handles the input.
    /// </summary>
    public class ToolBehavior : ToolBehaviorBase, IWeakEventListener
    {
        public ToolBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }

        private bool _hasMouseMovedAfterDown = false;

        public bool HasMouseMovedAfterDown
        {
            get { return _hasMouseMovedAfterDown; }
            set { _hasMouseMovedAfterDown = value; }
        }

        /// <summary>
        /// Reads and writes the cursor of the artboard element, so ActiveView must be set and its
        /// Artboard must be a FrameworkElement or the cast throws.
        /// </summary>
        protected System.Windows.Input.Cursor Cursor
        {
            get { return ActiveView.Artboard.Cursor; }
            set { ActiveView.Artboard.Cursor = value; }
        }

        public EngineDocument ActiveDocument
        {
            // Returns null when the document is not an EngineDocument; the cast to DocumentView
            // still throws if the view is of another type.
            get { return ((DocumentView)ActiveView).Document as EngineDocument; }
        }

        public new EngineView ActiveView
        {
            get { return base.ActiveView as EngineView; }
        }

        public new EngineViewModel ActiveViewModel
        {
            get { return base.ActiveViewModel as EngineViewModel; }
        }

        /// <summary>The view the behaviour works on (its CanvasModel holds the tool configuration).</summary>
        protected EngineView CanvasContext => ActiveView;

        public override bool HandleLeftButtonDown(double[] pointerPosition, int clickCount)
        {
            // Reset before OnButtonDown so a subclass sees false for a new press, whatever the
            // previous gesture did.
            _hasMouseMovedAfterDown = false;
            return OnButtonDown(new Point(pointerPosition[0], pointerPosition[1]), clickCount);
        }

        public override bool HandleRightButtonDown(double[] pointerPosition)
        {
            return OnRightButtonDown(new Point(pointerPosition[0], pointerPosition[1]));
        }

        public override bool HandleRightButtonUp(double[] pointerPosition)
        {
            return OnRightButtonUp(new Point(pointerPosition[0], pointerPosition[1]));
        }

        public override bool HandleClickEnd(double[] pointerPosition, int clickCount)
        {
            return OnClickEnd(new Point(pointerPosition[0], pointerPosition[1]), clickCount);
        }

        public override bool HandleDrag(double[] dragStartPosition, double[] dragCurrentPosition)
        {
            try
            {
                return OnDrag(new Point(dragStartPosition[0], dragStartPosition[1]), new Point(dragCurrentPosition[0], dragCurrentPosition[1]));
            }
            finally
            {
                // Set in finally so the flag is raised even when OnDrag throws;
                // HandleLeftButtonDown clears it again for the next press.
                _hasMouseMovedAfterDown = true;
            }
        }

        public override bool HandleHover(double[] pointerPosition)
        {
            return OnHover(new Point(pointerPosition[0], pointerPosition[1]));
        }

        /// <summary>
        /// Hover exit clears the color and hue readouts on the view model before the subclass hook
        /// runs; when there is no view model only the hook runs.
        /// </summary>
        public override bool HandleHoverExit()
        {
            if (ActiveViewModel != null)
            {
                ActiveViewModel.CurrentColor = null;
                ActiveViewModel.CurrentHue = null;
            }

            return OnHoverExit();
        }

        /// <param name="pointerPosition">Position in document space.</param>
        /// <returns>True to handle.</returns>
        public override bool HandleMouseWheel(double[] pointerPosition,
           int delta)
        {
            return OnMouseWheel(new Point(pointerPosition[0], pointerPosition[1]), delta);
        }

        public override bool HandleDragEnd(double[] dragStartPosition, double[] dragEndPosition)
        {
            return OnDragEnd(new Point(dragStartPosition[0], dragStartPosition[1]), new Point(dragEndPosition[0], dragEndPosition[1]));
        }

        /// <summary>
        /// The design-surface Key is cast straight to the WPF Key enum, so the two enums must keep
        /// matching numeric values.
        /// </summary>
        public override bool HandleKey(Editor.DesignSurface.Tools.Key key, bool isDown)
        {
            return OnKey((System.Windows.Input.Key)key, isDown);
        }

        protected virtual bool OnKey(System.Windows.Input.Key key, bool isDown)
        {
            return false;
        }

        /// <summary>
        /// Called when the current tool's behavior receives mouse input.  This
        /// method is only invoked when the current tool is the tool that handles
        /// this behavior.
        /// </summary>
        /// <param name="pointerPosition">Position in document space.</param>
        /// <returns>True to handle.</returns>
        protected virtual bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            return false;
        }

        /// <summary>
        /// Called when the current tool's behavior receives mouse input.  This
        /// method is only invoked when the current tool is the tool that handles
        /// this behavior.
        /// </summary>
        /// <param name="pointerPosition">Position in document space.</param>
        /// <returns>True to handle.</returns>
        protected virtual bool OnRightButtonDown(Point pointerPosition)
        {
            return false;
        }

        protected virtual bool OnRightButtonUp(Point pointerPosition)
        {
            return false;
        }

        /// <summary>
        /// Called when the current tool's behavior receives mouse input.  This
        /// method is only invoked when the current tool is the tool that handles
        /// this behavior.
        /// </summary>
        /// <param name="pointerPosition">Position in document space.</param>
        /// <returns>True to handle.</returns>
        protected virtual bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            return false;
        }

        /// <summary>
        /// Called when the current tool's behavior receives mouse input.  This
        /// method is only invoked when the current tool is the tool that handles
        /// this behavior.
        /// </summary>
        /// <param name="dragStartPosition">Position where the drag started.</param>
        /// <param name="dragCurrentPosition">Current position of the drag.</param>
        /// <returns>True to handle.</returns>
        protected virtual bool OnDrag(Point dragStartPosition,
            Point dragCurrentPosition)
        {
            return false;
        }

        /// <summary>
        /// Called when the current tool's behavior receives mouse input.  This
        /// method is only invoked when the current tool is the tool that handles
        /// this behavior.
        /// </summary>
        /// <param name="dragStartPosition">Position where the drag started.</param>
        /// <param name="dragEndPosition">Position where the drag ended.</param>
        /// <returns>True to handle.</returns>
        protected virtual bool OnDragEnd(Point dragStartPosition,
            Point dragEndPosition)
        {
            return false;
        }

        /// <summary>
        /// Called when the current tool's behavior receives mouse input.  This
        /// method is only invoked when the current tool is the tool that handles
        /// this behavior.
        /// </summary>
        /// <param name="pointerPosition">Location in document space.</param>
        /// <returns>True to handle.</returns>
        protected virtual bool OnHover(Point pointerPosition)
        {
            return false;
        }

        /// <param name="pointerPosition">Location in document space.</param>
        /// <returns>True to handle.</returns>
        protected virtual bool OnMouseWheel(Point pointerPosition, int delta)
        {
            return false;
        }

        /// <returns>True to handle.</returns>
        protected virtual bool OnHoverExit()
        {
            return false;
        }

        /// <summary>
        /// Notifies that the dragging state of the tool changed.
        /// </summary>
        public override void IsDraggingChanged()
        {
            RaisePropertyChanged("IsDragging");
        }

        /// <summary>
        /// Only PropertyChangedEventManager events are forwarded; any other manager type is
        /// reported as unhandled by returning false.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return (managerType == typeof(PropertyChangedEventManager)) ? OnReceivePropertyChanged(sender, ((PropertyChangedEventArgs)e).PropertyName) : false;
        }

        /// <summary>
        /// Called when a PropertyChanged event is received through weak event handling.
        /// </summary>
        /// <param name="sender">The object sending the PropertyChanged event.</param>
        /// <param name="propertyName">A specific property name, or an empty string if many properties have changed.</param>
        protected virtual bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            return false;
        }

        public override bool HandleArtboardLeftButtonDown(double[] pointerPosition, int clickCount)
        {
            return OnArtboardButtonDown(new Point(pointerPosition[0], pointerPosition[1]), clickCount);
        }

        public override bool HandleArtboardRightButtonDown(double[] pointerPosition)
        {
            return OnArtboardRightButtonDown(new Point(pointerPosition[0], pointerPosition[1]));
        }

        public override bool HandleArtboardClickEnd(double[] pointerPosition, int clickCount)
        {
            return OnArtboardClickEnd(new Point(pointerPosition[0], pointerPosition[1]), clickCount);
        }

        public override bool HandleArtboardMouseWheel(double[] pointerPosition, int delta)
        {
            return OnArtboardMouseWheel(new Point(pointerPosition[0], pointerPosition[1]), delta);
        }

        public override bool HandleArtboardDrag(double[] dragStartPosition, double[] dragCurrentPosition)
        {
            return OnArtboardDrag(new Point(dragStartPosition[0], dragStartPosition[1]), new Point(dragCurrentPosition[0], dragCurrentPosition[1]));
        }

        public override bool HandleArtboardDragEnd(double[] dragStartPosition, double[] dragEndPosition)
        {
            return OnArtboardDragEnd(new Point(dragStartPosition[0], dragStartPosition[1]), new Point(dragEndPosition[0], dragEndPosition[1]));
        }

        public override bool HandleArtboardHover(double[] pointerPosition)
        {
            return OnArtboardHover(new Point(pointerPosition[0], pointerPosition[1]));
        }

        protected virtual bool OnArtboardButtonDown(Point pointerPosition, int clickCount)
        {
            return false;
        }

        protected virtual bool OnArtboardRightButtonDown(Point pointerPosition)
        {
            return false;
        }

        protected virtual bool OnArtboardClickEnd(Point pointerPosition, int clickCount)
        {
            return false;
        }

        protected virtual bool OnArtboardDrag(Point dragStartPosition,
            Point dragCurrentPosition)
        {
            return false;
        }

        protected virtual bool OnArtboardDragEnd(Point dragStartPosition,
            Point dragEndPosition)
        {
            return false;
        }

        protected virtual bool OnArtboardHover(Point pointerPosition)
        {
            return false;
        }

        protected virtual bool OnArtboardMouseWheel(Point pointerPosition, int delta)
        {
            return false;
        }
        /// <summary>
        /// The conversion helpers below all read ActiveViewModel and throw if it is null, so they
        /// are only usable while a view is active.
        /// </summary>
        private Calretec.Core.ISceneEditTransaction _editTransaction;

        /// <summary>True while this behaviour holds an open edit transaction.</summary>
        protected bool IsEditTransactionOpen => _editTransaction != null;

        /// <summary>
        /// Opens one edit transaction on the document for the gesture in progress; a second call
        /// while it is open does nothing. Edits made inside a view-model settings block go into
        /// that block.
        /// </summary>
        protected void EnsureEditTransaction(string description)
        {
            if (_editTransaction != null || ActiveViewModel?.Document == null)
                return;
            _editTransaction = ActiveViewModel.Document.CreateEditTransaction(description);
        }

        /// <summary>Commits and closes the open edit transaction; without one it does nothing.</summary>
        protected void CommitEditTransaction()
        {
            if (_editTransaction == null)
                return;
            var transaction = _editTransaction;
            _editTransaction = null;
            transaction.Commit(true);
            transaction.Dispose();
        }

        /// <summary>
        /// The hidden-string decoder some behaviours call for property names. It decodes
        /// nothing: it returns a token made from its argument alone.
        /// </summary>
        protected static string _HB(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public Point NormalizedPointToPoint(Point point)
        {
            return ActiveViewModel.NormalizedPointToPoint(point);
        }

        public Point PointToNormalizedPoint(Point point)
        {
            return ActiveViewModel.PointToNormalizedPoint(point);
        }

        /// <summary>
        /// Uses the X factor, the same as RadiusXRelativeToAbsolute.
        /// </summary>
        public double RadiusRelativeToAbsolute(double radius)
        {
            return ActiveViewModel.RadiusXRelativeToAbsolute * radius;
        }

        /// <summary>
        /// Relative dust radius grows with its square: a relative radius of 2 with a diagonal
        /// factor of 1000 gives 1000 * (4 * 0.1) = 400.
        /// </summary>
        public double DustRadiusRelativeToAbsolute(double radius)
        {
            return (ActiveViewModel.DiagonalRelativeToAbsolute * ((radius * radius) * 0.1));
        }

        /// <summary>
        /// Inverse of DustRadiusRelativeToAbsolute: 400 with a diagonal factor of 1000 gives
        /// sqrt(400 / 100) = 2; a negative input gives NaN.
        /// </summary>
        public double DustRadiusAbsoluteToRelative(double radius)
        {
            return Math.Sqrt(radius / (ActiveViewModel.DiagonalRelativeToAbsolute * 0.1));
        }

        public double RadiusAbsoluteToRelative(double radius)
        {
            return ActiveViewModel.RadiusXAbsoluteToRelative * radius;
        }

        public double RadiusXRelativeToAbsolute(double radius)
        {
            return ActiveViewModel.RadiusXRelativeToAbsolute * radius;
        }

        public double RadiusMaxRelativeToAbsolute(double radius)
        {
            return ActiveViewModel.RadiusMaxRelativeToAbsolute * radius;
        }

        public double RadiusXAbsoluteToRelative(double radius)
        {
            return ActiveViewModel.RadiusXAbsoluteToRelative * radius;
        }

        public double RadiusMaxAbsoluteToRelative(double radius)
        {
            return ActiveViewModel.RadiusMaxAbsoluteToRelative * radius;
        }

        public double RadiusYRelativeToAbsolute(double radius)
        {
            return ActiveViewModel.RadiusYRelativeToAbsolute * radius;
        }

        public double RadiusYAbsoluteToRelative(double radius)
        {
            return ActiveViewModel.RadiusYAbsoluteToRelative * radius;
        }

        public double DiagonalAbsoluteToRelative(double radius)
        {
            return ActiveViewModel.DiagonalAbsoluteToRelative * radius;
        }

        public double DiagonalRelativeToAbsolute(double radius)
        {
            return ActiveViewModel.DiagonalRelativeToAbsolute * radius;
        }

        /// <summary>
        /// Maps a 0..1 position across the frameless width to pixels and adds the left padding; 0.5
        /// on a 1000-pixel width with padding 20 gives 520.
        /// </summary>
        public virtual double TextTranslateXRelativeToAbsolute(double radius)
        {
            return ActiveViewModel.PixelWidthWithoutFrame * radius + ActiveViewModel.Padding.Left;
        }

        /// <summary>
        /// Inverse of TextTranslateXRelativeToAbsolute; a zero PixelWidthWithoutFrame yields
        /// infinity or NaN rather than an exception.
        /// </summary>
        public virtual double TextTranslateXAbsoluteToRelative(double radius)
        {
            return (radius - ActiveViewModel.Padding.Left) / ActiveViewModel.PixelWidthWithoutFrame;
        }

        public virtual double TextTranslateYRelativeToAbsolute(double radius)
        {
            return ActiveViewModel.PixelHeightWithoutFrame * radius + ActiveViewModel.Padding.Top;
        }

        public virtual double TextTranslateYAbsoluteToRelative(double radius)
        {
            return (radius - ActiveViewModel.Padding.Top) / ActiveViewModel.PixelHeightWithoutFrame;
        }

        public virtual double TextWidthRelativeToAbsolute(double radius)
        {
            return ActiveViewModel.PixelWidthWithoutFrame * radius;
        }

        public virtual double TextWidthAbsoluteToRelative(double radius)
        {
            return radius / ActiveViewModel.PixelWidthWithoutFrame;
        }

        public virtual double TextHeightRelativeToAbsolute(double radius)
        {
            return ActiveViewModel.PixelHeightWithoutFrame * radius;
        }

        public virtual double TextHeightAbsoluteToRelative(double radius)
        {
            return radius / ActiveViewModel.PixelHeightWithoutFrame;
        }

        /// <summary>
        /// Scales by the smaller viewport side, so 0.1 on an 800 x 600 viewport gives 60.
        /// </summary>
        public double BrushSizeRelativeToViewportMin(double brushSize)
        {
            return brushSize * Math.Min(ActiveView.Artboard.ViewportWidth, ActiveView.Artboard.ViewportHeight);
        }

        /// <summary>
        /// Makes an angle relative to the crop angle; AngleRelativeToAbsolute adds it back, so the
        /// two round-trip.
        /// </summary>
        public double AngleAbsoluteToRelative(double radius)
        {
            return radius - ActiveViewModel.Settings.Crop.Angle;
        }

        public double AngleRelativeToAbsolute(double radius)
        {
            return radius + ActiveViewModel.Settings.Crop.Angle;
        }
    }
}
