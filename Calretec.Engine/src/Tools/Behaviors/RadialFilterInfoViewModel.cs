/*
 * Wraps a radial filter model for the editing behavior. The owning ToolBehavior converts between
 * stored model values and absolute coordinates on every get and set. Center, radii and angle are
 * computed each time they are read, not cached, so handle points, lines and distance helpers
 * follow the current model.
 */
using Editor.DesignSurface.Tools;
using Newtonsoft.Json;
using Calretec.Engine.Models;
using System;
using System.Windows;
using w = Calretec.Core.GibberishString;

namespace Calretec.Engine.Tools.Behaviors
{
    public class RadialFilterInfoViewModel : AdjustmentsLayerInfoViewModel<RadialFilterInfo>
    {
        ToolBehavior behavior;
        public RadialFilterInfoViewModel(ToolBehavior behavior, RadialFilterInfo model) : base(model)
        {
            this.behavior = behavior;
        }

        public Point Center
        {
            get => behavior.NormalizedPointToPoint(Model.Center);
            set
            {
                // Compares in absolute units before converting back, so setting the current value
                // leaves the model untouched.
                if (this.Center == value)
                    return;
                Model.Center = behavior.PointToNormalizedPoint(value);
            }
        }
        public double RadiusX
        {
            get => behavior.RadiusXRelativeToAbsolute(Model.RadiusX);
            set
            {
                if (this.RadiusX == value)
                    return;
                Model.RadiusX = behavior.RadiusXAbsoluteToRelative(value);
            }
        }
        public double RadiusY
        {
            get => behavior.RadiusYRelativeToAbsolute(Model.RadiusY);
            set
            {
                if (this.RadiusY == value)
                    return;
                Model.RadiusY = behavior.RadiusYAbsoluteToRelative(value);
            }
        }
        public double Angle
        {
            get => behavior.AngleRelativeToAbsolute(Model.Angle);
            set
            {
                if (Model.Angle == value)
                    return;
                Model.Angle = behavior.AngleAbsoluteToRelative(value);
            }
        }

        /// <summary>
        /// Moves the point into the ellipse's unrotated frame and divides each axis by its radius:
        /// 0 at the center, 1 on the rim, above 1 outside. With radii 100 and 50 and angle 0, a
        /// point 50 right and 25 below gives √0.5 ≈ 0.71.
        /// </summary>
        public double GetRelativeDistance(Point point)
        {
            var rotated = (point - Center).Rotated(-Angle);
            double xNormalized = rotated.X / RadiusX;
            double yNormalized = rotated.Y / RadiusY;
            return Math.Sqrt(xNormalized * xNormalized + yNormalized * yNormalized);
        }

        /// <summary>
        /// Handle positions on the rotated axes; HitTest checks them, and OnDrag's axis projections
        /// follow the same directions.
        /// </summary>
        public Point RightPoint => Center + new Vector(RadiusX, 0).Rotated(Angle);
        public Point BottomPoint => Center + new Vector(0, RadiusY).Rotated(Angle);
        public Point LeftPoint => Center + new Vector(-RadiusX, 0).Rotated(Angle);
        public Point TopPoint => Center + new Vector(0, -RadiusY).Rotated(Angle);
        public Line HorizontalLine => new Line(LeftPoint, RightPoint);
        public Line VerticalLine => new Line(TopPoint, BottomPoint);
        /// <summary>
        /// Unlike the handle points, this offset is not rotated by Angle; with Feather 0.5 it sits
        /// halfway along both radii.
        /// </summary>
        public Point FeatherPoint => Center + new Vector(RadiusX, RadiusY) * Feather;
        public double GetDistance(Point point)
        {
            return CollisionHelper.DistancePointEllipse(point, Center, RadiusX, RadiusY, Angle);
        }
        public double GetDistanceInner(Point point)
        {
            // The inner ellipse shrinks both radii by the feather fraction: Feather 0.25 on radii
            // 100 and 60 gives 75 and 45.
            return CollisionHelper.DistancePointEllipse(point, Center, (1 - Feather) * RadiusX, (1 - Feather) * RadiusY, Angle);
        }
        public double Feather
        {
            get => Model.Feather;
            set
            {
                if (Model.Feather == value)
                    return;
                Model.Feather = value;
                // Of this class's setters, only Feather raises a change notification.
                RaisePropertyChanged(w.hb(-533157348));
            }
        }
    }
}
