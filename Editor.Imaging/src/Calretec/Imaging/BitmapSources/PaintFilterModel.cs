/*
 * Stores the brush strokes of a painted adjustment and answers which of them touch a given
 * rectangle. Each stroke is a list of points sharing one radius, hardness, opacity, flow and
 * value. Its reach is widened by softness through ActualRadius, which both BoundingBox and the
 * point filters use. With InvertMask set, every stroke counts as touching any rectangle. Other
 * queries return new stroke objects that hold only the qualifying points.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Calretec.Imaging.BitmapSources
{
    public class PaintFilterModel : AdjustmentsLayerModel
    {
        private List<PaintFilterModel.StrokeModel> strokes;

        public PaintFilterModel()
        {
            this.strokes = new List<PaintFilterModel.StrokeModel>();
        }

        public PaintFilterModel(PaintFilterModel.StrokeModel stroke)
        {
            this.strokes = new List<PaintFilterModel.StrokeModel>();
            this.strokes.Add(stroke);
        }

        public PaintFilterModel(IEnumerable<PaintFilterModel.StrokeModel> strokes)
        {
            this.strokes = new List<PaintFilterModel.StrokeModel>();
            // AddRange enumerates the sequence at once, and the list then holds the same
            // StrokeModel objects, not copies.
            this.strokes.AddRange(strokes);
        }

        public List<PaintFilterModel.StrokeModel> Strokes
        {
            get { return this.strokes; }
            // The setter keeps the caller's list as is, so later changes to it show up here. A
            // null list makes the queries throw.
            set { this.strokes = value; }
        }

        public List<PaintFilterModel.StrokeModel> IntersectsStroke(Rect bounds)
        {
            // With the mask inverted no stroke is filtered out. The model's own list is returned
            // instead of trimmed copies, so changes to the result change the model.
            if (InvertMask) { return Strokes; }

            var intersectsStroke = new List<StrokeModel>();
            foreach (var item in Strokes)
            {
                if (item.BoundingBox.IntersectsWith(bounds))
                {
                    // The copy keeps the brush settings but only the points that
                    // IntersectingPoints finds within ActualRadius of bounds.
                    var stroke = new PaintFilterModel.StrokeModel
                    {
                        Flow = item.Flow,
                        Hardness = item.Hardness,
                        Opacity = item.Opacity,
                        Value = item.Value,
                        Mask = item.Mask,
                        g0 = item.g0,
                        Radius = item.Radius,
                        Points = item.IntersectingPoints(bounds)
                    };
                    intersectsStroke.Add(stroke);
                }
            }
            return intersectsStroke;
        }

        public bool IntersectsWith(Rect bounds)
        {
            if (InvertMask) { return true; };

            foreach (var stroke in Strokes)
            {
                if (stroke.BoundingBox.IntersectsWith(bounds)) { return true; };
            }
            return false;
        }

        /// <summary>
        /// Unlike IntersectsStroke, this ignores InvertMask and tests each point's own square of
        /// side 2·ActualRadius. Strokes with no such point are dropped.
        /// </summary>
        public List<PaintFilterModel.StrokeModel> SetRegionOfInterest(Rect rect)
        {
            var strokes = new List<StrokeModel>();
            foreach (var item in this.strokes)
            {
                var points = new List<Point>();
                foreach (var point in item.Points)
                {
                    double brushSize = item.ActualRadius;
                    Rect rectangle = new Rect(point.X - brushSize, point.Y - brushSize, brushSize * 2, brushSize * 2);
                    if (rectangle.IntersectsWith(rect)) points.Add(point);
                }

                if (points.Count > 0)
                {
                    var stroke = new PaintFilterModel.StrokeModel
                    {
                        Opacity = item.Opacity,
                        Radius = item.Radius,
                        Hardness = item.Hardness,
                        Flow = item.Flow,
                        Value = item.Value,
                        Points = points
                    };
                    strokes.Add(stroke);
                }
            }
            return strokes;
        }

        public class StrokeModel
        {
            public List<Point> Points;
            public double Radius;
            public double Hardness;
            public double Opacity;
            public double Mask;
            public double Flow;
            public double Value;
            public float g0; // 元データのガンマ値

            // Since this is a model class it doesn't really have any concept of zoom, hence
            // the ActualRadius is actually the "canvas space radius". The caller must scale
            // this value accordingly if they wish to draw it differently.
            public double ActualRadius
            {
                get
                {
                    // Softer brushes reach further: radius 10 gives 10 at hardness 1, 13.25 at 0.5
                    // and 16.5 at 0.
                    return this.Radius + this.Radius * 0.65 * (1.0 - this.Hardness);
                }
            }

            public double ActualBrushSize
            {
                get
                {
                    return 2 * this.ActualRadius;
                }
            }

            public Rect BoundingBox
            {
                get
                {
                    // At least one point is needed, because an empty list throws on Points[0]. For
                    // example, points (0,0) and (10,5) with ActualRadius 2 give Rect(-2, -2, 14,
                    // 9).
                    var r = this.ActualRadius;

                    var xMin = this.Points[0].X;
                    var yMin = this.Points[0].Y;
                    var xMax = xMin;
                    var yMax = yMin;

                    for (int i = 1, ilen = this.Points.Count; i < ilen; i++)
                    {
                        xMin = Math.Min(xMin, this.Points[i].X);
                        xMax = Math.Max(xMax, this.Points[i].X);
                        yMin = Math.Min(yMin, this.Points[i].Y);
                        yMax = Math.Max(yMax, this.Points[i].Y);
                    }

                    return new Rect(xMin - r, yMin - r, xMax - xMin + 2 * r, yMax - yMin + 2 * r);
                }
            }

            public List<Point> IntersectingPoints(Rect rect)
            {
                var r = this.ActualRadius;
                // rect is a struct copy, so inflating it leaves the caller's value unchanged.
                // Contains includes edges, so (12,5) counts against (0,0,10,10) with r = 2.
                rect.Inflate(r, r);

                return this.Points.FindAll(p => rect.Contains(p));
            }
        }
    }
}
