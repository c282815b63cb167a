/*
 * Wraps a ClusterMaskInfo model for the cluster-mask tool. Its stored center and radius are
 * translated into the owning behavior's view coordinates and back, while color sigma and opacity
 * pass straight through.
 */
using Calretec.Engine.Models;
using Calretec.Imaging;
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
    public class ClusterMaskInfoViewModel : AdjustmentsLayerInfoViewModel<ClusterMaskInfo>
    {
        ToolBehavior _behavior;
        public ClusterMaskInfoViewModel(ToolBehavior behavior, ClusterMaskInfo model) : base(model)
        {
            _behavior = behavior;
        }

        public Point Center
        {
            get
            {
                // The model keeps a normalized center, and the behavior converts it on every read
                // and write. Setting an unchanged point writes nothing.
                return _behavior.NormalizedPointToPoint(Model.Center);
            }
            set
            {
                if (Center == value) return;
                Model.Center = _behavior.PointToNormalizedPoint(value);
            }
        }

        public double Lambda
        {
            get
            {
                // The radius goes through the behavior's DiagonalRelativeToAbsolute on reads and
                // DiagonalAbsoluteToRelative on writes.
                return _behavior.DiagonalRelativeToAbsolute(Model.Lambda);
            }
            set
            {
                if (Lambda == value) return;
                Model.Lambda = _behavior.DiagonalAbsoluteToRelative(value);
            }
        }
        public double SigmaColor
        {
            get
            {
                return Model.SigmaColor;
            }
            set
            {
                if (Model.SigmaColor == value) return;
                Model.SigmaColor = value;
            }
        }
        public double Opacity
        {
            get
            {
                return Model.Opacity;
            }
            set
            {
                if (Model.Opacity == value) return;
                Model.Opacity = value;
            }
        }

        public double GetRelativeDistance(Point point)
        {
            // Distance from the center in units of the radius: 1 on the circle and below 1 inside.
            // With radius 20, an offset of (12, 16) gives 1.
            Vector v = point - Center;
            double x = v.X / Lambda;
            double y = v.Y / Lambda;
            return Math.Sqrt(x * x + y * y);
        }
    }
}
