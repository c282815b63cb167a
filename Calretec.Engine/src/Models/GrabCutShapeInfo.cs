/*
 * Describes one shape used to build the mask: a brush stroke through points, a closed lasso, a
 * rectangle, or a path stored as abbreviated geometry markup. The chosen constructor sets Shape
 * and the data it needs, and CreateGeometry turns that data into a WPF Geometry in pixel space
 * using the matrix and brush scale supplied by GrabCutSettings.CreateGrabCutMask. Setters go
 * through SetAndRaisePropertyChanged, whose notifications the owning settings re-raise under the
 * shape's index.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Models
{
    #region GrabCutShapeInfo

    public class GrabCutShapeInfo : LayerInfo
    {
        #region Constructors

        public GrabCutShapeInfo()
        {
        }

        public GrabCutShapeInfo(string geometry)
        {
            // The markup is parsed lazily by CreateGeometry, not here.
            Shape = GrabCutShapeType.Geometry;
            AbbreviatedGeometry = geometry;
        }

        public GrabCutShapeInfo(Point[] centers)
        {
            Points = centers;
            // Lasso and rectangle fill their area, so brush size is unused and value 0 draws them
            // black in the mask.
            brushSize = 0.0;
            value = 0;
            Shape = GrabCutShapeType.Lasso;
        }

        public GrabCutShapeInfo(Rect rect)
        {
            boundingBox = rect;
            // Corners in drawing order make a closed four-sided polygon.
            Points = [rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft];
            brushSize = 0;
            value = 0;
            Shape = GrabCutShapeType.Rectangle;
        }

        public GrabCutShapeInfo(Point center, double brushSize, int value)
        {
            // A single point with a brush makes a round dab.
            Points = [center];
            this.brushSize = brushSize;
            this.value = value;
            Shape = GrabCutShapeType.Stroke;
        }

        public GrabCutShapeInfo(Point[] centers, double brushSize, int value)
        {
            Points = centers;
            this.brushSize = brushSize;
            this.value = value;
            Shape = GrabCutShapeType.Stroke;
        }

        #endregion

        #region Properties

        public string AbbreviatedGeometry
        {
            get => geometry;
            set
            {
                if (!SetAndRaisePropertyChanged(ref geometry, value, nameof(AbbreviatedGeometry)))
                    return;
                // Clearing the cache makes CreateGeometry reparse the new markup.
                pathGeometry = null;
            }
        }

        public Geometry CreateGeometry(Int32Size imageSize, Matrix pointTranform, double brushSizeTransform)
        {
            // Geometry shapes ignore Points and brush size and are not clipped to the image.
            if (Shape == GrabCutShapeType.Geometry)
            {
                if (pathGeometry is null)
                    pathGeometry = GeometryHelper.ToGeometry(AbbreviatedGeometry);
                return pathGeometry.TransformGeometry(new MatrixTransform(pointTranform));
            }

            // Returns empty, so the mask skips this shape.
            if (Points is null)
                return Geometry.Empty;

            var points = new Point[Points.Length];
            for (var i = 0; i < points.Length; i++)
                points[i] = pointTranform.Transform(Points[i]);

            // Create geometry
            var diagonal = pointTranform.Transform(new Point(1, 1));
            var imageRect = new Rect(0, 0, imageSize.Width, imageSize.Height);
            var clipRect = new RectangleGeometry(imageRect);

            // Brush size is scaled by the caller's factor, the longer image side in
            // CreateGrabCutMask.
            var width = brushSize * brushSizeTransform;
            if (points.Length == 1)
            {
                // A lone point only has area as a stroke; a one-point lasso or rectangle draws
                // nothing.
                if (Shape != GrabCutShapeType.Stroke)
                    return Geometry.Empty;

                // Example: brush 0.05 on a 200-pixel side gives width 10 and radius 5.
                var r = width * 0.5;
                return new EllipseGeometry(points[0], r, r);
            }
            else
            {
                var geometry = new StreamGeometry();
                using (var ctx = geometry.Open())
                {
                    // Lasso and rectangle figures are filled and closed; strokes stay open so only
                    // the pen outline has area.
                    ctx.BeginFigure(points[0], Shape != GrabCutShapeType.Stroke, Shape != GrabCutShapeType.Stroke);
                    ctx.PolyLineTo(points.Skip(1).ToArray(), true, true);
                }
                if (Shape == GrabCutShapeType.Stroke)
                {
                    // Widening with round caps turns the polyline into a band of the brush width,
                    // and outlining merges overlapping parts into one filled area.
                    var pen = new Pen(Brushes.Black, width) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round };
                    var outline = geometry.GetWidenedPathGeometry(pen)?.GetOutlinedPathGeometry();
                    outline?.Freeze();
                    return outline ?? Geometry.Empty;
                }
                else
                {
                    // Polygons are clipped to the image rectangle; one lying wholly outside it
                    // yields empty geometry.
                    if (!geometry.Bounds.IsEmpty && geometry.Bounds.IntersectsWith(imageRect))
                    {
                        var combined = Geometry.Combine(clipRect, geometry, GeometryCombineMode.Intersect, null);
                        combined?.Freeze();
                        return combined ?? Geometry.Empty;
                    }
                    return Geometry.Empty;
                }
            }
        }

        public Point[]? Points
        {
            get => points;
            set => SetAndRaisePropertyChanged(ref points, value, nameof(Points));
        }

        public double BrushSize
        {
            get => brushSize;
            set => SetAndRaisePropertyChanged(ref brushSize, value, nameof(BrushSize));
        }

        public int Value
        {
            get => value;
            set => SetAndRaisePropertyChanged(ref this.value, value, nameof(Value));
        }

        public GrabCutShapeType Shape
        {
            get => shape;
            set => SetAndRaisePropertyChanged(ref shape, value, nameof(Shape));
        }

        #endregion

        #region Fields

        /// <summary>
        /// A parameterless instance defaults to a stroke.
        /// </summary>
        private GrabCutShapeType shape = GrabCutShapeType.Stroke;

        private double brushSize;
        private int value;

        private Rect boundingBox;

        /// <summary>
        /// Cache of the parsed AbbreviatedGeometry, reset by its setter.
        /// </summary>
        internal PathGeometry? pathGeometry;
        string? geometry;
        private Point[]? points;

        #endregion
    }

    #endregion
}
