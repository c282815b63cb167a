/*
 * Holds the settings of one red-eye correction: a circle given by its center and radius, a feather
 * amount that defaults to 0.5 and a darken amount that starts at 0. The second constructor assigns
 * through the properties, so it raises change notifications, unlike RadialFilterInfo's
 * constructor.
 */
using System.Windows;
using System.Xaml;

namespace Calretec.Engine.Models
{
    public class RedEyeCorrectionInfo : LayerInfo
    {
        private double _feather = 0.5;
        private double _darken;
        private Point _center;
        private double _radius;

        public RedEyeCorrectionInfo()
        {
        }

        public RedEyeCorrectionInfo(Point center, double radius)
        {
            this.Center = center;
            this.Radius = radius;
        }

        public double Darken
        {
            get { return _darken; }
            set { SetAndRaisePropertyChanged(ref _darken, value); }
        }

        public Point Center
        {
            get { return _center; }
            set { SetAndRaisePropertyChanged(ref _center, value); }
        }

        public double Radius
        {
            get { return _radius; }
            set { SetAndRaisePropertyChanged(ref _radius, value); }
        }

        public double Feather
        {
            get { return _feather; }
            set { SetAndRaisePropertyChanged(ref _feather, value); }
        }
    }
}
