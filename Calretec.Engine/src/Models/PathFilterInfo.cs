/*
 * A mask filter shaped by a path held as WPF path-markup text, which starts with the nonzero fill
 * rule (F1) and a move to the start point.
 */
using System.Globalization;
using System.Windows;

namespace Calretec.Engine.Models
{
    public class PathFilterInfo : AdjustmentsLayerInfo
    {
        private string _pathGeometry;


        public PathFilterInfo(Point startPoint)
        {
            // Invariant culture keeps '.' as the decimal point, so Point(10.5, 20) gives "F1
            // M10.5,20" in any locale.
            var sx = startPoint.X.ToString(CultureInfo.InvariantCulture);
            var sy = startPoint.Y.ToString(CultureInfo.InvariantCulture);
            _pathGeometry = $"F1  M{sx},{sy}";
        }

        public string PathGeometry
        {
            get => _pathGeometry;
            set => SetAndRaisePropertyChanged(ref _pathGeometry, value);
        }
    }
}
