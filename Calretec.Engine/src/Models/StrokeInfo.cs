/*
 * Describes one brush stroke, its path points and the brush parameters used to paint it.
 */
using Calretec.Core.MVVM;
using System.Windows;

namespace Calretec.Engine.Models
{
    public class StrokeInfo : NotificationObject
    {
		private Point[] _Points;
		private double _Mask;
		/// <summary>
		/// Brush parameters are plain fields, so changing them raises no change notification,
		/// unlike Points.
		/// </summary>
		public double Radius = 0.15;
		public double Hardness = 0.5;
		public double Opacity = 1;
		public double Value = 1;
		public double Flow = 1;

		public StrokeInfo() { }

		public StrokeInfo(Point startPoint, double radius, double hardness, double opacity, double flow, double value, double mask)
        {
			// A stroke started from a single point gets a one-element Points array.
			Points = [startPoint];
			Radius = radius;
			Hardness = hardness;
			Flow = flow;
			Opacity = opacity;
			Mask = mask;
			Value = value;
		}
		
		public StrokeInfo(Point[] points, double radius, double hardness, double opacity, double flow, double value, double mask)
        {
			Points = points;
			Radius = radius;
			Hardness = hardness;
			Opacity = opacity;
			Flow = flow;
			Mask = mask;
			Value = value;
		}

		public Point[] Points { get => _Points; set => SetAndRaisePropertyChanged(ref _Points, value); }
		/// <summary>
		/// Mask is stored without raising change notification.
		/// </summary>
		public double Mask { get => _Mask; set => _Mask = value; }
	}
}
