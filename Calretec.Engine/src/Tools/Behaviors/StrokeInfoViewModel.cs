/*
 * Gives bindings pixel-space points and radius over a StrokeInfo that stores normalised points and
 * a relative radius, converting through the owning behaviour on each access. The other properties
 * pass straight through to the model. Each setter raises its own change notification, and model
 * changes to Points are forwarded.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Calretec.Core.MVVM;
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// A brush stroke in image coordinates over its StrokeInfo model, which stores normalised
    /// points and a relative radius; the behaviour converts between the two.
    /// </summary>
    public class StrokeInfoViewModel : NotificationObject
    {
        /// <summary>
        /// Supplies NormalizedPointToPoint, PointToNormalizedPoint and the radius conversions.
        /// </summary>
        private readonly ToolBehavior _behavior;

        public StrokeInfoViewModel(ToolBehavior behavior, StrokeInfo model)
        {
            _behavior = behavior;
            Model = model;
            Model.PropertyChanged += Model_PropertyChanged;
        }

        public StrokeInfo Model { get; }

        public Point[] Points
        {
            // Builds a new array on each get, so changing its elements does not reach the model. A
            // null model array reads as empty.
            get => Model.Points == null ? [] : Model.Points.Select(_behavior.NormalizedPointToPoint).ToArray();
            // Assigning null stores null on the model rather than an empty array.
            set => Model.Points = value?.Select(_behavior.PointToNormalizedPoint).ToArray();
        }

        public double Radius
        {
            // Radius is kept relative on the model and converted on every read, so the absolute
            // value always follows the behaviour's current scale.
            get => _behavior.RadiusRelativeToAbsolute(Model.Radius);
            set
            {
                Model.Radius = _behavior.RadiusAbsoluteToRelative(value);
                // The notification is raised even when the value has not changed.
                RaisePropertyChanged(nameof(Radius));
            }
        }

        public double Hardness
        {
            get => Model.Hardness;
            set
            {
                Model.Hardness = value;
                RaisePropertyChanged(nameof(Hardness));
            }
        }

        public double Flow
        {
            get => Model.Flow;
            set
            {
                Model.Flow = value;
                RaisePropertyChanged(nameof(Flow));
            }
        }

        public double Opacity
        {
            get => Model.Opacity;
            set
            {
                Model.Opacity = value;
                RaisePropertyChanged(nameof(Opacity));
            }
        }

        public double Value
        {
            get => Model.Value;
            set
            {
                Model.Value = value;
                RaisePropertyChanged(nameof(Value));
            }
        }

        public double Mask
        {
            get => Model.Mask;
            set
            {
                Model.Mask = value;
                RaisePropertyChanged(nameof(Mask));
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Points raises on the model; it is passed on under the same name.
            if (e.PropertyName == nameof(StrokeInfo.Points))
                RaisePropertyChanged(nameof(Points));
        }
    }
}
