/*
 * Describes one retouch spot: a circle at Center with a Radius, a Source point, an Opacity, a
 * Feather and a clone Mode. Each property setter raises a change notification, which is what a
 * containing collection listens to.
 */
using System.Windows;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Engine.Models
{
    public class DustInfo : LayerInfo
    {
        private double opacity;
        private Point center;
        private Point source;
        private double radius;
        /// <summary>
        /// The 0.5 default only holds for the parameterless constructor; the full constructor
        /// overwrites it.
        /// </summary>
        private double feather = 0.5;
        private CloneMode mode;

        public DustInfo()
        {
        }

        /// <summary>
        /// Fields are assigned directly, so building a spot raises no change notifications. Mode is
        /// not a parameter and keeps the enum's default value.
        /// </summary>
        public DustInfo(Point center, double radius, Point source, double opacity, double feather)
        {
            this.opacity = opacity;
            this.center = center;
            this.radius = radius;
            this.source = source;
            this.feather = feather;
        }

        public Point Center
        {
            get { return center; }
            set { SetAndRaisePropertyChanged(ref center, value, "Center"); }
        }

        public Point Source
        {
            get { return source; }
            set { SetAndRaisePropertyChanged(ref source, value, "Source"); }
        }

        public double Radius
        {
            get { return radius; }
            set { SetAndRaisePropertyChanged(ref radius, value, "Radius"); }
        }

        public double Opacity
        {
            get { return opacity; }
            set { SetAndRaisePropertyChanged(ref opacity, value, "Opacity"); }
        }

        public double Feather
        {
            get { return feather; }
            set { SetAndRaisePropertyChanged(ref feather, value, "Feather"); }
        }

        /// <summary>
        /// Serialized to JSON as the enum member's name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public CloneMode Mode
        {
            get { return mode; }
            set { SetAndRaisePropertyChanged(ref mode, value, "Mode"); }
        }
    }
}
