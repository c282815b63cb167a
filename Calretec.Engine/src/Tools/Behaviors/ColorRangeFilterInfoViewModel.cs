/*
 * Wraps a ColorRangeFilterInfo model for the color range tool. The position is converted between
 * the model's normalized form and the behavior's view coordinates, while color, hue and saturation
 * bounds and smoothness pass straight to the model.
 */
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Models;
using Calretec.Imaging;

namespace Calretec.Engine.Tools.Behaviors
{
    public class ColorRangeFilterInfoViewModel : AdjustmentsLayerInfoViewModel<ColorRangeFilterInfo>
    {
        ToolBehavior _behavior;
        public ColorRangeFilterInfoViewModel(ToolBehavior behavior, ColorRangeFilterInfo model) : base(model)
        {
            _behavior = behavior;
        }

        public Point Position
        {
            get
            {
                // Reads and writes go through the behavior's normalized-point conversions. Setting
                // the current position writes nothing.
                return _behavior.NormalizedPointToPoint(Model.Position);
            }
            set
            {
                if (Position == value) return;
                Model.Position = _behavior.PointToNormalizedPoint(value);
            }
        }

        public Color Color
        {
            get
            {
                return Model.Color;
            }
            set
            {
                // Unlike Position, every color write reaches the model, even when the value is
                // unchanged.
                Model.Color = value;
            }
        }

        public double MinHue
        {
            get { return Model.MinHue; }
            set { Model.MinHue = value; }
        }

        public double MaxHue
        {
            get { return Model.MaxHue; }
            set { Model.MaxHue = value; }
        }

        public double MinSaturation
        {
            get { return Model.MinSaturation; }
            set { Model.MinSaturation = value; }
        }

        public double MaxSaturation
        {
            get { return Model.MaxSaturation; }
            set { Model.MaxSaturation = value; }
        }

        public double Smoothness
        {
            get { return Model.Smoothness; }
            set { Model.Smoothness = value; }
        }
    }


}
