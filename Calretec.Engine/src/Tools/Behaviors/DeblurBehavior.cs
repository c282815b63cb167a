/*
 * Records a pointer stroke both as a path geometry and as a list of points. On release, it draws
 * the stroke as a white line on black into a bitmap exposed as KernelBitmap, then passes the
 * points to the tool settings to rebuild their kernel. OnButtonDown must run first, because it
 * creates the geometry and list that OnDrag and OnDragEnd use. Radius and point data live in the
 * shared DeblurSettings, not in the behavior.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;
using Calretec.Imaging.BitmapSources;

using Shape = System.Windows.Shapes.Shape;
using Path = System.Windows.Shapes.Path;

namespace Calretec.Engine.Tools.Behaviors
{
    public class DeblurBehavior : ToolBehavior
    {
        private PathGeometry _pathGeometry;
        private List<Point> _points;
        private BitmapSource _kernelBitmap;

        public DeblurBehavior(ToolBehaviorContext toolContext) : base(toolContext)
        {
        }

        /// <summary>
        /// Settings are looked up from the canvas tool configuration on every access, so Radius
        /// reads and writes go straight to that shared object.
        /// </summary>
        private DeblurSettings Settings => CanvasContext.CanvasModel.ToolConfiguration.GetToolSettings<DeblurSettings>();
        public double Radius
        {
            get => Settings.Radius;
            set
            {
                // Setting an equal value returns early, so no change notification is raised.
                if (Radius == value)
                    return;

                Settings.Radius = value;
                RaisePropertyChanged(nameof(Radius));
            }
        }
        public BitmapSource KernelBitmap
        {
            get => _kernelBitmap;
            set => SetAndRaisePropertyChanged(ref _kernelBitmap, value, nameof(KernelBitmap));
        }

        protected override bool OnHover(Point pointerPosition)
        {
            Cursor = Cursors.Cross;
            return base.OnHover(pointerPosition);
        }

        protected override bool OnHoverExit()
        {
            Cursor = default;
            return base.OnHoverExit();
        }

        /// <summary>
        /// Each press discards the previous stroke and starts a new figure at the press position.
        /// </summary>
        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            _pathGeometry = new();
            _pathGeometry.Figures.Add(new PathFigure { StartPoint = pointerPosition });
            _points = new();
            _points.Add(pointerPosition);
            return true;
        }

        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            // The first drag step adds a single PolyLineSegment and later steps append to it, so
            // the figure holds one polyline through all drag points.
            if (_pathGeometry.Figures[0].Segments.Count == 0)
            {
                _pathGeometry.Figures[0].Segments.Add(new PolyLineSegment(new[] { dragCurrentPosition }, true));
            }
            else
            {
                var segment = (_pathGeometry.Figures[0].Segments[0] as PolyLineSegment)!;
                segment.Points.Add(dragCurrentPosition);
            }
            _points.Add(dragCurrentPosition);
            return true;
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            MakeMask();
            
            Settings.Points = _points;
            Settings.UpdateKernel();
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        private void MakeMask()
        {
            // Padding is three radii rounded up plus one pixel; for example, a Radius of 1.5 gives
            // ceil(4.5) + 1 = 6 pixels on each side.
            var border = (int)Math.Ceiling(Radius * 3) + 1;
            
            var rect = _pathGeometry.Bounds;
            rect.Inflate(border, border);
            
            var window = rect.AsInt32RectRoundOut();

            Canvas canvas = new()
            {
                Width = window.Width,
                Height = window.Height,
                Background = new SolidColorBrush(Colors.Black)
            };
            // Translating by the floored top-left corner of the padded bounds moves the stroke
            // into canvas coordinates, leaving the padding around it.
            Path shape = new()
            {
                StrokeThickness = 1,
                Stroke = new SolidColorBrush(Colors.White),
                Data = _pathGeometry,
                Stretch = Stretch.None,
                RenderTransform = new TranslateTransform(-Math.Floor(rect.X), -Math.Floor(rect.Y))
            };
            canvas.Children.Add(shape);

            // Rendering at 96 DPI makes one device-independent unit equal one pixel.
            var result = new RenderTargetBitmap(window.Width, window.Height, 96, 96, PixelFormats.Pbgra32);
            // The canvas is not part of a visual tree, so it needs an explicit Measure and Arrange
            // before rendering to have a size and place its child.
            canvas.Measure(new (window.Width, window.Height));
            canvas.Arrange(new (canvas.DesiredSize));
            result.Render(canvas);
            // The rendered bitmap is published through KernelBitmap, which raises a property
            // change for bound views.
            KernelBitmap = new MemoryBitmap(result, 4);
        }
    }
}
