/*
 * Wraps a graduated filter model for the editing tool. The model stores start and end as
 * normalized points, and these properties convert them through the owning behavior into pixel
 * positions. The center, the three mid points and the perpendicular guide lines are derived from
 * those positions on every read. Nothing is cached, so each derived value follows the model at
 * once.
 */
using System.Windows;
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors
{
    public class GraduatedFilterInfoViewModel : AdjustmentsLayerInfoViewModel<GraduatedFilterInfo>
    {
        private ToolBehavior _behavior;

        public GraduatedFilterInfoViewModel(ToolBehavior behavior, GraduatedFilterInfo model) : base(model)
        {
            _behavior = behavior;
        }

        public Point StartPoint
        {
            get { return _behavior.NormalizedPointToPoint(Model.StartPoint); }
            set
            {
                // Compares in pixel space and writes only on change, converting back to normalized
                // form for the model.
                if (StartPoint == value) return;
                Model.StartPoint = _behavior.PointToNormalizedPoint(value);
            }
        }

        public Point EndPoint
        {
            get { return _behavior.NormalizedPointToPoint(Model.EndPoint); }
            set
            {
                if (EndPoint == value) return;
                Model.EndPoint = _behavior.PointToNormalizedPoint(value);
            }
        }


        public double MidPoint
        {
            get { return Model.MidPoint; }
            set
            {
                if (Model.MidPoint == value) return;
                Model.MidPoint = value;
            }
        }

        public Imaging.GraduatedFilterType FilterType
        {
            get { return Model.FilterType; }
            set
            {
                if (Model.FilterType == value) return;
                Model.FilterType = value;
            }
        }

        public Point Center
        {
            get { return StartPoint.Midpoint(EndPoint); }
        }

        /// <summary>
        /// Mid points for a fraction t: MidPoint0 lies t along the whole axis, while MidPoint1 and
        /// MidPoint2 lie t from the center toward the start or the end. With start (0,0), end
        /// (100,0) and t = 0.25 they are (25,0), (37.5,0) and (62.5,0).
        /// </summary>
        public Point MidPoint0
        {
            get { return StartPoint.Lerp(EndPoint, Model.MidPoint); }
        }

        public Point MidPoint1
        {
            get { return Center.Lerp(StartPoint, Model.MidPoint); }
        }

        public Point MidPoint2
        {
            get { return Center.Lerp(EndPoint, Model.MidPoint); }
        }

        /// <summary>
        /// Each guide line crosses the axis at right angles and is defined by its point and that
        /// point plus the perpendicular of the axis vector.
        /// </summary>
        public Line StartLine
        {
            get { return new Line(StartPoint, StartPoint + (EndPoint - StartPoint).Perpendicular()); }
        }

        public Line EndLine
        {
            get { return new Line(EndPoint, EndPoint + (EndPoint - StartPoint).Perpendicular()); }
        }

        public Line MidLine0
        {
            get { return new Line(MidPoint0, MidPoint0 + (EndPoint - StartPoint).Perpendicular()); }
        }

        public Line MidLine1
        {
            get { return new Line(MidPoint1, MidPoint1 + (EndPoint - StartPoint).Perpendicular()); }
        }

        public Line MidLine2
        {
            get { return new Line(MidPoint2, MidPoint2 + (EndPoint - StartPoint).Perpendicular()); }
        }

        public Line CenterLine
        {
            get { return new Line(Center, Center + (EndPoint - StartPoint).Perpendicular()); }
        }

        public Line ArrowLine
        {
            get { return new Line(StartPoint, EndPoint); }
        }
    }
}
