/*
 * Draws a circle over an element to show a brush size. The circle is a white outline 2 units
 * thick, with a diameter of BrushSize, centred on the element's rendered area. Changing BrushSize
 * or Position invalidates the visual so the circle is redrawn.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class BrushSizeAdorner : Adorner
    {
        public BrushSizeAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(Point), typeof(BrushSizeAdorner), new PropertyMetadata(new Point(), PositionChanged));
        
        public Point Position
        {
            get
            {
                return (Point)GetValue(PositionProperty);
            }
            set
            {
                SetValue(PositionProperty, value);
            }
        }

        private static void PositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((BrushSizeAdorner)obj).OnPositionChanged((Point)e.OldValue, (Point)e.NewValue);
        }

        /// <summary>
        /// A position change only asks for a redraw.
        /// </summary>
        protected virtual void OnPositionChanged(Point oldValue, Point newValue)
        {
            InvalidateVisual();
        }

        public static readonly DependencyProperty BrushSizeProperty = DependencyProperty.Register("BrushSize", typeof(double), typeof(BrushSizeAdorner), new PropertyMetadata(0.0, BrushSizeChanged));

        public double BrushSize
        {
            get
            {
                return (double)GetValue(BrushSizeProperty);
            }
            set
            {
                SetValue(BrushSizeProperty, value);
            }
        }

        private static void BrushSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((BrushSizeAdorner)obj).OnBrushSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// A size change asks for a redraw so the circle follows the new size.
        /// </summary>
        protected virtual void OnBrushSizeChanged(double oldValue, double newValue)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// The circle is placed from the adorned element's RenderSize each time the adorner
        /// renders.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            DrawingContext dc = drawingContext;
            // The radius is half of BrushSize. For a 200×100 element with BrushSize 20, the circle
            // is centred at (100, 50) with radius 10. The pen runs along the outline, so the
            // stroke extends 1 unit inside and 1 unit outside it. With the default BrushSize of 0,
            // the radius is zero.
            dc.DrawEllipse(null, new Pen(Brushes.White, 2), new Point(AdornedElement.RenderSize.Width * 0.5, AdornedElement.RenderSize.Height * 0.5), BrushSize * 0.5, BrushSize * 0.5);
        }
    }
}
