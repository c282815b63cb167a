using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// State of the pen while it edits a path: where it is (PathEditContext) and the tangent the
    /// next curve segment will start with.
    /// </summary>
    public class PathEditor
    {
        public PathEditContext PathEditContext { get; set; }

        public Vector LastTangent { get; set; }

        /// <summary>
        /// One BitArray per figure with one bit per point (start point, then one per line
        /// segment point, three per Bézier), set for the selected points.
        /// </summary>
        public List<BitArray> GetSelectionBits(PathGeometry geometry, ICollection<PathPart> selection)
        {
            var result = new List<BitArray>(geometry.Figures.Count);
            for (int i = 0; i < geometry.Figures.Count; i++)
            {
                int count = 1;
                foreach (var segment in geometry.Figures[i].Segments)
                {
                    count += segment switch
                    {
                        BezierSegment => 3,
                        QuadraticBezierSegment => 2,
                        PolyLineSegment poly => poly.Points.Count,
                        PolyBezierSegment poly => poly.Points.Count,
                        PolyQuadraticBezierSegment poly => poly.Points.Count,
                        _ => 1
                    };
                }
                var bits = new BitArray(count);
                if (selection != null)
                {
                    foreach (var part in selection)
                    {
                        if (part.FigureIndex == i && part.PointIndex >= 0 && part.PointIndex < count)
                            bits[part.PointIndex] = true;
                    }
                }
                result.Add(bits);
            }
            return result;
        }
    }
}
