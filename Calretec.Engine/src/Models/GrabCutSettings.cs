/*
 * Holds a list of shapes drawn over an image, plus filter and display options, and rasterizes the
 * shapes into a grayscale mask. Every shape added to Shapes gets a PropertyChanged subscription,
 * and its detailed edits are re-raised as indexed property changes of the settings. A static
 * counter goes up on collection changes, forwarded shape edits and MorePrecise changes, so callers
 * can compare Version reads to see that the mask input changed. CreateMaskAsync snapshots the
 * shape list and calls CreateGrabCutMask on a dedicated STA thread. There the shapes are drawn as
 * gray-filled WPF paths on a white canvas and rendered to a Gray8 bitmap.
 */
using Newtonsoft.Json;
using Calretec.Core.MVVM;
using Calretec.Imaging.BitmapSources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Calretec.Engine.Models
{
    using Calretec.Imaging;

    public class GrabCutSettings : SettingsBase
    {
        #region Constructors

        public GrabCutSettings()
        {
            Shapes.CollectionChanged += Shapes_CollectionChanged;
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Moves the PropertyChanged subscription with the items, so removed shapes stop reporting
        /// and added ones start, then reports the list change and bumps the counter.
        /// </summary>
        private void Shapes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (args.OldItems is not null)
            {
                foreach (NotificationObject item in args.OldItems)
                    item.PropertyChanged -= Shapes_PropertyChanged;
            }
            if (args.NewItems is not null)
            {
                foreach (NotificationObject item in args.NewItems)
                    item.PropertyChanged += Shapes_PropertyChanged;
            }
            OnCoreSettingChanged();
            version++;
        }

        private void Shapes_PropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            // Only detailed notifications carry the old and new values needed to re-raise the
            // change; plain ones are dropped and do not bump Version.
            if (args is not DetailedPropertyChangedEventArgs e)
                return;
            // Yields names like "Shape[2]:BrushSize"; IndexOf gives -1 if the sender is not in
            // Shapes.
            var propertyName = $"Shape[{Shapes.IndexOf(sender as GrabCutShapeInfo)}]:{args.PropertyName}";
            RaisePropertyChanged(e.OldValue, e.NewValue, propertyName);
            version++;
        }

        #endregion

        #region Protected methods

        protected override void OnResetCore()
        {
            // Removing from the end one at a time raises a Remove notification per shape, so
            // Shapes_CollectionChanged detaches each handler and bumps Version; Clear would raise
            // Reset with no OldItems and leave the handlers attached.
            while (Shapes.Count > 0)
                Shapes.RemoveAt(Shapes.Count - 1);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Not serialized; callers can compare two reads to learn whether shapes or MorePrecise
        /// changed in between.
        /// </summary>
        [JsonIgnore]
        public int Version
        {
            get => version;
        }

        public override bool IsDefault
        {
            // Only the shape list decides this; filter and overlay values are ignored.
            get => Shapes.Count == 0;
        }

        public ObservableCollection<GrabCutShapeInfo> Shapes { get; } = new ObservableCollection<GrabCutShapeInfo>();

        public double GuidedFilterRadius
        {
            get => guidedFilterRadius;
            set => SetAndRaisePropertyChanged(ref guidedFilterRadius, value, nameof(GuidedFilterRadius));
        }

        public double EdgeContrast
        {
            get => edgeContrast;
            set => SetAndRaisePropertyChanged(ref edgeContrast, value, nameof(EdgeContrast));
        }

        public double EdgeShift
        {
            get => edgeShift;
            set => SetAndRaisePropertyChanged(ref edgeShift, value, nameof(EdgeShift));
        }

        public double HairFeather
        {
            get => hairFeather;
            set => SetAndRaisePropertyChanged(ref hairFeather, value, nameof(HairFeather));
        }

        [JsonIgnore]
        public bool IsInTool
        {
            get => isInTool;
            set => SetAndRaisePropertyChanged(ref isInTool, value, nameof(IsInTool));
        }

        [JsonIgnore]
        public Color OverlayColor
        {
            get => overlayColor;
            set => SetAndRaisePropertyChanged(ref overlayColor, value, nameof(OverlayColor));
        }

        [JsonIgnore]
        public double OverlayOpacity
        {
            get => overlayOpacity;
            set => SetAndRaisePropertyChanged(ref overlayOpacity, value, nameof(OverlayOpacity));
        }

        public bool MorePrecise
        {
            // Stored in reducePixelation; unlike the other options, a change reported by
            // SetAndRaisePropertyChanged also bumps Version.
            get => reducePixelation;
            set
            {
                if (!SetAndRaisePropertyChanged(ref reducePixelation, value, nameof(MorePrecise)))
                    return;
                version++;
            }
        }

        [JsonIgnore]
        public double TransparentOpacity
        {
            get => transparentOpacity;
            set => SetAndRaisePropertyChanged(ref transparentOpacity, value, nameof(TransparentOpacity));
        }

        [JsonIgnore]
        public SelectionView ViewMode
        {
            get => viewMode;
            set => SetAndRaisePropertyChanged(ref viewMode, value, nameof(ViewMode));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a task completed from a dedicated thread; when cancellation is already
        /// requested, no thread is started.
        /// </summary>
        public Task<IppImage> CreateMaskAsync(Int32Size size, int angle, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return new Task<IppImage>(() => default, cancellationToken);

            // Copying the list before the thread starts lets the worker enumerate a fixed set even
            // if Shapes changes afterwards; the shape objects themselves are still shared.
            var shapes = Shapes.Select(s => s).ToList();

            var tcs = new TaskCompletionSource<IppImage>();
            var thread = new Thread(() =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    tcs.SetCanceled(cancellationToken);
                    return;
                }
                try
                {
                    var mask = CreateGrabCutMask(shapes, size, angle);
                    mask.Freeze();
                    // Cancellation requested during rendering discards the finished mask, and a
                    // failure after cancellation is likewise reported as cancellation rather than
                    // as an error.
                    if (cancellationToken.IsCancellationRequested)
                        tcs.SetCanceled(cancellationToken);
                    else
                        tcs.SetResult(mask);
                }
                catch (Exception ex)
                {
                    if (cancellationToken.IsCancellationRequested)
                        tcs.SetCanceled(cancellationToken);
                    else
                        tcs.SetException(ex);
                }
            });
            // The WPF elements such as Canvas and Path that CreateGrabCutMask builds must be
            // created on an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }

        public IppImage CreateGrabCutMask(IEnumerable<GrabCutShapeInfo> shapes, Int32Size size, int rotate)
        {
            const byte BACKGROUND_COLOR = 255;
            // Pixels no shape covers stay at 255.
            var canvas = new Canvas() { Width = size.Width, Height = size.Height, Background = new SolidColorBrush(Color.FromRgb(BACKGROUND_COLOR, BACKGROUND_COLOR, BACKGROUND_COLOR)) };
            Matrix transform;
            transform = default;
            // Shape points are in 0..1 image coordinates: the matrix rotates them about the centre
            // (0.5, 0.5) and then scales to pixels; for a 200x100 image, (0.25, 0.5) maps to (50,
            // 50) with no rotation and to (150, 50) at 180 degrees.
            if (rotate != 0)
                transform.RotateAt(rotate, 0.5, 0.5);
            transform.Scale(size.Width, size.Height);
            // Brush sizes are fractions of the longer side, so a brush size of 0.05 on a 200x100
            // image gives a 10-pixel-wide stroke.
            int maxDimension = Math.Max(size.Width, size.Height);
            foreach (var info in shapes)
            {
                // Determine geometry
                var geometry = info.CreateGeometry(size, transform, maxDimension);
                var bounds = geometry.Bounds;
                // Shapes without points, or lassos and rectangles wholly outside the image, come
                // back empty and are skipped.
                if (geometry.Bounds.IsEmpty)
                    continue;

                // The shape's Value is the gray level it writes into the mask.
                var value = (byte)info.Value;
                // Stretch.Fill with the path sized to the bounds and placed at the bounds' corner
                // draws the geometry at its own pixel position.
                var path = new Path() { Data = geometry, Stretch = Stretch.Fill, Width = bounds.Width, Height = bounds.Height, Fill = new SolidColorBrush(Color.FromRgb(value, value, value)) };
                Canvas.SetLeft(path, bounds.X);
                Canvas.SetTop(path, bounds.Y);
                // Aliased edges keep pixels at exact shape values instead of blended edge grays.
                RenderOptions.SetEdgeMode(path, EdgeMode.Aliased);
                canvas.Children.Add(path);
            }

            // Create bitmap
            canvas.Measure(new System.Windows.Size(size.Width, size.Height));
            // Layout must run before rendering, or the children would have no arranged positions.
            canvas.Arrange(new System.Windows.Rect(canvas.DesiredSize));
            // At 96 DPI one layout unit equals one bitmap pixel.
            var oldBitmap = new RenderTargetBitmap(size.Width, size.Height, 96, 96, PixelFormats.Default);
            oldBitmap.Render(canvas);

            // Create final image
            var newBitmap = new FormatConvertedBitmap(oldBitmap, PixelFormats.Gray8, null, 0);
            // Gray8 keeps one byte per pixel, enough for the gray levels drawn above.
            return new IppImage(newBitmap, newBitmap.Bounds(), 0);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Static, so every GrabCutSettings instance increments and reads the same counter.
        /// </summary>
        private static int version;

        private double guidedFilterRadius = 5;
        private double edgeContrast;
        private double edgeShift;
        private double hairFeather = 64;
        private bool isInTool;
        private Color overlayColor = Colors.Blue;
        private double overlayOpacity = 0.5;
        private bool reducePixelation;
        private double transparentOpacity;
        private SelectionView viewMode;

        #endregion
    }
}
