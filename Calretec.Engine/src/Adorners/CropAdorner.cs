/*
 * Draws the crop tool's overlay on the canvas: the image inside the crop rectangle at full
 * strength, the rest of the transformed image dimmed, the rectangle outline with corner brackets
 * and thirds guides, and the live drag rectangle or straightening line with endpoint circles. It
 * follows whichever CropBehavior is the active tool behavior. It subscribes through weak
 * property-changed listeners and redraws whenever one of the watched properties is reported.
 * Rendering reads the behavior's cropHelper state and the rendering engine's CropImage, while the
 * two static helpers build frozen bracket and guide geometries.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Tools.Behaviors;
using Windows = System.Windows.Media;

namespace Calretec.Engine.Adorners
{
    /// <summary>
    /// Holds no crop state of its own; everything drawn is read from the current CropBehavior at
    /// render time.
    /// </summary>
    public class CropAdorner : AdornerBase
    {
        private CropBehavior _cropBehavior;
        private DrawingBrush _snapGuidesBorderBrush;

        public CropAdorner(Views.EngineView view, UIElement adornedElement) : base(view, adornedElement)
        {
            // Keeps the overlay out of hit testing so pointer input reaches the element
            // underneath.
            IsHitTestVisible = false;
            // Picks up a behavior already active at construction; later switches arrive through
            // OnActiveToolBehaviorChanged.
            CropBehavior = ActiveToolBehavior as CropBehavior;
        }

        protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
        {
            // A non-crop behavior casts to null, which drops the subscriptions and makes OnRender
            // draw nothing.
            CropBehavior = toolBehavior as CropBehavior;
        }

        public CropBehavior CropBehavior
        {
            get => _cropBehavior;
            set
            {
                // Unsubscribing must run before the field is overwritten, because
                // UnregisterCropBehavior reads CropBehavior and would otherwise detach from the
                // new instance. Assigning the same instance again simply unregisters and
                // re-registers it.
                if (_cropBehavior != null)
                    UnregisterCropBehavior();
                _cropBehavior = value;
                if (_cropBehavior != null)
                    RegisterCropBehavior();
                // Redraws even when the new value is null, so the overlay is cleared.
                InvalidateVisual();
            }
        }

        private void RegisterCropBehavior()
        {
            PropertyChangedEventManager.AddListener(CropBehavior, this, nameof(CropBehavior.IsCropping));
            PropertyChangedEventManager.AddListener(CropBehavior, this, nameof(CropBehavior.IsStraightening));
            PropertyChangedEventManager.AddListener(CropBehavior, this, nameof(CropBehavior.DragStartPosition));
            PropertyChangedEventManager.AddListener(CropBehavior, this, nameof(CropBehavior.DragCurrentPosition));
            // These two names are string literals and must match the names CropBehavior raises,
            // because the manager only forwards changes for the registered name.
            PropertyChangedEventManager.AddListener(CropBehavior, this, "DragState");
            PropertyChangedEventManager.AddListener(CropBehavior, this, "SelectedSnapGuides");
        }

        /// <summary>
        /// Must list exactly the same names as RegisterCropBehavior, or a listener is left attached
        /// to the old behavior.
        /// </summary>
        private void UnregisterCropBehavior()
        {
            PropertyChangedEventManager.RemoveListener(CropBehavior, this, nameof(CropBehavior.IsCropping));
            PropertyChangedEventManager.RemoveListener(CropBehavior, this, nameof(CropBehavior.IsStraightening));
            PropertyChangedEventManager.RemoveListener(CropBehavior, this, nameof(CropBehavior.DragStartPosition));
            PropertyChangedEventManager.RemoveListener(CropBehavior, this, nameof(CropBehavior.DragCurrentPosition));
            PropertyChangedEventManager.RemoveListener(CropBehavior, this, "DragState");
            PropertyChangedEventManager.RemoveListener(CropBehavior, this, "SelectedSnapGuides");
        }

        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            // The base class gets the first chance to handle the change; any change it does not
            // claim triggers a full redraw here.
            if (base.OnReceivePropertyChanged(sender, propertyName))
                return true;
            InvalidateVisual();
            return true;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Without a crop behavior there is no state to read, so nothing is drawn.
            if (CropBehavior == null)
                return;
            // Stays empty unless a crop or straighten drag is in progress with both positions set
            // and the points not close together.
            var dragGeometry = new PathGeometry();
            if ((CropBehavior.IsCropping || CropBehavior.IsStraightening) && CropBehavior.DragStartPosition != null && CropBehavior.DragCurrentPosition != null)
            {
                var s = CropBehavior.DragStartPosition.Value;
                var e = CropBehavior.DragCurrentPosition.Value;
                // Skips the shape while the pointer has barely moved, so a plain click draws no
                // rectangle or line.
                if (!s.IsClose(e))
                {
                    if (CropBehavior.IsCropping)
                    {
                        dragGeometry.AddGeometry(new RectangleGeometry(new Rect(s, e)));
                    }
                    else if (CropBehavior.IsStraightening)
                    {
                        dragGeometry.AddGeometry(new LineGeometry(s, e));
                    }
                    // Circle radius scales with InvZoomFactor; for example, a factor of 0.5 gives
                    // a radius of 2.5.
                    var r = InvZoomFactor * 5;
                    dragGeometry.AddGeometry(new EllipseGeometry(s, r, r));
                    dragGeometry.AddGeometry(new EllipseGeometry(e, r, r));
                }
            }

            var state = CropBehavior.cropHelper;

            // draw the uncropped portion
            drawingContext.PushClip(new RectangleGeometry(state.CropRect));
            // The clip is pushed first, so CropRect applies in the adorner's coordinates while
            // Bounds is mapped through state.Transform. Pops run in reverse order.
            drawingContext.PushTransform(new MatrixTransform(state.Transform));
            drawingContext.DrawRectangle(new ImageBrush(ViewModel.RenderingEngine.CropImage), null, state.Bounds);
            drawingContext.Pop(); // MatrixTransform
            drawingContext.Pop(); // Clip

            // draw the dimmed area outside the crop rect
            drawingContext.PushClip(Geometry.Combine(
                new RectangleGeometry(state.TransformedBounds),
                new RectangleGeometry(state.CropRect), GeometryCombineMode.Exclude, null));
            // The clip is TransformedBounds minus CropRect, a frame around the crop area, so only
            // the image outside the crop is redrawn and dimmed.
            drawingContext.PushTransform(new MatrixTransform(state.Transform));
            var brush = new ImageBrush(ViewModel.RenderingEngine.CropImage) { Opacity = 1.0 };
            var bounds = state.Bounds;
            drawingContext.DrawRectangle(brush, null, bounds);
            // Alpha 175 of 255 (about 69%) black drawn over the same bounds darkens the image
            // beneath it.
            var blackBrush = new SolidColorBrush(Color.FromArgb(175, 0, 0, 0));
            drawingContext.DrawRectangle(blackBrush, null, bounds);
            drawingContext.Pop(); // MatrixTransform
            drawingContext.Pop(); // Clip

            // Frozen only after every drag shape has been added; a frozen geometry cannot be
            // changed.
            dragGeometry.Freeze();

            // With an InvZoomFactor of 1, the brackets are 3 thick and 12 long.
            var borderGeometry = GetSnapGuidesBorderGeometry(state.CropRect, InvZoomFactor * 3, InvZoomFactor * 12);
            var guidesGeometry = GetSnapGuidesGeometry(state.CropRect, CropGuideType.Thirds);

            // Every shadow is drawn before any white stroke, so no shadow covers a stroke drawn
            // later.
            if (borderGeometry != null && !borderGeometry.IsEmpty())
            {
                // draw border shadow
                drawingContext.DrawGeometry(null, WhitePenShadow, borderGeometry);
            }

            // draw drag shadow
            drawingContext.DrawGeometry(null, WhitePenShadow, dragGeometry);

            // draw crop rect shadow
            drawingContext.DrawRectangle(null, WhitePenShadow, state.CropRect);

            if (borderGeometry != null && !borderGeometry.IsEmpty())
            {
                // draw snap guides border
                drawingContext.DrawGeometry(Brushes.White, BoldWhitePen, borderGeometry);
            }

            // draw drag lines
            drawingContext.DrawGeometry(null, WhitePen, dragGeometry);

            // draw crop rect
            drawingContext.DrawRectangle(null, BoldWhitePen, state.CropRect);

            // The Thirds request always yields a non-empty geometry, so this check only matters if
            // the guide type changes.
            if (guidesGeometry != null && !guidesGeometry.IsEmpty())
            {
                drawingContext.PushOpacity(1.0);
                // draw snap guides
                drawingContext.DrawGeometry(null, WhitePen, guidesGeometry);
                drawingContext.Pop();
            }
        }

        /// <summary>
        /// Builds four closed, filled L shapes, one hugging each corner just outside the rectangle.
        /// With r = (0,0,100,40), shadowSize 3 and cornerLength 12, the top-left figure runs
        /// (0,0)→(0,12)→(-3,12)→(-3,-3)→(12,-3)→(12,0) and closes back to (0,0).
        /// </summary>
        internal static Geometry GetSnapGuidesBorderGeometry(Rect r, double shadowSize, double cornerLength)
        {
            var g = new StreamGeometry();

            // The arms are clamped to half the width and height, so on a 10-wide rectangle each
            // arm is 5 long and opposite brackets meet at the middle without overlapping.
            var maxCornerLength = Math.Min(cornerLength, r.Width * 0.5);
            var maxCornerHeight = Math.Min(cornerLength, r.Height * 0.5);

            using (var ctx = g.Open())
            {
                // Each figure is filled and closed, and every segment is stroked with sharp joins;
                // the corners go top-left, top-right, bottom-right, bottom-left.
                ctx.BeginFigure(r.TopLeft, true, true);
                ctx.LineTo(r.TopLeft + new Vector(0, maxCornerHeight), true, false);
                ctx.LineTo(r.TopLeft + new Vector(-shadowSize, maxCornerHeight), true, false);
                ctx.LineTo(r.TopLeft + new Vector(-shadowSize, -shadowSize), true, false);
                ctx.LineTo(r.TopLeft + new Vector(maxCornerLength, -shadowSize), true, false);
                ctx.LineTo(r.TopLeft + new Vector(maxCornerLength, 0), true, false);
                ctx.BeginFigure(r.TopRight, true, true);
                ctx.LineTo(r.TopRight + new Vector(-maxCornerLength, 0), true, false);
                ctx.LineTo(r.TopRight + new Vector(-maxCornerLength, -shadowSize), true, false);
                ctx.LineTo(r.TopRight + new Vector(shadowSize, -shadowSize), true, false);
                ctx.LineTo(r.TopRight + new Vector(shadowSize, maxCornerHeight), true, false);
                ctx.LineTo(r.TopRight + new Vector(0, maxCornerHeight), true, false);
                ctx.BeginFigure(r.BottomRight, true, true);
                ctx.LineTo(r.BottomRight + new Vector(0, -maxCornerHeight), true, false);
                ctx.LineTo(r.BottomRight + new Vector(shadowSize, -maxCornerHeight), true, false);
                ctx.LineTo(r.BottomRight + new Vector(shadowSize, shadowSize), true, false);
                ctx.LineTo(r.BottomRight + new Vector(-maxCornerLength, shadowSize), true, false);
                ctx.LineTo(r.BottomRight + new Vector(-maxCornerLength, 0), true, false);
                ctx.BeginFigure(r.BottomLeft, true, true);
                ctx.LineTo(r.BottomLeft + new Vector(maxCornerLength, 0), true, false);
                ctx.LineTo(r.BottomLeft + new Vector(maxCornerLength, shadowSize), true, false);
                ctx.LineTo(r.BottomLeft + new Vector(-shadowSize, shadowSize), true, false);
                ctx.LineTo(r.BottomLeft + new Vector(-shadowSize, -maxCornerHeight), true, false);
                ctx.LineTo(r.BottomLeft + new Vector(0, -maxCornerHeight), true, false);
            }
            // Freezing makes the returned geometry immutable before it is handed to the drawing
            // context.
            g.Freeze();
            return g;
        }

        /// <summary>
        /// Returns Geometry.Empty for None and an empty StreamGeometry for any type other than
        /// Thirds; OnRender skips both through its IsEmpty check.
        /// </summary>
        internal static Geometry GetSnapGuidesGeometry(Rect r, CropGuideType guideType)
        {
            if (guideType == CropGuideType.None)
                return Geometry.Empty;

            var g = new StreamGeometry();
            using (var ctx = g.Open())
            {
                if (guideType == CropGuideType.Thirds)
                {
                    // Each guide is its own open, unfilled figure: two vertical lines at one and
                    // two thirds of the width, then two horizontal lines at the same fractions of
                    // the height, with every endpoint passed through SnapToPixels.
                    ctx.BeginFigure(r.RelativePoint(1.0 / 3.0, 0).SnapToPixels(), false, false);
                    ctx.LineTo(r.RelativePoint(1.0 / 3.0, 1).SnapToPixels(), true, false);
                    ctx.BeginFigure(r.RelativePoint(2.0 / 3.0, 0).SnapToPixels(), false, false);
                    ctx.LineTo(r.RelativePoint(2.0 / 3.0, 1).SnapToPixels(), true, false);
                    ctx.BeginFigure(r.RelativePoint(0, 1.0 / 3.0).SnapToPixels(), false, false);
                    ctx.LineTo(r.RelativePoint(1, 1.0 / 3.0).SnapToPixels(), true, false);
                    ctx.BeginFigure(r.RelativePoint(0, 2.0 / 3.0).SnapToPixels(), false, false);
                    ctx.LineTo(r.RelativePoint(1, 2.0 / 3.0).SnapToPixels(), true, false);
                }
            }
            g.Freeze();
            return g;
        }
    }
}
