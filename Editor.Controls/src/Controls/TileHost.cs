/*
 * Defines two FrameworkElement types that show one image by drawing it into a single
 * DrawingVisual, which they expose as their only visual child. TileHost redraws whenever Source or
 * Scale changes, but only when Source is set and Scale is positive, and it fits the image into its
 * own Width and Height. TileHost2 redraws on each Source change, sizes itself from the bitmap and
 * caches the result as a bitmap. Both replace the previous DrawingVisual on every render, so each
 * always has zero or one child.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Calretec.Controls
{
    /// <summary>
    /// TileHost 类型
    /// </summary>
    public class TileHost : FrameworkElement
    {
        /// <summary>
        /// _drawingVisual 字段
        /// </summary>
        private DrawingVisual drawingVisual;
        private static readonly AnimationTimeline fadeInAnimation = new DoubleAnimation(1.0, TimeSpan.FromMilliseconds(500.0))
        {
            EasingFunction = new ExponentialEase()
        };
        public TileHost()
        {
            // Hit testing skips the tile, so mouse input reaches whatever lies beneath it.
            IsHitTestVisible = false;
        }
        public TileHost(ImageSource source, double scale) : this()
        {
            // Each assignment goes through the change callback, so Source is drawn at once with
            // the default Scale of 1; with scale 2.0 Render then runs a second time, with scale
            // 1.0 the value is unchanged and nothing more happens.
            Source = source;
            // A scale of 0 or less only stops further redraws: the drawing made for Source under
            // the default Scale stays in place, since Render never reads Scale.
            Scale = scale;
        }
        /// <summary>
        /// SourceProperty 字段
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(TileHost), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnRenderPropertyChanged)));

        /// <summary>
        /// ScaleProperty 字段
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(Double), typeof(TileHost), new FrameworkPropertyMetadata(1d, new PropertyChangedCallback(OnRenderPropertyChanged)));

        /// <summary>
        /// Source 属性
        /// </summary>
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Scale 属性
        /// </summary>
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        /// <summary>
        /// OnRenderPropertyChanged 方法
        /// </summary>
        private static void OnRenderPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Source and Scale share this callback, so a change to either one redraws with the
            // current value of both.
            if (sender is not TileHost host) return;
            if (host.Source == null) return;
            if (host.Scale <= 0.0) return;

            host.Render();
        }

        /// <summary>
        /// Render 方法
        /// </summary>
        private void Render()
        {
            // The old visual is detached before the new one is attached, so VisualChildrenCount
            // stays correct at one.
            if (this.drawingVisual != null) RemoveVisualChild(this.drawingVisual);
            this.drawingVisual = new DrawingVisual();
            AddVisualChild(this.drawingVisual);
            using (DrawingContext drawingContext = this.drawingVisual.RenderOpen())
            {
                // The image is stretched into the Width and Height properties as they are at that
                // moment; changing them later does not redraw, because only Source and Scale
                // changes call Render.
                drawingContext.DrawImage(Source, new Rect(0, 0, this.Width, this.Height));
            }
            // The tile ends fully opaque after each render, whatever opacity it had before.
            this.Opacity = 1;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // Before the first render there is no child, so the element draws nothing.
                return this.drawingVisual != null ? 1 : 0;
            }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            // The index is not checked, because with a count of one WPF only asks for index 0.
            return this.drawingVisual;
        }
    }
    public class TileHost2 : FrameworkElement
    {
        /// <summary>
        /// _drawingVisual 字段
        /// </summary>
        private DrawingVisual drawingVisual;
        public TileHost2()
        {
            IsHitTestVisible = false;
        }
        /// <summary>
        /// The drawing happens during construction, through the Source change callback.
        /// </summary>
        public TileHost2(BitmapSource source) : this()
        {
            Source = source;
        }
        /// <summary>
        /// SourceProperty 字段
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(BitmapSource), typeof(TileHost2), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));

        /// <summary>
        /// Source 属性
        /// </summary>
        public BitmapSource Source
        {
            get => (BitmapSource)GetValue(SourceProperty); 
            set => SetValue(SourceProperty, value); 
        }

        /// <summary>
        /// OnSourceChanged 方法
        /// </summary>
        private static void OnSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // There is no scale guard here: any non-null bitmap is drawn.
            if (sender is not TileHost2 host) return;
            if (host.Source == null) return;
            host.Render();
        }

        /// <summary>
        /// Render 方法
        /// </summary>
        private void Render()
        {
            if (drawingVisual != null) RemoveVisualChild(drawingVisual);
            drawingVisual = new DrawingVisual();
            AddVisualChild(drawingVisual);
            // The size comes from the bitmap's DPI-scaled Width and Height, but the drawn
            // rectangle uses the pixel counts. At 96 dpi these match. A 200×100 pixel bitmap at
            // 192 dpi gives a layout size of 100×50 and a drawn rectangle of 200×100.
            Width = Source.Width; Height = Source.Height;
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                    drawingContext.DrawImage(Source, new Rect(0, 0, Source.PixelWidth, Source.PixelHeight));
            }
            // The rendered content is cached as a bitmap at scale 1.0, so later frames reuse it
            // instead of re-running the drawing; each render sets a new cache.
            CacheMode = new BitmapCache(1.0);
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return drawingVisual != null ? 1 : 0;
            }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return drawingVisual;
        }
    }
}
