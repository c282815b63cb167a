using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// The pen of the mask tool: the first click starts a path at the pointer, each further click
    /// adds a straight segment, and a click on the start point closes the path.
    /// </summary>
    public class PenHelper
    {
        /// <summary>Distance, in screen pixels, within which a click closes the path.</summary>
        private const double CloseTolerance = 6.0;

        private readonly MaskBehavior _behavior;
        private readonly IGetPathEditorTarget _host;

        public PenHelper(MaskBehavior behavior, IGetPathEditorTarget host)
        {
            _behavior = behavior;
            _host = host;
        }

        public bool OnButtonDown(Point point)
        {
            bool created = false;
            var element = _host.EditingElement;
            // A selected path whose last figure is still open is continued.
            if (element == null && _behavior.SelectedItem is PathFilterInfoViewModel selected
                && selected.PathGeometry.Figures.Count > 0 && !PathGeometryHelper.GetLastFigure(selected.PathGeometry).IsClosed)
            {
                element = selected;
                _host.EditingElement = element;
            }
            if (element == null)
            {
                element = _host.CreatePathElement();
                _host.EditingElement = element;
                created = true;
            }

            var target = _host.GetPathEditorTarget(element, PathEditMode.ScenePath);
            if (target == null)
                return false;

            _host.EnsureEditTransaction2("Pen");
            target.BeginEditing();

            var geometry = target.PathGeometry ?? new PathGeometry();
            var figure = created || geometry.Figures.Count == 0 ? null : PathGeometryHelper.GetLastFigure(geometry);
            int pointIndex;
            if (figure == null || figure.IsClosed)
            {
                figure = new PathFigure { StartPoint = point, IsClosed = false, IsFilled = true };
                geometry.Figures.Add(figure);
                pointIndex = 0;
            }
            else if (figure.Segments.Count >= 2 && (figure.StartPoint - point).Length * _host.ZoomFactor <= CloseTolerance)
            {
                figure.IsClosed = true;
                pointIndex = 0;
            }
            else
            {
                figure.Segments.Add(new LineSegment(point, true));
                pointIndex = figure.Segments.Count;
            }
            target.PathGeometry = geometry;

            int figureIndex = geometry.Figures.IndexOf(figure);
            _behavior.PathEditor.PathEditContext = new PathEditContext(figureIndex, 0, figure.Segments.Count - 1, 0);
            _behavior.PathEditor.LastTangent = new Vector();
            _host.PathPartSelectionSet?.SetSelection(new PathPart(element, figureIndex, pointIndex));

            target.EndEditing(created);
            _host.CommitEditTransaction2();
            return true;
        }
    }
}
